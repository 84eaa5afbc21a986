/*
 * Turns the user's C# script into compilable source by filling placeholder tokens in a resource
 * template, then compiles that source in memory. CreateSource gets imports, signature pieces,
 * declarations and assignments from the CodeBlock helpers, which read this component's input and
 * output parameters. All inputs are used, but outputs are only used from index 1 on. CompileSource
 * hands the finished text to CSharpCodeProvider with the base class's CompilerParams(). On macOS
 * it first makes sure the Mono compiler folder is on PATH.
 */
using Grasshopper;
using Grasshopper.GUI.HTML;
using Grasshopper.GUI.Script;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;
using Microsoft.CSharp;
using Rhino;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.Runtime;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using ScriptComponents;
using ScriptComponents.Properties;

namespace ScriptComponents.Legacy
{
    public class ComponentLegacyCsScript : ComponentLegacySdkGenericScript
    {
  #region component members

  /// <summary>
  /// Initializes a new instance of the ComponentLegacyCsScript class.
  /// </summary>
  public ComponentLegacyCsScript()
      : base( "DotNET C# Script (LEGACY)", "C#", "A C#.NET scriptable component" )
    {
    }
    /// <summary>
    /// Type hints offered for input parameters; the separators group the value hints apart from the
    /// geometry hints.
    /// </summary>
    protected override List<IGH_TypeHint> AvailableTypeHints
    {
      get
      {
        return new List<IGH_TypeHint>
                   {
                       new GH_HintSeparator(),
                       new GH_BooleanHint_CS(),
                       new GH_IntegerHint_CS(),
                       new GH_DoubleHint_CS(),
                       new GH_StringHint_CS (),
                       new GH_DateTimeHint (),
                       new GH_ColorHint (),
                       new GH_HintSeparator(),

                       new GH_HintSeparator(),
                       new LS_OnCurveHint (),
                       new LS_OnSurfaceHint (),
                       new LS_OnBrepHint (),
                       new LS_OnMeshHint ()
                   };
      }
    }
    protected override CompilerResults CompileSource(string source)
    {
      // On macOS the compiler provider needs the Mono tools to be reachable through PATH.
      if( HostUtils.RunningOnOSX )
      {
        string uri        = typeof( object ).Assembly.CodeBase;
        string install    = new System.Uri( uri ).LocalPath;
        // Climbs four levels from the core library's file path and then goes into bin. For
        // example, /X/lib/mono/4.5/mscorlib.dll resolves to /X/bin.
        string mono_root  = Path.GetFullPath( Path.Combine( install, "..", "..", "..", "..", "bin" ) );
        string test_file  = Path.Combine( mono_root, "mcs" );

        // PATH is changed only if that folder exists and holds an mcs file.
        if ( Directory.Exists( mono_root ) && File.Exists( test_file ) )
        {
          string path = System.Environment.GetEnvironmentVariable( "PATH" );
          // The leading colon is the Unix PATH separator. The Contains check keeps repeated
          // compiles from appending the same folder again and again.
          mono_root   = ":" + mono_root;
          if( !path.Contains( mono_root ) )
          {
            path += mono_root;
            System.Environment.SetEnvironmentVariable( "PATH", path );
          }
        }
      }

      CSharpCodeProvider      provider    = new CSharpCodeProvider();


      return provider.CompileAssemblyFromSource( CompilerParams(), source );
    }
    /// <summary>
    /// Each token in the template is swapped for a generated block. The signature, argument list
    /// and assignments all come from the same parameter collections, so they stay in step with each
    /// other.
    /// </summary>
    protected override string CreateSource(ScriptUserData script)
    {
      // A null script is rejected at once rather than failing partway through the replacements.
      if (script == null) throw new ArgumentNullException ("script");

      string source = ScriptComponents.Properties.Resources.Legacy_CS_Script_Template;
      string imports = CodeBlock_Imports(script);
      string paramlist = CodeBlock_Parameters();

      source = source.Replace("{F1E9C364-7C5C}", imports);
      source = source.Replace("{D02A6304-4F0B}", DateTime.Now.Year.ToString());
      source = source.Replace("{C5D44693-359B}", paramlist);

      source = source.Replace("{661C96CD-DE31}", script._source);
      source = source.Replace("{5EFBB44A-673A}", script._extra);

      source = source.Replace("{9DA6A9FD-EDED}", CodeBlock_InputParameterAssignment());
      source = source.Replace("{64702E61-FE2B}", CodeBlock_OutputParameterDeclarations());
      source = source.Replace("{1A0040B5-9A3F}", CodeBlock_ParameterSignature());
      source = source.Replace("{04BE4B3A-3ED4}", CodeBlock_ParameterAssignment());
      return source;
    }
    /// <summary>
    /// Emits a using line for every namespace found in each referenced assembly. Any problem is
    /// written as a // comment line instead, so one bad reference does not stop the rest from being
    /// imported.
    /// </summary>
    private string CodeBlock_Imports(ScriptUserData script)
    {
      if (script == null) throw new ArgumentNullException ("script");
      if (script._references == null) return string.Empty;
      if (script._references.Count == 0) return string.Empty;

      StringBuilder result = new StringBuilder();
      foreach (string rr in script._references)
      {
        if (!File.Exists(rr))
        {
          result.AppendLine(string.Format ("//Import failed for '{0}'. File not found.", rr));
          continue;
        }

        try {
          // LoadFrom loads the assembly into the running process just to list its namespaces.
          Assembly asm = Assembly.LoadFrom(rr);
          List<string> namespaces = GH_ScriptComponentUtilities.FindAllNameSpaces (asm);
          if ((namespaces == null) || (namespaces.Count == 0))
          {
            result.AppendLine(string.Format("//No namespaces could be found for '{0}'", rr));
            continue;
          }

          foreach(string nspace in namespaces)
          result.AppendLine(string.Format("using {0};", nspace));
        }
        catch(Exception ex) {
          result.AppendLine(string.Format("//Import failed for '{0}': {1}", rr, ex.Message));
        }
      }

      return result.ToString();
    }
    /// <summary>
    /// Joins the input and output declarations with a comma only when both are present. For
    /// example, "object x, object y" and "ref object A" give "object x, object y, ref object A".
    /// </summary>
    private string CodeBlock_Parameters()
    {
      string iparams = CodeBlock_InputParameters();
      string oparams = CodeBlock_OutputParameters();

      if (string.IsNullOrEmpty(iparams) && string.IsNullOrEmpty(oparams))
        return string.Empty;

      if (string.IsNullOrEmpty(iparams))
        return oparams;

      if (string.IsNullOrEmpty(oparams))
        return iparams;

      return iparams + ", " + oparams;
    }
    /// <summary>
    /// Builds the typed input list of the generated method. The type is the hint's TypeName, or
    /// object when there is no hint or the name is empty.
    /// </summary>
    private string CodeBlock_InputParameters()
    {
      List<string> sections = new List<string>();
      string result = string.Empty;

      if (this.Params.Input.Count == 0)
        return result;

      for (int i = 0; i <= this.Params.Input.Count - 1; i++)
      {
        // The cast requires every input parameter to be a Param_ScriptVariable.
        Param_ScriptVariable param = (Param_ScriptVariable)(this.Params.Input[i]);

        string type = "object";
        if (param.TypeHint != null)
          type = param.TypeHint.TypeName;
        if (string.IsNullOrEmpty(type))
          type = "object";

        string line = null;
        // List access wraps the type, so input x with a double hint becomes "List<double> x".
        if (param.Access == GH_ParamAccess.list)
        {
          line = string.Format("List<{1}> {0}", param.NickName, type);
        }
        else
        {
          line = string.Format("{1} {0}", param.NickName, type);
        }

        sections.Add(line);
      }

      if (sections.Count == 0)
      {
        result = sections[0];
      }
      else
      {
        result = string.Join(", ", sections.ToArray());
      }

      return result;
    }
    /// <summary>
    /// Declares each output after index 0 as "ref object Name", so the script can set it by
    /// assignment.
    /// </summary>
    private string CodeBlock_OutputParameters()
    {
      List<string> sections = new List<string>();
      string result = string.Empty;

      if (this.Params.Output.Count == 1)
        return result;

      for (int i = 1; i <= this.Params.Output.Count - 1; i++)
      {
        IGH_Param var = this.Params.Output[i];
        string line = string.Format("ref object {0}", var.NickName);
        sections.Add(line);
      }

      if (sections.Count == 0)
      {
        result = sections[0];
      }
      else
      {
        result = string.Join(", ", sections.ToArray());
      }

      return result;
    }
    /// <summary>
    /// Fills one template per input with the input's name, its hinted type and its position. List
    /// access and item access each have their own template.
    /// </summary>
    private string CodeBlock_InputParameterAssignment()
    {
      StringBuilder s = new StringBuilder();
      for (int i = 0; i <= this.Params.Input.Count - 1; i++)
      {
        string pName = this.Params.Input[i].NickName;

        IGH_TypeHint th = ((Param_ScriptVariable)(this.Params.Input[i])).TypeHint;
        string type = "object";
        if (th != null)
          type = th.TypeName;

        string tpl = null;

        if (this.Params.Input[i].Access == GH_ParamAccess.list)
        {
          tpl = Resources.Legacy_CS_InputParamList_Template;
        }
        else if (this.Params.Input[i].Access == GH_ParamAccess.item)
        {
          tpl = Resources.Legacy_CS_InputParam_Template;
        }
        else
        {
          // Any other access kind aborts the whole block, which returns an empty string, not just
          // the part for this parameter.
          Tracing.Assert(new Guid("{A19D1222-F009-46c6-8DB4-70390DF4D1C4}"), "Invalid Parameter Access flag. Source code generation failed.");
          return string.Empty;
        }

        tpl = tpl.Replace("{7F0A2DDA-D43D}", pName);
        tpl = tpl.Replace("{C62D29C7-F213}", type);
        tpl = tpl.Replace("{C9474A41-931A}", i.ToString());

        s.Append(tpl + Environment.NewLine);
      }

      return s.ToString();
    }
    /// <summary>
    /// Declares a local object for each output after index 0, starting at null. These locals are
    /// passed by ref into the script method.
    /// </summary>
    private string CodeBlock_OutputParameterDeclarations()
    {
      StringBuilder result = new StringBuilder();
      for (int i = 1; i <= this.Params.Output.Count - 1; i++)
      {
        result.AppendLine(string.Format("  object {0} = null;", this.Params.Output[i].NickName));
      }
      return result.ToString();
    }
    /// <summary>
    /// Builds the call's argument list in the same order as the declaration from
    /// CodeBlock_Parameters. Inputs come first, then "ref" outputs. For example, inputs x and y
    /// with output A give "x, y, ref A".
    /// </summary>
    private string CodeBlock_ParameterSignature()
    {
      List<string> items = new List<string>();
      for (int i = 0; i <= this.Params.Input.Count - 1; i++)
      {
        items.Add(this.Params.Input[i].NickName);
      }

      for (int i = 1; i <= this.Params.Output.Count - 1; i++)
      {
        items.Add("ref " + this.Params.Output[i].NickName);
      }

      return string.Join(", ", items.ToArray());
    }
    /// <summary>
    /// Fills the output template for each output after index 0. It uses the output's name and its
    /// index in Params.Output, so the generated code can target the matching output.
    /// </summary>
    private string CodeBlock_ParameterAssignment()
    {
      StringBuilder s = new StringBuilder();
      for (int i = 1; i <= this.Params.Output.Count - 1; i++)
      {
        string pName = this.Params.Output[i].NickName;

        string tpl = Resources.Legacy_CS_OutputParam_Template;

        tpl = tpl.Replace("{7F0A2DDA-D43D}", pName);
        tpl = tpl.Replace("{C9474A41-931A}", i.ToString());

        s.Append(tpl);
      }

      return s.ToString();
    }

