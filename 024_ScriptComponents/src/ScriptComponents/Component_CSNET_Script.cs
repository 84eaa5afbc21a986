/*
 * Generates complete C# source for a user script by filling text templates from Resources with
 * code built from the component's current input and output parameters, then wraps that source in a
 * Roslyn compilation that targets a DLL. CreateSourceForEdit and CreateSourceForCompile both
 * substitute tags in a template, calling the CodeBlock_ helpers for each piece that depends on the
 * parameters. Every helper derives variable names the same way, GH_Convert.ToVariableName followed
 * by MungeParameterName, so declarations, signatures and call arguments agree. Outputs are read
 * from FirstOutputIndex onward, and the keyword table used for name munging is static, shared by
 * all instances and built on first use.
 */
#region Usings
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using GH_IO.Serialization;

using Microsoft.CSharp.RuntimeBinder;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;
#endregion

namespace ScriptComponents
{
    /// <summary>
    /// C# flavour of the Roslyn script component: the base class drives editing and compiling, and
    /// this class supplies the language templates, type hints, compiler setup and help text.
    /// </summary>
    public class Component_CSNET_Script : Component_AbstractScript_Roslyn
    {
        #region members

        // Used by the MungeParameterName method.

        static SortedDictionary<string, string> m_keywords;

        #endregion

        public Component_CSNET_Script()
            : base("C# Script", "C#", "A C#.NET scriptable component") { }

        /// <summary>
        /// Gets a sorted list of type names.
        /// </summary>
        protected override List<IGH_TypeHint> AvailableTypeHints
        {
            // A new list is built on every read; the GH_HintSeparator entries split it into three
            // groups: simple values (bool, int, double, complex, string, date, colour, guid), then
            // points, vectors, planes, intervals, boxes and transforms, then curve, surface, Brep,
            // SubD and mesh geometry.
            get
            {
                // The AvailableTypeHints override is used to control which type
                // hints are available through this component.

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
                    new GH_SubDHint(),
                    new GH_MeshHint(),
                    new GH_GeometryBaseHint()
                  };
            }
        }

        /// <summary>
        /// Parses the generated source into a single syntax tree and wraps it in a compilation that
        /// targets a DLL; Create does not emit anything, so errors surface only when the caller
        /// emits or reads diagnostics.
        /// </summary>
        protected override Compilation CompileSource(string assemblyName, string source)
        {
            SyntaxTree tree = CSharpSyntaxTree.ParseText(source);

            CSharpCompilationOptions compilationOptions = new CSharpCompilationOptions(
              OutputKind.DynamicallyLinkedLibrary);

            return CSharpCompilation.Create(
              assemblyName,
              new[] { tree },
              GetCSharpReferences(),
              compilationOptions);
        }

        /// <summary>
        /// Lazily yields every reference from GetReferences and then adds the assembly that holds
        /// RuntimeBinderException, which carries the C# runtime binder that script code using
        /// dynamic needs in order to compile.
        /// </summary>
        IEnumerable<MetadataReference> GetCSharpReferences()
        {
            foreach (MetadataReference reference in GetReferences())
            {
                yield return reference;
            }

            yield return MetadataReference.CreateFromFile(
              typeof(RuntimeBinderException).Assembly.Location);
        }

        /// <summary>
        /// Builds the text shown in the editor by substituting the imports, the run-script
        /// parameter list, the user's script body and the additional code into the edit template.
        /// Unlike CreateSourceForCompile, it inserts no input assignments, output declarations or
        /// call arguments and clears no marker tags.
        /// </summary>
        protected override string CreateSourceForEdit(ScriptSource code)
        {
            if (code == null)
                throw new ArgumentNullException(nameof(code));

            string template = Resources.CS_Edit_Template;

            template = template.Replace(Tag_CustomUsingContent, CodeBlock_Imports(code));
            template = template.Replace(Tag_RunScriptArguments, CodeBlock_Parameters());

            template = template.Replace(Tag_RunScriptContent, code.ScriptCode);

            template = template.Replace(Tag_AdditionalContent, code.AdditionalCode);

            // The logger is optional; when it is unset the source is simply not logged.
            logger?.Invoke("sourceForEdit: " + Environment.NewLine + template);

            return template;
        }

