// Stand-in for the script editor's document: a script's file path and text, its breakpoints (read from the
// editor that shows it) and whether it changed since it was read or saved.
using System;
using System.Collections.Generic;
using System.IO;

namespace ScriptEditor.Model
{
  public class ScriptDocument
  {
    readonly Func<List<int>> m_breakpoints;
    string m_source = "";

    internal ScriptDocument(string fullPath, Func<List<int>> breakpoints)
    {
      FullPath = fullPath ?? "";
      m_breakpoints = breakpoints;
      if (File.Exists(FullPath))
        m_source = File.ReadAllText(FullPath);
    }

    /// <summary>Where an untitled script is saved to run.</summary>
    public static string TempScriptPath => Path.Combine(Path.GetTempPath(), "TempScript.py");

    /// <summary>The text a new script starts with.</summary>
    public static string DefaultPythonTemplateText => "";

    public Guid Id { get; } = Guid.NewGuid();

    /// <summary>The file it was read from or saved to; empty for an untitled script.</summary>
    public string FullPath { get; set; }

    public string SourceCode
    {
      get => m_source;
      set
      {
        if (value == m_source)
          return;
        m_source = value ?? "";
        Modified = true;
      }
    }

    public bool Modified { get; private set; }

    public bool ModifiedExternally { get; set; }

    public List<int> Breakpoints => m_breakpoints?.Invoke() ?? new List<int>();

    /// <summary>Writes the text to its file (an untitled script to the temp path) and raises the save event.</summary>
    public void Save(bool saveAs)
    {
      File.WriteAllText(string.IsNullOrEmpty(FullPath) ? TempScriptPath : FullPath, m_source);
      Modified = false;
      ModifiedExternally = false;
      DocumentEvents.FireSaveDocument(Id);
    }
  }
}
