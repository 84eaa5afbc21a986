// Stand-in for the host SDK's Python scripting object: the base a Python plug-in's scripting object derives
// from; Create asks the loaded plug-ins for one (their GetPlugInObject()). The scope's work is the subclass's.
using System;
using System.Collections.Generic;

namespace Rhino.Runtime
{
  public abstract class PythonScript
  {
    /// <summary>A new scripting object from the first loaded plug-in that hands one out; null when none does.</summary>
    public static PythonScript Create()
    {
      foreach (var plugIn in PlugIns.PlugIn.Loaded)
        if (plugIn.GetPlugInObject() is PythonScript script)
          return script;
      return null;
    }

    /// <summary>Where the script's printed text goes; null writes to the command line.</summary>
    public Action<string> Output { get; set; }

    public object ScriptContextDoc { get; set; }

    public Commands.Command ScriptContextCommand { get; set; }

    public int ContextId { get; set; }

    public abstract PythonCompiledCode Compile(string script);

    public abstract bool ContainsVariable(string name);

    public abstract IEnumerable<string> GetVariableNames();

    public abstract object GetVariable(string name);

    public abstract void SetVariable(string name, object value);

    public abstract void RemoveVariable(string name);

    public abstract object EvaluateExpression(string statements, string expression);

    public abstract bool ExecuteFile(string path);

    public abstract bool ExecuteFileInScope(string path);

    public abstract bool ExecuteScript(string script);

    public abstract void SetupScriptContext(object doc);

    public abstract string GetStackTraceFromException(Exception ex);

    public abstract object CreateTextEditorControl(string script, Action<string> helpcallback);

    public virtual void SetIntellisenseVariable(string name, object value) { }

    protected abstract string[] GetSearchPaths();

    protected abstract void SetSearchPaths(string[] paths);
  }
}