    /// <summary>
    /// Placeholder text shown in the editor for a new script.
    /// </summary>
    protected override string DefaultCode
    {
      get { return "    //your code here…"; }
    }

    protected override Bitmap Icon
    {
      get { return Resources.LegacyCSComponent; }
    }

    /// <summary>
    /// Fixed identifier for this component type. Grasshopper uses it to recognise the component in
    /// saved files, so it must not change.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("{88C3F2B5-27F7-48a2-9528-1397FAD62B93}"); }
    }

    /// <summary>
    /// Builds the component's help page from a description plus a series of usage remarks.
    /// </summary>
    protected override string HtmlHelp_Source()
    {
      GH_HtmlFormatter html = new GH_HtmlFormatter () { Title="C# Scripting", Description = "This component attempts to compile and run user specified C# code. By default, the component contains no code. You can supply code by double-clicking the component or by picking the \"Edit…\" menu item. <BR><BR>Any errors that occur during compilation are sent to the 'out' output parameter and the component menu. <BR><BR> By default, there are two input parameters {x,y} and one output parameter {A}, all of which are of type <a href=\"http://msdn.microsoft.com/en-us/library/system.object.aspx\" target=\"_blank\">System.Object</a>. Input and output parameters can be added, deleted and renamed through the component menu.", ContactURI="support@vendor.example" };

      html.AddRemark("If you are certain that a specific input parameter always provides data of the same type (say, int or OnCircle), then you can specify a type-hint for that parameter. Type-hints improve type-fidelity and runtime performance by removing some late-binding issues. C# is fairly picky about type safety, so chances are you'll have to supply type-hints in order for your script to compile. <BR> Output parameters do not support type-hints at this point in spacetime.");
      html.AddRemark("You can use the Print() functions to echo strings to the 'out' parameter. Print works similar to <a href=\"http://msdn.microsoft.com/en-us/library/system.string.format.aspx\" target=\"_blank\">System.String.Format()</a>.");
      html.AddRemark("You can use the Reflect() functions to gain information regarding classes and methods. For example, if you wish to get more information about the data that is available through the input parameter 'x', write: <BR><BR> Reflect(x); <BR><BR> A string with type method information will be written to the 'out' parameter. Overloaded methods will appear only once in this list. <BR><BR> If you want additional information about a specific method, then use: <BR><BR> Reflect(x, \"MethodName\"); <BR><BR> Which does provide information for all overloads." );
      html.AddRemark("Inside your code you can use the 'app' field which references the currently active MRhinoApp instance.");
      html.AddRemark("Inside your code you can use the 'doc' field which references the currently active MRhinoDoc instance.");
      html.AddRemark("Since your custom code ends up inside a method of a class definition, you cannot define additional custom classes or methods. If you want more information about how the compiled source code looks, you can export the code via the component menu.");
      html.AddRemark("All C# user code is placed inside a dynamically generated class template which is then compiled into an assembly using the <a href=\"http://en.wikipedia.org/wiki/Common_Language_Runtime\" target=\"_blank\">CLR</a> compiler that ships with the DotNET framework. This assembly exists purely in the memory of the computer and will not be unloaded until Rhino exits.");

      return html.HtmlFormat();
    }

    protected override GH_ScriptLanguage Language
    {
      get { return GH_ScriptLanguage.CSharp; }
    }

    protected override string SourceCodeDialogTitle
    {
      get { return "C# Source code output"; }
    }

    /// <summary>
    /// Filter string for the save dialog used when exporting the generated source.
    /// </summary>
    protected override string SourceCodeFileFilter
    {
      get { return "C# code (*.cs)|*.cs"; }
    }
    protected override string SourceCodeProductName
    {
      get { return "C#"; }
    }

    #endregion
  }
}
