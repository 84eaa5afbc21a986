/*
 * Builds VB.NET source for a script component by filling a template resource with blocks generated
 * from the component's parameters and the user's script, then compiles that text in memory with
 * VBCodeProvider. CreateSource drives the generation: each CodeBlock_ method reads Params.Input
 * and Params.Output and returns one text fragment that replaces one placeholder token in the
 * template. Every output-related block starts at output index 1, so output 0 never gets a
 * declaration, argument or assignment. Inputs are cast to Param_ScriptVariable, so each input must
 * be of that type or generation throws.
 */
using Grasshopper.GUI.HTML;
using Grasshopper.Kernel;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace ScriptComponents
{
  /// <summary>
  /// VB.NET variant of the generic script component; the base class calls these overrides to get
  /// type hints, source text, compilation and UI strings.
  /// </summary>
  public class Component_VBNET_Script_OBSOLETE : Component_GenericScript_OBSOLETE
  {
    public Component_VBNET_Script_OBSOLETE()
      : base("VB Script", "VB", "A VB.NET scriptable component") { }

    /// <summary>
    /// Builds a new list on every read. GH_HintSeparator entries group the hints into blocks, and
    /// GH_NullHint comes first.
    /// </summary>
    protected override List<Grasshopper.Kernel.Parameters.IGH_TypeHint> AvailableTypeHints
    {
      get
      {
        return new List<Grasshopper.Kernel.Parameters.IGH_TypeHint>()
        {
          new Grasshopper.Kernel.Parameters.Hints.GH_NullHint(),
          new Grasshopper.Kernel.Parameters.Hints.GH_HintSeparator(),
          new Grasshopper.Kernel.Parameters.Hints.GH_BooleanHint_VB(),
          new Grasshopper.Kernel.Parameters.Hints.GH_IntegerHint_VB(),
          new Grasshopper.Kernel.Parameters.Hints.GH_DoubleHint_VB(),
          new Grasshopper.Kernel.Parameters.Hints.GH_ComplexHint(),
          new Grasshopper.Kernel.Parameters.Hints.GH_StringHint_VB(),
          new Grasshopper.Kernel.Parameters.Hints.GH_DateTimeHint(),
          new Grasshopper.Kernel.Parameters.Hints.GH_ColorHint(),
          new Grasshopper.Kernel.Parameters.Hints.GH_GuidHint(),
          new Grasshopper.Kernel.Parameters.Hints.GH_HintSeparator(),
          new Grasshopper.Kernel.Parameters.Hints.GH_Point3dHint(),
          new Grasshopper.Kernel.Parameters.Hints.GH_Vector3dHint(),
          new Grasshopper.Kernel.Parameters.Hints.GH_PlaneHint(),
          new Grasshopper.Kernel.Parameters.Hints.GH_IntervalHint(),
          new Grasshopper.Kernel.Parameters.Hints.GH_UVIntervalHint(),
          new Grasshopper.Kernel.Parameters.Hints.GH_Rectangle3dHint(),
          new Grasshopper.Kernel.Parameters.Hints.GH_BoxHint(),
          new Grasshopper.Kernel.Parameters.Hints.GH_TransformHint(),
          new Grasshopper.Kernel.Parameters.Hints.GH_HintSeparator(),
          new Grasshopper.Kernel.Parameters.Hints.GH_LineHint(),
          new Grasshopper.Kernel.Parameters.Hints.GH_CircleHint(),
          new Grasshopper.Kernel.Parameters.Hints.GH_ArcHint(),
          new Grasshopper.Kernel.Parameters.Hints.GH_PolylineHint(),
          new Grasshopper.Kernel.Parameters.Hints.GH_CurveHint(),
          new Grasshopper.Kernel.Parameters.Hints.GH_SurfaceHint(),
          new Grasshopper.Kernel.Parameters.Hints.GH_BrepHint(),
          new Grasshopper.Kernel.Parameters.Hints.GH_MeshHint(),
          new Grasshopper.Kernel.Parameters.Hints.GH_GeometryBaseHint()
        };
      }
    }

    /// <summary>
    /// Uses a new VBCodeProvider for each compile, with the settings returned by CompilerParams();
    /// errors come back inside the CompilerResults rather than as exceptions.
    /// </summary>
    protected override CompilerResults CompileSource(string source)
    {
      Microsoft.VisualBasic.VBCodeProvider provider = new Microsoft.VisualBasic.VBCodeProvider();
      return provider.CompileAssemblyFromSource(CompilerParams(), source);
    }

    /// <summary>
    /// Replaces placeholders in order. ScriptCode and AdditionalCode go in before the later tokens
    /// are replaced, so any later token that appears in user text gets replaced too.
    /// </summary>
    protected override string CreateSource(ScriptSource script)
    {
      if (script == null)
      {
        throw new ArgumentNullException("script");
      }

      string source = Resources.VB_Script_Template;
      source = source.Replace("{F1E9C364-7C5C}", CodeBlock_Imports(script));
      // Writes the current local year into the generated text.
      source = source.Replace("{D02A6304-4F0B}", DateTime.Now.Year.ToString());
      source = source.Replace("{C5D44693-359B}", CodeBlock_Parameters());
      source = source.Replace("{661C96CD-DE31}", script.ScriptCode);
      source = source.Replace("{5EFBB44A-673A}", script.AdditionalCode);
      source = source.Replace("{9DA6A9FD-EDED}", CodeBlock_InputParameterAssignment());
      source = source.Replace("{64702E61-FE2B}", CodeBlock_OutputParameterDeclarations());
      source = source.Replace("{1A0040B5-9A3F}", CodeBlock_ParameterSignature());
      source = source.Replace("{04BE4B3A-3ED4}", CodeBlock_ParameterAssignment());
      return source;
    }

    /// <summary>
    /// Makes one line per result. Each namespace found in a referenced assembly becomes an Imports
    /// line. Each failure becomes a line that starts with an apostrophe, so it is a VB comment and
    /// the source still compiles. A null or empty reference list gives an empty string.
    /// </summary>
    private string CodeBlock_Imports(ScriptSource script)
    {
      if (script == null)
      {
        throw new ArgumentNullException("script");
      }

      if (script.References == null)
      {
        return string.Empty;
      }

      if (script.References.Count == 0)
      {
        return string.Empty;
      }

      StringBuilder stringBuilder = new StringBuilder();
      foreach (string reference in script.References)
      {
        if (File.Exists(reference))
        {
          try
          {
            // Assembly.LoadFrom loads the referenced file into the running process just to list
            // its namespaces; load errors such as a bad image are caught below.
            var assembly = Assembly.LoadFrom(reference);
            var namespaces = GH_ScriptComponentUtilities.FindAllNameSpaces(assembly);

            if (namespaces == null || namespaces.Count == 0)
            {
              stringBuilder.AppendLine(string.Format("'No namespaces could be found for '{0}'", reference));
            }
            else
            {
              foreach (string ns in namespaces)
              {
                // Skips null or empty namespace names, which would otherwise produce a bare
                // "Imports" line.
                if (ns != null && ns.Length > 0)
                {
                  stringBuilder.AppendLine(string.Format("Imports {0}", ns));
                }
              }
            }
          }
          catch (Exception ex)
          {
            stringBuilder.AppendLine(string.Format("'Import failed for '{0}': {1}", reference, ex.Message));
          }
        }
        else
        {
          stringBuilder.AppendLine(string.Format("'Import failed for '{0}'. File not found.", reference));
        }
      }
      return stringBuilder.ToString();
    }

    /// <summary>
    /// Joins input declarations and output declarations with a comma only when both are non-empty.
    /// Example: item input x and list input y with no hints, plus output A at index 1, give "ByVal
    /// x As Object, ByVal y As List(Of Object), ByRef A As Object".
    /// </summary>
    private string CodeBlock_Parameters()
    {
      string inputs = CodeBlock_InputParameters();
      string outputs = CodeBlock_OutputParameters();

      if (string.IsNullOrEmpty(inputs) && string.IsNullOrEmpty(outputs))
      {
        return string.Empty;
      }

      if (string.IsNullOrEmpty(inputs))
      {
        return outputs;
      }

      if (string.IsNullOrEmpty(outputs))
      {
        return inputs;
      }

      return inputs + ", " + outputs;
    }

    /// <summary>
    /// Declares each input by its access kind: item as a plain type, list as List(Of T), tree as
    /// DataTree(Of T). The type falls back to "Object" when there is no hint or when the hint's
    /// TypeName is empty.
    /// </summary>
    private string CodeBlock_InputParameters()
    {
      List<string> list = new List<string>();
      string result = string.Empty;

      if (base.Params.Input.Count == 0)
      {
        return result;
      }

      // Keeps input order, which must match the order CodeBlock_ParameterSignature and
      // CodeBlock_InputParameterAssignment use.
      for (int i = 0; i <= base.Params.Input.Count - 1; i++)
      {
        Grasshopper.Kernel.Parameters.Param_ScriptVariable param = (Grasshopper.Kernel.Parameters.Param_ScriptVariable)base.Params.Input[i];
        string type = "Object";

        if (param.TypeHint != null)
        {
          type = param.TypeHint.TypeName;
        }

        if (string.IsNullOrEmpty(type))
        {
          type = "Object";
        }

        string declaration = string.Empty;
        // An access value outside the three cases leaves declaration empty, and the empty string is
        // still joined into the signature.
        switch (param.Access)
        {
        case Grasshopper.Kernel.GH_ParamAccess.item:
          declaration = string.Format("ByVal {0} As {1}", param.NickName, type);
          break;
        case Grasshopper.Kernel.GH_ParamAccess.list:
          declaration = string.Format("ByVal {0} As List(Of {1})", param.NickName, type);
          break;
        case Grasshopper.Kernel.GH_ParamAccess.tree:
          declaration = string.Format("ByVal {0} As DataTree(Of {1})", param.NickName, type);
          break;
        }

        list.Add(declaration);
      }

      if (list.Count == 0)
      {
        result = list[0];
      }
      else
      {
        result = string.Join(", ", list.ToArray<string>());
      }

      return result;
    }

    /// <summary>
    /// Declares every output except index 0 as ByRef Object. With exactly one output the result is
    /// empty, because only output 0 exists.
    /// </summary>
    private string CodeBlock_OutputParameters()
    {
      List<string> list = new List<string>();
      string result = string.Empty;
      if (base.Params.Output.Count == 1)
      {
        return result;
      }

      for (int i = 1; i <= base.Params.Output.Count - 1; i++)
      {
        Grasshopper.Kernel.IGH_Param param = base.Params.Output[i];
        list.Add(string.Format("ByRef {0} As Object", param.NickName));
      }

      if (list.Count == 0)
      {
        result = list[0];
      }
      else
      {
        result = string.Join(", ", list.ToArray<string>());
      }

      return result;
    }

    /// <summary>
    /// Fills one per-access template per input with the nickname, type name and input index, ending
    /// each with a newline. Here the default type is "System.Object", and an empty hint TypeName is
    /// passed through unchanged.
    /// </summary>
    private string CodeBlock_InputParameterAssignment()
    {
      StringBuilder stringBuilder = new StringBuilder();
      for (int i = 0; i <= base.Params.Input.Count - 1; i++)
      {
        string nickName = base.Params.Input[i].NickName;
        Grasshopper.Kernel.Parameters.IGH_TypeHint typeHint = ((Grasshopper.Kernel.Parameters.Param_ScriptVariable)base.Params.Input[i]).TypeHint;
        string typeName = "System.Object";

        if (typeHint != null)
        {
          typeName = typeHint.TypeName;
        }

        string declare = string.Empty;
        switch (base.Params.Input[i].Access)
        {
        case Grasshopper.Kernel.GH_ParamAccess.item:
          declare = Resources.VB_InputParamItem_Template;
          break;
        case Grasshopper.Kernel.GH_ParamAccess.list:
          declare = Resources.VB_InputParamList_Template;
          break;
        case Grasshopper.Kernel.GH_ParamAccess.tree:
          declare = Resources.VB_InputParamTree_Template;
          break;
        // An unknown access value asserts and discards the whole block, including lines already
        // built for earlier inputs.
        default:
          Grasshopper.Tracing.Assert(new Guid("{59BDA08B-E7BD-42e5-B72F-4740E62311B6}"), "Invalid Parameter Access flag. Source code generation failed.");
          return string.Empty;
        }

        declare = declare.Replace("{7F0A2DDA-D43D}", nickName);
        declare = declare.Replace("{C62D29C7-F213}", typeName);
        // The index ties the generated code to the input at this position, so reordering inputs
        // changes which data each name receives.
        declare = declare.Replace("{C9474A41-931A}", i.ToString());
        stringBuilder.Append(declare + Environment.NewLine);
      }
      return stringBuilder.ToString();
    }

    /// <summary>
    /// Emits an indented local Dim for each output from index 1, initialised to Nothing. Outputs
    /// with no assignment in user code therefore keep a defined value.
    /// </summary>
    private string CodeBlock_OutputParameterDeclarations()
    {
      StringBuilder stringBuilder = new StringBuilder();
      for (int i = 1; i <= base.Params.Output.Count - 1; i++)
      {
        stringBuilder.AppendLine(string.Format("  Dim {0} As System.Object = Nothing", base.Params.Output[i].NickName));
      }
      return stringBuilder.ToString();
    }

    /// <summary>
    /// Lists bare nicknames, inputs first and then outputs from index 1, in the same order
    /// CodeBlock_Parameters declares them. With x, y and A the result is "x, y, A".
    /// </summary>
    private string CodeBlock_ParameterSignature()
    {
      List<string> list = new List<string>();
      for (int i = 0; i <= base.Params.Input.Count - 1; i++)
      {
        list.Add(base.Params.Input[i].NickName);
      }

      for (int i = 1; i <= base.Params.Output.Count - 1; i++)
      {
        list.Add(base.Params.Output[i].NickName);
      }

      return string.Join(", ", list.ToArray<string>());
    }

    /// <summary>
    /// Fills the output template once per output from index 1 with its nickname and index. Unlike
    /// the input block, it adds no newline between entries.
    /// </summary>
    private string CodeBlock_ParameterAssignment()
    {
      StringBuilder stringBuilder = new StringBuilder();
      for (int i = 1; i <= base.Params.Output.Count - 1; i++)
      {
        string nickName = base.Params.Output[i].NickName;
        string template = Resources.VB_OutputParam_Template;
        template = template.Replace("{7F0A2DDA-D43D}", nickName);
        template = template.Replace("{C9474A41-931A}", i.ToString());
        stringBuilder.Append(template);
      }
      return stringBuilder.ToString();
    }

    /// <summary>
    /// Starting text placed in a new component's editor; it is a single VB comment line, so it
    /// compiles to nothing.
    /// </summary>
    protected override string DefaultCode
    {
      get
      {
        return "    'your code goes here…";
      }
    }

    protected override Bitmap Icon
    {
      get
      {
        return Resources.VB_24x24;
      }
    }

    /// <summary>
    /// Identifies this component type in saved documents, so changing it would stop existing files
    /// from matching this class.
    /// </summary>
    public override Guid ComponentGuid
    {
      get
      {
        return new Guid("{1E9E08FC-C31E-49eb-A36C-90DE5E62E5F5}");
      }
    }

    /// <summary>
    /// Builds the component's HTML help page from a title, a description and a series of
    /// gray-on-black remarks.
    /// </summary>
    protected override string HtmlHelp_Source()
    {
      GH_HtmlFormatter htmlFormatter = new GH_HtmlFormatter();
      htmlFormatter.Title = "VB.NET Scripting";
      htmlFormatter.Description = "This component attempts to compile and run user specified VB.NET code. By default, the component contains no code. You can supply code by double-clicking the component or by picking the \"Edit…\" menu item. <BR><BR>Any errors that occur during compilation are sent to the 'out' output parameter and the component menu. <BR><BR> By default, there are two input parameters {x,y} and one output parameter {A}, all of which are of type <a href=\"http://msdn.microsoft.com/en-us/library/system.object.aspx\" target=\"_blank\">System.Object</a>. Input and output parameters can be added, deleted and renamed through the component menu.";
      htmlFormatter.ContactURI = "support@scripthelp.example";
      htmlFormatter.AddRemark("If you are certain that a specific input parameter always provides data of the same type (say, Integer or OnCircle), then you can specify a type-hint for that parameter. Type-hints improve type-fidelity and runtime performance by removing some late-binding issues. <BR> Output parameters do not support type-hints at this point in spacetime.", GH_HtmlFormatterPalette.Gray, GH_HtmlFormatterPalette.Black);
      htmlFormatter.AddRemark("You can use the Print() functions to echo strings to the 'out' parameter. Print works similar to <a href=\"http://msdn.microsoft.com/en-us/library/system.string.format.aspx\" target=\"_blank\">System.String.Format()</a>.", GH_HtmlFormatterPalette.Gray, GH_HtmlFormatterPalette.Black);
      htmlFormatter.AddRemark("You can use the Reflect() functions to gain information regarding classes and methods. For example, if you wish to get more information about the data that is available through the input parameter 'x', write: <BR> Reflect(x) <BR><BR> A string with type method information will be written to the 'out' parameter. Overloaded methods will appear only once in this list. <BR><BR> If you want additional information about a specific method, then use: <BR> Reflect(x, \"MethodName\") <BR><BR> Which does provide information for all overloads.", GH_HtmlFormatterPalette.Gray, GH_HtmlFormatterPalette.Black);
      htmlFormatter.AddRemark("Inside your code you can use the 'app' field which references the currently active MRhinoApp instance.", GH_HtmlFormatterPalette.Gray, GH_HtmlFormatterPalette.Black);
      htmlFormatter.AddRemark("Inside your code you can use the 'doc' field which references the currently active MRhinoDoc instance.", GH_HtmlFormatterPalette.Gray, GH_HtmlFormatterPalette.Black);
      htmlFormatter.AddRemark("Since your custom code ends up inside a method of a class definition, you cannot define additional custom classes or methods. If you want more information about how the compiled source code looks, you can export the code via the component menu.", GH_HtmlFormatterPalette.Gray, GH_HtmlFormatterPalette.Black);
      htmlFormatter.AddRemark("All VB.NET user code is placed inside a dynamically generated class template which is then compiled into an assembly using the <a href=\"http://en.wikipedia.org/wiki/Common_Language_Runtime\" target=\"_blank\">CLR</a> compiler that ships with the DotNET framework. This assembly exists purely in the memory of the computer and will not be unloaded until Rhino exits.", GH_HtmlFormatterPalette.Gray, GH_HtmlFormatterPalette.Black);
      return htmlFormatter.HtmlFormat();
    }

    protected override string SourceCodeDialogTitle
    {
      get
      {
        return "VB Source code output";
      }
    }

    /// <summary>
    /// Open/save dialog filter string in the usual "label|pattern" form.
    /// </summary>
    protected override string SourceCodeFileFilter
    {
      get
      {
        return "Visual Basic code (*.vb)|*.vb";
      }
    }

    protected override string SourceCodeProductName
    {
      get
      {
        return "Visual Basic";
      }
    }

    /// <summary>
    /// Tells the shared script editor to treat the code as VB.
    /// </summary>
    protected override GUI.Script.Cs.GH_ScriptLanguage Language
    {
      get
      {
        return GUI.Script.Cs.GH_ScriptLanguage.VB;
      }
    }
  }
}
