/*
 * Exposes a Python script file as a Rhino command. The constructor registers it with the host, and
 * each run imports the script as a module into a Python scope kept on the instance, then calls the
 * module's RunCommand function. The scope and the file's last write time persist between runs, so
 * the module is imported once and reloaded only when the file changes on disk. The static
 * IsCodeDefinition reads a command name out of source that declares __rhinocommand__.
 */
using System;
using System.IO;
using RhinoPython;
using Rhino.Runtime;
using Rhino;
using Rhino.Commands;
using Rhino.PlugIns;

namespace RhinoDLR_Python
{
  /// <summary>
  /// Implements RhinoScriptSyntax commands that are defined in a plug-in
  /// </summary>
  [CommandStyle(Rhino.Commands.Style.ScriptRunner)]
  class DynamicCommand : Command, IScriptedCommand
  {
    readonly string m_english_name;
    readonly Guid m_id;
    readonly string m_scriptpath;
    /// <summary>
    /// Created on the first run, and set back to null if that first import throws, so the next run
    /// starts over.
    /// </summary>
    PythonScriptScope m_scriptscope;
    DateTime m_filetime = DateTime.MinValue;

    public override Guid Id => m_id;

    public override string EnglishName => m_english_name;

    public DynamicCommand(PlugIn parentPlugin, Guid id, string name, string scriptPath)
    {
      m_id = id;
      m_english_name = name;
      m_scriptpath = scriptPath;
      HostUtils.RegisterDynamicCommand(parentPlugin, this);
    }

    public string ScriptPath()
    {
      return m_scriptpath;
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      if (!File.Exists(m_scriptpath))
      {
        RhinoApp.WriteLine("Unable to locate script");
        return Result.Cancel;
      }
      DateTime lastwrite = File.GetLastWriteTime(m_scriptpath);
      // if the script has been updated, we need to reload it
      bool bReload = false;
      bool bImport = false;

      if (null == m_scriptscope)
      {
        m_scriptscope = new PythonScriptScope();
        m_scriptscope.Output = RhinoApp.Write;
        var paths = new System.Collections.Generic.List<string>(IronPythonPlugIn.thePlugIn.SearchPaths);
        // The script's own folder is appended to the search paths so that the module can be
        // imported by its file name.
        paths.Add(Path.GetDirectoryName(m_scriptpath));
        m_scriptscope.SetSearchPaths(paths);
        bImport = true;
      }
      else if (m_filetime != lastwrite)
      {
        bReload = true;
      }
      m_filetime = lastwrite;
      m_scriptscope.SetupScriptContext(doc);
      var rc = Result.Success;
      try
      {
        string scriptname = Path.GetFileNameWithoutExtension(m_scriptpath);

        // For Foo.py this evaluates Foo.RunCommand(True), or Foo.RunCommand(False) when run
        // scripted; on a first run the script text before it is just import Foo.
        string expression = $"{scriptname}.RunCommand(True)";  // Support old [no]echo run mode
        if (mode == RunMode.Scripted) // noecho
          expression = $"{scriptname}.RunCommand(False)";
        string script = "";
        if (bReload)
          script += "import clr\nclr.AddReference('IronPython')\nfrom IronPython.Runtime import Importer\nImporter.ReloadModule(" + scriptname + ")\n";
        if (bImport || bReload)
          script += "import " + scriptname;
        object result = m_scriptscope.EvaluateExpression(script, expression);
        if (null != result)
        {
          if (result is int)
          {
            int value = (int) result;
            // An integer return of 1 maps to Cancel; any other value or type leaves Success.
            if (1 == value)
              rc = Result.Cancel; 
          }
        }
      }
      catch (System.Exception ex)
      {
        // A failed first import discards the scope and a failed reload clears the stored time, so
        // the next run retries the import or the reload.
        if (bImport)
          m_scriptscope = null;
        else if (bReload)
          m_filetime = DateTime.MinValue;
        ExceptionForm.ShowException(ex);
      }
      return rc;
    }

    // Returns whether code declares itself as a command and populates the command name
    public static bool IsCodeDefinition(string code, out string commandName)
    {
      commandName = null;
      if (string.IsNullOrEmpty(code)) return false;
      int index = code.StartsWith("__rhinocommand__") ? 0 : code.IndexOf("\n__rhinocommand__", StringComparison.Ordinal);
      if (index < 0)
        return false;
      // Example: for __rhinocommand__ = 'MyCmd' the match is at 0 and the first quote at 19, so
      // the name runs from 20 up to the closing quote at 25, giving MyCmd.
      int singleQuoteIndex = code.IndexOf('\'', index);
      int doubleQuoteIndex = code.IndexOf('"', index);
      bool singleQuote = singleQuoteIndex > 0 && (doubleQuoteIndex < 0 || singleQuoteIndex < doubleQuoteIndex);
      index = singleQuote ? singleQuoteIndex : doubleQuoteIndex;
      if (index < 0)
        return false;
      index++;
      int end = singleQuote ? code.IndexOf('\'', index) : code.IndexOf('"', index);
      if (end < index)
        return false;
      commandName = code.Substring(index, end-index).Trim();
      return Command.IsValidCommandName(commandName);
    }
  }
}
