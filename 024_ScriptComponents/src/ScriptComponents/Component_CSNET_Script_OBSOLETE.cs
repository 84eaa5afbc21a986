using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.HTML;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;

namespace ScriptComponents
{
    /// <summary>
    /// Scriptable component using C# source code
    /// </summary>
    public class Component_CSNET_Script_OBSOLETE : Component_GenericScript_OBSOLETE
    {
        #region constructor

        /// <summary>
        /// Public Constructor
        /// </summary>
        public Component_CSNET_Script_OBSOLETE() : base("C# Script", "C#", "A C#.NET scriptable component")
        {
        }

        #endregion

        #region custom nodes

        protected override List<IGH_TypeHint> AvailableTypeHints
        {
            get
            {
                // A new list is built on every access; the order here is the order the hints are
                // offered in, with separators between the groups.
                return new List<IGH_TypeHint>
                {
                    new GH_NullHint(),
                    new GH_HintSeparator(),
                    new GH_BooleanHint_CS(),
                    new GH_IntegerHint_CS(),
                    new GH_DoubleHint_CS(),
                    new GH_ComplexHint(),
                    new GH_StringHint_CS(),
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
                    new GH_MeshHint(),
                    new GH_GeometryBaseHint()
                };
            }
        }

        #endregion

        #region compiler

        /// <summary>
        /// Actually compile the code
        /// </summary>
        /// <returns>CompilerResults</returns>
        protected override CompilerResults CompileSource(string source)
        {
            var code_provider = new Microsoft.CSharp.CSharpCodeProvider();
            CompilerParameters compiler_params = CompilerParams();
            // Compilation errors are returned in the results rather than thrown.
            CompilerResults rc = code_provider.CompileAssemblyFromSource(compiler_params, source);
            return rc;
        }

        #region source creation

        /// <summary>
        /// Creates the source for a generic script based on input
        /// </summary>
        /// <param name="script">The script.</param>
        /// <returns>
        /// String of source code wrapping user code.
        /// </returns>
        protected override string CreateSource(ScriptSource script)
        {
            // The script is required; its code, additional code and references all feed the
            // template.
            if (script == null)
                throw new ArgumentNullException("script");

            // Each marker is replaced with the text built for it; the imports block goes where the
            // template keeps its using directives.
            string source = Resources.CS_Script_Template.Replace("{F1E9C364-7C5C}", CodeBlock_Imports(script));
            // The current year is stamped into the template each time the source is built.
            source = source.Replace("{D02A6304-4F0B}", DateTime.Now.Year.ToString());
            source = source.Replace("{C5D44693-359B}", CodeBlock_Parameters());
            // The user's script body and additional code are inserted verbatim, with no escaping.
            source = source.Replace("{661C96CD-DE31}", script.ScriptCode);
            source = source.Replace("{5EFBB44A-673A}", script.AdditionalCode);
            source = source.Replace("{9DA6A9FD-EDED}", CodeBlock_InputParameterAssignment());
            source = source.Replace("{64702E61-FE2B}", CodeBlock_OutputParameterDeclarations());
            source = source.Replace("{1A0040B5-9A3F}", CodeBlock_ParameterSignature());
            source = source.Replace("{04BE4B3A-3ED4}", CodeBlock_ParameterAssignment());

            return source;
        }