        /// <summary>
        /// Builds the source that is actually compiled and returns it with three offsets: where the
        /// imports, the script body and the additional code begin. Each offset is taken with
        /// IndexOf just before its tag is replaced, so it is measured in the text as expanded up to
        /// that step. Moving a Replace ahead of an IndexOf would shift the offsets, and a tag
        /// missing from the template gives -1.
        /// </summary>
        protected override Tuple<int, int, int, string> CreateSourceForCompile(ScriptSource script)
        {
            if (script == null)
                throw new ArgumentNullException(nameof(script));

            int usingStart, scriptSource, additionalSourceCodeIndex;

            // Retrieve template code.
            string template = Resources.CS_Script_Template;

            // Taken on the raw template, before any substitution, so no earlier text has moved it
            // yet.
            usingStart = template.IndexOf(Tag_CustomUsingContent);
            template = template.Replace(Tag_CustomUsingContent, CodeBlock_Imports(script));

            template = template.Replace(Tag_RunScriptArguments, CodeBlock_Parameters());
            template = template.Replace(Tag_RunScriptStart, string.Empty); // C# does not require a Marker.

            // By this point the imports and parameter list have been inserted and the run-script
            // start marker removed, so this offset already includes their lengths.
            scriptSource = template.IndexOf(Tag_RunScriptContent);
            template = template.Replace(Tag_RunScriptContent, script.ScriptCode);

            template = template.Replace(Tag_RunScriptEnd, string.Empty); // C# does not require a Marker.
            template = template.Replace(Tag_AdditionalStart, string.Empty); // C# does not require a Marker.

            additionalSourceCodeIndex = template.IndexOf(Tag_AdditionalContent);
            template = template.Replace(Tag_AdditionalContent, script.AdditionalCode);

            // These four blocks hold the input assignments built from the item, list and tree
            // templates, the "object name = null;" output locals, the call arguments such as "x,
            // y, ref A", and the filled output template for each output.
            template = template.Replace(Tag_AssignInputs, CodeBlock_InputParameterAssignment());
            template = template.Replace(Tag_DeclareOutputs, CodeBlock_OutputParameterDeclarations());
            template = template.Replace(Tag_InvokeArguments, CodeBlock_ParameterSignature());
            template = template.Replace(Tag_AssignOutputs, CodeBlock_ParameterAssignment());

            template = template.Replace(Tag_AdditionalEnd, string.Empty); // C# does not require a Marker.
            template = template.Replace(Tag_InvokeScriptStart, string.Empty); // C# does not require a Marker.
            template = template.Replace(Tag_InvokeScriptEnd, string.Empty); // C# does not require a Marker.

            logger?.Invoke("sourceForCompile: " + Environment.NewLine + template);

            // Tuple order: imports offset, script offset, additional-code offset, then the
            // finished source text.
            return Tuple.Create(usingStart, scriptSource, additionalSourceCodeIndex, template);
        }

