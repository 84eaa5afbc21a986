/*
 * Compiles and runs user script code inside a component whose inputs and outputs the user can add
 * and remove. A subclass turns ScriptSource into full source text, template tags are stripped, the
 * text is compiled, and the type Script_Instance from the assembly is instantiated and invoked
 * once per solve iteration. Compiled types and failure messages sit in static caches shared by
 * every instance, keyed by a hash of the source plus the parameter layout, so a matching script
 * reuses an earlier result instead of recompiling. Any change to code, references or parameters
 * sets ScriptAssembly to null and expires the solution, so the next solve fetches or builds the
 * instance again. An optional leading string output, [out], receives compiler messages and runtime
 * errors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.CodeDom.Compiler;
using System.Reflection;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Expressions;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using GUI.Script.Cs;
using Rhino.Geometry;
using Rhino.Runtime;

namespace ScriptComponents
{
  /// <summary>
  /// Subclasses supply the language part: the edit and compile text built from ScriptSource, and
  /// the compiler call. This base owns caching, parameter handling, serialization and the link to
  /// the editor.
  /// </summary>
  public abstract class Component_AbstractScript : GH_Component, IGH_VariableParameterComponent
  {
    /// <summary>
    /// Maps a script hash to its compiled Script_Instance type. Being static, it is shared by all
    /// script components in the process and lives until Destroy Caches clears it.
    /// </summary>
    static SortedDictionary<Guid, Type> cachedAssemblies = new SortedDictionary<Guid, Type>();
    /// <summary>
    /// Maps a script hash to the formatted messages of a failed compile, so solving a broken script
    /// again reports the same errors without recompiling.
    /// </summary>
    static SortedDictionary<Guid, List<string>> cachedFailures = new SortedDictionary<Guid, List<string>>();

    /// <summary>
    /// A static constructor runs once, before the first instance is created or a static member is
    /// used, so the code providers are set up before any compile.
    /// </summary>
    static Component_AbstractScript()
    {
      MonoHelpers.FixupCodeProviders();
    }

    /// <summary>
    /// Pairs a compiled type with an object made from it; Instance stays null when that object does
    /// not implement IGH_ScriptInstance.
    /// </summary>
    private class CompiledScript
    {
      public Type Type
      {
        get;
        set;
      }
      public IGH_ScriptInstance Instance
      {
        get;
        set;
      }

      public CompiledScript(Type type)
      {
        if (type == null) throw new ArgumentNullException("type");
        Type = type;
        // Activator.CreateInstance needs a public parameterless constructor, and an exception
        // thrown by the constructor propagates to the caller.
        object instance = Activator.CreateInstance(type);
        if (instance == null) return;

        Instance = instance as IGH_ScriptInstance;
      }
    }
    /// <summary>
    /// Null means the instance must be fetched from the cache or compiled again; edits, parameter
    /// changes and Read all set it to null.
    /// </summary>
    private CompiledScript ScriptAssembly
    {
      get;
      set;
    }
    /// <summary>
    /// Formatted messages from the last compile attempt, each starting with Error or Warning;
    /// SolveInstance sorts them into runtime messages by that prefix.
    /// </summary>
    private readonly List<string> CompilerErrors = new List<string>();

    /// <summary>
    /// Last caret position in the editor; (-1, -1) means unset, and only a position with both
    /// coordinates above zero is restored or saved.
    /// </summary>
    private System.Drawing.Point m_editorPosition = new System.Drawing.Point(-1, -1);
    /// <summary>
    /// Markers that subclass templates put into generated source. The editor splits blocks on the
    /// RunScript and Additional start and end markers, and all of them are removed before compiling
    /// or exporting.
    /// </summary>
    protected const string Tag_CustomUsing = "{F1E9C364-7C5C}";
    protected const string Tag_RunScriptStart = "{5A4F9E75-052F}";
    protected const string Tag_RunScriptArguments = "{C5D44693-359B}";
    protected const string Tag_RunScriptContent = "{661C96CD-DE31}";
    protected const string Tag_RunScriptEnd = "{A212044D-CBBF}";
    protected const string Tag_AdditionalStart = "{9B9317FF-34AE}";
    protected const string Tag_AdditionalContent = "{5EFBB44A-673A}";
    protected const string Tag_AdditionalEnd = "{D62AA8D4-DA59}";
    protected const string Tag_InvokeScriptStart = "{AC616A7F-4164}";
    protected const string Tag_InvokeScriptEnd = "{5A6A1B50-F4A1}";
    protected const string Tag_AssignInputs = "{9DA6A9FD-EDED}";
    protected const string Tag_AssignOutputs = "{04BE4B3A-3ED4}";
    protected const string Tag_DeclareOutputs = "{64702E61-FE2B}";
    protected const string Tag_InvokeArguments = "{1A0040B5-9A3F}";

    protected Component_AbstractScript(string name, string nickname, string description)
      : base(name, nickname, description, "Maths", "Script")
    {
      //source code for this component
      ScriptSource = new ScriptSource();
      // Both code strings start empty rather than null, because SourceCodeChanged calls Equals on
      // them.
      ScriptSource.ScriptCode = string.Empty;
      ScriptSource.AdditionalCode = string.Empty;
    }
    public override void CreateAttributes()
    {
      m_attributes = new GenericScriptAttributes(this);
    }
    static string[] DefaultMonoAssemblies = new string[] { "system.dll", "system.core.dll", "system.xml.dll" };
    public override void AddedToDocument(GH_Document document)
    {
      // Removing before adding leaves a single subscription even if the component is added to a
      // document more than once.
      Params.ParameterChanged -= ParameterChanged;
      Params.ParameterChanged += ParameterChanged;
    }
    public override void RemovedFromDocument(GH_Document document)
    {
      Params.ParameterChanged -= ParameterChanged;
    }
    /// <summary>
    /// Any event not listed in the second group discards the compiled instance and re-solves, since
    /// names, types or access may change the generated code; a nickname edit counts only once it is
    /// accepted.
    /// </summary>
    void ParameterChanged(object sender, GH_ParamServerEventArgs e)
    {
      switch (e.OriginalArguments.Type)
      {
        case GH_ObjectEventType.NickNameAccepted:
          ScriptAssembly = null;
          ExpireSolution(true);
          break;

        // These events leave the compiled script as it is.
        case GH_ObjectEventType.NickName:
        case GH_ObjectEventType.Icon:
        case GH_ObjectEventType.IconDisplayMode:
        case GH_ObjectEventType.Selected:
        case GH_ObjectEventType.Enabled:
        case GH_ObjectEventType.Preview:
        case GH_ObjectEventType.PersistentData:
        case GH_ObjectEventType.DataMapping:
        case GH_ObjectEventType.Layout:
          break;

        default:
          ScriptAssembly = null;
          ExpireSolution(true);
          break;
      }
    }

    /// <summary>
    /// Filled lazily from the grasshopper_ignorewarnings settings on first use; keys are compiler
    /// error numbers.
    /// </summary>
    static SortedDictionary<string, bool> ignoreWarnings;
    public static bool IgnoreWarning(System.CodeDom.Compiler.CompilerError warning)
    {
      // Only warnings can be ignored; errors are always reported.
      if (!warning.IsWarning) return false;
      return IgnoreWarning(warning.ErrorNumber);
    }
    public static bool IgnoreWarning(string warning)
    {
      if (ignoreWarnings == null)
      {
        ignoreWarnings = new SortedDictionary<string, bool>();
        var settings = new GH_SettingsServer("grasshopper_ignorewarnings");
        // An empty settings store is seeded with CS1702 and saved, so that warning is ignored by
        // default.
        if (settings.Count == 0)
        {
          settings.SetValue("CS1702");
          settings.WritePersistentSettings();
        }

        foreach (string name in settings.EntryNames())
          ignoreWarnings.Add(name, true);
      }
      // Example: with the default settings, CS1702 returns true, and any other number returns
      // false unless it is listed in the settings.
      return ignoreWarnings.ContainsKey(warning);
    }

    /// <summary>
    /// None here; subclasses return VB or CS, which selects the editor language and the canvas
    /// cursor.
    /// </summary>
    protected virtual GH_ScriptLanguage Language
    {
      get { return GH_ScriptLanguage.None; }
    }
    public ScriptSource ScriptSource
    {
      get;
      set;
    }
    /// <summary>
    /// Every call to this function is guaranteed to be fully idempotent per instance. 
    /// I.e. classes that implement Component_AbstractScript are REQUIRED to not alter behaviour based on state.
    /// Effects of this are potentially disastrous and can severely impact solution stability.
    /// </summary>
    private Guid ComputeScriptHash(ScriptSource source)
    {
      if (source == null) throw new ArgumentNullException("source");
      if (Params == null) throw new ArgumentNullException("params");

      // The hash covers whatever ScriptSource.WriteHashData writes, the AllData hash data of every
      // input, whether [out] exists, and the access of each script output; two components that
      // agree on all of these share one compiled type.
      MemoryStream stream = new MemoryStream();
      BinaryWriter writer = new BinaryWriter(stream);

      source.WriteHashData(writer);

      foreach (IGH_Param p in Params.Input)
        GH_ComponentParamServer.WriteParamHashData(writer, p, GH_ParamHashFields.AllData);
      // The [out] text stream is left out apart from whether it exists; only the access mode of
      // script outputs affects the hash, so renaming or retyping them reuses a cached compile.
      writer.Write(HasOutParameter);
      // With outputs [out, A, B] the loop starts at 1 and hashes only A and B; without [out] it
      // starts at 0.
      for (int i = FirstOutputIndex; i < Params.Output.Count; i++)
        GH_ComponentParamServer.WriteParamHashData(writer, Params.Output[i], GH_ParamHashFields.Access);

      // The stream is hashed while still open; closing the writer afterwards also closes the
      // underlying stream.
      Guid hash = GH_Convert.ToSHA_Hash(stream);
      writer.Close();
      stream.Dispose();

      return hash;
    }
    /// <summary>
    /// Returns the existing instance, building one from a known type if needed, and compiles only
    /// when ScriptAssembly is null. BeforeSolveInstance, SolveInstance and AfterSolveInstance all
    /// call it, so after an invalidation the first call does the work. When the compile fails
    /// ScriptAssembly stays null, so each later call goes through CreateScriptType again and is
    /// answered from cachedFailures.
    /// </summary>
    private IGH_ScriptInstance GetScriptInstance()
    {
      if (ScriptAssembly != null)
      {
        if (ScriptAssembly.Instance != null)
          return ScriptAssembly.Instance;
        if (ScriptAssembly.Type != null)
        {
          // A type whose first object gave no usable instance gets one more construction; a null
          // result clears the script so the next call starts over.
          var instance = Activator.CreateInstance(ScriptAssembly.Type);
          if (instance == null)
          {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Script instance cannot be constructed.");
            ScriptAssembly = null;
            return null;
          }
          ScriptAssembly.Instance = (IGH_ScriptInstance)instance;
          return ScriptAssembly.Instance;
        }
        // Neither a type nor an instance: drop the entry and fall through to compiling.
        ScriptAssembly = null;
      }

      if (ScriptSource == null)
      {
        ScriptAssembly = null;
        return null;
      }
      // An empty source is reported as a warning here and never reaches the compiler.
      if (ScriptSource.IsEmpty)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No code supplied");
        ScriptAssembly = null;
        return null;
      }

      // Null means the compile failed or was skipped; any messages are in CompilerErrors, which
      // SolveInstance reports on iteration 0.
      Type created = CreateScriptType(ScriptSource);
      if (created == null) return null;

      ScriptAssembly = new CompiledScript(created);
      if (ScriptAssembly.Instance == null)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Script instance is a null reference");
        ScriptAssembly = null;
        return null;
      }
      return ScriptAssembly.Instance;
    }
    /// <summary>
    /// Resolves a source to its Script_Instance type: first the success cache, then the failure
    /// cache, then a fresh compile whose outcome is stored under the same hash. CompilerErrors is
    /// cleared first, so it holds only this call's messages.
    /// </summary>
    private Type CreateScriptType(ScriptSource source)
    {
      CompilerErrors.Clear();
      if (source == null) return null;
      // Whitespace-only code in both parts skips compiling and leaves no messages at all.
      if (string.IsNullOrWhiteSpace(source.ScriptCode) && string.IsNullOrWhiteSpace(source.AdditionalCode))
        return null;

      Guid hash = ComputeScriptHash(source);
      if (cachedAssemblies.ContainsKey(hash))
        return cachedAssemblies[hash];

      // A known failure refills CompilerErrors from the copy saved when it first failed, without
      // compiling again.
      if (cachedFailures.ContainsKey(hash))
      {
        List<string> cachedMessages = cachedFailures[hash];
        if (cachedMessages != null)
          CompilerErrors.AddRange(cachedMessages);
        return null;
      }

      // Every reference path goes to AssemblyResolver.AddSearchFile before compiling, whether or
      // not the file exists; ScriptAssemblyCompilerParameters skips missing files on its own.
      if (source.References != null)
      {
        foreach (string reference in source.References)
          AssemblyResolver.AddSearchFile(reference);
      }

      // The subclass builds the full text and the tags are removed afterwards, so no marker
      // reaches the compiler.
      string textSource = CreateSourceForCompile(source);
      textSource = ClearTemplateTags(textSource);

      CompilerResults results = CompileSource(textSource);
      foreach (CompilerError error in results.Errors)
      {
        if (!IgnoreWarning(error))
        {
          List<string> lines = GH_CodeBlocks.StringSplit(Environment.NewLine, error.ErrorText);
          string messageFormat = "Error ({0}): {1}";
          if (error.IsWarning)
            messageFormat = "Warning ({0}): {1}";

          // A line of 0 or less means the compiler gave no position, so no suffix is added.
          if (error.Line > 0)
            messageFormat += string.Format(" (line {0})", error.Line);

          foreach (string err in lines)
            CompilerErrors.Add(string.Format(messageFormat, error.ErrorNumber, err));
        }
      }

      // Warnings alone do not fail the compile; only HasErrors does. The failure cache stores a
      // copy, so clearing CompilerErrors on a later call leaves the cached list intact.
      if (results.Errors.HasErrors == true)
      {
        if (!cachedFailures.ContainsKey(hash))
          cachedFailures.Add(hash, new List<string>(CompilerErrors));
        return null;
      }

      Assembly assembly = results.CompiledAssembly;

      if (assembly == null)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Assembly was not properly compiled");
        return null;
      }

      // The generated source must declare Script_Instance outside any namespace, because GetType
      // with this plain name looks only for that full name. This failure and the missing-assembly
      // case above are not cached, so the next call compiles again.
      Type type = assembly.GetType("Script_Instance");
      if (type == null)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Custom type could not be found in assembly");
        return null;
      }
      // Guarded because SortedDictionary.Add throws on a duplicate key.
      if (!cachedAssemblies.ContainsKey(hash)) cachedAssemblies.Add(hash, type);
      return type;
    }

    /// <summary>
    /// Text shown in the editor; the RunScript and Additional tags in it let ShowScriptEditor split
    /// it into blocks.
    /// </summary>
    protected abstract string CreateSourceForEdit(ScriptSource code);
    /// <summary>
    /// Full text for the compiler; it may contain any of the tags, which ClearTemplateTags strips.
    /// </summary>
    protected abstract string CreateSourceForCompile(ScriptSource code);
    /// <summary>
    /// Builds compiler settings for subclasses to use in CompileSource: a DLL written to the temp
    /// folder with debug information, and warnings kept as warnings.
    /// </summary>
    protected CompilerParameters ScriptAssemblyCompilerParameters()
    {
      CompilerParameters p = new CompilerParameters();

      // A new GUID on every call gives each compile its own output file name.
      p.OutputAssembly = Path.GetTempPath() + Guid.NewGuid().ToString() + ".dll";
      p.GenerateExecutable = false;
      p.GenerateInMemory = false;
      // Debug information supplies the file line numbers that SolveInstance reads from exception
      // stack traces.
      p.IncludeDebugInformation = true;
      p.TreatWarningsAsErrors = false;
      p.WarningLevel = 4;
      if (HostUtils.RunningInMono)
      {
        p.CompilerOptions = "/nowarn:0414";
      }

      // All Eto/Rhino/GH refs
      IEnumerable<string> refs = Grasshopper.GUI.Script.GH_ScriptEditor.DefaultAssemblyLocations();
      // Wrap in ToList to avoid recursive enumeration bug in update to .net sdk.
      refs = refs.Distinct().ToList();
      foreach (var referencePath in refs)
        p.ReferencedAssemblies.Add(referencePath);

      if (ScriptSource != null && ScriptSource.References != null)
      {
        foreach (string reference in ScriptSource.References)
        {
          // A missing file is skipped silently; a file that exists but fails to load is traced and
          // left out of the references.
          if (!File.Exists(reference))
            continue;
          try
          {
            // The reference is added only if this trial load succeeds.
            System.Reflection.Assembly.LoadFile(reference);
            p.ReferencedAssemblies.Add(reference);
          }
          catch (Exception ex)
          {
            Grasshopper.Tracing.Assert(new Guid("{800AF1E3-DFA1-420a-BA06-A7E1A5CEF8F4}"), "Referenced Assembly failed to load: " + reference, ex);
          }
        }
      }

      return p;
    }
    protected abstract CompilerResults CompileSource(string source);

    /// <summary>
    /// Removes every tag; virtual so a subclass can strip extra markers too. The order of the
    /// replacements does not matter, since the tags are distinct strings of equal length and none
    /// contains another.
    /// </summary>
    protected virtual string ClearTemplateTags(string source)
    {
      source = source.Replace(Tag_CustomUsing, string.Empty);
      source = source.Replace(Tag_RunScriptStart, string.Empty);
      source = source.Replace(Tag_RunScriptEnd, string.Empty);
      source = source.Replace(Tag_RunScriptContent, string.Empty);
      source = source.Replace(Tag_RunScriptArguments, string.Empty);
      source = source.Replace(Tag_AdditionalStart, string.Empty);
      source = source.Replace(Tag_AdditionalEnd, string.Empty);
      source = source.Replace(Tag_AdditionalContent, string.Empty);
      source = source.Replace(Tag_InvokeScriptStart, string.Empty);
      source = source.Replace(Tag_InvokeScriptEnd, string.Empty);
      source = source.Replace(Tag_AssignInputs, string.Empty);
      source = source.Replace(Tag_AssignOutputs, string.Empty);
      source = source.Replace(Tag_DeclareOutputs, string.Empty);
      source = source.Replace(Tag_InvokeArguments, string.Empty);
      return source;
    }

    protected override void BeforeSolveInstance()
    {
      base.BeforeSolveInstance();
      IGH_ScriptInstance inst = GetScriptInstance();
      // BeforeRunScript runs once per solution, before the first SolveInstance iteration; a
      // pending compile usually happens in the GetScriptInstance call just above.
      if (inst != null) inst.BeforeRunScript();
    }
    protected override void AfterSolveInstance()
    {
      base.AfterSolveInstance();
      IGH_ScriptInstance inst = GetScriptInstance();
      if (inst != null) inst.AfterRunScript();
    }
    /// <summary>
    /// Runs once per iteration: it collects each input according to its access, casts it through
    /// the input's type hint, and passes the argument list to InvokeRunScript together with the
    /// active Rhino document and the iteration index.
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      if (HasOutParameter)
        DA.DisableGapLogic(0);

      IGH_ScriptInstance inst = GetScriptInstance();
      // Compiler messages are reported only on iteration 0, so they appear once per solution
      // rather than once per iteration.
      if (DA.Iteration == 0 && CompilerErrors.Count > 0)
      {
        foreach (string message in CompilerErrors)
        {
          // Sorting relies on the Error or Warning prefix written by CreateScriptType; every
          // message still goes to [out] when it exists.
          if (message.StartsWith("Error", StringComparison.OrdinalIgnoreCase))
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, message);
          if (message.StartsWith("Warning", StringComparison.OrdinalIgnoreCase))
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, message);
        }

        if (HasOutParameter)
          DA.SetDataList(0, CompilerErrors);
      }
      // After a failed compile the method stops here, once its messages have been shown.
      if (inst == null) return;

      // Arguments follow input order, one per item, list or tree input.
      List<object> parameters = new List<object>(Math.Max(0, Params.Input.Count - 1));
      for (int i = 0; i < Params.Input.Count; i++)
      {
        switch (Params.Input[i].Access)
        {
          case GH_ParamAccess.item:
            parameters.Add(GetItemFromParameter(DA, i));
            break;
          case GH_ParamAccess.list:
            parameters.Add(GetListFromParameter(DA, i));
            break;
          case GH_ParamAccess.tree:
            parameters.Add(GetTreeFromParameter(DA, i));
            break;
          default:
            break;
        }
      }


      try
      {
        inst.InvokeRunScript(this, Instances.ActiveRhinoDoc, DA.Iteration, parameters, DA);
      }
      catch (Exception ex)
      {
        // Runtime exceptions in the script are written to [out] when it exists; without it they
        // are reported as a runtime message only.
        if (!HasOutParameter)
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
        if (HasOutParameter)
        {
          var st = new System.Diagnostics.StackTrace(ex, true);
          if (st.FrameCount == 0)
          {
            DA.SetData(0, String.Format("error: {0} (no line number available, sorry)", ex.Message));
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
          }
          else
          {
            var frame = st.GetFrame(0);
            DA.SetData(0, String.Format("error: {0} (line: {1})", ex.Message, frame.GetFileLineNumber()));
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, String.Format("{0} (line: {1})", ex.Message, frame.GetFileLineNumber()));
          }
        }
      }
    }
    /// <summary>
    /// Item access: a goo left null by GetData becomes a null argument.
    /// </summary>
    private object GetItemFromParameter(IGH_DataAccess DA, int index)
    {
      IGH_Goo goo = null;
      DA.GetData(index, ref goo);
      return TypeCast(goo, index);
    }
    /// <summary>
    /// List access: every element is cast with the same type hint, read once for the whole list.
    /// </summary>
    private object GetListFromParameter(IGH_DataAccess DA, int index)
    {
      List<IGH_Goo> list = new List<IGH_Goo>();
      DA.GetDataList(index, list);

      // Inputs are Param_ScriptVariable, as CreateParameter creates them.
      IGH_TypeHint hint = ((Param_ScriptVariable)Params.Input[index]).TypeHint;
      List<object> cast = new List<object>();
      for (int i = 0; i < list.Count; i++)
        cast.Add(TypeCast(list[i], hint));

      return cast;
    }
    /// <summary>
    /// Tree access: the tree is rebuilt branch by branch under the same paths, so branches {0;0}
    /// and {0;1} reach the script as those two paths holding cast items.
    /// </summary>
    private object GetTreeFromParameter(IGH_DataAccess DA, int index)
    {
      GH_Structure<IGH_Goo> tree;
      DA.GetDataTree(index, out tree);

      IGH_TypeHint hint = ((Param_ScriptVariable)Params.Input[index]).TypeHint;
      DataTree<object> cast = new DataTree<object>();
      for (int p = 0; p < tree.PathCount; p++)
      {
        GH_Path path = tree.get_Path(p);
        List<IGH_Goo> list = tree.Branches[p];
        List<object> cData = new List<object>();
        for (int i = 0; i < list.Count; i++)
          cData.Add(TypeCast(list[i], hint));
        cast.AddRange(cData, path);
      }

      return cast;
    }
    private object TypeCast(IGH_Goo data, int index)
    {
      Param_ScriptVariable parameter = (Param_ScriptVariable)Params.Input[index];
      return TypeCast(data, parameter.TypeHint);
    }
    /// <summary>
    /// With no hint, the goo's ScriptVariable value is passed as it is; with a hint, whatever
    /// hint.Cast writes to its out argument is returned, and its return value is not consulted.
    /// </summary>
    private object TypeCast(IGH_Goo data, IGH_TypeHint hint)
    {
      if (data == null) return null;
      if (hint == null) return data.ScriptVariable();

      object value = data.ScriptVariable();
      object cast = null;
      hint.Cast(value, out cast);
      return cast;
    }

    protected override Bitmap Icon
    {
      get { return null; }
    }
    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.secondary; }
    }
    public override string InstanceDescription
    {
      get
      {
        // An empty component shows how to add code instead of the normal description.
        if (ScriptSource == null || ScriptSource.IsEmpty)
          return "No script code. Double click the component to add script source.";

        return base.InstanceDescription;
      }
    }
    protected virtual List<IGH_TypeHint> AvailableTypeHints
    {
      // Empty here; subclasses supply the type hints offered on each input.
      get { return new List<IGH_TypeHint>(); }
    }

    protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
    {
      ToolStripMenuItem item = GH_DocumentObject.Menu_AppendItem(menu, "Edit Source…", Menu_EditClicked);
      item.Font = GH_FontServer.NewFont(item.Font, FontStyle.Bold);
      bool enableSourceMenu = false;
      // Export Source is enabled only when ScriptCode is non-empty.
      if (ScriptSource != null && !string.IsNullOrEmpty(ScriptSource.ScriptCode))
        enableSourceMenu = true;

      if (HasOutParameter)
        GH_DocumentObject.Menu_AppendItem(menu, "Remove out", Menu_ReinstateOutClicked).ToolTipText = "Hide the [out] parameter";
      else
        GH_DocumentObject.Menu_AppendItem(menu, "Reinstate out", Menu_ReinstateOutClicked).ToolTipText = "Display the [out] parameter again";

      GH_DocumentObject.Menu_AppendItem(menu, "Export Source…", Menu_SourceCodeClicked, enableSourceMenu);
      GH_DocumentObject.Menu_AppendItem(menu, "Manage Assemblies…", Menu_RefAssembliesClicked);

      GH_DocumentObject.Menu_AppendSeparator(menu);
      ToolStripMenuItem item_tooltip_text = GH_DocumentObject.Menu_AppendItem(menu, "Tooltip Text");
      ToolStripMenuItem item_tooltip_desc = GH_DocumentObject.Menu_AppendItem(menu, "Tooltip Description");
      // Pressing Return in these text boxes commits the text through the KeyDown handlers below.
      GH_DocumentObject.Menu_AppendTextItem(item_tooltip_text.DropDown, TooltipText, Menu_TooltipTextKeyDown, null, true, 200, true);
      GH_DocumentObject.Menu_AppendTextItem(item_tooltip_desc.DropDown, TooltipDesc, Menu_TooltipDescKeyDown, null, true, 300, true);

      GH_DocumentObject.Menu_AppendSeparator(menu);
      // The count covers both static caches, so it includes results from every script component,
      // and the item is disabled at zero.
      int cachecount = cachedAssemblies.Count + cachedFailures.Count;
      GH_DocumentObject.Menu_AppendItem(menu, string.Format("Destroy Caches ({0})", cachecount), Menu_DestroyAssemblyCaches, cachecount > 0).ToolTipText = "Erase all cached compiler results. Ideally you should never have to do this.";
      GH_DocumentObject.Menu_AppendSeparator(menu);
    }

    /// <summary>
    /// Only Return commits, and unchanged text records no undo step.
    /// </summary>
    private void Menu_TooltipTextKeyDown(GH_MenuTextBox sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Return)
      {
        if (TooltipText == sender.Text) return;
        RecordUndoEvent("Tooltip Text");
        TooltipText = sender.Text;
      }
    }
    private void Menu_TooltipDescKeyDown(GH_MenuTextBox sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Return)
      {
        if (TooltipDesc == sender.Text) return;
        RecordUndoEvent("Tooltip Description");
        TooltipDesc = sender.Text;
      }
    }

    /// <summary>
    /// Removes output 0 when it is [out]; otherwise it inserts a new list-access string output
    /// named out at index 0, which moves every script output one place down. Either way the hash
    /// input changes, so the next solve looks up a different cache entry.
    /// </summary>
    private void Menu_ReinstateOutClicked(object sender, EventArgs e)
    {
      if (HasOutParameter)
      {
        RecordUndoEvent("Remove out");
        Params.UnregisterOutputParameter(Params.Output[0], true);
        ExpireSolution(true);
      }
      else
      {
        RecordUndoEvent("Reinstate out");
        Param_String param = new Param_String();
        param.Access = GH_ParamAccess.list;
        param.Name = "out";
        param.NickName = "out";
        param.Description = "Print, Reflect and Error streams";
        Params.RegisterOutputParam(param, 0);
        ExpireSolution(true);
      }
    }
    /// <summary>
    /// Clears the caches for every script component in the process; components keep their current
    /// ScriptAssembly, so each one recompiles only when next invalidated.
    /// </summary>
    private void Menu_DestroyAssemblyCaches(object sender, EventArgs e)
    {
      cachedAssemblies.Clear();
      cachedFailures.Clear();
    }
    /// <summary>
    /// Opens the assembly browser with this script's references and lists the references of other
    /// script components in the document as extras; accepting with changes replaces the reference
    /// list and forces a re-solve.
    /// </summary>
    private void Menu_RefAssembliesClicked(object sender, EventArgs e)
    {
      if (ScriptSource == null)
        ScriptSource = new ScriptSource();

      var manager = new Grasshopper.GUI.Script.GH_AssemblyBrowser();
      GH_WindowsFormUtil.CenterFormOnCursor(manager, true);

      GH_Document doc = OnPingDocument();
      if (doc != null)
      {
        // Keys are upper-cased, so paths that differ only in case count once; for example, Lib.dll
        // here and LIB.DLL on another component give a single entry.
        SortedDictionary<string, bool> known = new SortedDictionary<string, bool>();
        foreach (string name in ScriptSource.References)
          known.Add(name.ToUpperInvariant(), true);

        List<string> additional = new List<string>();
        foreach (IGH_DocumentObject obj in doc.Objects)
        {
          if (obj == this) continue;
          if (obj is Component_AbstractScript)
          {
            foreach (string name in ((Component_AbstractScript)obj).ScriptSource.References)
            {
              if (known.ContainsKey(name.ToUpperInvariant())) continue;
              known.Add(name.ToUpperInvariant(), false);
              additional.Add(name);
            }
          }
        }
        manager.AssignExtraAssemblies("Document", additional);
      }

      manager.AddAssemblies(ScriptSource.References);
      if (manager.ShowDialog(Instances.DocumentEditor) == DialogResult.OK)
      {
        if (manager.AssembliesChanged)
        {
          ScriptSource.References.Clear();
          ScriptSource.References.AddRange(manager.Assemblies);
          // Changed references alter the compiler settings, so the instance is dropped and the
          // solution expired.
          ScriptAssembly = null;
          ExpireSolution(true);
        }
      }

    }
    /// <summary>
    /// Writes the exact text the compiler would receive, with tags removed, to the chosen file; a
    /// write failure is only reported on the Rhino command line.
    /// </summary>
    private void Menu_SourceCodeClicked(object sender, EventArgs e)
    {
      if (ScriptSource == null) return;
      if (string.IsNullOrEmpty(ScriptSource.ScriptCode))
      {
        MessageBox.Show("no code available", "Source code error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        return;
      }

      SaveFileDialog dialog = new SaveFileDialog();
      dialog.Title = SourceCodeDialogTitle;
      dialog.Filter = SourceCodeFileFilter;
      if (dialog.ShowDialog(Instances.DocumentEditor) == DialogResult.OK)
      {
        try
        {
          var txt = CreateSourceForCompile(ScriptSource);
          txt = ClearTemplateTags(txt);
          StreamWriter writer = new StreamWriter(dialog.FileName);
          writer.Write(txt);
          writer.Close();

          RhinoApp.WriteLine(SourceCodeProductName + " code written to: " + dialog.FileName);
        }
        catch
        {
          RhinoApp.WriteLine(SourceCodeProductName + " code could not be written...");
        }
      }
    }

    protected abstract string SourceCodeFileFilter { get; }
    protected abstract string SourceCodeDialogTitle { get; }
    protected abstract string SourceCodeProductName { get; }

    private void Menu_EditClicked(object sender, EventArgs e)
    {
      ShowScriptEditor();
    }

    /// <summary>
    /// Static, so the language cursor is attached only the first time any script component opens an
    /// editor in the session; later opens still reset the cursor.
    /// </summary>
    private static bool static_SetCursor_FirstTime = true;
    private void SetCursor(bool activate)
    {
      if (Instances.ActiveCanvas == null) return;
      if (!activate)
      {
        Instances.CursorServer.ResetCursor(Instances.ActiveCanvas);
        return;
      }
      if (!static_SetCursor_FirstTime) return;

      if (Language == GH_ScriptLanguage.VB)
        Instances.CursorServer.AttachCursor(Instances.ActiveCanvas, "GH_VB");
      else if (Language == GH_ScriptLanguage.CS)
        Instances.CursorServer.AttachCursor(Instances.ActiveCanvas, "GH_CS");
      static_SetCursor_FirstTime = false;
      RhinoApp.Wait();
    }
    /// <summary>
    /// Opens a non-modal editor: references that exist on disk are loaded for it, the edit text is
    /// split into blocks, and SourceCodeChanged is hooked so that each apply writes back into
    /// ScriptSource.
    /// </summary>
    public void ShowScriptEditor()
    {
      SetCursor(true);
      List<GH_CustomReference> references = new List<GH_CustomReference>();
      if (ScriptSource != null)
      {
        foreach (string reference in ScriptSource.References)
        {
          // A reference that fails to load is skipped silently, and the editor simply lacks it.
          try
          {
            if (string.IsNullOrEmpty(reference)) continue;
            if (!File.Exists(reference)) continue;

            GH_CustomReference cr = new GH_CustomReference();
            cr.Assembly = System.Reflection.Assembly.LoadFrom(reference);
            if (cr.Assembly == null) continue;

            references.Add(cr);
          }
          catch { }
        }
      }


      GH_ScriptEditor editor = new GH_ScriptEditor(Language, this, null, null, null);
      editor.AddButton(new GH_ShrinkEditorButton());
      editor.AddButton(new GH_FontPickButton());
      editor.AddButton(new GH_PreviewSnippetButton());
      editor.AddButton(new GH_BeforeAfterSolveInstanceSnippetButton());
      editor.AddButton(new RunScriptButton(this));
      editor.RegisterAssemblies(references);

      string[] lines = CreateSourceForEdit(ScriptSource).Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

      GH_CodeBlocks cb = new GH_CodeBlocks();
      bool userCode = true;
      // Tags toggle the flag passed to cb.Add. A line ending in a Start tag still takes the
      // current flag, then sets it false for the lines after it; a line ending in an End tag sets
      // it true and takes it. Tags are matched only at the end of the line, ignoring case and
      // trailing spaces, and are removed from it.
      for (int i = 0; i < lines.Length; i++)
      {
        string linn = lines[i].TrimEnd();
        if (linn.EndsWith(Tag_RunScriptStart, StringComparison.OrdinalIgnoreCase))
        {
          linn = linn.Replace(Tag_RunScriptStart, string.Empty);
          cb.Add(linn, userCode);
          userCode = false;
        }
        else if (linn.EndsWith(Tag_RunScriptEnd, StringComparison.OrdinalIgnoreCase))
        {
          linn = linn.Replace(Tag_RunScriptEnd, string.Empty);
          userCode = true;
          cb.Add(linn, userCode);
        }
        else if (linn.EndsWith(Tag_AdditionalStart, StringComparison.OrdinalIgnoreCase))
        {
          linn = linn.Replace(Tag_AdditionalStart, string.Empty);
          cb.Add(linn, userCode);
          userCode = false;
        }
        else if (linn.EndsWith(Tag_AdditionalEnd, StringComparison.OrdinalIgnoreCase))
        {
          linn = linn.Replace(Tag_AdditionalEnd, string.Empty);
          userCode = true;
          cb.Add(linn, userCode);
        }
        else
        {
          cb.Add(linn, userCode);
        }
      }
      // Merging joins runs of lines with the same flag; SourceCodeChanged then reads the blocks by
      // index, taking mutable block 0 as ScriptCode and mutable block 1 as AdditionalCode.
      cb.MergeConsecutiveBlocks();

      editor.SetSourceCode(cb);
      // A position is restored only when both coordinates are above zero, matching the unset value
      // of (-1, -1).
      if (m_editorPosition.X > 0 && m_editorPosition.Y > 0)
        editor.SetCurrentPosition(m_editorPosition);
      GH_EtoUtil.CenterFormOnCursor(editor, true);
      // Both handlers are removed again in SourceCodeEditorClosed, so a closed editor no longer
      // calls back into this component.
      editor.SourceCodeChanged += SourceCodeChanged;
      editor.UnLoad += SourceCodeEditorClosed;


      SetCursor(false);
      editor.Owner = Instances.EtoDocumentEditor;
      editor.Show();
    }

    private void SourceCodeEditorClosed(object sender, EventArgs e)
    {
      GH_ScriptEditor editor = sender as GH_ScriptEditor;
      if (editor == null) return;
      editor.SourceCodeChanged -= SourceCodeChanged;
      editor.UnLoad -= SourceCodeEditorClosed;
    }

    /// <summary>
    /// Called by the editor and by the Run Script button. It rebuilds ScriptCode and AdditionalCode
    /// from the first two mutable blocks joined with newlines; if either differs it records an undo
    /// step, autosaves and forces a recompile. Unchanged text returns early, so pressing Run twice
    /// in a row does not re-solve.
    /// </summary>
    public void SourceCodeChanged(GH_ScriptEditor sender)
    {
      m_editorPosition = sender.CurrentPosition;
      var cb = sender.GetSourceCode();
      var preCode = cb.GetMutableCodeBlock(0);
      var postCode = cb.GetMutableCodeBlock(1);

      string script = String.Empty;
      if (preCode != null)
        script = string.Join(Environment.NewLine, preCode);

      string additional = string.Empty;
      if (postCode != null)
        additional = string.Join(Environment.NewLine, postCode);

      if (ScriptSource == null)
        ScriptSource = new ScriptSource();

      Application.DoEvents();
      // The comparison is ordinal, so even a whitespace or case change counts as an edit.
      if (ScriptSource.ScriptCode.Equals(script, StringComparison.Ordinal) && ScriptSource.AdditionalCode.Equals(additional, StringComparison.Ordinal))
        return;
      RecordUndoEvent("Code change");
      ScriptSource.ScriptCode = script;
      ScriptSource.AdditionalCode = additional;
      TriggerAutoSave(GH_AutoSaveTrigger.object_generic);

      ScriptAssembly = null;
      ExpireSolution(true);
    }

    private string m_tooltipText = string.Empty;
    public string TooltipText
    {
      get { return m_tooltipText; }
      set { m_tooltipText = value; }
    }

    private string m_tooltipDesc = string.Empty;
    public string TooltipDesc
    {
      get { return m_tooltipDesc; }
      set { m_tooltipDesc = value; }
    }

    public override BoundingBox ClippingBox
    {
      get
      {
        // The script's own box is merged in only when a live instance exists and reports a valid
        // box.
        BoundingBox bbox = base.ClippingBox;

        if (ScriptAssembly != null && ScriptAssembly.Instance != null)
        {
          BoundingBox cbox = ScriptAssembly.Instance.ClippingBox;
          if (cbox.IsValid)
            bbox.Union(cbox);
        }

        return bbox;
      }
    }
    public override void DrawViewportMeshes(IGH_PreviewArgs args)
    {
      // Script drawing follows the component's own drawing and is skipped while no instance
      // exists, for example after an edit and before the next solve.
      base.DrawViewportMeshes(args);

      if (ScriptAssembly != null && ScriptAssembly.Instance != null)
        ScriptAssembly.Instance.DrawViewportMeshes(args);
    }
    public override void DrawViewportWires(IGH_PreviewArgs args)
    {
      base.DrawViewportWires(args);

      if (ScriptAssembly != null && ScriptAssembly.Instance != null)
        ScriptAssembly.Instance.DrawViewportWires(args);
    }

    //Variable parameters
    internal bool HasOutParameter
    {
      // [out] is recognized only by output 0 being a Param_String; its name and nickname are not
      // checked.
      get
      {
        if (Params.Output.Count == 0)
          return false;
        if (Params.Output[0] is Param_String)
          return true;
        return false;
      }
    }
    internal int FirstOutputIndex
    {
      // Index of the first script output: 1 with [out], 0 without; every loop over script outputs
      // starts here.
      get { return HasOutParameter ? 1 : 0; }
    }
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      // The default inputs are created through CreateParameter, so both are Param_ScriptVariable;
      // their nicknames are set after creation.
      IGH_Param first = CreateParameter(GH_ParameterSide.Input, 0);
      IGH_Param second = CreateParameter(GH_ParameterSide.Input, 1);
      first.NickName = "x";
      second.NickName = "y";

      pManager.AddParameter(first);
      pManager.AddParameter(second);
    }
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      // Default outputs are [out] at index 0 followed by one script output; maintenance then names
      // and describes them.
      pManager.AddTextParameter("out", "out", "Print, Reflect and Error streams", GH_ParamAccess.list);
      IGH_Param first = CreateParameter(GH_ParameterSide.Output, 1);
      pManager.AddParameter(first);
      VariableParameterMaintenance();
    }

    public bool CanInsertParameter(GH_ParameterSide side, int index)
    {
      //Don't insert infront of the [out] parameter.
      if (side == GH_ParameterSide.Output && HasOutParameter && index == 0)
        return false;

      return true;
    }
    public bool CanRemoveParameter(GH_ParameterSide side, int index)
    {
      // Any parameter may be removed, [out] included; HasOutParameter then becomes false.
      return true;
    }
    public IGH_Param CreateParameter(GH_ParameterSide side, int index)
    {
      // Every new parameter drops the compiled instance, since the parameter list feeds the script
      // hash.
      ScriptAssembly = null;

      switch (side)
      {
        case GH_ParameterSide.Input:
          Param_ScriptVariable iPar = new Param_ScriptVariable();
          iPar.NickName = GH_ComponentParamServer.InventUniqueNickname("xyzuvw", Params.Input);
          return iPar;

        case GH_ParameterSide.Output:
          Param_GenericObject oPar = new Param_GenericObject();
          oPar.NickName = GH_ComponentParamServer.InventUniqueNickname("ABCDEF", Params.Output);
          return oPar;
      }
      return null;
    }
    public bool DestroyParameter(GH_ParameterSide side, int index)
    {
      ScriptAssembly = null;
      return true;
    }
    /// <summary>
    /// Names each parameter after its nickname and resets its description; inputs also get tree
    /// access, optional status, visible hints and the hint list, so renaming a nickname renames the
    /// parameter too.
    /// </summary>
    public void VariableParameterMaintenance()
    {

      for (int i = 0; i < Params.Input.Count; i++)
      {
        var Param = Params.Input[i];
        Param.Name = Param.NickName;
        Param.Description = string.Format("Script Variable {0}", Param.NickName);


        Param_ScriptVariable variable = Param as Param_ScriptVariable;
        if (variable != null)
        {
          variable.AllowTreeAccess = true;
          variable.Optional = true;
          variable.ShowHints = true;
          variable.Hints = AvailableTypeHints;
        }
      }
      // Starts past [out], so its name and description stay as registered.
      for (int i = FirstOutputIndex; i < Params.Output.Count; i++)
      {
        var Param = Params.Output[i];
        Param.Name = Param.NickName;
        Param.Description = string.Format("Output parameter {0}", Param.NickName);
      }


      ScriptAssembly = null;
    }

    /// <summary>
    /// Stores the source, any non-empty tooltip overrides, whether [out] exists and a set editor
    /// position, then the base component data.
    /// </summary>
    public override bool Write(GH_IO.Serialization.GH_IWriter writer)
    {
      if (ScriptSource != null)
        ScriptSource.Write(writer);
      if (!string.IsNullOrEmpty(TooltipText))
        writer.SetString("TooltipTextOverride", TooltipText);
      if (!string.IsNullOrEmpty(TooltipDesc))
        writer.SetString("TooltipDescriptionOverride", TooltipDesc);
      writer.SetBoolean("OutParameter", HasOutParameter);
      if (m_editorPosition.X > 0 && m_editorPosition.Y > 0)
        writer.SetDrawingPoint("EditorPosition", m_editorPosition);

      return base.Write(writer);
    }
    /// <summary>
    /// Rebuilds state from a file. [out] is added or removed to match the stored flag before
    /// base.Read restores the parameters; a missing OutParameter entry keeps the current layout,
    /// because previousHasOut starts as the current value.
    /// </summary>
    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
      ScriptSource = new ScriptSource();
      ScriptSource.Read(reader);
      if (string.IsNullOrEmpty(ScriptSource.ScriptCode))
        ScriptSource.ScriptCode = string.Empty;

      m_editorPosition = new System.Drawing.Point(-1, -1);
      if (reader.ItemExists("EditorPosition"))
        m_editorPosition = reader.GetDrawingPoint("EditorPosition");

      bool previousHasOut = HasOutParameter;
      reader.TryGetBoolean("OutParameter", ref previousHasOut);
      if (previousHasOut != HasOutParameter)
      {
        if (previousHasOut)
        {
          Param_String param = new Param_String();
          param.Access = GH_ParamAccess.item;
          param.NickName = "out";
          param.Name = "out";
          param.Description = "Print, Reflect and Error streams";
          Params.RegisterOutputParam(param, 0);
        }
        else
        {
          Params.UnregisterOutputParameter(Params.Output[0], true);
        }
      }



      // Compiler state from the previous script is dropped, so the loaded code is looked up in the
      // cache or compiled on the next solve.
      CompilerErrors.Clear();
      ScriptAssembly = null;

      // The overrides are reset first, so a file without them does not keep the values from before
      // the load.
      TooltipText = string.Empty;
      TooltipDesc = string.Empty;
      reader.TryGetString("TooltipTextOverride", ref m_tooltipText);
      reader.TryGetString("TooltipDescriptionOverride", ref m_tooltipDesc);

      return base.Read(reader);
    }


    /// <summary>
    /// Editor toolbar button that pushes the editor's current text into the owning component
    /// through SourceCodeChanged, leaving the editor open.
    /// </summary>
    private class RunScriptButton : GH_ScriptEditorButton
    {
      private Component_AbstractScript m_owner;
      private Bitmap m_icon;
      public RunScriptButton(Component_AbstractScript owner)
      {
        m_owner = owner;
      }
      /// <summary>
      /// Once the editor window is destroyed, the owner reference is dropped and the icon disposed,
      /// so a later click reaches no component.
      /// </summary>
      public override void FormHandleDestroyed(GH_ScriptEditor window)
      {
        base.FormHandleDestroyed(window);
        m_owner = null;
        if (m_icon != null)
        {
          m_icon.Dispose();
          m_icon = null;
        }
      }

      public override Bitmap Icon
      {
        get
        {
          // The icon is fetched on first request and reused until the window is destroyed.
          if (m_icon == null)
            m_icon = Resources.RunScriptButton_24x24;
          return m_icon;
        }
      }
      public override bool HighlightOnHover
      {
        get { return true; }
      }

      public override void PopulateTooltip(object sender, GH_TooltipDisplayEventArgs e)
      {
        e.Icon = Icon;
        RhinoApp.WriteLine("hit???");
        e.Title = "Run Script";
        e.Text = "Run the current script without closing the editor";
      }

      public override void RespondToMouseDown(GH_ScriptEditor window, MouseEventArgs e)
      {
        // The editor caches its script first, then the owner applies it; with no owner left, only
        // the caching happens.
        window.CacheCurrentScript();
        if (m_owner != null)
          m_owner.SourceCodeChanged(window);
      }
    }
  }
}