        private string CodeBlock_Imports(ScriptSource script)
        {
            //Make sure we have an instance of the script.
            if (script == null)
                throw new ArgumentNullException("script");

            //Make sure it generates a reference list
            if (script.References == null)
                return string.Empty;

            //Make sure it generates references
            if (script.References.Count == 0)
                return string.Empty;

            StringBuilder builder = new StringBuilder();
            foreach (string refer in script.References)
            {
                // A missing file adds a comment line to the generated source instead of throwing,
                // so one bad reference never stops source generation.
                if (File.Exists(refer))
                {
                    try
                    {
                        // LoadFrom loads the assembly into the running process only to read its
                        // namespaces; it stays loaded afterwards.
                        Assembly asm = Assembly.LoadFrom(refer);
                        List<string> names = GH_ScriptComponentUtilities.FindAllNameSpaces(asm);

                        if (names == null || names.Count == 0)
                        {
                            // An assembly with no namespaces still leaves a trace in the source as
                            // a comment.
                            builder.AppendLine(string.Format("//No namespaces could be found for '{0}'", refer));
                            continue;
                        }

                        foreach (string nameSpace in names)
                        {
                            // Null or empty namespace names are skipped so no bare "using ;" line
                            // is emitted.
                            if (nameSpace == null || nameSpace.Length == 0)
                                continue;

                            builder.AppendLine(string.Format("using {0};", nameSpace));
                        }
                    }
                    catch (Exception x)
                    {
                        // Any load or inspection failure is recorded as a comment in the source
                        // together with the exception message, and the loop moves on to the next
                        // reference.
                        builder.AppendLine(string.Format("//Import failed for '{0}': {1}", refer, x.Message));
                        continue;
                    }

                    // Skips the "file not found" line below, which applies only when the file does
                    // not exist.
                    continue;
                }

                builder.AppendLine(string.Format("//Import failed for '{0}'. File not found.", refer));
            }

            return builder.ToString();
        }

        /// <summary>
        /// Create the RunScript parameter list.
        /// </summary>
        /// <returns>Source formatted RunScript parameter list.</returns>
        private string CodeBlock_Parameters()
        {
            string input = CodeBlock_InputParameters();
            string output = CodeBlock_OutputParameters();

            // Joins the two lists with a comma only when both are present, so there is never a
            // leading or trailing comma; inputs x, y and output A give "object x, object y, ref
            // object A".
            if (string.IsNullOrEmpty(input) && string.IsNullOrEmpty(output))
                return string.Empty;

            if (string.IsNullOrEmpty(input))
                return output;
            if (string.IsNullOrEmpty(output))
                return input;

            return input + ", " + output;
        }

        /// <summary>
        /// Create the input parameter list.
        /// </summary>
        private string CodeBlock_InputParameters()
        {
            List<string> sigs = new List<string>();
            string rc = string.Empty;

            //Inputs
            if (Params.Input.Count == 0)
                return rc;

            for (int i = 0; i <= Params.Input.Count - 1; i++)
            {
                Param_ScriptVariable param = (Param_ScriptVariable)Params.Input[i];
                // A missing or empty hint falls back to "object", so every input always gets a
                // type in the signature.
                string type = "object";

                //If the variable is type hinted, use its type name.
                if (param.TypeHint != null)
                    type = param.TypeHint.TypeName;

                //Ensure we always have *a* type name
                if (string.IsNullOrEmpty(type))
                    type = "object";

                string sig = string.Empty;

                switch (param.Access)
                {
                    case GH_ParamAccess.item:
                        // An item input x hinted as double gives "double x"; a list gives
                        // "List<double> x"; a tree gives "DataTree<double> x".
                        sig = string.Format("{1} {0}", param.NickName, type);
                        break;
                    case GH_ParamAccess.list:
                        sig = string.Format("List<{1}> {0}", param.NickName, type);
                        break;
                    case GH_ParamAccess.tree:
                        sig = string.Format("DataTree<{1}> {0}", param.NickName, type);
                        break;
                    default:
                        break;
                }

                sigs.Add(sig);
            }

            if (sigs.Count == 0)
                rc = sigs[0];
            else
                rc = string.Join(", ", sigs.ToArray());
            return rc;
        }

        /// <summary>
        /// Create the output parameter list.
        /// </summary>
        private string CodeBlock_OutputParameters()
        {
            List<string> sigs = new List<string>();
            string rc = string.Empty;

            //Outputs
            if (Params.Output.Count == 1)
                return rc;

            // Output 0 is never part of the generated signature or declarations; only outputs from
            // index 1 upward become ref parameters.
            for (int i = 1; i <= Params.Output.Count - 1; i++)
            {
                IGH_Param p = Params.Output[i];
                sigs.Add(string.Format("ref object {0}", p.NickName));
            }

            if (sigs.Count == 0)
                rc = sigs[0];
            else
                rc = string.Join(", ", sigs.ToArray());

            return rc;
        }

