/*
 * Base for legacy Grasshopper script components that compile user source into an assembly and run
 * it on each solution iteration. The script text, extra code and reference paths live in m_script.
 * Edits from the source editor, the reference dialog or a legacy file read set m_assembly_expired.
 * The next SolveInstance then calls CreateType, which wraps the source in the subclass template
 * via CreateSource, strips the marker tags, compiles with CompileSource and looks up the type
 * Script_Instance. SolveInstance creates an instance when none is cached, converts each input
 * through its type hint and calls InvokeRunScript, reporting compile and runtime errors on output
 * 0.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.CodeDom.Compiler;
using System.Reflection;

using Rhino;
using Rhino.Geometry;
using Rhino.Runtime;

using GH_IO.Serialization;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.Script;

namespace ScriptComponents.Legacy
{
  /// <summary>
  /// This is a base class for SDK based scripting controls
  /// </summary>
  public abstract class ComponentLegacySdkGenericScript : GH_Component, IGH_VarParamComponent
  {
    /// <summary>
    /// Shared by all instances: once SetCursor(true) has attached a language cursor, later
    /// activations in this process skip attaching it.
    /// </summary>
    static bool static_SetCursor_bFirstTime = true;

    /// <summary>
    /// Holds the script source, the extra code block and the referenced assembly paths; it is
    /// written and read with the component and replaced piecewise by the editor and the reference
    /// dialog.
    /// </summary>
    protected ScriptUserData m_script;
    /// <summary>
    /// Cached instance of the compiled type; null until the first solve after a successful compile,
    /// and cleared whenever CreateType recompiles.
    /// </summary>
    protected IGH_ScriptInstance m_script_instance;
    protected Type m_script_type;
    /// <summary>
    /// Starts true so the first solve compiles. It is set again whenever the source, extra code or
    /// references change, and CreateType clears it before compiling, so a failed compile is not
    /// retried until something changes.
    /// </summary>
    protected bool m_assembly_expired = true;

    /// <summary>
    /// Template a new component starts with; a source equal to it counts as no code in
    /// SolveInstance, InstanceDescription and the export menu.
    /// </summary>
    protected abstract string DefaultCode { get; }
    /// <summary>
    /// CreateSource merges ScriptUserData into the language template and CompileSource builds that
    /// text; CreateType, the export command and the editor all rely on CreateSource.
    /// </summary>
    protected abstract CompilerResults CompileSource(string source);
    protected abstract string CreateSource(ScriptUserData code);
    protected abstract string SourceCodeFileFilter { get; }
    protected abstract string SourceCodeDialogTitle { get; }
    protected abstract string SourceCodeProductName { get; }


    /// <summary>
    /// Runs MonoHelpers.FixupCodeProviders once per process, before any script component is
    /// constructed.
    /// </summary>
    static ComponentLegacySdkGenericScript()
    {
      MonoHelpers.FixupCodeProviders();
    }

    /// <summary>
    /// Places the component under Maths &gt; Script and seeds it with DefaultCode and an empty
    /// extra block, so a fresh component reports that no code is supplied.
    /// </summary>
    protected ComponentLegacySdkGenericScript(string sName, string sAbbreviation, string sDescription)
      : base(sName, sAbbreviation, sDescription, "Maths", "Script")
    {
      m_script = new ScriptUserData {_source = DefaultCode, _extra = string.Empty};
    }


    public override void CreateAttributes()
    {
      m_attributes = new DotNetGenericScriptComponentAttributes(this);
    }


    /// <summary>
    /// Every new component starts with two script-variable inputs, x and y, built by the same
    /// ConstructVariable path as inputs added later.
    /// </summary>
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      //This is here only to have at least one Ivariable IO, however at this point, this Component should have a VariableParameterMaintained that will add the input
      IGH_Param pParam = ConstructVariable(GH_VarParamSide.Input, "x");
      IGH_Param pParam1 = ConstructVariable(GH_VarParamSide.Input, "y");
      pManager.AddParameter(pParam);
      pManager.AddParameter(pParam1);
    }

    /// <summary>
    /// Output 0 is fixed text carrying compile and runtime errors; IsVariableParam keeps it out of
    /// the variable-parameter machinery, and A is the first script output.
    /// </summary>
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      //This is a standard than cannot be modified
      pManager.AddTextParameter("Output", "out", "Print, Reflect and Error streams", GH_ParamAccess.item);

      //This is here only to have at least one Ivariable IO, however at this point, this Component should have a VariableParameterMaintained that will add the input
      IGH_Param pParam = ConstructVariable(GH_VarParamSide.Output, "A");
      pManager.AddParameter(pParam);
    }


    public override GH_Exposure Exposure
    {
      get
      {
        // hide script components in the library window
        return GH_Exposure.hidden;
      }
    }


    public override string InstanceDescription
    {
      get
      {
        // Both the untouched template and an empty source count as no code; any other source
        // leaves the description null.
        if ((m_script._source == DefaultCode) || (string.IsNullOrEmpty(m_script._source)))
        {
          return "No script code. Double click the component to add script source.";
        }

        return null;
      }
    }




    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // Gap logic is turned off for output 0, the text output, which only some iterations write
      // to.
      DA.DisableGapLogic(0);

      // Untouched template code is treated like empty code: warn, mark the assembly expired so
      // real code compiles later, and run nothing.
      if (m_script._source.Equals(DefaultCode))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No code supplied");
        m_assembly_expired = true;
        return;
      }

      if (string.IsNullOrEmpty(m_script._source))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No code supplied");
        m_assembly_expired = true;
        return;
      }

      // CreateType only recompiles when m_assembly_expired is set. It returns false on compile
      // errors, and true with a null m_script_type after an earlier failed compile, so both paths
      // skip the run.
      if (!CreateType(m_script))
        return;

      if (m_script_type == null)
        return;

      // The instance is reused across iterations and solutions until CreateType clears it on a
      // recompile.
      if (m_script_instance == null)
      {
        object script_inst = Activator.CreateInstance(m_script_type);
        if (script_inst == null)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Script instance is a null reference");
          return;
        }
        m_script_instance = (IGH_ScriptInstance)script_inst;
      }

      // One argument per input, in input order: a List<object> for list access, a single object
      // otherwise, and null where no data arrived.
      var inArgs = new List<object>(Params.Input.Count);

      //Copy all Microsoft.Grasshopper.Kernel.Types.Goo objects to a list
      for (int i = 0; i <= Params.Input.Count - 1; i++)
      {
        // Each goo is unwrapped with ScriptVariable and then passed through the parameter's type
        // hint if one is set; null items stay null so positions match the incoming list.
        if (Params.Input[i].Access == GH_ParamAccess.list)//Get data as list
        {
          var dataList = new List<IGH_Goo>();
 
          DA.GetDataList(i, dataList);
          if (dataList == null)
          {
            inArgs.Add(null);
            continue;
          }

          var temp = new List<object>();//This is where the actual data will be
          // Inputs are created as Param_ScriptVariable by ConstructVariable, which this cast
          // relies on.
          var param = (Param_ScriptVariable)Params.Input[i];
          IGH_TypeHint hint = param.TypeHint;
          foreach (var data in dataList)
          {
            if (data == null)
            {
              temp.Add(null);
              continue;
            }

            object val = null;
            // With a hint, the unwrapped value is converted by it; for example, LS_OnCurveHint
            // turns a curve into its OnCurve form. Without a hint, the ScriptVariable value is
            // passed as is.
            if (hint != null)
            {
              hint.Cast(data.ScriptVariable(), out val);
            }
            else
            {
              val = data.ScriptVariable();

            }

            temp.Add(val);
          }

          inArgs.Add(temp);
        }
        else //Get data as item
        {
          // Item access follows the same unwrap-then-hint path for a single value.
          IGH_Goo data = null;
          DA.GetData(i, ref data);

          if (data == null)
          {
            inArgs.Add(null);
            continue;
          }

          object val = null;
          var param = (Param_ScriptVariable)Params.Input[i];
          var hint = param.TypeHint;
          if (hint != null)
          {
            hint.Cast(data.ScriptVariable(), out val);
          }
          else
          {
            val = data.ScriptVariable();

          }

          inArgs.Add(val);
        }
      }


      try
      {
        // Runs the user script for this iteration with the component, the active Rhino document,
        // the iteration index, the converted arguments and DA.
        m_script_instance.InvokeRunScript(this, Instances.ActiveRhinoDoc, DA.Iteration, inArgs, DA);
      }
      catch (Exception ex)
      {
        // The trace is built with file information, so frame 0, where the exception was thrown,
        // can give a line from the debug info that CompilerParams requests. With no frames the
        // message goes out without a line; either way it goes to output 0 and to an error message.
        StackTrace stk = new StackTrace(ex, true);
        if (stk.FrameCount == 0)
        {
          DA.SetData(0, String.Format("error: {0} (no line number, sorry)", ex.Message));
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
        }
        else
        {
          StackFrame sf = stk.GetFrame(0);
          DA.SetData(0, String.Format("error: {0} (line: {1})", ex.Message, sf.GetFileLineNumber()));
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, String.Format("{0} (line: {1})", ex.Message, sf.GetFileLineNumber()));
        }

      }


    }

    /// <summary>
    /// Hints offered on each input; the list is empty here and can be overridden. FixInputParameter
    /// reapplies it whenever inputs change.
    /// </summary>
    protected virtual List<IGH_TypeHint> AvailableTypeHints => new List<IGH_TypeHint>();

    public bool IsInputVariable => true;

    public bool IsOutputVariable => true;

    /// <summary>
    /// Output 0 is excluded so the fixed text output is never moved or removed; every other input
    /// and output is variable.
    /// </summary>
    public bool IsVariableParam(GH_VarParamEventArgs e)
    {
      // fix to let this component be embedded in a user object without lock-outs.
      if (((e.Side == GH_VarParamSide.Output)) && (e.Index == 0))
        return false;//This param should not be moved or regiestered by the component

      return true;
    }

    /// <summary>
    /// Inputs are optional and show their hint menu, and their Name and description follow
    /// NickName, so a renamed nickname renames the parameter on the next ParametersModified.
    /// </summary>
    void FixInputParameter(Param_ScriptVariable nparam)
    {
      nparam.Name = nparam.NickName;
      nparam.Description = String.Format("Script Variable {0}", nparam.NickName);
      nparam.Optional = true;
      nparam.ShowHints = true;
      nparam.Hints = AvailableTypeHints;
    }

    void FixOutputParameter(IGH_Param nparam)
    {
      nparam.Name = nparam.NickName;
      nparam.Description = String.Format("Output parameter {0}", nparam.NickName);
    }

    /// <summary>
    /// This method explains why the interface is required. Any variable parameters will need to be
    /// instanciated based on an interface since we may want to allow users to replace our default
    /// IO.
    /// </summary>
    /// <returns></returns>
    public IGH_Param ConstructVariable(GH_VarParamEventArgs e)
    {
      // Inputs become Param_ScriptVariable and outputs Param_GenericObject, each normalised by its
      // Fix method; any other side yields null.
      if (e.Side == GH_VarParamSide.Input)
      {
        var nparam = new Param_ScriptVariable();
        FixInputParameter(nparam);
        return nparam;
      }
      if (e.Side == GH_VarParamSide.Output)
      {
        var nparam = new Param_GenericObject();
        FixOutputParameter(nparam);
        return nparam;
      }
      return null;
    }

    /// <summary>
    /// Named variant used by the default registration and by Read's legacy path, which supply the
    /// nickname directly.
    /// </summary>
    public IGH_Param ConstructVariable(GH_VarParamSide side, string paramNickname)
    {
      if (side == GH_VarParamSide.Input)
      {
        var p = new Param_ScriptVariable {NickName = paramNickname};
        FixInputParameter(p);
        return p;
      }
      if (side == GH_VarParamSide.Output)
      {
        var p = new Param_GenericObject {NickName = paramNickname};
        FixOutputParameter(p);
        return p;
      }
      return null;
    }

    /// <summary>
    /// Each side gets its own name pool: inputs draw names from xyzuvw and outputs from ABCDEF,
    /// both with StackDepth 4.
    /// </summary>
    public void ManagerConstructed(GH_VarParamSide side, GH_VariableParameterManager manager)
    {
      switch (side)
      {
        case GH_VarParamSide.Input:

          //Use an alphanumerical squence generator for the naming of the Scipt Variables (Works nicer than a purely numeric sequence).
          var pool_in = new GH_StringPattern {StackDepth = 4};
          pool_in.SetCharPool("xyzuvw");
          manager.NameConstructor = pool_in;
          break;
        case GH_VarParamSide.Output:
          //Use an alphanumerical squence generator for the naming of the Scipt Variables (Works nicer than a purely numeric sequence).
          var pool_out = new GH_StringPattern {StackDepth = 4};
          pool_out.SetCharPool("ABCDEF");
          manager.NameConstructor = pool_out;
          break;
      }
    }

    public void ParametersModified(GH_VarParamSide side)
    {
      switch (side)
      {
        case GH_VarParamSide.Input:
          // Every input is refreshed, and this cast expects all inputs to be Param_ScriptVariable.
          foreach (Param_ScriptVariable p in Params.Input)
          {
            FixInputParameter(p);
          }

          break;
        case GH_VarParamSide.Output:
          // Starts at 1 so the fixed text output keeps its own name and description.
          for (int i = 1; i <= Params.Output.Count - 1; i++)
          {
            FixOutputParameter(Params.Output[i]);
          }

          break;
      }
    }


    /// <summary>
    /// Compiles at most once per expiry: later calls return true straight away until
    /// m_assembly_expired is set again. A failed compile leaves m_script_type null until the code
    /// or references change.
    /// </summary>
    protected bool CreateType(ScriptUserData sCode)
    {
      if (!m_assembly_expired)
        return true;

      // Old compile messages are cleared from output 0 before new ones are added below.
      Params.Output[0].ClearData();

      m_script_type = null;
      m_script_instance = null;
      m_assembly_expired = false;

      // With both blocks empty nothing is compiled and m_script_type stays null, which
      // SolveInstance treats as nothing to run.
      if (string.IsNullOrEmpty(sCode._source) && string.IsNullOrEmpty(sCode._extra))
      {
        //null and null code is given
        return true;
      }

      // Each reference path is added to AssemblyResolver's search files before compiling.
      if ((m_script._references != null))
      {
        //Tell Rhino where to look for the reference...
        foreach (string pAssembly in m_script._references)
        {
          AssemblyResolver.AddSearchFile(pAssembly);
        }
      }

      //Add basic template
      string source = CreateSource(sCode);
      // The marker tags used to lay out the editor view are stripped so they never reach the
      // compiler.
      source = RemoveTemplateTags(source);

      //# Compile a Microsoft.Grasshopper.DocumentObjects.Custom.Assembly
      CompilerResults results = CompileSource(source);

      // Both warnings and errors are reported. Each line of a multi-line message becomes its own
      // runtime message and its own item on output 0 under path {0}, at indices 0, 1, 2 and so on
      // counted by dex.
      if ((results.Errors.Count > 0))
      {
        var dex = -1;
        foreach (CompilerError error in results.Errors)
        {
          //Avoid unnecessary warning escalation
          if (error.ErrorText.StartsWith("Assuming assembly reference", StringComparison.OrdinalIgnoreCase))
            continue;

          var desc_lines = GH_CodeBlocks.StringSplit("\r\n", error.ErrorText);
          GH_RuntimeMessageLevel level = GH_RuntimeMessageLevel.Error;
          string descr = "Error: {0}";
          if ((error.IsWarning))
          {
            level = GH_RuntimeMessageLevel.Warning;
            descr = "Warning: {0}";
          }
          descr += string.Format(" (line {0})", error.Line);

          foreach (var desc_line in desc_lines)
          {
            AddRuntimeMessage(level, string.Format(descr, desc_line));
            dex++;
            Params.Output[0].AddVolatileData(new GH_Path(0), dex, string.Format(descr, desc_line));
          }

        }
      }

      // Only errors stop the build; warnings alone still let the assembly load.
      if ((results.Errors.HasErrors))
      {
        m_script_type = null;
        m_script_instance = null;
        return false;
      }

      Assembly pAssembly1 = results.CompiledAssembly;
      if ((pAssembly1 == null))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Assembly could not be compiled");
        m_script_type = null;
        m_script_instance = null;
        return false;
      }
      // The template must declare a type named exactly Script_Instance with no namespace;
      // SolveInstance creates it and casts it to IGH_ScriptInstance.
      m_script_type = pAssembly1.GetType("Script_Instance");

      // Check if type is null.
      if (m_script_type == null)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Custom type could not be found in assembly");
        m_script_type = null;
        m_script_instance = null;
        return false;
      }

      return true;
    }

    /// <summary>
    ///   Returns some of the dlls that come with rhino as CompilerParameters suitable for
    ///   use by Microsoft.CSharp.CSharpCodeProvider
    /// </summary>
    protected CompilerParameters CompilerParams()
    {
      // Each call names a new temporary .dll from a fresh GUID and requests debug information,
      // which supplies the line numbers in SolveInstance's runtime errors.
      var pParameters = new CompilerParameters();
      pParameters.OutputAssembly = Path.GetTempPath() + Guid.NewGuid() + ".dll";
      pParameters.GenerateExecutable = false;
      pParameters.GenerateInMemory = false;
      pParameters.IncludeDebugInformation = true;
      pParameters.TreatWarningsAsErrors = false;
      pParameters.WarningLevel = 4; //Make sure full warnings are on for syntax checking purposes

      //Add default References to the compiler, first the Rhino bundle
      pParameters.ReferencedAssemblies.Add(typeof (Instances).Assembly.Location);
      // The host and common framework assemblies are referenced by their loaded locations, so
      // script code can use them without user-added references.
      pParameters.ReferencedAssemblies.Add(typeof (GH_IO.GH_ISerializable).Assembly.Location);
      pParameters.ReferencedAssemblies.Add(typeof (RhinoApp).Assembly.Location);
      pParameters.ReferencedAssemblies.Add(typeof (Uri).Assembly.Location);
      pParameters.ReferencedAssemblies.Add(typeof (Activator).Assembly.Location);
      pParameters.ReferencedAssemblies.Add(typeof (System.Xml.Formatting).Assembly.Location);
      pParameters.ReferencedAssemblies.Add(typeof (Color).Assembly.Location);
      pParameters.ReferencedAssemblies.Add(typeof (System.Data.ConflictOption).Assembly.Location);
      pParameters.ReferencedAssemblies.Add(typeof (Appearance).Assembly.Location);
      pParameters.ReferencedAssemblies.Add(typeof (Microsoft.VisualBasic.AppWinStyle).Assembly.Location);
      // The part itself: the legacy templates hand their outputs through its Promote.
      pParameters.ReferencedAssemblies.Add(typeof (Promote).Assembly.Location);

      //Then then external assemblies
      if ((m_script._references != null))
      {
        // A user reference is added only if its file exists and Assembly.LoadFile returns an
        // assembly; failures are traced and the path is left out of the compile.
        foreach (string pLocation in m_script._references)
        {
          if ((File.Exists(pLocation)))
          {
            try
            {
              if ((Assembly.LoadFile(pLocation) == null))
              {
                Tracing.Assert(new Guid("{2076F3D4-5316-4c1f-8546-4667B9B1F916}"),
                  "Referenced Assembly failed to load: " + pLocation);
              }
              else
              {
                pParameters.ReferencedAssemblies.Add(pLocation);
              }
            }
            catch (Exception exception)
            {
              Tracing.Assert(new Guid("{2076F3D4-5316-4c1f-8546-4667B9B1F916}"),
                "Referenced Assembly failed to load: " + pLocation, exception);
            }
          }
        }
      }

      return pParameters;
    }

    /// <summary>
    /// Strips all six marker tags; CreateType and the export command both call it before using the
    /// source.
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




    /// <summary>
    /// Export is enabled only when real code exists. The Closed handler saves and re-solves if
    /// anything set the assembly expired while the menu was open.
    /// </summary>
    protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
    {
      ToolStripMenuItem controlMI = Menu_AppendItem(menu, "Edit Source…",
        Menu_EditClicked);
      controlMI.Font = GH_FontServer.NewFont(controlMI.Font, FontStyle.Bold);
      Menu_AppendItem(menu, "Export Source…", Menu_SourceCodeClicked,
        (!string.IsNullOrEmpty(m_script._source) && (!(m_script._source == DefaultCode))));
      Menu_AppendSeparator(menu);

      Menu_AppendItem(menu, "Referenced Assemblies…", Menu_RefAssembliesClicked);
      Menu_AppendSeparator(menu);

      menu.Closed += MenuClosed;
      return;
    }

    private void MenuClosed(object sender, ToolStripDropDownClosedEventArgs e)
    {
      // Closing the menu does nothing unless a menu action marked the assembly expired.
      if (m_assembly_expired)
      {
        TriggerAutoSave();
        ExpireSolution(true);
      }
    }

    private void Menu_RefAssembliesClicked(System.Object sender, System.EventArgs e)
    {
      var dlg = new GH_AssemblyBrowser();
      dlg.AddAssemblies(m_script._references);

      // Only OK with an actual change replaces the list, with a copy of the dialog's assemblies,
      // and forces a recompile.
      if (dlg.ShowDialog(Instances.DocumentEditor) == DialogResult.OK)
      {
        if (dlg.AssembliesChanged)
        {
          m_script._references = new List<string>(dlg.Assemblies);
          m_assembly_expired = true;
          ExpireSolution(true);
        }
      }
    }


    private void Menu_SourceCodeClicked(System.Object sender, System.EventArgs e)
    {
      if (string.IsNullOrEmpty(m_script._source))
      {
        System.Windows.Forms.MessageBox.Show("no code available", "Source code error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        return;
      }

      // The exported file is the full template with tags removed, the same text CreateType
      // compiles.
      string sCode = CreateSource(m_script);
      sCode = RemoveTemplateTags(sCode);

      var dlg = new SaveFileDialog();
      dlg.Title = SourceCodeDialogTitle;
      dlg.Filter = SourceCodeFileFilter;

      if (dlg.ShowDialog(Instances.DocumentEditor) == DialogResult.OK)
      {
        try
        {
          StreamWriter swWriter = new StreamWriter(dlg.FileName);
          swWriter.Write(sCode);
          swWriter.Close();
          RhinoApp.WriteLine(SourceCodeProductName + " code written to: " + dlg.FileName);
        }
        catch
        {
          RhinoApp.WriteLine(SourceCodeProductName + " code could not be written...");
        }
      }
    }



    private void Menu_EditClicked(System.Object sender, System.EventArgs e)
    {
      DisplaySourceEditor();
    }

    /// <summary>
    /// Defaults to the enum's zero value; SetCursor and the editor use it to pick the language
    /// cursor and editor.
    /// </summary>
    protected virtual GH_ScriptLanguage Language => default(GH_ScriptLanguage);

    protected void SetCursor(bool activate)
    {
      if (Instances.ActiveCanvas == null)
      {
        return;
      }

      if (activate == false)
      {
        Instances.CursorServer.ResetCursor(Instances.ActiveCanvas);
        return;
      }

      if (static_SetCursor_bFirstTime == false)
        return;

      // Languages other than VB.NET and C# get no cursor but still clear the first-time flag.
      if (Language == GH_ScriptLanguage.VBNET)
      {
        Instances.CursorServer.AttachCursor(Instances.ActiveCanvas, "GH_VB");
      }
      else if (Language == GH_ScriptLanguage.CSharp)
      {
        Instances.CursorServer.AttachCursor(Instances.ActiveCanvas, "GH_CS");
      }

      static_SetCursor_bFirstTime = false;
      RhinoApp.Wait();
    }


    /// <summary>
    /// Display code editor modal
    /// </summary>
    public void DisplaySourceEditor()
    {
      // The language cursor is shown while references load and the editor is built, and reset
      // before the editor opens.
      SetCursor(true);
      {
        List<GH_CustomReference> refs = null;
        // Each reference that exists and loads with Assembly.LoadFrom is handed to the editor;
        // empty, missing or failing paths are skipped silently.
        if ((m_script._references != null))
        {
          refs = new List<GH_CustomReference>();
          foreach (string location in m_script._references)
          {
            try
            {
              if (string.IsNullOrEmpty(location))
                continue;
              if (!File.Exists(location))
                continue;

              var r = new GH_CustomReference();
              r.Assembly = Assembly.LoadFrom(location);
              if (r.Assembly == null)
                continue;
              refs.Add(r);
            }
            catch
            {
            }
          }
        }

        var pDialog = new GH_ScriptEditor(Language);
        var assembliesImported = new List<GH_CustomReference>();
        if (refs != null)
        {
          assembliesImported.AddRange(refs);
        }
        pDialog.RegisterAssemblies(assembliesImported);

        //hide tags
        GH_CodeBlocks sCode = new GH_CodeBlocks();
        // Template lines are sorted into code blocks. Four of the tags switch the editable region
        // on or off, and the tagged line itself is added as editable. Lines from the fifth tag to
        // the sixth, including both tagged lines, are left out. Every other line is editable only
        // inside a region, so a, b+tag1, c, d+tag2, e gives a read-only a, editable b, c and d,
        // and read-only e.
        var src = CreateSource(m_script).Split(new string[] {Environment.NewLine}, StringSplitOptions.None);
        bool in_region_code = false;
        bool in_parameters_region = false;

        for (int i = 0; i < src.Length; i++)
        {
          // Trailing whitespace is trimmed so a tag followed by spaces still matches EndsWith.
          var line = src[i].TrimEnd();

          if (line.EndsWith("{5A4F9E75-052F}", StringComparison.OrdinalIgnoreCase))
          {
            line = line.Replace("{5A4F9E75-052F}", string.Empty);
            in_region_code = true;
            sCode.Add(line, editable: true);
          }
          else if (line.EndsWith("{A212044D-CBBF}", StringComparison.OrdinalIgnoreCase))
          {
            line = line.Replace("{A212044D-CBBF}", string.Empty);
            in_region_code = false;
            sCode.Add(line, editable: true);
          }
          else if (line.EndsWith("{9B9317FF-34AE}", StringComparison.OrdinalIgnoreCase))
          {
            line = line.Replace("{9B9317FF-34AE}", string.Empty);
            in_region_code = true;
            sCode.Add(line, editable: true);
          }
          else if (line.EndsWith("{D62AA8D4-DA59}", StringComparison.OrdinalIgnoreCase))
          {
            line = line.Replace("{D62AA8D4-DA59}", string.Empty);
            in_region_code = false;
            sCode.Add(line, editable: true);
          }
          else if (line.EndsWith("{AC616A7F-4164}", StringComparison.OrdinalIgnoreCase))
          {
            line = line.Replace("{AC616A7F-4164}", string.Empty);
            in_parameters_region = true;
          }
          else if (line.EndsWith("{5A6A1B50-F4A1}", StringComparison.OrdinalIgnoreCase))
          {
            line = line.Replace("{5A6A1B50-F4A1}", string.Empty);
            in_parameters_region = false;
          }
          else if (in_parameters_region == false)
          {
            sCode.Add(line, in_region_code);
          }

        }


        pDialog.SetSourceCode(sCode);
        pDialog.FocusOnSource();
        pDialog.CenterFormOnCursor(true);
        SetCursor(false);
        // The editor is shown modelessly, and its result comes back through SourceCodeChanged.
        pDialog.SourceCodeChanged += SourceCodeChanged;
        pDialog.Owner = Instances.EtoDocumentEditor;
        pDialog.Show();
      }
    }

    private void SourceCodeChanged(GH_ScriptEditor sender)
    {
      // Unsubscribes first so each editor delivers its code at most once before it is closed.
      sender.SourceCodeChanged -= SourceCodeChanged;
      TriggerAutoSave(GH_AutoSaveTrigger.SolutionExpired);
      var code = sender.GetSourceCode();
      // Mutable block 0 becomes the main source and block 1 the extra code, each joined with
      // newlines; a missing block becomes empty.
      var sCode = code.GetMutableCodeBlock(0);
      var sExtra = code.GetMutableCodeBlock(1);
      var m_code = string.Empty;
      if (sCode != null)
        m_code = string.Join(Environment.NewLine, sCode);

      var m_extra = string.Empty;
      if (sExtra != null)
        m_extra = string.Join(Environment.NewLine, sExtra);

      sender.Visible = false;
      sender.Close();
      System.Windows.Forms.Application.DoEvents();

      // Text that is unchanged under ordinal comparison keeps the compiled assembly and skips the
      // re-solve.
      if (m_script._source.Equals(m_code, StringComparison.Ordinal) && m_script._extra.Equals(m_extra, StringComparison.Ordinal))
        return;
      m_script._source = m_code;
      m_script._extra = m_extra;
      m_assembly_expired = true;
      ExpireSolution(true);
    }

    public override bool Write(GH_IO.Serialization.GH_IWriter writer)
    {
      // Script data is written before the base component data, and Read reads it back in the same
      // order.
      m_script.Write(writer);
      return base.Write(writer);
    }

    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
      m_script.Read(reader);
      // An empty stored source falls back to DefaultCode, so it is reported as no code again.
      if (string.IsNullOrEmpty(m_script._source))
        m_script._source = DefaultCode;

      //Legacy methods to read old data from GH1 files.
      if (reader.ChunkExists("InputCache"))
      {
        // Files with an InputCache chunk rebuild the parameters from stored nicknames. Output 0 is
        // kept, all inputs and the other outputs are dropped, and then one parameter per stored
        // name is constructed and registered.
        var PersistentAdr = new List<IGH_Param> {Params.Output[0]};
        Params.Output.Clear();
        Params.Output.AddRange(PersistentAdr);
        Params.Input.Clear();
        GH_IReader cache;

        cache = reader.FindChunk("InputCache");
        if ((cache != null))
        {
          var iCount = cache.GetInt32("Count");
          for (int i = 0; i <= iCount - 1; i++)
          {
            var name = cache.GetString("Param", i);
            IGH_Param pParam = ConstructVariable(GH_VarParamSide.Input, name);

            //Register it in the params Array
            Params.RegisterInputParam(pParam);
          }
        }

        //Repeat for Output
        cache = reader.FindChunk("OutputCache");
        if ((cache != null))
        {
          var iCount = cache.GetInt32("Count");
          for (int i = 0; i <= iCount - 1; i++)
          {
            var name = cache.GetString("Param", i);
            IGH_Param pParam = ConstructVariable(GH_VarParamSide.Output, name);
            Params.RegisterOutputParam(pParam);
          }
        }

        // Notifies listeners of the rebuilt layout and forces a recompile on the next solve.
        Params.OnParametersChanged();
        m_assembly_expired = true;
      }

      return base.Read(reader);
    }



    
  }
}
