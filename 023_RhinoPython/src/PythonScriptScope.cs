/*
 * Adapts a hosted script scope to the PythonScript contract. Each instance owns one ScriptScope
 * from Host, preloaded with an exit action, and variable accessors pass straight through to it.
 * Evaluation and execution first route output to this object's Output and apply the stored search
 * paths, under one static lock shared by every instance. Static helpers locate the bundled and
 * standard library folders and format exception tracebacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;
using Rhino.Runtime;
using Rhino.PlugIns;
using Microsoft.Win32;
using System.Collections.ObjectModel;

namespace RhinoPython
{
  public class PythonScriptScope : PythonScript
  {
		/// <summary>
		/// Public so PyCompiledCode can execute compiled code directly in this scope.
		/// </summary>
		public readonly ScriptScope m_scope;

		public PythonScriptScope()
		{
			m_scope = Host.NewScope();
			// Calling exit() from a script throws ExitScriptException, which PyCompiledCode
			// catches so the run ends without an error.
			m_scope.SetVariable("exit", new Action(() => {throw new ExitScriptException();}));
		}

		protected override string[] GetSearchPaths() => null;

		protected override void SetSearchPaths(string[] paths)
		{
		}

		/// <summary>
		/// Static, so only one evaluation or execution runs at a time across all instances, not
		/// just per scope.
		/// </summary>
		private static readonly object m_lock_object = new();

		public override PythonCompiledCode Compile(string script)
    {
	    // Compiled as a statement block, not locked, so the result can be run later through
	    // PyCompiledCode.Execute.
	    CompiledCode code = Host.Engine.CreateScriptSourceFromString(script, SourceCodeKind.Statements).Compile();
			if (code is not null)
				return new PyCompiledCode(code);
	    return null;
    }

    public override bool ContainsVariable(string name) => m_scope.ContainsVariable(name);

		public override IEnumerable<string> GetVariableNames() => m_scope.GetVariableNames();

		/// <summary>
		/// A missing name yields null instead of throwing, so it cannot be told apart from a
		/// variable holding null.
		/// </summary>
		public override object GetVariable(string name) => m_scope.TryGetVariable(name, out var n) ? n : null;

		public override void SetVariable(string name, object value) => m_scope.SetVariable(name, value);

		public override void RemoveVariable(string name) => m_scope.RemoveVariable(name);

		public object EvaluateExpression(string expression) => EvaluateExpression(null, expression);

    public override string GetStackTraceFromException(Exception ex) => GetStackTrace(ex);

    /// <summary>
    /// The pre-statements run in this scope first, so names they define are visible to the
    /// expression; expression must not be null because it is trimmed.
    /// </summary>
    public override object EvaluateExpression(string preExpressionStatements, string expression)
    {
	    lock (m_lock_object)
	    {
		    Host.SetOutput(Output);
		    if (m_search_paths is not null && m_search_paths.Count > 0)
			    Host.Engine.SetSearchPaths(m_search_paths);
		    if (!string.IsNullOrEmpty(preExpressionStatements))
			    Host.ExecuteStatements(preExpressionStatements, false, m_scope);
		    expression = expression.Trim();
		    return Host.EvaluateExpression(expression, m_scope);
	    }
    }

    /// <summary>
    /// When a document or command context is set, the search paths go to Host.SetupScriptContext
    /// instead and no file directory is added. Otherwise a file run prepends its own folder, e.g.
    /// a.py in C:\s with stored [D:\lib] gives [C:\s, D:\lib].
    /// </summary>
    private bool Execute(string s, bool asFile, bool thisScope)
    {
	    lock (m_lock_object)
	    {
		    Host.SetOutput(Output);

		    if (ScriptContextDoc is not null || ScriptContextCommand is not null)
			    Host.SetupScriptContext(ScriptContextDoc, ScriptContextCommand, m_search_paths, ContextId);
		    else if (m_search_paths is not null && m_search_paths.Count > 0)
		    {
			    if (asFile)
			    {
				    List<string> paths = new()
				    {
					    Path.GetDirectoryName(s)
				    };
				    paths.AddRange(m_search_paths);
				    Host.Engine.SetSearchPaths(paths);
			    }
			    else
				    Host.Engine.SetSearchPaths(m_search_paths);
		    }

		    // Statements always run in this scope; thisScope only decides whether a file gets this
		    // scope or null.
		    return asFile ? Host.ExecuteFile(s, thisScope ? m_scope : null)
			    : Host.ExecuteStatements(s, false, m_scope);
	    }
    }

    public override bool ExecuteFile(string path) => Execute(path, true, false);

    public override bool ExecuteFileInScope(string script) => Execute(script, true, true);

    public override bool ExecuteScript(string script) => Execute(script, false, false);

    /// <summary>
    /// Not locked, unlike Execute, and reuses the stored command, search paths and context id.
    /// </summary>
    public override void SetupScriptContext(object doc) => Host.SetupScriptContext(doc, ScriptContextCommand, m_search_paths, ContextId);

    // returns core python library
    public static string GetRssLibPath()
    {
	    if (HostUtils.RunningOnOSX)
		    return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "RssLib");
			var plugin_id = PlugIn.IdFromName("IronPython");
			PlugIn py_plugin = PlugIn.Find(plugin_id);
			return Path.Combine(py_plugin.SettingsDirectory, "lib");
    }

    /// <summary>
    /// Cached; the empty string means the search ran and found nothing, so it is not repeated.
    /// </summary>
    private static string m_standard_lib_path;

    public static string GetStandardLibPath()
    {
	    if (m_standard_lib_path is null)
	    {
		    // Set before the search so even a failing search is not retried.
		    m_standard_lib_path = "";
		    try
		    {
			    string path = Assembly.GetExecutingAssembly().Location;
			    path = Path.GetDirectoryName(path);
			    if (!string.IsNullOrEmpty(path))
			    {
				    // Walks up from the assembly folder, e.g. C:\A\bin\Lib, then C:\A\Lib, then
				    // C:\Lib, stopping at the root; a Lib folder counts only if it holds a .py
				    // file at its top level.
				    while (string.IsNullOrEmpty(m_standard_lib_path))
				    {
					    string lib_path = Path.Combine(path, "Lib");
					    if (Directory.Exists(lib_path))
					    {
						    var files = Directory.GetFiles(lib_path, "*.py");
						    if (files is { Length: > 0 })
						    {
							    m_standard_lib_path = lib_path;
							    break;
						    }
					    }
					    var parent = Directory.GetParent(path);
					    if (parent is null)
						    break;
					    path = parent.FullName;
				    }
			    }

			    if (string.IsNullOrEmpty(m_standard_lib_path) && HostUtils.RunningOnWindows)
			    {
				    // Windows-only fallback to the registered Python 2.7 install; its Lib folder
				    // just has to exist, with no .py check.
				    var subkey = Registry.LocalMachine.OpenSubKey(@"Software\Python\PythonCore\2.7\InstallPath");
				    if (subkey is not null)
				    {
					    string libpath = subkey.GetValue("").ToString();
					    libpath = Path.Combine(libpath, "Lib");
					    if (Directory.Exists(libpath))
						    m_standard_lib_path = libpath;
				    }
			    }
		    }
		    catch (Exception ex)
		    {
			    HostUtils.ExceptionReport(ex);
		    }
	    }
	    return m_standard_lib_path;
    }

    private List<string> m_search_paths;

    /// <summary>
    /// Null clears the list; empty entries, "." and folders that do not exist at this moment are
    /// dropped, keeping order.
    /// </summary>
    public void SetSearchPaths(IEnumerable<string> paths)
    {
	    m_search_paths = null;
	    if (paths is not null)
	    {
		    m_search_paths = new(6);
		    foreach (string path in paths)
		    {
			    if (!string.IsNullOrEmpty(path) && path != "." && Directory.Exists(path))
				    m_search_paths.Add(path);
		    }
	    }
    }

    internal ICollection<string> GetSearchPathsThatWillBeAdded()
    {
	    if (m_search_paths is null)
		    return null;
	    // Wraps the current list without copying; a later SetSearchPaths replaces the list, so an
	    // earlier wrapper does not see it.
	    return new ReadOnlyCollection<string>(m_search_paths);
    }

    public static string GetStackTrace(Exception ex)
    {
	    StringBuilder ex_message = new StringBuilder();
	    var operations = Host.Engine.GetService<ExceptionOperations>();
	    var message = operations.FormatException(ex);
	    var frames = operations.GetStackFrames(ex);
	    if (frames?.Count > 0)
	    {
		    ex_message.AppendLine("Traceback:");
		    for (int i = 0; i < frames.Count; i++)
		    {
			    var funcname = frames[i].GetMethodName();
			    var linenumber = frames[i].GetFileLineNumber();
			    var filename = frames[i].GetFileName();
			    var s = $"  line {(linenumber == 0 ? "unknown" : linenumber.ToString())}, in {funcname}, \"{filename}\"";
			    ex_message.AppendLine(s);
		    }
	    }
	    else
		    ex_message.Append(message);

	    return ex_message.ToString();
    }

		public override object CreateTextEditorControl(string script, Action<string> helpcallback)
		{
			return null;
		}
	}
}
