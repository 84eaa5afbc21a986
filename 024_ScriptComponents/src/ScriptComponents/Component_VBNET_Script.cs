/*
 * Builds VB.NET source text for a Grasshopper script component and compiles it with Roslyn.
 * CreateSourceForEdit and CreateSourceForCompile each fill a resource template by replacing tag
 * tokens. The user's script and additional code come from a ScriptSource, and the Imports,
 * signature, input, output and invocation blocks are produced by the CodeBlock_ helpers from the
 * component's current Params. Every helper passes parameter nicknames through
 * GH_Convert.ToVariableName and then MungeParameterName, so all blocks spell each variable the
 * same way. The compile text is then handed to CompileSource, which wraps it in a single-tree VB
 * library compilation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Drawing;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Parameters;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Parameters.Hints;
using Grasshopper.GUI.Script;
using Grasshopper.Kernel.Types;
using Grasshopper.GUI.HTML;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;

using GUI.Script;

namespace ScriptComponents
{
  /// <summary>
  /// VB.NET specific version of the scriptable component
  /// </summary>
  public class Component_VBNET_Script : Component_AbstractScript_Roslyn
  {
    /// <summary>
    /// Lazily filled cache of VB keywords, keyed by the upper-cased keyword so lookups ignore case;
    /// it is static and shared by every instance.
    /// </summary>
    private static SortedDictionary<string, string> m_keywords;

    /// <summary>
    /// Builds a new instance of the <see cref="Component_VBNET_Script"/> component.
    /// </summary>
    public Component_VBNET_Script()
      : base("VB Script", "VB",
          "A VB.NET scriptable component")
    { }

    /// <summary>
    /// Gets the list of accepted type-hinting classes for VB.NET components.
    /// </summary>
    protected override List<IGH_TypeHint> AvailableTypeHints
    {
      // Builds a new list on every read; GH_HintSeparator entries split the hints into groups, and
      // the Boolean, Integer, Double and String hints use their VB-specific variants.
      get
      {
        return new List<IGH_TypeHint>()
        {
          new GH_NullHint(),
          new GH_HintSeparator(),
          new GH_BooleanHint_VB(),
          new GH_IntegerHint_VB(),
          new GH_DoubleHint_VB(),
          new GH_ComplexHint(),
          new GH_StringHint_VB(),
          new GH_DateTimeHint(),
          new GH_ColorHint(),
          new GH_GuidHint(),
          new GH_HintSeparator(),
          new GH_Point3dHint(),
          new GH_Vector3dHint(),
          new GH_PlaneHint(),
          new GH_IntervalHint(),
          new GH_UVIntervalHint(),
          new GH_Rectangle3dHint(),
          new GH_BoxHint(),
          new GH_TransformHint(),
          new GH_HintSeparator(),
          new GH_LineHint(),
          new GH_CircleHint(),
          new GH_ArcHint(),
          new GH_PolylineHint(),
          new GH_CurveHint(),
          new GH_SurfaceHint(),
          new GH_BrepHint(),
          new GH_SubDHint(),
          new GH_MeshHint(),
          new GH_GeometryBaseHint()
        };
      }
    }

    /// <summary>
    /// Create source code for editing.
    /// </summary>
    /// <param name="code">The language specific source code to insert into the template.</param>
    /// <returns>A string that contains all the source code.</returns>
    protected override string CreateSourceForEdit(ScriptSource code)
    {
      if (code == null)
      {
        throw new ArgumentNullException("code");
      }
      // The edit template only receives the Imports, the RunScript parameter list, the script body
      // and the additional code; the compile-only tags are not filled here.
      var source = ScriptComponents.Resources.VB_Edit_Template;
      source = source.Replace(Tag_CustomUsingContent, CodeBlock_Imports(code));
      source = source.Replace(Tag_RunScriptArguments, CodeBlock_Parameters());
      source = source.Replace(Tag_RunScriptContent, code.ScriptCode);
      source = source.Replace(Tag_AdditionalContent, code.AdditionalCode);

      logger?.Invoke("sourceForEdit: " + Environment.NewLine + source);

      return source;
    }

    /// <summary>
    /// Create source code that can be compiled.
    /// </summary>
    /// <returns>A tuple whose last item contains all the source code.</returns>
    protected override Tuple<int,int,int, string> CreateSourceForCompile(ScriptSource code)
    {
      if (code == null)
      {
        throw new ArgumentNullException("code");
      }

      // Each Replace runs over the whole text, so the order of substitution matters: user code is
      // inserted first, and the generated input, output and invocation blocks follow.
      var source = ScriptComponents.Resources.VB_Script_Template;
      source = source.Replace(Tag_CustomUsingContent, CodeBlock_Imports(code));
      source = source.Replace(Tag_RunScriptArguments, CodeBlock_Parameters());
      // Start and end marker tags are replaced with empty strings so they leave no trace in the
      // compiled text.
      source = source.Replace(Tag_RunScriptStart, string.Empty);
      source = source.Replace(Tag_RunScriptContent, code.ScriptCode);
      source = source.Replace(Tag_RunScriptEnd, string.Empty);
      source = source.Replace(Tag_AdditionalStart, string.Empty);
      source = source.Replace(Tag_AdditionalContent, code.AdditionalCode);
      source = source.Replace(Tag_AssignInputs, CodeBlock_InputParameterAssignment());
      source = source.Replace(Tag_DeclareOutputs, CodeBlock_OutputParameterDeclarations());
      source = source.Replace(Tag_InvokeArguments, CodeBlock_ParameterSignature());
      source = source.Replace(Tag_AssignOutputs, CodeBlock_ParameterAssignment());
      source = source.Replace(Tag_AdditionalEnd, string.Empty);
      source = source.Replace(Tag_InvokeScriptStart, string.Empty);
      source = source.Replace(Tag_InvokeScriptEnd, string.Empty);

      logger?.Invoke("VB sourceForCompile: " + Environment.NewLine + source);

      // The three leading integers are always -1 in this implementation, and only the fourth item
      // carries the generated source.
      return new Tuple<int, int, int, string>(-1, -1, -1, source);
    }

    /// <summary>
    /// Implements a compile function for this language.
    /// </summary>
    /// <param name="assemblyName">The name of the assembly to produce.</param>
    /// <param name="source">The source code to compile.</param>
    /// <returns>The compilation of the source code.</returns>
    protected override Compilation CompileSource(string assemblyName, string source)
    {
      // All of the generated source goes into one syntax tree. It is compiled as a DLL whose VB
      // script class name is "Script", with references supplied by GetReferences.
      var vbParsedSyntaxTree = VisualBasicSyntaxTree.ParseText(source);
      var vbCompilationOptions = new VisualBasicCompilationOptions(
        OutputKind.DynamicallyLinkedLibrary, scriptClassName: "Script");

      return VisualBasicCompilation.Create(
                                       assemblyName,
                                       new[] { vbParsedSyntaxTree },
                                       references: GetReferences(),
                                       options: vbCompilationOptions);
    }

    /// <summary>
    /// Create the block of VB code containing Option and Imports lines.
    /// </summary>
    /// <param name="script">The scripting hook holder that holds the imports</param>
    /// <returns>A block of text containing all the imports.</returns>
    private string CodeBlock_Imports(ScriptSource script)
    {
      if (script == null)
      {
        throw new ArgumentNullException("script");
      }
      // See if the component has requested to use custom imports:
      if (script.CustomUsing)
      {
        // When custom imports are requested, the stored UsingCode is returned verbatim, and
        // neither the default list nor the reference scan is used.
        return script.UsingCode;
      }

      // Build the imports list from the loaded libraries.
      var block = new StringBuilder();
      block.AppendLine("Imports System.IO");
      block.AppendLine("Imports System.Linq");
      block.AppendLine("Imports System.Data");
      block.AppendLine("Imports System.Drawing");
      block.AppendLine("Imports System.Reflection");
      block.AppendLine("Imports System.Windows.Forms");
      block.AppendLine("Imports System.Xml");
      block.AppendLine("Imports System.Xml.Linq");
      block.AppendLine("Imports System.Runtime.InteropServices");
      block.AppendLine();
      block.AppendLine("Imports Rhino.DocObjects");
      block.AppendLine("Imports Rhino.Collections");
      block.AppendLine("Imports GH_IO");
      // The last default line is added without a newline. If there are no references, the block
      // ends without a trailing line break; otherwise the AppendLine below starts the reference
      // imports on a new line.
      block.Append("Imports GH_IO.Serialization");

      if (script.References == null)
      {
        return block.ToString();
      }

      if (script.References.Count == 0)
      {
        return block.ToString();
      }

      block.AppendLine();
      // Each reference path adds either one Imports line per namespace found in the loaded
      // assembly or a VB comment line, starting with an apostrophe, that records why nothing was
      // imported. A bad reference therefore never stops the block from being built.
      foreach (string ghRef in script.References)
      {
        if (File.Exists(ghRef))
        {
          try
          {
            List<string> nspaces = GH_ScriptComponentUtilities.FindAllNameSpaces(Assembly.LoadFrom(ghRef));

            if (nspaces == null || nspaces.Count == 0)
            {
              block.AppendLine($"'No namespaces could be found for '{ghRef}'");
              continue;
            }
            foreach (string nspace in nspaces)
            {
              // Empty namespace names are skipped so that no bare "Imports" line is written.
              if (string.IsNullOrEmpty(nspace))
                continue;

              block.AppendLine($"Imports {nspace}");
            }
          }
          catch (Exception e)
          {
            block.AppendLine($"'Import failed for '{ghRef}': {e.Message}");
          }
        }
        else
        {
          block.AppendLine($"'Import failed for '{ghRef}'. File not found.");
        }
      }

      // Logging happens only on the path with references; the early returns above log nothing.
      logger?.Invoke("--- CodeBlock_Imports");
      logger?.Invoke(block.ToString());
      logger?.Invoke("---");

      block.AppendLine();
      return block.ToString();
    }

    /// <summary>
    /// Generate a block of VB code stating the Input and Output parameters.
    /// </summary>
    /// <returns>A block of text with all the input output with type hints.</returns>
    private string CodeBlock_Parameters()
    {
      string inputs = CodeBlock_InputParameters();
      string outputs = CodeBlock_OutputParameters();

      // The two parts are joined with a comma only when both are non-empty. For example, "ByVal x
      // As Object, ByVal y As Object" and "ByRef A As Object" become one list, while an empty side
      // yields just the other side.
      if (string.IsNullOrEmpty(inputs) && string.IsNullOrEmpty(outputs))
        return string.Empty;
      if (string.IsNullOrEmpty(inputs))
        return outputs;
      if (string.IsNullOrEmpty(outputs))
        return inputs;

      return inputs + ", " + outputs;
    }

    /// <summary>
    /// Generate a block of VB code stating the Input parameters.
    /// </summary>
    /// <returns>A block of text with all the input with type hints.</returns>
    private string CodeBlock_InputParameters()
    {
      List<string> parmStrings = new List<string>();
      string parms = string.Empty;

      if (Params.Input.Count == 0)
      {
        return parms;
      }

      for(int i = 0; i <= Params.Input.Count -1; i++)
      {
        // Every input is cast to Param_ScriptVariable, so each input parameter must be of that
        // type or the cast throws.
        Param_ScriptVariable param = (Param_ScriptVariable)Params.Input[i];
        // Object is used both when there is no hint and when the hint's TypeName is empty.
        string type = "Object";
        if (param.TypeHint != null)
        {
          type = param.TypeHint.TypeName;
        }

        if(string.IsNullOrEmpty(type))
        {
          type = "Object";
        }

        string declaration = string.Empty;
        string name = GH_Convert.ToVariableName(param.NickName);
        name = MungeParameterName(name);
        // The access mode picks the shape. For an input x whose hint TypeName is Double, item
        // access gives "ByVal x As Double", list gives "ByVal x As List(Of Double)" and tree gives
        // "ByVal x As DataTree(Of Double)".
        switch (param.Access)
        {
          case GH_ParamAccess.item:
            declaration = string.Format("ByVal {0} As {1}", name, type);
            break;

          case GH_ParamAccess.list:
            declaration = string.Format("ByVal {0} As List(Of {1})", name, type);
            break;

          case GH_ParamAccess.tree:
            declaration = string.Format("ByVal {0} As DataTree(Of {1})", name, type);
            break;
        }

        parmStrings.Add(declaration);
      }

      if (parmStrings.Count == 1)
      {
        parms = parmStrings[0];
      }
      else
      {
        parms = String.Join(", ", parmStrings.ToArray());
      }

      return parms;
    }

    /// <summary>
    /// Generate a block of VB code stating the Output parameters.
    /// </summary>
    /// <returns>A block of text with all the output parameters.</returns>
    private string CodeBlock_OutputParameters()
    {
      List<string> parmStrings = new List<string>();
      string parms = string.Empty;

      // Outputs before FirstOutputIndex are skipped, so when the count equals that index there are
      // no script outputs to declare.
      if (Params.Output.Count == FirstOutputIndex)
      {
        return parms;
      }

      for(int i = FirstOutputIndex; i <= Params.Output.Count - 1; i++)
      {
        IGH_Param param = Params.Output[i];
        string name = GH_Convert.ToVariableName(param.NickName);
        name = MungeParameterName(name);
        // Outputs carry no type hint and are always declared ByRef As Object, so the script can
        // assign any value back.
        string declaration = string.Format("ByRef {0} As Object", name);
        parmStrings.Add(declaration);
      }

      if (parmStrings.Count == 0)
      {
        parms = string.Empty;
      }
      else
      {
        parms = String.Join(", ", parmStrings.ToArray());
      }

      return parms;
    }

    /// <summary>
    /// Code block to reinterpret the script input variable token as an input parameter variable.
    /// </summary>
    /// <returns>The block of code assigning input parameters to variables.</returns>
    private string CodeBlock_InputParameterAssignment()
    {
      StringBuilder inputs = new StringBuilder();
      string TemplateItem = ScriptComponents.Resources.VB_InputParamItem_Template;
      string TemplateList = ScriptComponents.Resources.VB_InputParamList_Template;
      string TemplateTree = ScriptComponents.Resources.VB_InputParamTree_Template;

      for (int i = 0; i <= Params.Input.Count - 1; i++)
      {
        Param_ScriptVariable param = (Param_ScriptVariable)Params.Input[i];
        string variable = GH_Convert.ToVariableName(param.NickName);
        variable = MungeParameterName(variable);
        IGH_TypeHint hint = param.TypeHint;
        // Unlike the parameter list, the default here is the fully qualified "System.Object", and
        // a hint's TypeName is used as is.
        string typeName = "System.Object";

        if(hint != null)
          typeName = hint.TypeName;

        string declare = string.Empty;

        // One of three resource templates is chosen according to the parameter's access mode.
        switch (Params.Input[i].Access)
        {
          case GH_ParamAccess.item:
            {
              declare = TemplateItem;
              break;
            }
          case GH_ParamAccess.list:
            {
              declare = TemplateList;
              break;
            }

          case GH_ParamAccess.tree:
            {
              declare = TemplateTree;
              break;
            }
          default:
            {
              Tracing.Assert(new Guid("{59BDA08B-E7BD-42e5-B72F-4740E62311B6}"),
                             "Invalid Parameter Access flag. Source code generation failed.");
              // An unknown access mode aborts the whole block: any declarations already built for
              // earlier inputs are discarded as well.
              return string.Empty;
            }
        }

        // The three placeholder tokens in the template receive the variable name, the type name
        // and the input's index. For example, item input 0 named x with no hint gets x,
        // System.Object and 0.
        declare = declare.Replace("{7F0A2DDA-D43D}", variable);
        declare = declare.Replace("{C62D29C7-F213}", typeName);
        declare = declare.Replace("{C9474A41-931A}", i.ToString());
        inputs.Append(declare + Environment.NewLine);
      }

      return inputs.ToString();
    }

    /// <summary>
    /// Return a block of code to declare local scripting variables.
    /// </summary>
    /// <returns>A block of text with script variable declarations.</returns>
    private string CodeBlock_OutputParameterDeclarations()
    {
      StringBuilder decls = new StringBuilder();

      for (int i = FirstOutputIndex; i <= Params.Output.Count - 1; i++)
      {
        IGH_Param param = Params.Output[i];
        string variable = GH_Convert.ToVariableName(param.NickName);
        variable = MungeParameterName(variable);
        // Each output becomes a local initialised to Nothing, with a two-space indent, so an
        // output the script never sets still has a defined value.
        decls.AppendLine(string.Format("  Dim {0} As System.Object = Nothing", variable));
      }

      return decls.ToString();
    }

    /// <summary>
    /// Return a block of code listing the input and output parameter names.
    /// </summary>
    /// <returns>A block of text with the script parameter names.</returns>
    private string CodeBlock_ParameterSignature()
    {
      List<string> parms = new List<string>();

      // Inputs come first and then outputs from FirstOutputIndex, the same order
      // CodeBlock_Parameters declares them in, so the argument list lines up with the RunScript
      // signature. For example, inputs x and y and output A give "x, y, A".
      for(int i = 0; i <= Params.Input.Count -1; i++)
      {
        string variable = GH_Convert.ToVariableName(Params.Input[i].NickName);
        variable = MungeParameterName(variable);
        parms.Add(variable);
      }

      for(int i = FirstOutputIndex; i <= Params.Output.Count - 1; i++)
      {
        string variable = GH_Convert.ToVariableName(Params.Output[i].NickName);
        variable = MungeParameterName(variable);
        parms.Add(variable);
      }

      return string.Join(", ", parms.ToArray());
    }

    /// <summary>
    /// Return a block of code to assign output parameters.
    /// </summary>
    /// <returns>A block of text with script parameter assignments.</returns>
    private string CodeBlock_ParameterAssignment()
    {
      StringBuilder assign = new StringBuilder();
      string template = ScriptComponents.Resources.VB_OutputParam_Template;

      for(int i = FirstOutputIndex; i <= Params.Output.Count -1; i++)
      {
        string variable = GH_Convert.ToVariableName(Params.Output[i].NickName);
        variable = MungeParameterName(variable);
        string loop = string.Empty;

        loop = template.Replace("{7F0A2DDA-D43D}", variable);
        // The index written is the output's real position in Params.Output, including the
        // FirstOutputIndex offset. For example, with FirstOutputIndex 1, output A at position 1
        // gets "1".
        loop = loop.Replace("{C9474A41-931A}", i.ToString());

        assign.Append(loop);
      }

      return assign.ToString();
    }

    /// <summary>
    /// Wraps a name that matches a VB keyword, ignoring case, in square brackets, which is VB's
    /// escaped-identifier form. For example, "next" becomes "[next]" while "x" is returned
    /// unchanged. The name must not be null, because it is upper-cased before the lookup.
    /// </summary>
    public static string MungeParameterName(string name)
    {
      if(m_keywords == null)
      {
        m_keywords = new SortedDictionary<string, string>();
        // The keyword resource is split on each character of Environment.NewLine with empty
        // entries dropped, so blank lines and the gap between CR and LF produce no keys.
        string[] keywords = ScriptComponents.Resources.VB_LanguageKeywords.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
        foreach(string keyword in keywords)
        {
          m_keywords.Add(keyword.ToUpperInvariant(), keyword);
        }
      }

      if(m_keywords.ContainsKey(name.ToUpperInvariant()))
      {
        return string.Format("[{0}]", name);
      }
      else
      {
        return name;
      }
    }

    /// <summary>
    /// Provides Icon image.
    /// </summary>
    protected override Bitmap Icon
    {
      get
      {
        return ScriptComponents.Resources.VB_24x24;
      }
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid
    {
      // This identifier is also the UpgradeTo target in Upgrader_VB, so changing it would break
      // that upgrade path.
      get { return new Guid("{079BD9BD-54A0-41d4-98AF-DB999015F63D}"); }
    }

    protected override string HtmlHelp_Source()
    {
      // Assembles the component help page from a title, a description and a series of remarks,
      // then returns it rendered as HTML.
      var help = new GH_HtmlFormatter
      {
        Title = "VB.NET Scripting",
        Description =
          "This component attempts to compile and run user specified VB.NET code. " +
          "By default, the component contains no code. You can supply code by double-clicking the component or by picking the \"Edit…\" menu item. " +
          "<BR><BR>" +
          "Any errors that occur during compilation are sent to the 'out' output parameter and the component menu. " +
          "<BR><BR> By default, there are two input parameters {x,y} and one output parameter {A}, all of which are of type <a href=\"http://msdn.microsoft.com/en-us/library/system.object.aspx\" target=\"_blank\">System.Object</a>. " +
          "Input and output parameters can be added, deleted and renamed through the component menu.",
        ContactURI = "scripting@vendor.example"
      };
      help.AddRemark(
        "If you are certain that a specific input parameter always provides data of the same type (say, Integer or OnCircle), then you can specify " +
        "a type-hint for that parameter. Type-hints improve type-fidelity and runtime performance by removing some late-binding issues. " +
        "<BR> Output parameters do not support type-hints at this point in spacetime."
      );
      help.AddRemark(
        "You can use the Print() functions to echo strings to the 'out' parameter. Print works similar to " +
        "<a href=\"http://msdn.microsoft.com/en-us/library/system.string.format.aspx\" target=\"_blank\">System.String.Format()</a>."
      );
      help.AddRemark(
        "You can use the Reflect() functions to gain information regarding classes and methods. For example, if you wish to get more information about the " +
        "data that is available through the input parameter 'x', write: <BR> Reflect(x) <BR><BR> A string with " +
        "type method information will be written to the 'out' parameter. Overloaded methods will appear only once in this list. " +
        "<BR><BR> " +
        "If you want additional information about a specific method, then use: <BR> Reflect(x, \"MethodName\") " +
        "<BR><BR> Which does provide information for all overloads."
      );
      help.AddRemark("Inside your code you can use the 'app' field which references the currently active MRhinoApp instance.");
      help.AddRemark("Inside your code you can use the 'doc' field which references the currently active MRhinoDoc instance.");
      help.AddRemark("Since your custom code ends up inside a method of a class definition, you cannot define additional custom classes or methods. If you want more information about how the compiled source code looks, you can export the code via the component menu.");
      help.AddRemark(
        "All VB.NET user code is placed inside a dynamically generated class template which is then compiled into an assembly using the " +
        "<a href=\"http://en.wikipedia.org/wiki/Common_Language_Runtime\" target=\"_blank\">CLR</a> compiler that ships with the " +
        "DotNET framework. This assembly exists purely in the memory of the computer and will not be unloaded until Rhino exits."
      );
      return help.HtmlFormat();
    }

    protected override string SourceCodeDialogTitle => "VB Source code output";

    protected override string SourceCodeFileFilter => "Visual Basic code (*.vb)|*.vb";

    protected override string SourceCodeProductName => "Visual Basic";

    /// <summary>
    /// Identifies the language as VB to the shared script editor machinery.
    /// </summary>
    protected override GUI.Script.Cs.GH_ScriptLanguage Language => GUI.Script.Cs.GH_ScriptLanguage.VB;
  }
}