        #region instance methods
        /// <summary>
        /// Create the code block containing using statements.
        /// </summary>
        private string CodeBlock_Imports(ScriptSource script)
        {
            // Otherwise the header is a fixed set of System, Rhino and GH_IO usings, followed by
            // one using per namespace found in each referenced assembly. A reference that cannot
            // be used becomes a // comment line in the output instead of an exception, so the
            // header is still produced.
            if (script == null)
                throw new ArgumentNullException(nameof(script));

            // If we've opted for custom source code, there is no header to generate.
            if (script.CustomUsing)
                return script.UsingCode;

            StringBuilder builder = new StringBuilder();

            // Add default DotNET references.
            builder.AppendLine("using System.IO;");
            builder.AppendLine("using System.Linq;");
            builder.AppendLine("using System.Data;");
            builder.AppendLine("using System.Drawing;");
            builder.AppendLine("using System.Reflection;");
            builder.AppendLine("using System.Windows.Forms;");
            builder.AppendLine("using System.Xml;");
            builder.AppendLine("using System.Xml.Linq;");
            builder.AppendLine("using System.Runtime.InteropServices;");
            builder.AppendLine();

            // Add Rhino and GH specific references.
            builder.AppendLine("using Rhino.DocObjects;");
            builder.AppendLine("using Rhino.Collections;");
            builder.AppendLine("using GH_IO;");
            // The last fixed using is written without a line break; the break is added below only
            // when references follow, so a header without references ends on this line.
            builder.Append("using GH_IO.Serialization;");

            // Additional references.
            if (script.References == null)
                return builder.ToString();
            // Null and empty reference lists both return just the fixed header.
            if (script.References.Count == 0)
                return builder.ToString();

            builder.AppendLine();

            // Iterate over all valid file paths.
            foreach (string path in script.References)
            {
                // A path that does not exist is reported as a comment line and skipped rather than
                // stopping the loop.
                if (File.Exists(path))
                {
                    try
                    {
                        // LoadFrom loads each referenced assembly into the running process so its
                        // namespaces can be listed; a load or reflection failure lands in the
                        // catch below and is written out as a comment line.
                        List<string> nameSpaces = GH_ScriptComponentUtilities.FindAllNameSpaces(System.Reflection.Assembly.LoadFrom(path));
                        if (nameSpaces == null || nameSpaces.Count == 0)
                        {
                            builder.AppendLine(string.Format("//No namespaces could be found for '{0}'", path));
                            continue;
                        }

                        foreach (string nameSpace in nameSpaces)
                        {
                            // Null or empty namespace names are skipped rather than emitted as a
                            // using with no name.
                            if (nameSpace != null && nameSpace.Length > 0)
                                builder.AppendLine(string.Format("using {0};", nameSpace));
                        }
                    }
                    catch (Exception e)
                    {
                        builder.AppendLine(string.Format("//Import failed for '{0}': {1}", path, e.Message));
                    }
                }
                else
                {
                    // File system path is not a valid path.
                    builder.AppendLine(string.Format("//Import failed for '{0}'. File not found.", path));
                }
            }

            builder.AppendLine();

            return builder.ToString();
        }

