/*
 * Hosts an IronPython engine inside Rhino. The engine is built lazily on first access to Engine,
 * using the Frames and Tracing options, with Rhino and UI assemblies loaded and all Python stdin,
 * stdout and stderr routed through one shared RhinoStdInputOutputStream. Before any code runs, the
 * execution methods make sure a separate scope has imported the scriptcontext module, and
 * SetupScriptContext keeps that module's doc, errorhandler, id and __executing_command entries
 * current. Changing UseFrames or UseTracing, or calling ShutDown, discards the engine and that
 * context state so the next access rebuilds them. An Escape flag is set from Rhino's key event and
 * polled by scripts, and a helper turns two- or three-number sequences into points.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using IronPython;
using IronPython.Hosting;
using IronPython.Runtime;
using IronPython.Runtime.Exceptions;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;
using Microsoft.Scripting.Hosting.Providers;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.UI;

namespace RhinoPython
{
  public class Host
  {
    /// <summary>
    /// Runs once, on first use of the type, so the Escape handler is registered a single time for
    /// the whole process.
    /// </summary>
    static Host()
    {
      RhinoApp.EscapeKeyPressed += OnEscapeKey;
    }

    #region properties

    static bool m_bUseFrames;
    /// <summary>
    /// Engine options are read only when the engine is built, so a real change shuts the runtime
    /// down and clears the cached context, and the next Engine access creates a new engine with the
    /// new setting; assigning the current value keeps the existing engine.
    /// </summary>
    public static bool UseFrames
    {
      get { return m_bUseFrames; }
      set
      {
        if (value != m_bUseFrames)
        {
          m_bUseFrames = value;
          if (m_engine != null)
            m_engine.Runtime.Shutdown();
          m_engine = null;
          m_scriptcontext_scope = null;
          m_current_context_doc = null;
          m_default_error_handler = null;
        }
      }
    }

    static bool m_bUseTracing;
    /// <summary>
    /// Same reset rule as UseFrames, applied to the Tracing option.
    /// </summary>
    public static bool UseTracing
    {
      get { return m_bUseTracing; }
      set
      {
        if (value != m_bUseTracing)
        {
          m_bUseTracing = value;
          if (m_engine != null)
            m_engine.Runtime.Shutdown();
          m_engine = null;
          m_scriptcontext_scope = null;
          m_current_context_doc = null;
          m_default_error_handler = null;
        }
      }
    }

    #endregion

    #region script context

    /// <summary>
    /// Null means the context must be set up again before the next run.
    /// </summary>
    private static ScriptScope m_scriptcontext_scope; // used for the scriptcontext module
    /// <summary>
    /// The module's own errorhandler value, captured at first import and written back on every
    /// setup, so a handler a script assigned does not carry over to the next setup.
    /// </summary>
    private static object m_default_error_handler;
    /// <summary>
    /// Unlike the property setters, this also drops the main scope, then forces a garbage
    /// collection so the released runtime's objects can be reclaimed.
    /// </summary>
    public static void ShutDown()
    {
      m_scope = null;
      if (m_engine != null)
        m_engine.Runtime.Shutdown();
      m_engine = null;
      m_scriptcontext_scope = null;
      m_current_context_doc = null;
      m_default_error_handler = null;
      GC.Collect();
    }

    /// <summary>
    /// Builds the engine on demand if needed; each call returns a new empty scope.
    /// </summary>
    public static ScriptScope NewScope()
    {
      return Engine.CreateScope();
    }

    /// <summary>
    /// Document last written into scriptcontext.doc, used to skip redundant setups.
    /// </summary>
    private static object m_current_context_doc;
    /// <summary>
    /// A null doc falls back to the active Rhino document. Search paths are applied on every call,
    /// but the module is updated only when the document differs from the last one or a command is
    /// given; contextId is written only when positive, so -1 leaves any previous id in place.
    /// </summary>
    public static void SetupScriptContext(object doc, Command command, ICollection<string> search_paths, int contextId)
    {
      if (doc == null)
        doc = RhinoDoc.ActiveDoc;

      // Set search paths if provided
      if (search_paths != null && search_paths.Count > 0)
      {
        Engine.SetSearchPaths(search_paths);
      }

      // Compared by reference: the same document with no command means scriptcontext already holds
      // the right values.
      if (m_current_context_doc == doc && command == null)
        return;

      // at startup, we need to create the scriptcontext scope
      PythonModule pmodule;
      try
      {
        if (m_scriptcontext_scope == null)
        {
          // Assigned before the import so that ExecuteStatements sees a non-null context scope and
          // does not call back into this method.
          m_scriptcontext_scope = NewScope();
          ExecuteStatements("import scriptcontext", false, m_scriptcontext_scope);
          var pm = m_scriptcontext_scope.GetVariable("scriptcontext") as PythonModule;
          if (pm != null)
          {
            PythonDictionary dict = pm.Get__dict__();
            // Read before any script has run, so this is the module's initial handler.
            m_default_error_handler = dict["errorhandler"];
          }
        }

        pmodule = m_scriptcontext_scope.GetVariable("scriptcontext") as PythonModule;
      }
      catch (Exception ex)
      {
        // Only import failures and missing members are reported to the user, after which the
        // module is left untouched; any other exception propagates.
        if (ex is ImportException || ex is MissingMemberException)
        {
          Dialogs.ShowMessage("Failed loading the scriptcontext module.\nPlease restore installation paths and try again.", "EditPythonScript initialization", ShowMessageButton.OK, ShowMessageIcon.Warning);
          pmodule = null;
        }
        else
        {
          throw;
        }
      }

      // Update the scriptcontext doc and command values
      if (pmodule != null)
      {
        PythonDictionary dict = pmodule.Get__dict__();
        dict["doc"] = doc;
        dict["errorhandler"] = m_default_error_handler;
        if (contextId > 0)
        {
          dict["id"] = contextId;
        }
        // Written on every update, so a null command clears the one from a previous run.
        dict["__executing_command"] = command;
        m_current_context_doc = doc;
      }
    }

    /// <summary>
    /// Keeps scriptcontext.doc pointing at a newly opened or created document, but only when it
    /// currently holds a RhinoDoc, so a different kind of document object set by SetupScriptContext
    /// is left alone.
    /// </summary>
    private static void RhinoDoc_DocumentChanged(object sender, DocumentEventArgs e)
    {
      if (m_scriptcontext_scope != null)
      {
        var pm = m_scriptcontext_scope.GetVariable("scriptcontext") as PythonModule;
        if (pm != null)
        {
          PythonDictionary dict = pm.Get__dict__();
          if (dict.ContainsKey("doc"))
          {
            if (dict["doc"] is RhinoDoc)
              dict["doc"] = e.Document;
          }
        }
      }
    }

    /// <summary>
    /// Must be paired with OnEndScript; each extra call subscribes the handler again, so it would
    /// then run more than once per event.
    /// </summary>
    public static void OnBeginScript()
    {
      RhinoDoc.BeginOpenDocument += RhinoDoc_DocumentChanged;
      RhinoDoc.NewDocument += RhinoDoc_DocumentChanged;
    }
    public static void OnEndScript()
    {
      RhinoDoc.BeginOpenDocument -= RhinoDoc_DocumentChanged;
      RhinoDoc.NewDocument -= RhinoDoc_DocumentChanged;
    }

    #endregion

    #region Execution

    /// <summary>
    /// Evaluates a single expression and returns its value, or null for an empty expression.
    /// Without a scope the main module scope is used, and scriptcontext is set up first if it never
    /// has been.
    /// </summary>
    public static object EvaluateExpression(string expression, ScriptScope scope)
    {
      if (Engine == null || string.IsNullOrEmpty(expression))
        return null;
      if (scope == null)
        scope = Scope;
      if (m_scriptcontext_scope == null)
        SetupScriptContext(null, null, null, -1);

      var source = Engine.CreateScriptSourceFromString(expression, SourceCodeKind.Expression);
      return source.Execute(scope);
    }

    /// <summary>
    /// Returns true once the code has run; errors raised by the script propagate to the caller.
    /// </summary>
    public static bool ExecuteStatements(string code, bool asFile, ScriptScope scope)
    {
      if (Engine == null)
        return false;
      if (scope == null)
        scope = Scope;
      if (m_scriptcontext_scope == null)
        SetupScriptContext(null, null, null, -1);

      // The code is written to TempScript.py in the temp folder, overwritten on each call, and run
      // through the engine as a file.
      if (asFile)
      {
        string folder = Path.GetTempPath();
        folder = Path.Combine(folder, "TempScript.py");
        StreamWriter file = File.CreateText(folder);
        file.Write(code);
        file.Close();
        Engine.ExecuteFile(folder, scope);
        return true;
      }
      var source = Engine.CreateScriptSourceFromString(code, SourceCodeKind.Statements);
      // Compiled with the compiler options the engine derives from the target scope, then executed
      // in that scope.
      var compiled = source.Compile(Engine.GetCompilerOptions(scope));
      compiled.Execute(scope);
      return true;
    }


    //####PUBLIC APIs#####

    internal static bool m_bEscapePressed;
    /// <summary>
    /// Ignores the key while the active document is inside a Rhino get prompt; only EscapePressed
    /// with reset and ExecuteFile clear the flag.
    /// </summary>
    internal static void OnEscapeKey(object sender, EventArgs e)
    {
      if (!m_bEscapePressed && !RhinoGet.InGet(RhinoDoc.ActiveDoc))
        m_bEscapePressed = true;
    }

    public static bool EscapePressed(bool reset)
    {
      // Processes pending application messages first, so an already queued Escape press can raise
      // OnEscapeKey before the flag is read.
      RhinoApp.Wait();//To let a revceived ESCAPE key flag get set
      bool rc = m_bEscapePressed;
      if (reset) m_bEscapePressed = false;
      return rc;
    }

    /// <summary>
    /// Returns false without running anything when the path is empty or missing. Otherwise it runs
    /// the file with the script's folder as working directory and returns true; script errors other
    /// than exit() propagate after the cleanup below.
    /// </summary>
    public static bool ExecuteFile(string path, ScriptScope activeScope)
    {
      if (string.IsNullOrEmpty(path) || !File.Exists(path))
        return false;
      if (m_scriptcontext_scope == null)
        SetupScriptContext(null, null, null, -1);

      // Change the current working directory to the directory of the script being run.
      string current_working_directory = Directory.GetCurrentDirectory();
      string script_path_directory = Path.GetDirectoryName(path);
      if (!string.IsNullOrEmpty(script_path_directory))
        Directory.SetCurrentDirectory(script_path_directory);

      ScriptSource source;
      // With no scope, the file runs as a fresh __main__ module parsed as statements; with a
      // scope, it is parsed as a file and its definitions land in that scope.
      if (activeScope == null)
      {
        // If a scope has not been provided for the script to run
        // in, create a scope that represents a Python style Main Module.
        var main_scope = Engine.CreateScope();
        // There are a couple scope settings we need to add to a state
        // Main Module scope to make it behave like Python.
        main_scope.SetVariable("__name__", "__main__");
        // exit() raises ExitScriptException, which the catch below swallows so exiting ends the
        // script quietly.
        main_scope.SetVariable("exit", new Action(() => { throw new ExitScriptException(); }));
        activeScope = main_scope;

        // If there is no pre-allocated scope for the script then we
        // assume the file is a Main Module and should contain statements.
        SourceCodeKind kind = SourceCodeKind.Statements;
        source = Engine.CreateScriptSourceFromFile(path, Encoding.Default, kind);
      }
      else
      {
        // When there is an existing scope, the script is treated as an
        // "import" type script which adds everything it defines to the
        // existing scope.
        SourceCodeKind kind = SourceCodeKind.File;
        source = Engine.CreateScriptSourceFromFile(path, Encoding.Default, kind);
      }
	  
      // Add the filename as the file that produced this scope.
      activeScope.SetVariable(@"__file__", path);

      // The flag is cleared before the run so an earlier press is not reported to the script, and
      // again afterwards so a press during the run is not seen by the next one.
      try
      {
        m_bEscapePressed = false;
        source.Execute(activeScope);
      }
      catch (ExitScriptException)
      {
        // Swallow exceptions thrown by the script calling exit().
      }
      finally
      {
        m_bEscapePressed = false;
        // Restore the current directory.
        Directory.SetCurrentDirectory(current_working_directory);
      }

      return true;
    }

    public static bool ExecuteFile(string path)
    {
      return ExecuteFile(path, null);
    }

    /// <summary>
    /// Redirects completed output lines from Python to this callback instead of the Rhino command
    /// line; null restores the default.
    /// </summary>
    public static void SetOutput(Action<string> output)
    {
      m_io_stream.m_output = output;
    }

    #endregion

    /// <summary>
    /// One instance serves stdout, stderr and stdin, so partial output from any of them shares one
    /// buffer.
    /// </summary>
    private static readonly RhinoStdInputOutputStream m_io_stream = new RhinoStdInputOutputStream();
    static ScriptEngine m_engine;
    
    public static ScriptEngine Engine
    {
      get
      {
    
        if (m_engine == null)
        {
          // Setup the engine and ironpython options.
          ScriptRuntimeSetup script_runtime_setup = Python.CreateRuntimeSetup(null);
          // Options must be in place before the runtime is created from this setup.
          IDictionary<string, object> options = script_runtime_setup.Options;
          // IronPython 3 always divides truly (1/2 gives 0.5); it has no "DivisionOptions" to set.
          if (UseFrames)
            options.Add("Frames", true);

          if (UseTracing)
            options.Add("Tracing", true);
          
          var runtime = new ScriptRuntime(script_runtime_setup);

          // Save off the main scope
          m_scope = runtime.CreateScope();

          // Load some assemblies for use in the scripting engine.
          runtime.LoadAssembly(typeof(RhinoApp).Assembly);
          runtime.LoadAssembly(typeof(int).Assembly);
          runtime.LoadAssembly(typeof(System.Windows.Forms.Form).Assembly);
          runtime.LoadAssembly(typeof(System.Drawing.Color).Assembly);
          
          runtime.LoadAssembly(typeof(LengthExtension).Assembly);
          
          runtime.LoadAssembly(typeof(Eto.Forms.AboutDialog).Assembly);
          runtime.LoadAssembly(typeof(Rhino.UI.RhinoEtoApp).Assembly);

          // Set the stdout/err streams for python.
          runtime.IO.SetErrorOutput(m_io_stream, Encoding.Default);
          // Because one stream handles error, output and input, text written without a newline,
          // such as an input() prompt, becomes the Rhino prompt in Read.
          runtime.IO.SetOutput(m_io_stream, Encoding.Default);
          runtime.IO.SetInput(m_io_stream, Encoding.Default);

          m_engine = runtime.GetEngine("py");

          // The main scope becomes a __main__ module with builtins attached, replacing the plain
          // runtime scope created above.
          var module = Python.CreateModule(m_engine, "__main__");
          // Engine returns m_engine here, which was assigned on the line above, so this does not
          // recurse.
          var context = (PythonContext)HostingHelpers.GetLanguageContext(Engine);
          module.SetVariable("__builtins__", context.BuiltinModuleInstance);
          m_scope = module;

        }
        return m_engine;
      }
    }

    private static ScriptScope m_scope;
    /// <summary>
    /// Reading Engine builds the engine, which also assigns m_scope; the local variable serves only
    /// that purpose.
    /// </summary>
    private static ScriptScope Scope
    {
      get
      {
        if (m_scope == null)
        {
          var temp_engine = Engine;
        }
        return m_scope;
      }
    }


    /// <summary>
    /// Strings are rejected because they enumerate as characters; any other sequence goes through
    /// Enumerable, and every other value gives null.
    /// </summary>
    public static object Coerce3dPointFromEnumerables(object point)
    {
      if (point is string)
        return null;

      var enumerable = point as IEnumerable;
      if (enumerable != null)
        return Enumerable(enumerable);

      return null;
    }

    /// <summary>
    /// Accepts two or three convertible items and returns a boxed Point3d, with Z left at 0 when
    /// there are two. For example, [1, 2] gives (1, 2, 0), while [1, 2, 3, 4], ["a", 2] or [5] give
    /// null.
    /// </summary>
    private static object Enumerable(IEnumerable point)
    {
      int count = 0;
      Point3d rc = new Point3d();
      foreach (object o in point)
      {
        // A fourth item marks the input invalid by setting count to -1.
        if (count > 2)
        {
          count = -1;
          break;
        }
        
        if (o is double)
          rc[count] = (double)o;
        else if (o is int)
          rc[count] = (double)(int)o;
        else
        {
          double val;
          if (TryConvertToDouble(o, out val))
            rc[count] = val;
          else
          {
            count = -1;
            break;
          }
        }
        count++;
      }
      // Also catches the -1 set for invalid input.
      if (count < 2)
        return null;
      return rc;
    }


    /// <summary>
    /// Uses the invariant culture, so "1.5" parses the same in every locale; cast, format and
    /// overflow failures give false with NaN.
    /// </summary>
    private static bool TryConvertToDouble(object o, out double val)
    {
      try
      {
        val = Convert.ToDouble(o, CultureInfo.InvariantCulture);
        return true;
      }
      catch (InvalidCastException)
      {
        val = double.NaN;
      }
      catch (FormatException)
      {
        val = double.NaN;
      }
      catch (OverflowException)
      {
        val = double.NaN;
      }
      return false;
    }
  }
}
