/*
 * Compiles user-written script source into an assembly and runs it once per Grasshopper solution
 * iteration, as the shared base for script components. A subclass supplies CreateSource and
 * CompileSource; CreateType turns the ScriptSource into a loaded Script_Instance type, and
 * EnsureScriptAssembly creates and caches one instance of it. SolveInstance reads every input as
 * an item, list or tree, casts the values through each parameter's type hint, and passes them to
 * InvokeRunScript. The m_assembly_expired flag is the shared state: parameter edits, reference
 * changes, source edits and reads set it, and a recompile happens only while it is set. Inputs and
 * outputs are variable through IGH_VarParamComponent, except output 0, which stays a fixed text
 * stream for messages.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.CodeDom.Compiler;
using System.Security.Permissions;
using System.Collections.Generic;
using Microsoft.VisualBasic;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;

using System.Runtime.InteropServices;
using GH_IO.Serialization;

using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.Script;
using GUI.Script.Cs;
using GH_ScriptEditor = GUI.Script.Cs.GH_ScriptEditor;
using GH_CodeBlocks = GUI.Script.Cs.GH_CodeBlocks;
using GH_ScriptLanguage = GUI.Script.Cs.GH_ScriptLanguage;
using GH_CustomReference = GUI.Script.Cs.GH_CustomReference;

using Rhino.Runtime;

namespace ScriptComponents
{
  public abstract class Component_GenericScript_OBSOLETE : GH_Component, IGH_VarParamComponent
  {
    #region internal obsolete variable definitions
    /// <summary>
    /// Holds the script code, the additional code and the reference paths; compiling, editing,
    /// exporting and serialization all read from this one object.
    /// </summary>
    internal ScriptSource m_script;
    /// <summary>
    /// Type loaded by the last successful compile; it is null when there is no code or the compile
    /// failed.
    /// </summary>
    internal Type m_assembly_type;
    /// <summary>
    /// Cached instance of m_assembly_type, reused across iterations and solutions until CreateType
    /// clears it for a recompile.
    /// </summary>
    internal IGH_ScriptInstance m_assembly_instance;
    /// <summary>
    /// Starts true so the first solution compiles. CreateType clears it before compiling, so a
    /// failed compile is not retried on every solution, only after something sets it again.
    /// </summary>
    internal bool m_assembly_expired = true;
    #endregion

    #region Cs .Net interface methods
    /// <summary>
    /// Template placed in new components. Code equal to it counts as no code in
    /// EnsureScriptAssembly, InstanceDescription and the Export menu item.
    /// </summary>
    protected abstract string DefaultCode { get; }
    /// <summary>
    /// Compiles the complete text built by CreateSource. CreateType reads the errors and the
    /// compiled assembly from the returned results.
    /// </summary>
    protected abstract CompilerResults CompileSource(string source);
    /// <summary>
    /// Wraps the script into a complete source file. The result carries marker strings:
    /// RemoveTemplateTags strips them before compiling or export, and DisplaySourceEditor uses them
    /// to split the editor into regions.
    /// </summary>
    protected abstract string CreateSource(ScriptSource code);
    protected abstract string SourceCodeFileFilter { get; }
    protected abstract string SourceCodeDialogTitle { get; }
    protected abstract string SourceCodeProductName { get; }   //User friendly name of script language
    #endregion

    #region Constructor

    static Component_GenericScript_OBSOLETE() // Fix Mono related 'dynamic|var' problems.
    {
      MonoHelpers.FixupCodeProviders();
    }

    /// <summary>
    /// A fresh component starts with DefaultCode and empty additional code, so it warns "No code
    /// supplied" until the code is edited.
    /// </summary>
    protected Component_GenericScript_OBSOLETE(string sName, string sAbbreviation, string sDescription)
      : base(sName, sAbbreviation, sDescription, "Maths", "Script")
    {
      this.m_script = new ScriptSource();
      this.m_script.ScriptCode = DefaultCode;
      this.m_script.AdditionalCode = string.Empty;
    }

    public override void CreateAttributes()
    {
      m_attributes = new GenericScriptAttributes(this);
    }

    #endregion

    #region Solution
    /// <summary>
    /// Brings m_assembly_instance up to date before each solve. On every failure path it ends up
    /// null, and SolveInstance checks for that before running anything.
    /// </summary>
    private void EnsureScriptAssembly()
    {
      // Equals is called before the empty check, so ScriptCode must not be null here. The
      // constructor and Read keep it non-null.
      if (m_script.ScriptCode.Equals(DefaultCode) || string.IsNullOrEmpty(m_script.ScriptCode))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No code supplied");
        // Keeping the flag set means the first real code entered later is compiled straight away.
        m_assembly_expired = true;
        m_assembly_type = null;
        m_assembly_instance = null;
        return;
      }

      // CreateType returns at once when nothing has expired, so later iterations of the same
      // solution reuse the compiled type.
      if (!CreateType(m_script))
        return;

      // CreateType returns true with a null type when both code parts are empty, so this leaves
      // nothing to run.
      if (m_assembly_type == null)
      {
        m_assembly_instance = null;
        return;
      }

      if (m_assembly_instance == null)
      {
        // The instance is created once and then cached, so fields of the script class keep their
        // values between iterations and solutions until the next recompile.
        object instance = Activator.CreateInstance(m_assembly_type);
        if (instance == null)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Script instance is a null reference");
          return;
        }
        // This cast throws InvalidCastException if the compiled class does not implement
        // IGH_ScriptInstance.
        m_assembly_instance = (IGH_ScriptInstance)instance;
      }
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      DA.DisableGapLogic(0);
      EnsureScriptAssembly();
      if (m_assembly_instance == null)
        return;

      // Adds one entry per input, in parameter order, so the script receives its arguments by
      // position.
      var inputs = new List<object>(Params.Input.Count);
      for (int i = 0; i < Params.Input.Count; i++)
      {
        switch (Params.Input[i].Access)
        {
          case GH_ParamAccess.item:
            inputs.Add(GetItemFromParameter(DA, i));
            break;
          case GH_ParamAccess.list:
            inputs.Add(GetListFromParameter(DA, i));
            break;
          case GH_ParamAccess.tree:
            inputs.Add(GetTreeFromParameter(DA, i));
            break;
        }
      }

      try
      {
        // Passes DA as well as the inputs, so the script sets the output values itself.
        m_assembly_instance.InvokeRunScript(this, Instances.ActiveRhinoDoc, DA.Iteration, inputs, DA);
      }
      catch (Exception ex)
      {
        var trace = new System.Diagnostics.StackTrace(ex, true);
        if (trace.FrameCount == 0)
        {
          DA.SetData(0, string.Format("error: {0} (no line number, sorry)", ex.Message));
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
        }
        else
        {
          System.Diagnostics.StackFrame frame = trace.GetFrame(0);
          DA.SetData(0, string.Format("error: {0} (line: {1})", ex.Message, frame.GetFileLineNumber()));
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, string.Format("{0} (line: {1})", ex.Message, frame.GetFileLineNumber()));
        }
      }
    }

    /// <summary>
    /// Casts the input to Param_ScriptVariable; every input built by ConstructVariable is of that
    /// type.
    /// </summary>
    private object TypeCast(IGH_Goo data, int index)
    {
      var param = (Param_ScriptVariable)Params.Input[index];
      return TypeCast(data, param.TypeHint);
    }

    /// <summary>
    /// A null goo stays null. Without a hint the raw ScriptVariable value is returned. With a hint,
    /// the boolean from Cast is not checked, and the value is whatever Cast writes to result.
    /// </summary>
    private object TypeCast(IGH_Goo data, IGH_TypeHint hint)
    {
      if (data == null)
        return null;
      if (hint == null)
        return data.ScriptVariable();

      object value = data.ScriptVariable();
      object result = null;
      hint.Cast(value, out result);
      return result;
    }

    private object GetItemFromParameter(IGH_DataAccess DA, int index)
    {
      IGH_Goo data = null;
      // data starts as null, so TypeCast returns null when no item is assigned to it.
      DA.GetData<IGH_Goo>(index, ref data);
      return TypeCast(data, index);
    }

    private object GetListFromParameter(IGH_DataAccess DA, int index)
    {
      var data = new List<IGH_Goo>();
      // The hint is read once for the whole list and applied to each item. A null item becomes a
      // null entry, so the list keeps its length.
      DA.GetDataList<IGH_Goo>(index, data);
      IGH_TypeHint hint = ((Param_ScriptVariable)Params.Input[index]).TypeHint;
      var list = new List<object>();
      for (int i = 0; i < data.Count; i++)
        list.Add(TypeCast(data[i], hint));
      return list;
    }

    private object GetTreeFromParameter(IGH_DataAccess DA, int index)
    {
      var data = new GH_Structure<IGH_Goo>();
      // The out parameter replaces the structure created just above.
      DA.GetDataTree<IGH_Goo>(index, out data);
      IGH_TypeHint hint = ((Param_ScriptVariable)Params.Input[index]).TypeHint;
      var tree = new DataTree<object>();
      // Each branch keeps its path: branches {0;0} and {0;1} come out under the same paths,
      // holding the cast items in the same order.
      for (int i = 0; i < data.PathCount; i++)
      {
        GH_Path path = data.get_Path(i);
        List<IGH_Goo> branch = data.Branches[i];
        var items = new List<object>();
        for (int j = 0; j < branch.Count; j++)
          items.Add(TypeCast(branch[j], hint));
        tree.AddRange(items, path);
      }
      return tree;
    }
    #endregion

    #region Variable parameters
    /// <summary>
    /// Returns an empty list unless a subclass overrides it. FixInputParameter assigns it to every
    /// input.
    /// </summary>
    protected virtual List<IGH_TypeHint> AvailableTypeHints
    {
      get { return new List<IGH_TypeHint>(); }
    }

    /// <summary>
    /// A nickname change, an accepted nickname or a custom "hint_changed" event only sets the flag;
    /// the next solution does the recompile.
    /// </summary>
    private void ParamChanged(IGH_DocumentObject sender, GH_ObjectChangedEventArgs e)
    {
      if (e.Type == GH_ObjectEventType.NickNameAccepted)
        m_assembly_expired = true;
      if (e.Type == GH_ObjectEventType.Custom && e.CustomType == "hint_changed")
        m_assembly_expired = true;
      if (e.Type == GH_ObjectEventType.NickName)
        m_assembly_expired = true;
    }

    /// <summary>
    /// New components start with two inputs, x and y.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      IGH_Param x = ConstructVariable(GH_VarParamSide.Input, "x");
      IGH_Param y = ConstructVariable(GH_VarParamSide.Input, "y");
      pManager.AddParameter(x);
      pManager.AddParameter(y);
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      // Output 0 is the message stream: CreateType writes compile messages to it and SolveInstance
      // writes runtime errors to it. IsVariableParam keeps it from being removed.
      pManager.AddTextParameter("Output", "out", "Print, Reflect and Error streams", GH_ParamAccess.item);
      IGH_Param a = ConstructVariable(GH_VarParamSide.Output, "A");
      pManager.AddParameter(a);
    }

    public bool IsInputVariable
    {
      get { return true; }
    }

    public bool IsOutputVariable
    {
      get { return true; }
    }

    /// <summary>
    /// Only output 0 is fixed; every input and every other output can be added or removed.
    /// </summary>
    public bool IsVariableParam(GH_VarParamEventArgs e)
    {
      if (e.Side == GH_VarParamSide.Output && e.Index == 0)
        return false;
      return true;
    }

    /// <summary>
    /// Name and description come from the nickname, so nickname "x" gives "Variable x". Marking the
    /// input Optional lets a missing input reach the script as null.
    /// </summary>
    private void FixInputParameter(Param_ScriptVariable nparam)
    {
      nparam.Name = string.Format("Variable {0}", nparam.NickName);
      nparam.Description = string.Format("Script Variable {0}", nparam.NickName);
      nparam.AllowTreeAccess = true;
      nparam.Optional = true;
      nparam.ShowHints = true;
      nparam.Hints = AvailableTypeHints;
    }

    /// <summary>
    /// Nickname "A" gives the name "Result A".
    /// </summary>
    private void FixOutputParameter(IGH_Param nparam)
    {
      nparam.Name = string.Format("Result {0}", nparam.NickName);
      nparam.Description = string.Format("Output parameter {0}", nparam.NickName);
    }

    /// <summary>
    /// This overload sets no nickname, so the names come from whatever nickname the new parameter
    /// has at this point. ParametersModified rebuilds them afterwards.
    /// </summary>
    public IGH_Param ConstructVariable(GH_VarParamEventArgs e)
    {
      if (e.Side == GH_VarParamSide.Input)
      {
        var input = new Param_ScriptVariable();
        // Subscribing lets renames and hint changes flag the assembly as expired.
        input.ObjectChanged += ParamChanged;
        FixInputParameter(input);
        return input;
      }
      if (e.Side == GH_VarParamSide.Output)
      {
        var output = new Param_GenericObject();
        output.ObjectChanged += ParamChanged;
        FixOutputParameter(output);
        return output;
      }
      return null;
    }

    /// <summary>
    /// Used by RegisterInputParams and RegisterOutputParams, which pass explicit nicknames.
    /// </summary>
    public IGH_Param ConstructVariable(GH_VarParamSide side, string param_nickname)
    {
      if (side == GH_VarParamSide.Input)
      {
        var input = new Param_ScriptVariable();
        input.ObjectChanged += ParamChanged;
        input.NickName = param_nickname;
        FixInputParameter(input);
        return input;
      }
      if (side == GH_VarParamSide.Output)
      {
        var output = new Param_GenericObject();
        output.ObjectChanged += ParamChanged;
        output.NickName = param_nickname;
        FixOutputParameter(output);
        return output;
      }
      return null;
    }

    /// <summary>
    /// New inputs are named from the pool "xyzuvw" and new outputs from "ABCDEF", each with a stack
    /// depth of 4.
    /// </summary>
    public void ManagerConstructed(GH_VarParamSide side, GH_VariableParameterManager manager)
    {
      switch (side)
      {
        case GH_VarParamSide.Input:
          var inputPattern = new GH_StringPattern();
          inputPattern.StackDepth = 4;
          inputPattern.SetCharPool("xyzuvw");
          manager.NameConstructor = inputPattern;
          return;
        case GH_VarParamSide.Output:
          var outputPattern = new GH_StringPattern();
          outputPattern.StackDepth = 4;
          outputPattern.SetCharPool("ABCDEF");
          manager.NameConstructor = outputPattern;
          return;
      }
    }

    /// <summary>
    /// Runs after inputs or outputs are added, removed or renamed, and always flags a recompile.
    /// The foreach casts each input to Param_ScriptVariable.
    /// </summary>
    public void ParametersModified(GH_VarParamSide side)
    {
      switch (side)
      {
        case GH_VarParamSide.Input:
          foreach (Param_ScriptVariable param in Params.Input)
            FixInputParameter(param);
          break;
        case GH_VarParamSide.Output:
          // Starts at 1 so the "out" stream keeps its own name and description.
          for (int i = 1; i < Params.Output.Count; i++)
            FixOutputParameter(Params.Output[i]);
          break;
      }
      m_assembly_expired = true;
    }
    #endregion

    #region Compilation
    /// <summary>
    /// Compiles only while the flag is set. It clears output 0 and resets the flag before
    /// compiling, so the stored compile messages belong to this attempt.
    /// </summary>
    private bool CreateType(ScriptSource s_code)
    {
      if (!m_assembly_expired)
        return true;

      Params.Output[0].ClearData();
      m_assembly_type = null;
      m_assembly_instance = null;
      m_assembly_expired = false;

      // Returns true with a null type, which EnsureScriptAssembly treats as nothing to run.
      if (string.IsNullOrEmpty(s_code.ScriptCode) && string.IsNullOrEmpty(s_code.AdditionalCode))
        return true;

      // Adds each reference path to the AssemblyResolver search list, so the references can be
      // found while the compiled script runs.
      if (m_script.References != null)
      {
        foreach (string reference in m_script.References)
          AssemblyResolver.AddSearchFile(reference);
      }

      string source = CreateSource(s_code);
      source = RemoveTemplateTags(source);
      CompilerResults results = CompileSource(source);

      // If the errors match the Plane axis casing patterns and the user agrees, the code is
      // rewritten and CreateType runs again with the flag set. Each retry that still reports such
      // errors asks again.
      if (results.Errors.Count > 0 && AttemptFixRhinoGeometryPlaneSDKBreak(results, s_code))
      {
        m_assembly_expired = true;
        return CreateType(s_code);
      }

      if (results.Errors.Count > 0)
      {
        // The index runs across all errors, so each message line gets its own slot in branch {0}:
        // two errors with one and two text lines fill indices 0, 1 and 2.
        int index = -1;
        foreach (CompilerError error in results.Errors)
        {
          // Messages that begin with "Assuming assembly reference" are skipped and are neither
          // shown nor stored.
          if (error.ErrorText.StartsWith("Assuming assembly reference", StringComparison.OrdinalIgnoreCase))
            continue;

          List<string> lines = GH_CodeBlocks.StringSplit("\r\n", error.ErrorText);
          GH_RuntimeMessageLevel level = GH_RuntimeMessageLevel.Error;
          string format = "Error: {0}";
          if (error.IsWarning)
          {
            level = GH_RuntimeMessageLevel.Warning;
            format = "Warning: {0}";
          }
          format += string.Format(" (line {0})", error.Line);

          foreach (string line in lines)
          {
            AddRuntimeMessage(level, string.Format(format, line));
            index++;
            Params.Output[0].AddVolatileData(new GH_Path(0), index, string.Format(format, line));
          }
        }
      }

      // Only real errors stop the build here; warnings have already been shown, and the compile
      // still counts as a success.
      if (results.Errors.HasErrors)
      {
        m_assembly_type = null;
        m_assembly_instance = null;
        return false;
      }

      Assembly assembly = results.CompiledAssembly;
      if (assembly == null)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Assembly could not be compiled");
        m_assembly_type = null;
        m_assembly_instance = null;
        return false;
      }

      // GetType takes the full type name, so the generated class has to be named Script_Instance
      // and sit in the global namespace.
      m_assembly_type = assembly.GetType("Script_Instance");
      if (m_assembly_type == null)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Custom type could not be found in assembly");
        m_assembly_type = null;
        m_assembly_instance = null;
        return false;
      }
      return true;
    }

    /// <summary>
    /// For subclasses' CompileSource. Each call picks a new temp file path made from a GUID, and
    /// the assembly is written to disk with debug information so that runtime errors can report
    /// line numbers.
    /// </summary>
    protected CompilerParameters CompilerParams()
    {
      var parameters = new CompilerParameters();
      parameters.OutputAssembly = Path.GetTempPath() + Guid.NewGuid().ToString() + ".dll";
      parameters.GenerateExecutable = false;
      parameters.GenerateInMemory = false;
      parameters.IncludeDebugInformation = true;
      parameters.TreatWarningsAsErrors = false;
      parameters.WarningLevel = 4;

      // Base references always given to the compiler: Grasshopper, GH_IO, RhinoCommon and a set of
      // framework assemblies.
      parameters.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(Grasshopper.Instances)).Location);
      parameters.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(GH_IO.GH_ISerializable)).Location);
      parameters.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(Rhino.RhinoApp)).Location);
      parameters.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(System.Uri)).Location);
      parameters.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(System.Activator)).Location);
      parameters.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(System.Xml.Formatting)).Location);
      parameters.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(System.Drawing.Color)).Location);
      parameters.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(System.Data.ConflictOption)).Location);
      parameters.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(System.Windows.Forms.Appearance)).Location);
      parameters.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(Microsoft.VisualBasic.AppWinStyle)).Location);
      parameters.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(System.Xml.Linq.XText)).Location);
      parameters.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(System.Linq.IQueryable)).Location);
      parameters.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(ObjCRuntime.Runtime)).Location);

      // A user reference is added only when the file exists and Assembly.LoadFile succeeds. A
      // failed load is reported through Tracing.Assert and skipped, and compiling goes on without
      // it.
      if (m_script.References != null)
      {
        foreach (string reference in m_script.References)
        {
          if (!File.Exists(reference)) continue;
          try
          {
            Assembly.LoadFile(reference);
            parameters.ReferencedAssemblies.Add(reference);
          }
          catch (Exception ex)
          {
            Grasshopper.Tracing.Assert(new Guid("{800AF1E3-DFA1-420a-BA06-A7E1A5CEF8F4}"), "Referenced Assembly failed to load: " + reference, ex);
          }
        }
      }
      return parameters;
    }

    /// <summary>
    /// None unless overridden; SetCursor and the script editor use it.
    /// </summary>
    protected virtual GH_ScriptLanguage Language
    {
      get { return GH_ScriptLanguage.None; }
    }

    /// <summary>
    /// Returns true only when at least one error matches a pattern and the user answers Yes. The
    /// line numbers are collected, but only their count is used.
    /// </summary>
    private bool AttemptFixRhinoGeometryPlaneSDKBreak(CompilerResults result, ScriptSource code)
    {
      var lineNumbers = new List<int>();
      foreach (CompilerError error in result.Errors)
      {
        if (Grasshopper.StringType.StrLikeBinary(error.ErrorText, "*Rhino.Geometry.Plane*Xaxis*"))
          lineNumbers.Add(error.Line);
        else if (Grasshopper.StringType.StrLikeBinary(error.ErrorText, "*Rhino.Geometry.Plane*Yaxis*"))
          lineNumbers.Add(error.Line);
        else if (Grasshopper.StringType.StrLikeBinary(error.ErrorText, "*Rhino.Geometry.Plane*Zaxis*"))
          lineNumbers.Add(error.Line);
      }
      if (lineNumbers.Count == 0)
        return false;

      // Button3 makes Cancel the default, so pressing Enter leaves the code unchanged.
      if (MessageBox.Show("The code inside this component seems to be written for an older version of RhinoCommon which used a different casing for certain properties on the Rhino.Geometry.Plane type. Would you like me to try and fix these problems on my own?", "Rhino SDK breakage", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3) != DialogResult.Yes)
        return false;

      // Records the undo event before the code changes, so the rewrite can be undone.
      RecordUndoEvent("SDK-Break auto-fix");

      // Splits on each newline character and drops empty entries, so blank lines are lost on
      // rejoining: "a", blank line, "b" comes back as two lines.
      string[] scriptLines = code.ScriptCode.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
      for (int i = 0; i < scriptLines.Length; i++)
        scriptLines[i] = FixRhinoGeometryPlaneSDKBreakLine(scriptLines[i]);

      string[] additionalLines = code.AdditionalCode.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
      for (int i = 0; i < additionalLines.Length; i++)
        additionalLines[i] = FixRhinoGeometryPlaneSDKBreakLine(additionalLines[i]);

      code.ScriptCode = string.Join(Environment.NewLine, scriptLines);
      code.AdditionalCode = string.Join(Environment.NewLine, additionalLines);
      return true;
    }

    /// <summary>
    /// Plain text replacement, so matches inside strings or comments change too: "p.Xaxis.X"
    /// becomes "p.XAxis.X".
    /// </summary>
    private string FixRhinoGeometryPlaneSDKBreakLine(string line)
    {
      line = line.Replace(".Xaxis", ".XAxis");
      line = line.Replace(".Yaxis", ".YAxis");
      line = line.Replace(".Zaxis", ".ZAxis");
      return line;
    }

    /// <summary>
    /// Removes all six marker strings that DisplaySourceEditor looks for. It is virtual, so a
    /// subclass can strip more.
    /// </summary>
    protected virtual string RemoveTemplateTags(string source)
    {
      source = source.Replace("{5A4F9E75-052F}", string.Empty);
      source = source.Replace("{A212044D-CBBF}", string.Empty);
      source = source.Replace("{9B9317FF-34AE}", string.Empty);
      source = source.Replace("{D62AA8D4-DA59}", string.Empty);
      source = source.Replace("{AC616A7F-4164}", string.Empty);
      source = source.Replace("{5A6A1B50-F4A1}", string.Empty);
      return source;
    }
    #endregion

    #region Language-specific cursor. The cursor.
    /// <summary>
    /// Static, so it is shared by every component of every derived type in the process. The cursor
    /// is attached only on the first activation in the whole session.
    /// </summary>
    private static bool static_SetCursor_bFirstTime = true;
    private void SetCursor(bool activate)
    {
      // Does nothing when no canvas is active.
      if (Instances.ActiveCanvas == null) return;

      if (!activate)
        Instances.CursorServer.ResetCursor(Instances.ActiveCanvas);
      else if (static_SetCursor_bFirstTime)
      {
        if (Language == GH_ScriptLanguage.VB)
          Grasshopper.Instances.CursorServer.AttachCursor(Instances.ActiveCanvas, "GH_VB");
        else if (Language == GH_ScriptLanguage.CS)
          Grasshopper.Instances.CursorServer.AttachCursor(Instances.ActiveCanvas, "GH_CS");

        static_SetCursor_bFirstTime = false;
        // RhinoApp.Wait lets Rhino handle pending events, so the cursor change can be seen before
        // the editor opens.
        Rhino.RhinoApp.Wait();
      }
    }
    #endregion

    #region methods
    /// <summary>
    /// Hidden, so the component does not appear in the toolbar.
    /// </summary>
    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.hidden; }
    }

    public override string InstanceDescription
    {
      get
      {
        // Uses == rather than Equals, so a null ScriptCode does not throw here.
        if (m_script.ScriptCode == DefaultCode || string.IsNullOrEmpty(m_script.ScriptCode))
        { return "No script code. Double click the component to add script source."; }
        return null;
      }
    }

    protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
    {
      // Bold marks Edit Source as the main action of the menu.
      ToolStripMenuItem butt = Menu_AppendItem(menu, "Edit Source…", Menu_EditClicked);
      butt.Font = GH_FontServer.NewFont(butt.Font, FontStyle.Bold);
      // Export is enabled only when there is real code, meaning code that is neither empty nor
      // equal to DefaultCode.
      Menu_AppendItem(menu, "Export Source…", Menu_SourceCodeClicked, (!string.IsNullOrEmpty(m_script.ScriptCode) && m_script.ScriptCode != (DefaultCode)));
      Menu_AppendSeparator(menu);
      Menu_AppendItem(menu, "Referenced Assemblies…", Menu_RefAssembliesClicked);
    
      Menu_AppendSeparator(menu);
      // A new handler is attached to each menu instance as it is built.
      menu.Closed += MenuClosed;
    }

    /// <summary>
    /// Saves and solves again only if something set the flag while the menu was open.
    /// </summary>
    private void MenuClosed(object sender, ToolStripDropDownClosedEventArgs e)
    {
      if (m_assembly_expired)
      {
        TriggerAutoSave();
        ExpireSolution(true);
      }
    }

    /// <summary>
    /// Replaces the reference list only when the dialog returns OK and reports a change, and then
    /// forces a recompile.
    /// </summary>
    private void Menu_RefAssembliesClicked(object sender, EventArgs e)
    {
      var dlg = new GH_AssemblyBrowser();
      dlg.AddAssemblies(m_script.References);
      if (dlg.ShowDialog(Instances.DocumentEditor) == DialogResult.OK && dlg.AssembliesChanged)
      {
        m_script.References.Clear();
        m_script.References.AddRange(dlg.Assemblies);
        m_assembly_expired = true;
        ExpireSolution(true);
      }
    }

    /// <summary>
    /// Exports the same text that CreateType compiles: the generated source with the markers
    /// removed.
    /// </summary>
    private void Menu_SourceCodeClicked(object sender, EventArgs e)
    {
      if (string.IsNullOrEmpty(m_script.ScriptCode))
      {
        MessageBox.Show("no code available", "Source code error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        return;
      }

      string source = CreateSource(m_script);

      source = RemoveTemplateTags(source);

      SaveFileDialog dlg = new SaveFileDialog();
      dlg.Title = SourceCodeDialogTitle;
      dlg.Filter = SourceCodeFileFilter;
      if (dlg.ShowDialog(Instances.DocumentEditor) == DialogResult.OK)
      {
        try
        {
          // Any failure while writing is reported only as "could not be written" on the Rhino
          // command line.
          StreamWriter sw = new StreamWriter(dlg.FileName);
          sw.Write(source);
          sw.Close();
          Rhino.RhinoApp.WriteLine(SourceCodeProductName + " code written to: " + dlg.FileName);
        }
        catch
        {
          Rhino.RhinoApp.WriteLine(SourceCodeProductName + " code could not be written...");
        }
      }
    }

    private void Menu_EditClicked(object sender, EventArgs e)
    {
      DisplaySourceEditor();
    }

    /// <summary>
    /// Shows a non-modal editor and returns at once. Edits come back later through
    /// SourceCodeChanged.
    /// </summary>
    public void DisplaySourceEditor()
    {
      SetCursor(true);

      // refs stays null when there are no references. Otherwise it holds only the paths that exist
      // and load; any load exception is swallowed.
      List<GH_CustomReference> refs = null;
      if (m_script.References != null)
      {
        refs = new List<GH_CustomReference>();
        foreach (string path in m_script.References)
        {
          try
          {
            if (string.IsNullOrEmpty(path)) continue;
            if (!System.IO.File.Exists(path)) continue;

            var r = new GH_CustomReference();
            r.Assembly = Assembly.LoadFrom(path);
            if (r.Assembly == null) continue;
            refs.Add(r);
          }
          catch
          { }
        }
      }

      var editor = new GH_ScriptEditor(Language, this, null, null, null);
      editor.RegisterAssemblies(refs);

      GH_CodeBlocks code = new GH_CodeBlocks();

      // Splits the generated source on Environment.NewLine and keeps blank lines. The first and
      // third markers set ro; the second and fourth clear it. The span from the fifth marker up to
      // and including the sixth is left out of the editor.
      string[] lines = CreateSource(m_script).Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
      bool ro = false;
      bool scripted = false;
      for (int i = 0; i < lines.Length; i++)
      {
        string line = lines[i].TrimEnd();
        // The marker line is added with true, whatever ro is, after the marker is stripped.
        if (line.EndsWith("{5A4F9E75-052F}", StringComparison.OrdinalIgnoreCase))
        {
          line = line.Replace("{5A4F9E75-052F}", string.Empty);
          ro = true;
          code.Add(line, true);
        }
        else if (line.EndsWith("{A212044D-CBBF}", StringComparison.OrdinalIgnoreCase))
        {
          line = line.Replace("{A212044D-CBBF}", string.Empty);
          ro = false;
          code.Add(line, true);
        }
        else if (line.EndsWith("{9B9317FF-34AE}", StringComparison.OrdinalIgnoreCase))
        {
          line = line.Replace("{9B9317FF-34AE}", string.Empty);
          ro = true;
          code.Add(line, true);
        }
        else if (line.EndsWith("{D62AA8D4-DA59}", StringComparison.OrdinalIgnoreCase))
        {
          line = line.Replace("{D62AA8D4-DA59}", string.Empty);
          ro = false;
          code.Add(line, true);
        }
        else if (line.EndsWith("{AC616A7F-4164}", StringComparison.OrdinalIgnoreCase))
        {
          line = line.Replace("{AC616A7F-4164}", string.Empty);
          // This marker line is not added, and neither is any line after it until the sixth
          // marker.
          scripted = true;
        }
        else if (line.EndsWith("{5A6A1B50-F4A1}", StringComparison.OrdinalIgnoreCase))
        {
          line = line.Replace("{5A6A1B50-F4A1}", string.Empty);
          scripted = false;
        }
        else if (!scripted)
          code.Add(line,!ro);
      }

      editor.SetSourceCode(code);
      editor.FocusOnSource();

      GH_EtoUtil.CenterFormOnCursor(editor, true);
      // SourceCodeChanged removes this handler on its first call, so each editor reports back only
      // once.
      editor.SourceCodeChanged += SourceCodeChanged;
      SetCursor(false);
      editor.Owner = Grasshopper.Instances.EtoDocumentEditor;
      editor.Show();
    }

    /// <summary>
    /// Takes the first mutable block as the script code and the second as the additional code. This
    /// relies on the order of the editable regions in CreateSource's output.
    /// </summary>
    private void SourceCodeChanged(GH_ScriptEditor sender)
    {
      sender.SourceCodeChanged -= SourceCodeChanged;

      // Update the code:
      GH_CodeBlocks blocks = sender.GetSourceCode();
      
      GH_CodeBlock first = blocks.GetMutableCodeBlock(0);
      GH_CodeBlock second = blocks.GetMutableCodeBlock(1);

      string scriptCode = string.Empty;
      if(first != null)
        scriptCode = string.Join(Environment.NewLine, first); 

      string additionalCode = string.Empty;
      if (second != null)
        additionalCode = string.Join(Environment.NewLine, second); 

      // The editor is closed before the comparison, so it closes even when nothing changed.
      sender.Visible = false;
      sender.Close();

      // DoEvents lets the close finish before any new solution starts.
      Application.DoEvents();

      // Ordinal comparison; unchanged code returns without an undo record or a recompile.
      if (m_script.ScriptCode.Equals(scriptCode, StringComparison.Ordinal) && m_script.AdditionalCode.Equals(additionalCode, StringComparison.Ordinal))
        return;

      // Autosave and the undo record come before the overwrite, so undoing restores the earlier
      // code.
      TriggerAutoSave(GH_AutoSaveTrigger.unknown);
      RecordUndoEvent("Code change");

      m_script.ScriptCode = scriptCode;
      m_script.AdditionalCode = additionalCode;

      m_assembly_expired = true;
      ExpireSolution(true);
    }

    #region IO

    /// <summary>
    /// Writes the contents of this component to an archive.
    /// </summary>
    public override bool Write(GH_IO.Serialization.GH_IWriter writer)
    {
      // The script data is written before the base data; Read reads them in the same order.
      m_script.Write(writer);
      return base.Write(writer);
    }

    /// <summary>
    /// Reads the contents of this component from an archive.
    /// </summary>
    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
      m_script.Read(reader);
      // Empty stored code becomes DefaultCode, which keeps ScriptCode non-null and makes it count
      // as no code.
      if (string.IsNullOrEmpty(m_script.ScriptCode))
        m_script.ScriptCode = DefaultCode;

      // Forces a compile on the first solution after loading.
      m_assembly_expired = true;
      return base.Read(reader);
    }

    #endregion IO
    #endregion
  }
}