        /// <summary>
        /// Iterate over the input parameter list and generate the correct Parameter signature for this script component.
        /// </summary>
        string CodeBlock_Parameters()
        {
            // Joins the two halves of the run-script parameter list and drops the separator when
            // either half is empty. Example: inputs "object x, object y" and output "ref object A"
            // give "object x, object y, ref object A"; with no outputs the result is just "object
            // x, object y".
            string inputParam = CodeBlock_InputParameters();
            string outputParam = CodeBlock_OutputParameters();

            if (string.IsNullOrEmpty(inputParam) && string.IsNullOrEmpty(outputParam))
                return string.Empty;
            if (string.IsNullOrEmpty(inputParam))
                return outputParam;
            if (string.IsNullOrEmpty(outputParam))
                return inputParam;

            return inputParam + ", " + outputParam;
        }
        /// <summary>
        /// Produces one typed declaration per input, in Params.Input order. The type is the hint's
        /// TypeName, falling back to object when there is no hint or its name is empty, and the
        /// access picks the shape: input x with a double hint gives "double x" as item,
        /// "List&lt;double&gt; x" as list and "DataTree&lt;double&gt; x" as tree.
        /// </summary>
        string CodeBlock_InputParameters()
        {
            List<string> signatures = new List<string>();

            string rc = string.Empty;

            if (Params.Input.Count == 0)
                return rc;

            // Every input must be a Param_ScriptVariable; any other parameter type makes the cast
            // throw InvalidCastException.
            for (int i = 0; i <= Params.Input.Count - 1; i++)
            {
                // Retrieve the input parameter from this instance.
                Param_ScriptVariable param = (Param_ScriptVariable)Params.Input[i];

                // Set the target type if we have additional information.
                string targetType = "object";
                if (param.TypeHint != null)
                    targetType = param.TypeHint.TypeName;
                if (string.IsNullOrEmpty(targetType))
                    targetType = "object";

                // Assemble the signature for this input parameter.
                string item = string.Empty;
                string name = GH_Convert.ToVariableName(param.NickName);
                // Munging after ToVariableName turns a nickname such as "class" into "@class", so
                // a keyword can still serve as a variable name.
                name = MungeParameterName(name);
                switch (param.Access)
                {
                    case GH_ParamAccess.item:
                        item = string.Format("{1} {0}", name, targetType);
                        break;
                    case GH_ParamAccess.list:
                        item = string.Format("List<{1}> {0}", name, targetType);
                        break;
                    case GH_ParamAccess.tree:
                        item = string.Format("DataTree<{1}> {0}", name, targetType);
                        break;
                }

                signatures.Add(item);
            }

            if (signatures.Count == 0)
                rc = signatures[0];
            else
                rc = string.Join(", ", signatures.ToArray());

            return rc;
        }
        /// <summary>
        /// Lists the outputs from FirstOutputIndex onward as "ref object name", because outputs
        /// never take a type hint; output A yields "ref object A". Returns an empty string when
        /// there is no output at or past FirstOutputIndex.
        /// </summary>
        string CodeBlock_OutputParameters()
        {
            List<string> arrOutput = new List<string>();

            string rc = string.Empty;

            if (Params.Output.Count == FirstOutputIndex)
                return rc;

            for (int i = FirstOutputIndex; i <= Params.Output.Count - 1; i++)
            {
                string name = GH_Convert.ToVariableName(Params.Output[i].NickName);
                name = MungeParameterName(name);

                // Output variables are ALWAYS declared as ref object.
                arrOutput.Add(string.Format("ref object {0}", name));
            }

            if (arrOutput.Count == 0)
                rc = string.Empty;
            else
                rc = string.Join(", ", arrOutput.ToArray());

            return rc;
        }

