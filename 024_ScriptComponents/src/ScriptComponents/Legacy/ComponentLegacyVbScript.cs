/*
 * Generates VB.NET source for a legacy Grasshopper script component and compiles it in memory. It
 * fills placeholder tokens in a resource template with blocks built from the component's current
 * inputs, its outputs and the user's script, then hands the text to VBCodeProvider. CreateSource
 * drives the CodeBlock_ helpers, and each helper reads Params when it is called, so the source
 * matches the parameter layout at that moment. Every output-based block skips output index 0 and
 * walks outputs 1 to Count-1. The rest of the class supplies the type-hint menu, help page, icon,
 * identity and export-dialog settings for the VB variant.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;

using Microsoft.VisualBasic;

using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.HTML;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;
using Grasshopper.Kernel.Types;

using Grasshopper.GUI.Script;

namespace ScriptComponents.Legacy
{
    public class ComponentLegacyVbScript : ComponentLegacySdkGenericScript
    {
        public ComponentLegacyVbScript()
          : base("DotNET VB Script (LEGACY)", "VB", "A VB.NET scriptable component")
        { }

        /// <summary>
        /// A new list is built on every get. Separators split the entries into groups: VB-specific
        /// primitive hints, shared date and colour hints, then hints that convert geometry to
        /// legacy On* types.
        /// </summary>
        protected override List<IGH_TypeHint> AvailableTypeHints
        {
            get
            {
                List<IGH_TypeHint> hints = new List<IGH_TypeHint>
                {
                    new GH_HintSeparator(),
                    new GH_BooleanHint_VB(),
                    new GH_IntegerHint_VB(),
                    new GH_DoubleHint_VB(),
                    new GH_StringHint_VB(),
                    new GH_DateTimeHint(),
                    new GH_ColorHint(),
                    new GH_HintSeparator(),
                    new GH_HintSeparator(),
                    new LS_OnCurveHint(),
                    new LS_OnSurfaceHint(),
                    new LS_OnBrepHint(),
                    new LS_OnMeshHint()
                };
                return hints;
            }
        }

        protected override CompilerResults CompileSource(string source)
        {
            // A fresh provider is created for each compile. Compiler settings come from
            // CompilerParams(), and the result carries any errors or the built assembly.
            VBCodeProvider compiler = new VBCodeProvider();
            return compiler.CompileAssemblyFromSource(CompilerParams(), source);
        }

        /// <summary>
        /// Builds the full VB source by chaining string replacements on the template. Each token is
        /// replaced in the text produced so far. Null _source or _extra removes its token, because
        /// String.Replace treats a null new value as empty.
        /// </summary>
        protected override string CreateSource(ScriptUserData script)
        {
            if (script == null)
            {
                throw new ArgumentNullException("script");
            }
            // The current year fills one token. The other tokens receive the imports, the method
            // parameter list, the user code, the extra code, the input assignments, the output
            // declarations, the call arguments and the output assignments.
            return Resources.Legacy_VB_Script_Template
                      .Replace("{F1E9C364-7C5C}", CodeBlock_Imports(script))
                      .Replace("{D02A6304-4F0B}", DateTime.Now.Year.ToString())
                      .Replace("{C5D44693-359B}", CodeBlock_Parameters())
                      .Replace("{661C96CD-DE31}", script._source)
                      .Replace("{5EFBB44A-673A}", script._extra)
                      .Replace("{9DA6A9FD-EDED}", CodeBlock_InputParameterAssignment())
                      .Replace("{64702E61-FE2B}", CodeBlock_OutputParameterDeclarations())
                      .Replace("{1A0040B5-9A3F}", CodeBlock_ParameterSignature())
                      .Replace("{04BE4B3A-3ED4}", CodeBlock_ParameterAssignment());
        }

        /// <summary>
        /// Create the source code lines for a list of imports.
        /// </summary>
        private string CodeBlock_Imports(ScriptUserData script)
        {
            if (script == null) { throw new ArgumentNullException("script"); }
            // No references, whether the list is null or empty, yields an empty imports block
            // rather than an error.
            if (script._references == null) return string.Empty;
            if (script._references.Count == 0) return string.Empty;

            StringBuilder builder = new StringBuilder();
            foreach (string reference in script._references)
            {
                // A missing file produces a VB comment line instead of an exception, so the source
                // still compiles and shows which reference failed.
                if (File.Exists(reference))
                {
                    try
                    {
                        // Loads the referenced assembly from its path and emits one Imports line
                        // per namespace found. For example, namespaces A and B yield "Imports A"
                        // and "Imports B" on separate lines.
                        var namespaces = GH_ScriptComponentUtilities.FindAllNameSpaces(Assembly.LoadFrom(reference));
                        if (namespaces == null || namespaces.Count == 0)
                            builder.AppendLine($"'No namespaces could be found for '{reference}'");
                        else
                            foreach (string space in namespaces)
                                builder.AppendLine($"Imports {space}");
                    }
                    catch (Exception ex)
                    {
                        // Load or reflection errors become VB comment lines, which start with an
                        // apostrophe, so one bad reference does not stop source generation.
                        builder.AppendLine($"'Import failed for '{reference}': {ex.Message}");
                    }
                }
                else
                {
                    builder.AppendLine($"'Import failed for '{reference}'. File not found.");
                }
            }
            return builder.ToString();
        }
        /// <summary>
        /// Combines the input and output declaration lists into one comma-separated parameter list
        /// and omits whichever half is empty. For example, input "ByVal x As Object" and output
        /// "ByRef A As Object" give "ByVal x As Object, ByRef A As Object".
        /// </summary>
        private string CodeBlock_Parameters()
        {
            string input = CodeBlock_InputParameters();
            string output = CodeBlock_OutputParameters();
            if (string.IsNullOrEmpty(input) && string.IsNullOrEmpty(output))
                return string.Empty;
            if (string.IsNullOrEmpty(input))
                return output;
            if (string.IsNullOrEmpty(output))
                return input;

            return input + ", " + output;
        }
        private string CodeBlock_InputParameters()
        {
            List<string> stringParams = new List<string>();
            string inputParams = string.Empty;

            // With no inputs the list is empty, and CodeBlock_Parameters then returns only the
            // outputs.
            if (Params.Input.Count == 0) return inputParams;

            for (int i = 0; i < Params.Input.Count; i++)
            {
                // Each input is cast to Param_ScriptVariable to read its type hint, so any other
                // parameter type here would throw InvalidCastException.
                Param_ScriptVariable param = (Param_ScriptVariable)Params.Input[i];
                // The type falls back to Object when there is no hint or the hint's TypeName is
                // null or empty.
                string hintName = "Object";
                if (param.TypeHint != null) hintName = param.TypeHint.TypeName;
                if (string.IsNullOrEmpty(hintName)) hintName = "Object";

                string param_str;
                // List access declares a generic list. Item and tree access both fall to the
                // scalar form. An input x with a "Double" hint and list access gives "ByVal x As
                // List(Of Double)".
                if (param.Access == GH_ParamAccess.list)
                {
                    param_str = $"ByVal {param.NickName} As List(Of {hintName})";
                }
                else
                {
                    param_str = $"ByVal {param.NickName} As {hintName}";
                }
                stringParams.Add(param_str);
            }

            if (stringParams.Count == 0)
                inputParams = stringParams[0];
            else
                inputParams = string.Join(", ", stringParams.ToArray());

            return inputParams;
        }
        /// <summary>
        /// Declares outputs 1 to Count-1 as ByRef Object so the generated method can write results
        /// back. Output 0 is never declared here.
        /// </summary>
        private string CodeBlock_OutputParameters()
        {
            List<string> stringParams = new List<string>();
            string outputParams = string.Empty;

            if (Params.Output.Count == 1) return outputParams;

            // The loop starts at 1, so with outputs [out, A] only "ByRef A As Object" is produced.
            for (int i = 1; i <= Params.Output.Count - 1; i++)
            {
                IGH_Param param = Params.Output[i];
                string param_string = $"ByRef {param.NickName} As Object";
                stringParams.Add(param_string);
            }

            if (stringParams.Count == 0)
                outputParams = stringParams[0];
            else
                outputParams = string.Join(", ", stringParams.ToArray());

            return outputParams;
        }
        /// <summary>
        /// Emits one assignment block per input from a resource template, with each block followed
        /// by a newline.
        /// </summary>
        private string CodeBlock_InputParameterAssignment()
        {
            StringBuilder builder = new StringBuilder();

            for (int i = 0; i < Params.Input.Count; i++)
            {
                string name = Params.Input[i].NickName;
                IGH_TypeHint hint = ((Param_ScriptVariable)Params.Input[i]).TypeHint;
                // The fallback here is "System.Object" and applies only when the hint is null. An
                // empty TypeName is passed through unchanged, unlike in CodeBlock_InputParameters.
                string type = "System.Object";
                if (hint != null)
                    type = hint.TypeName;

                string block;
                // The template is chosen by access mode: list inputs use the list template and
                // item inputs use the single-item template.
                if (Params.Input[i].Access == GH_ParamAccess.list)
                {
                    block = Resources.Legacy_VB_InputParamList_Template;
                }
                else if (Params.Input[i].Access == GH_ParamAccess.item)
                {
                    block = Resources.Legacy_VB_InputParam_Template;
                }
                else
                {
                    // Any other access mode, such as tree, raises an assertion and returns an
                    // empty string for the whole block, dropping the blocks already built for
                    // earlier inputs.
                    Tracing.Assert(new Guid("{59BDA08B-E7BD-42e5-B72F-4740E62311B6}"),
                      "Invalid Parameter Access flag. Source code generation failed.");
                    return string.Empty;
                }

                // Substitutes the nickname, the type name and the input's index i. The index ties
                // the block to that input's position in Params.Input.
                block = block.Replace("{7F0A2DDA-D43D}", name);
                block = block.Replace("{C62D29C7-F213}", type);
                block = block.Replace("{C9474A41-931A}", i.ToString());

                builder.Append(block + Environment.NewLine);
            }

            return builder.ToString();
        }
        /// <summary>
        /// Declares a local Object variable initialised to Nothing for each output from index 1 on,
        /// indented two spaces.
        /// </summary>
        private string CodeBlock_OutputParameterDeclarations()
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 1; i <= Params.Output.Count - 1; i++)
            {
                builder.AppendLine($"  Dim {Params.Output[i].NickName} As System.Object = Nothing");
            }
            return builder.ToString();
        }
        /// <summary>
        /// Builds the argument list from nicknames alone: all inputs, then outputs 1 to Count-1.
        /// This is the same order CodeBlock_Parameters declares them in, so arguments line up with
        /// parameters. Inputs x, y and outputs out, A give "x, y, A".
        /// </summary>
        private string CodeBlock_ParameterSignature()
        {
            List<string> stringParams = new List<string>();
            for (int i = 0; i < Params.Input.Count; i++)
            {
                stringParams.Add(Params.Input[i].NickName);
            }
            for (int i = 1; i <= Params.Output.Count - 1; i++)
            {
                stringParams.Add(Params.Output[i].NickName);
            }
            return string.Join(", ", stringParams.ToArray());
        }
        /// <summary>
        /// Emits one output assignment block per output from index 1, substituting the nickname and
        /// the output's index i.
        /// </summary>
        private string CodeBlock_ParameterAssignment()
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 1; i <= Params.Output.Count - 1; i++)
            {
                string name = Params.Output[i].NickName;
                string block = Resources.Legacy_VB_OutputParam_Template;
                block = block.Replace("{7F0A2DDA-D43D}", name);
                block = block.Replace("{C9474A41-931A}", i.ToString());
                // Blocks are appended with no separator, so any line breaks must come from the
                // template text itself.
                builder.Append(block);
            }

            return builder.ToString();
        }

        protected override string DefaultCode => "    'your code goes here…";
        protected override Bitmap Icon => Resources.LegacyVBComponent;
        /// <summary>
        /// Identifies this component type to Grasshopper, so it has to stay fixed for saved
        /// definitions to keep resolving to this class.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{FB6ABA99-FEAD-4e42-B5D8-C6DE5FF90EA6}");
        /// <summary>
        /// Builds the help page with a title, a description and a series of remarks, then renders
        /// it with HtmlFormat().
        /// </summary>
        protected override string HtmlHelp_Source()
        {
            GH_HtmlFormatter html = new GH_HtmlFormatter
            {
                Title = "VB.NET Scripting",
                Description = "This component attempts to compile and run user specified VB.NET code. By default, the component contains no code. You can supply code by double-clicking the component or by picking the \"Edit…\" menu item. <BR><BR>Any errors that occur during compilation are sent to the 'out' output parameter and the component menu. <BR><BR> By default, there are two input parameters {x,y} and one output parameter {A}, all of which are of type <a href=\"http://msdn.microsoft.com/en-us/library/system.object.aspx\" target=\"_blank\">System.Object</a>. Input and output parameters can be added, deleted and renamed through the component menu.",
                ContactURI = "contact@scripting.example"
            };
            html.AddRemark("If you are certain that a specific input parameter always provides data of the same type (say, Integer or OnCircle), then you can specify a type-hint for that parameter. Type-hints improve type-fidelity and runtime performance by removing some late-binding issues. <BR> Output parameters do not support type-hints at this point in spacetime.");
            html.AddRemark("You can use the Print() functions to echo strings to the 'out' parameter. Print works similar to <a href=\"http://msdn.microsoft.com/en-us/library/system.string.format.aspx\" target=\"_blank\">System.String.Format()</a>.");
            html.AddRemark("You can use the Reflect() functions to gain information regarding classes and methods. For example, if you wish to get more information about the data that is available through the input parameter 'x', write: <BR> Reflect(x) <BR><BR> A string with type method information will be written to the 'out' parameter. Overloaded methods will appear only once in this list. <BR><BR> If you want additional information about a specific method, then use: <BR> Reflect(x, \"MethodName\") <BR><BR> Which does provide information for all overloads.");
            html.AddRemark("Inside your code you can use the 'app' field which references the currently active MRhinoApp instance.");
            html.AddRemark("Inside your code you can use the 'doc' field which references the currently active MRhinoDoc instance.");
            html.AddRemark("Since your custom code ends up inside a method of a class definition, you cannot define additional custom classes or methods. If you want more information about how the compiled source code looks, you can export the code via the component menu.");
            html.AddRemark("All VB.NET user code is placed inside a dynamically generated class template which is then compiled into an assembly using the <a href=\"http://en.wikipedia.org/wiki/Common_Language_Runtime\" target=\"_blank\">CLR</a> compiler that ships with the DotNET framework. This assembly exists purely in the memory of the computer and will not be unloaded until Rhino exits.");
            return html.HtmlFormat();
        }

        /// <summary>
        /// These settings drive the dialog that exports the generated source as a .vb file.
        /// </summary>
        protected override string SourceCodeDialogTitle => "VB Source code output";
        protected override string SourceCodeFileFilter => "Visual Basic code (*.vb)|*.vb";
        protected override string SourceCodeProductName => "Visual Basic";
        /// <summary>
        /// Reports the VB member of GH_ScriptLanguage for this variant.
        /// </summary>
        protected override GH_ScriptLanguage Language => GH_ScriptLanguage.VB;
    }
}