        /// <summary>
        /// Creates the code that populates input parameters from their respective Grasshopper
        /// variables.
        /// </summary>
        /// <returns>Code for input parameter assignment.</returns>
        private string CodeBlock_InputParameterAssignment()
        {
            StringBuilder builder = new StringBuilder();

            //Inputs
            for (int i = 0; i <= Params.Input.Count - 1; i++)
            {
                string name = Params.Input[i].NickName;

                IGH_TypeHint hint = ((Param_ScriptVariable)Params.Input[i]).TypeHint;
                // Unlike the signature builder, an empty TypeName from a hint is used as it stands
                // here and is not replaced with "object".
                string typeName = "object";
                if (hint != null)
                    typeName = hint.TypeName;

                string tmp;
                switch (Params.Input[i].Access)
                {
                    case GH_ParamAccess.item:
                        tmp = Resources.CS_InputParamItem_Template;
                        break;
                    case GH_ParamAccess.list:
                        tmp = Resources.CS_InputParamList_Template;
                        break;
                    case GH_ParamAccess.tree:
                        tmp = Resources.CS_InputParamTree_Template;
                        break;
                    default:
                        // An unknown access flag abandons the whole assignment block, dropping any
                        // inputs already appended rather than returning a partial block.
                        Tracing.Assert(new Guid("{8010B35A-3F61-40ca-BB0A-8153692FC78D}"), "Invalid Parameter Access flag. Source code generation failed.");
                        return string.Empty;
                }

                tmp = tmp.Replace("{7F0A2DDA-D43D}", name);
                tmp = tmp.Replace("{C62D29C7-F213}", typeName);
                // The input's position is written into the template, so the generated code reads
                // inputs by index; reordering inputs changes which slot each name reads from.
                tmp = tmp.Replace("{C9474A41-931A}", i.ToString());

                builder.Append(tmp + Environment.NewLine);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Creates the code that declares each output.
        /// </summary>
        /// <returns>A block of code that declares output variables.</returns>
        private string CodeBlock_OutputParameterDeclarations()
        {
            StringBuilder builder = new StringBuilder();

            //Outputs
            for (int i = 1; i <= Params.Output.Count - 1; i++)
                builder.AppendLine(string.Format("  object {0} = null;", Params.Output[i].NickName));

            return builder.ToString();
        }

        /// <summary>
        /// Creates a comma seperated list of input and output parameters.
        /// This is used in the final code: RunScript(arg1, arg2, ref arg3).
        /// </summary>
        /// <returns>A comma seperated list of parameters.</returns>
        private string CodeBlock_ParameterSignature()
        {
            List<string> names = new List<string>();

            // Add input parameters (no decorations necessary).
            for (int i = 0; i <= Params.Input.Count - 1; i++)
                names.Add(Params.Input[i].NickName);

            // Add output parameters (decorate with 'ref').
            for (int i = 1; i <= Params.Output.Count - 1; i++)
                names.Add("ref " + Params.Output[i].NickName);

            // The same names as the declared parameter list in the same order, inputs first, with
            // "ref" only on outputs; inputs x, y and output A give "x, y, ref A".
            return string.Join(", ", names.ToArray());
        }

        /// <summary>
        /// Creates the code that assigns new output parameters to an assigned variable.
        /// This means that if the parameter "A" is constantly reassigned inside our RunScript code,
        /// then some scope issue can appear where we wouldn't reference the proper "A" variable when
        /// it's time to return it. Therefore we keep a copy of any reference assigned to an output
        /// variable and use that as the final value.
        /// </summary>
        /// <returns>A code block with assignment statements.</returns>
        private string CodeBlock_ParameterAssignment()
        {
            StringBuilder builder = new StringBuilder();

            // Starts at 1 to match the declarations and signature, so the number substituted for
            // each output is its real position in Params.Output.
            for (int i = 1; i <= Params.Output.Count - 1; i++)
            {
                string name = Params.Output[i].NickName;
                string tmp = Resources.CS_OutputParam_Template;
                tmp = tmp.Replace("{7F0A2DDA-D43D}", name);
                tmp = tmp.Replace("{C9474A41-931A}", i.ToString());
                builder.Append(tmp);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Returns a snippet of default code for projects that target this language
        /// </summary>
        /// <returns>Default code</returns>
        protected override string DefaultCode => "    //your code here…";

        #endregion

        #endregion

        #region IGH_ScriptComponent overrides

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override Bitmap Icon => Resources.CS_24x24;

        /// <summary>
        /// Each implementation of GH_Component must provide a unique
        /// Guid to identify it. It is vital this Guid doesn't change
        /// otherwise old ghx files that reference this class will be unable
        /// to find the type, and load errors will occur when loading those
        /// files.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{F5E3456B-DCFC-4faa-AC4E-7804CB75EE6D}");

        #endregion

        #region source code

        /// <summary>
        /// Returns an Html description of this component.
        /// </summary>
        protected override string HtmlHelp_Source()
        {
            GH_HtmlFormatter html = new GH_HtmlFormatter
            {
                Title = "C# Scripting",
                Description = "This component attempts to compile and run user specified C# code. By default, the component contains no code. You can supply code by double-clicking the component or by picking the \"Edit…\" menu item. <BR><BR>Any errors that occur during compilation are sent to the 'out' output parameter and the component menu. <BR><BR> By default, there are two input parameters {x,y} and one output parameter {A}, all of which are of type <a href=\"http://msdn.microsoft.com/en-us/library/system.object.aspx\" target=\"_blank\">System.Object</a>. Input and output parameters can be added, deleted and renamed through the component menu.",
                ContactURI = "contact@vendor.example"
            };

            html.AddRemark("If you are certain that a specific input parameter always provides data of the same type (say, int or OnCircle), then you can specify a type-hint for that parameter. Type-hints improve type-fidelity and runtime performance by removing some late-binding issues. C# is fairly picky about type safety, so chances are you'll have to supply type-hints in order for your script to compile. <BR> Output parameters do not support type-hints at this point in spacetime.");
            html.AddRemark("You can use the Print() functions to echo strings to the 'out' parameter. Print works similar to <a href=\"http://msdn.microsoft.com/en-us/library/system.string.format.aspx\" target=\"_blank\">System.String.Format()</a>.");
            html.AddRemark("You can use the Reflect() functions to gain information regarding classes and methods. For example, if you wish to get more information about the data that is available through the input parameter 'x', write: <BR><BR> Reflect(x); <BR><BR> A string with type method information will be written to the 'out' parameter. Overloaded methods will appear only once in this list. <BR><BR> If you want additional information about a specific method, then use: <BR><BR> Reflect(x, \"MethodName\"); <BR><BR> Which does provide information for all overloads.");
            html.AddRemark("Inside your code you can use the 'app' field which references the currently active MRhinoApp instance.");
            html.AddRemark("Inside your code you can use the 'doc' field which references the currently active MRhinoDoc instance.");
            html.AddRemark("Since your custom code ends up inside a method of a class definition, you cannot define additional custom classes or methods. If you want more information about how the compiled source code looks, you can export the code via the component menu.");
            html.AddRemark("All C# user code is placed inside a dynamically generated class template which is then compiled into an assembly using the <a href=\"http://en.wikipedia.org/wiki/Common_Language_Runtime\" target=\"_blank\">CLR</a> compiler that ships with the DotNET framework. This assembly exists purely in the memory of the computer and will not be unloaded until Rhino exits.");

            return html.HtmlFormat();
        }

        #endregion

        #region output

        protected override GUI.Script.Cs.GH_ScriptLanguage Language => GUI.Script.Cs.GH_ScriptLanguage.CS;

        protected override string SourceCodeDialogTitle => "C# Source code output";

        protected override string SourceCodeFileFilter => "C# code (*.cs)|*.cs";

        protected override string SourceCodeProductName => "C#";

        #endregion
    }
}