        /// <summary>
        /// Emits one block per input from the item, list or tree template, filling the placeholder
        /// tokens with the munged name, the hint's type name and the input's position i in
        /// Params.Input. An access value outside the three cases raises a tracing assertion and
        /// returns an empty string, which discards the blocks already built for earlier inputs.
        /// </summary>
        private string CodeBlock_InputParameterAssignment()
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i <= Params.Input.Count - 1; i++)
            {
                Param_ScriptVariable param = (Param_ScriptVariable)Params.Input[i];
                string name = GH_Convert.ToVariableName(param.NickName);
                name = MungeParameterName(name);

                IGH_TypeHint hint = param.TypeHint;
                string targetType = "object";
                if (hint != null)
                    targetType = hint.TypeName;

                string item = string.Empty;

                // Populate the empty string with customized code.
                switch (param.Access)
                {
                    case GH_ParamAccess.item:
                        item = Resources.CS_InputParamItem_Template;
                        break;
                    case GH_ParamAccess.list:
                        item = Resources.CS_InputParamList_Template;
                        break;
                    case GH_ParamAccess.tree:
                        item = Resources.CS_InputParamTree_Template;
                        break;
                    default:
                        Tracing.Assert(new Guid("{8010B35A-3F61-40ca-BB0A-8153692FC78D}"), "Invalid Parameter Access flag. Source code generation failed.");
                        return string.Empty;
                }

                // Substitute the parameter name.
                item = item.Replace("{7F0A2DDA-D43D}", name);
                item = item.Replace("{C62D29C7-F213}", targetType);
                item = item.Replace("{C9474A41-931A}", i.ToString());

                // Each block is followed by a platform newline, so consecutive inputs stay on
                // separate lines.
                sb.Append(item + Environment.NewLine);
            }

            return sb.ToString();
        }
        /// <summary>
        /// Declares one local per output, initialised to null, for example "  object A = null;", so
        /// each local is definitely assigned before it is passed by ref.
        /// </summary>
        private string CodeBlock_OutputParameterDeclarations()
        {
            StringBuilder sb = new StringBuilder();

            for (int i = FirstOutputIndex; i <= Params.Output.Count - 1; i++)
            {
                string name = GH_Convert.ToVariableName(Params.Output[i].NickName);
                name = MungeParameterName(name);

                sb.AppendLine(string.Format("  object {0} = null;", name));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Builds the argument list for calling the run-script method: plain input names first,
        /// then output names prefixed with ref, in the same order as CodeBlock_Parameters. Inputs x
        /// and y with output A give "x, y, ref A". This order must match the parameter list, or the
        /// generated call would bind arguments to the wrong parameters or fail to compile.
        /// </summary>
        private string CodeBlock_ParameterSignature()
        {
            List<string> names = new List<string>();

            for (int i = 0; i <= Params.Input.Count - 1; i++)
            {
                string name = GH_Convert.ToVariableName(Params.Input[i].NickName);
                name = MungeParameterName(name);

                names.Add(name);
            }

            for (int i = FirstOutputIndex; i <= Params.Output.Count - 1; i++)
            {
                string name = GH_Convert.ToVariableName(Params.Output[i].NickName);
                name = MungeParameterName(name);

                names.Add("ref " + name);
            }

            return string.Join(", ", names.ToArray());
        }
        /// <summary>
        /// Fills the output template once per output with its munged name and its index i. That
        /// index counts from the start of Params.Output, so it includes the FirstOutputIndex offset
        /// rather than starting at zero.
        /// </summary>
        private string CodeBlock_ParameterAssignment()
        {
            StringBuilder sb = new StringBuilder();

            for (int i = FirstOutputIndex; i <= Params.Output.Count - 1; i++)
            {
                string name = GH_Convert.ToVariableName(Params.Output[i].NickName);
                name = MungeParameterName(name);

                string output = Resources.CS_OutputParam_Template;
                output = output.Replace("{7F0A2DDA-D43D}", name);
                output = output.Replace("{C9474A41-931A}", i.ToString());

                sb.Append(output);
            }

            return sb.ToString();
        }
        #endregion

        /// <summary>
        /// Prefixes C# keywords with '@' so they can be used as parameter names.
        /// </summary>
        public static string MungeParameterName(string name)
        {
            #region Source and verify code
            // The keyword table is built once, on the first call from any instance, and is reused
            // by every later call. CS_LanguageKeywords is split on the newline characters with
            // empty entries removed, so each non-empty line becomes one keyword.
            if (m_keywords == null)
            {
                #region Variables and Keywords
                m_keywords = new SortedDictionary<string, string>();

                // Split on new line characters.
                var keywords = Resources.CS_LanguageKeywords.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                // Add the keywords to the list for parsing.
                foreach (string keyword in keywords)
                {
                    // Keys are uppercased so that lookups ignore case; a keyword listed twice
                    // would make Add throw ArgumentException.
                    m_keywords.Add(keyword.ToUpperInvariant(), keyword);
                }
                #endregion
            }
            #region validate info
            // Example: "class", "Class" and "CLASS" all match the key "CLASS" and come back
            // prefixed, as in "@Class"; names not in the table are returned unchanged.
            if (m_keywords.ContainsKey(name.ToUpperInvariant()))
            {
                return string.Format("@{0}", name);
            }
            #endregion
            #endregion
            return name;
        }

        #region GH_ScriptInstance
        protected override Bitmap Icon
        {
            get { return Resources.CS_24x24; }
        }

        /// <summary>
        /// Identifies the component in saved documents, and Upgrader_CS names this same GUID as its
        /// UpgradeTo target.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("A9A8EBD2-FFF5-4c44-A8F5-739736D129BA"); }
        }

        /// <summary>
        /// Builds the component's help page from a title, a description and a series of remarks,
        /// and returns it formatted as HTML.
        /// </summary>
        protected override string HtmlHelp_Source()
        {
            Grasshopper.GUI.HTML.GH_HtmlFormatter html = new Grasshopper.GUI.HTML.GH_HtmlFormatter()
            {
                Title = "C# Scripting",
                Description = "This component attempts to compile and run user specified C# code. " +
                "By default, the component contains no code. You can supply code by double-clicking the component or by picking the \"Edit…\" menu item. " +
                "<BR><BR>Any errors that occur during compilation are sent to the 'out' output parameter and the component menu. " +
                "<BR><BR> By default, there are two input parameters {x,y} and one output parameter {A}, all of which are of type <a href=\"http://msdn.microsoft.com/en-us/library/system.object.aspx\" target=\"_blank\">System.Object</a>. Input and output parameters can be added, deleted and renamed through the component menu.",

                ContactURI = "support@scripting.example"
            };

            html.AddRemark("If you are certain that a specific input parameter always provides data of the same type (say, int or OnCircle), " +
                "then you can specify a type-hint for that parameter. " +
                "Type-hints improve type-fidelity and runtime performance by removing some late-binding issues. " +
                "C# is fairly picky about type safety, so chances are you'll have to supply type-hints in order for your script to compile. " +
                "<BR> Output parameters do not support type-hints at this point in spacetime.");

            html.AddRemark("You can use the Print() functions to echo strings to the 'out' parameter. " +
                "Print works similar to <a href=\"http://msdn.microsoft.com/en-us/library/system.string.format.aspx\" target=\"_blank\">System.String.Format()</a>.");

            html.AddRemark("You can use the Reflect() functions to gain information regarding classes and methods. For example, if you wish to get more information about the data that is available through the input parameter 'x', write: " +
                "<BR><BR> Reflect(x); " +
                "<BR><BR> A string with type method information will be written to the 'out' parameter. Overloaded methods will appear only once in this list. " +
                "<BR><BR> If you want additional information about a specific method, then use: " +
                "<BR><BR> Reflect(x, \"MethodName\"); " +
                "<BR><BR> Which does provide information for all overloads.");

            html.AddRemark("Inside your code you can use the 'app' field which references the currently active MRhinoApp instance.");
            html.AddRemark("Inside your code you can use the 'doc' field which references the currently active MRhinoDoc instance.");
            html.AddRemark("Since your custom code ends up inside a method of a class definition, you cannot define additional custom classes or methods. If you want more information about how the compiled source code looks, you can export the code via the component menu.");
            html.AddRemark("All C# user code is placed inside a dynamically generated class template which is then compiled into an assembly using the <a href=\"http://en.wikipedia.org/wiki/Common_Language_Runtime\" target=\"_blank\">CLR</a> compiler that ships with the DotNET framework. This assembly exists purely in the memory of the computer and will not be unloaded until Rhino exits.");

            return html.HtmlFormat();
        }

        #region Protocol Overrides

        /// <summary>
        /// This and the following overrides supply the base class with the language, the export
        /// dialog title, the save-file filter and the product label.
        /// </summary>
        protected override GUI.Script.Cs.GH_ScriptLanguage Language
        {
            get { return GUI.Script.Cs.GH_ScriptLanguage.CS; }
        }

        protected override string SourceCodeDialogTitle
        {
            get { return "C# Source code output"; }
        }

        protected override string SourceCodeFileFilter
        {
            get { return "C# code (*.cs)|*.cs"; }
        }

        protected override string SourceCodeProductName
        {
            get { return "C#"; }
        }

        #endregion

        #endregion
    }
}
