// Stand-in for the script editor's open documents: a list in memory; opening reads the file, the last one
// opened or made is the active one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ScriptEditor.Model
{
  public static class Documents
  {
    static readonly List<ScriptDocument> g_documents = new List<ScriptDocument>();

    /// <summary>The folder new and opened scripts start in.</summary>
    public static string StartDirectory { get; private set; }

    public static void Initialize(string startDirectory) => StartDirectory = startDirectory;

    public static List<ScriptDocument> OpenDocuments => g_documents.ToList();

    public static ScriptDocument ActiveDocument { get; private set; }

    public static Guid ActiveDocumentId => ActiveDocument?.Id ?? Guid.Empty;

    /// <summary>The open document with that id; null when there is none.</summary>
    public static ScriptDocument DocumentFromId(Guid id) => g_documents.FirstOrDefault(d => d.Id == id);

    /// <summary>The id of the open document of that file; empty when it is not open.</summary>
    public static Guid FindScript(string fullPath) =>
      g_documents.FirstOrDefault(d => !string.IsNullOrEmpty(d.FullPath) && string.Equals(Path.GetFullPath(d.FullPath), Path.GetFullPath(fullPath), StringComparison.Ordinal))?.Id ?? Guid.Empty;

    public static ScriptDocument OpenDocument(string fullPath, bool activate, Func<List<int>> breakpoints)
    {
      var id = FindScript(fullPath);
      var doc = id == Guid.Empty ? Add(new ScriptDocument(fullPath, breakpoints)) : DocumentFromId(id);
      if (activate)
        ActiveDocument = doc;
      DocumentEvents.FireOpenDocument(doc.Id);
      return doc;
    }

    public static ScriptDocument NewDocument(string fullPath, bool activate, Func<List<int>> breakpoints)
    {
      var doc = Add(new ScriptDocument(fullPath, breakpoints));
      if (activate)
        ActiveDocument = doc;
      return doc;
    }

    static ScriptDocument Add(ScriptDocument doc)
    {
      g_documents.Add(doc);
      return doc;
    }

    /// <summary>No document is watched for changes on disk here.</summary>
    public static void ResetDocWatchers() { }

    public static void ClearDocWatchers() { }
  }
}
