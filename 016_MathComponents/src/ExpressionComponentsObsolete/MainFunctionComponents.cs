/*
 * Defines Grasshopper components in the Maths > Script category that evaluate text expressions
 * with GH_ExpressionParser. Each standalone component reads an expression and its variables from
 * its inputs, builds a fresh parser on every solve, registers the variables, and evaluates. It
 * then either writes output 0 or adds a runtime message. The abstract base builds one variable
 * input per entry of InputVariableNames and caches the rewritten symbol queue of the last
 * expression between solves. It pairs with an attributes class whose double-click opens the
 * expression editor of input 0. Every component returns hidden exposure and a null icon.
 */
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Expressions;
using Grasshopper.Kernel.Types;
using MathComponents.ExpressionComponents;

namespace MathComponents.ExpressionComponentsObsolete
{
    /// <summary>
    /// Evaluates one expression with no variables registered, so the text can only use what the
    /// parser itself supplies. It outputs whatever variant type comes back.
    /// </summary>
    [Obsolete]
    public class Component_Function_Eval_OBSOLETE : GH_Component
    {
        public Component_Function_Eval_OBSOLETE() : base("Eval [OBSOLETE]", "Eval", "Evaluate an expression", "Maths", "Script")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // This default text is used while the input is unconnected, so a fresh component
            // produces a value without any wiring.
            pManager.AddTextParameter("Expression", "E", "The expression to evaluate", GH_ParamAccess.item, "Sin(0.5*pi) * e");
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // The output is generic because the result can be a bool, number, string, complex
            // value or matrix, depending on the expression.
            pManager.AddGenericParameter("Value", "V", "Expression value", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string sText = null;

            // When GetData fails, the method returns with the output unset and adds no message of
            // its own.
            if (DA.GetData(0, ref sText))
            {
                if (!string.IsNullOrEmpty(sText))
                {
                    // A new parser is made on every solve, so nothing carries over between solves.
                    GH_ExpressionParser oParser = new GH_ExpressionParser();
                    try
                    {
                        GH_Variant oResult = oParser.Evaluate(sText);
                        // A null result is reported as an error, and the method returns before the
                        // switch reads oResult.Type.
                        if (oResult is null)
                        {
                            base.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Expression could not be evaluated");
                            return;
                        }

                        switch (oResult.Type)
                        {
                            case GH_VariantType.@unknown:
                                {
                                    base.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Expression returned an UNKNOWN value");
                                    break;
                                }
                            case GH_VariantType.@null:
                                {
                                    base.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Expression returned a NULL value");
                                    break;
                                }

                            // The six value types are converted to goo through ToGoo and written
                            // to output 0. A type outside the listed cases sets no output and adds
                            // no message.
                            case var @case when @case == GH_VariantType.@bool || @case == GH_VariantType.@double || @case == GH_VariantType.@int || @case == GH_VariantType.@string || @case == GH_VariantType.complex || @case == GH_VariantType.matrix:
                                {
                                    DA.SetData(0, oResult.ToGoo());
                                    break;
                                }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception thrown while evaluating becomes one error message that
                        // includes the exception text. The output stays unset for this solve.
                        base.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, string.Format("Expression generated an error: {0}", ex.Message));
                    }
                }
            }
        }

        protected override Bitmap Icon
        {
            get
            {
                // No bitmap is supplied, so the canvas shows the component without an icon.
                return null;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                // Hidden exposure keeps the component off the toolbar. Documents that already
                // contain it still resolve it through ComponentGuid.
                return GH_Exposure.hidden;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                // Saved documents find this component by this GUID, so changing it stops existing
                // files from loading it.
                return new Guid("{579C9F8C-6FB6-419b-8086-523A2DC99E8A}");
            }
        }
    }

    /// <summary>
    /// Same evaluation and output rules as the single-input Eval, plus six generic inputs. Each
    /// input is bound to a one-letter variable taken from the string "abcxyz".
    /// </summary>
    [Obsolete]
    public class Component_Function_MassEval_OBSOLETE : GH_Component
    {
        public Component_Function_MassEval_OBSOLETE() : base("Evaluate Expression [OBSOLETE]", "Eval", "Evaluate an expression", "Maths", "Script")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // This input has no default, so an unconnected expression makes GetData fail and the
            // solve does nothing.
            pManager.AddTextParameter("Expression", "E", "The expression to evaluate", GH_ParamAccess.item);
            // Inputs 1 to 6 are read by position and matched to the letters in vars. Their
            // registration order must stay a, b, c, x, y, z.
            pManager.AddGenericParameter("Variable a", "a", "The first variable", GH_ParamAccess.item);
            pManager.AddGenericParameter("Variable b", "b", "The second variable", GH_ParamAccess.item);
            pManager.AddGenericParameter("Variable c", "c", "The third variable", GH_ParamAccess.item);
            pManager.AddGenericParameter("Variable x", "x", "The fourth variable", GH_ParamAccess.item);
            pManager.AddGenericParameter("Variable y", "y", "The fifth variable", GH_ParamAccess.item);
            pManager.AddGenericParameter("Variable z", "z", "The sixth variable", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Value", "V", "Expression result", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string sText = null;
            // Splits into six letters. Index i in this array names the variable whose value comes
            // from input i + 1.
            char[] vars = "abcxyz".ToCharArray();

            if (DA.GetData(0, ref sText))
            {
                if (!string.IsNullOrEmpty(sText))
                {
                    var lVariants = new List<GH_Variant>();

                    // Create a list of variant values containing the input variables
                    var loopTo = vars.GetUpperBound(0);
                    // GetUpperBound(0) of the six-letter array is 5, so i runs from 0 to 5. For
                    // example, i = 3 reads input 4 and binds it to "x".
                    for (int i = 0; i <= loopTo; i++)
                    {
                        object obj = null;
                        // The return value is ignored. A missing input leaves obj null, which
                        // ObjectToVariant turns into an empty variant.
                        DA.GetData(i + 1, ref obj);
                        lVariants.Add(ObjectToVariant(obj));
                    }

                    var oParser = new GH_ExpressionParser();

                    // Create the variables in the expression
                    var loopTo1 = vars.GetUpperBound(0);
                    // All six letters are registered, including empty ones, so the expression may
                    // refer to any of them.
                    for (int i = 0; i <= loopTo1; i++)
                        oParser.AddVariableEx(vars[i].ToString(), lVariants[i]);
                    try
                    {
                        GH_Variant oResult = oParser.Evaluate(sText);
                        if (oResult is null)
                        {
                            base.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Expression could not be evaluated");
                            return;
                        }

                        // The result is handled exactly as in the single-input Eval: a null
                        // result, unknown type or null type gives an error, and the six value
                        // types are written to output 0.
                        switch (oResult.Type)
                        {
                            case GH_VariantType.@unknown:
                                {
                                    base.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Expression returned an UNKNOWN value");
                                    break;
                                }
                            case GH_VariantType.@null:
                                {
                                    base.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Expression returned a NULL value");
                                    break;
                                }

                            case var @case when @case == GH_VariantType.@bool || @case == GH_VariantType.@double || @case == GH_VariantType.@int || @case == GH_VariantType.@string || @case == GH_VariantType.complex || @case == GH_VariantType.matrix:
                                {
                                    DA.SetData(0, oResult.ToGoo());
                                    break;
                                }
                        }
                    }
                    catch (Exception ex)
                    {
                        base.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, string.Format("Expression generated an error: {0}", ex.Message));
                    }
                }
            }
        }

        /// <summary>
        /// Maps an input object to a variant by its exact CLR type. Only string, double, int and
        /// bool are converted; null and every other type give an empty GH_Variant.
        /// </summary>
        protected GH_Variant ObjectToVariant(object @in)
        {
            GH_Variant functionReturnValue;
            // Null and unrecognised objects get the same empty variant, so the parser cannot tell
            // a missing input from an unsupported one.
            if (@in is null)
            {
                functionReturnValue = new GH_Variant();
            }
            else if (@in is string)
            {
                functionReturnValue = new GH_Variant((string)@in);
            }
            else if (@in is double)
            {
                functionReturnValue = new GH_Variant((double)@in);
            }
            else if (@in is int)
            {
                functionReturnValue = new GH_Variant((int)@in);
            }
            else if (@in is bool)
            {
                functionReturnValue = new GH_Variant((bool)@in);
            }
            else
            {
                functionReturnValue = new GH_Variant();
            }

            return functionReturnValue;
        }

        protected override Bitmap Icon
        {
            get
            {
                return null;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{655C5F2F-1E40-42b8-A93A-F05032794449}");
            }
        }
    }

    [Obsolete]
    public class Component_Function_X_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Evaluates a function of one number x and outputs a number. A result that is not numeric
        /// becomes an error message instead of an output.
        /// </summary>
        public Component_Function_X_OBSOLETE() : base("F(x) [OBSOLETE]", "F(x)", "A function of a single variable x (OBSOLETE)", "Maths", "Script")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // This default function is used when the input is unconnected. For example, x = 0
            // gives Sin(0) + 2 = 2.
            pManager.AddTextParameter("Function", "F", "The function script", GH_ParamAccess.item, "Sin(x) + 2");
            pManager.AddNumberParameter("Variable X", "x", "The variable to solve", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Result Y", "y", "Equation solution", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string strEquation = null;
            var x = double.NaN;
            // The && short-circuits, so x is read only after the function text has been obtained.
            // If either read fails, the solve does nothing.
            if (DA.GetData(0, ref strEquation) && DA.GetData(1, ref x))
            {
                // An empty function string is skipped silently, with no message.
                if (!string.IsNullOrEmpty(strEquation))
                {
                    GH_ExpressionParser expP = new GH_ExpressionParser();
                    try
                    {
                        // The variable is added inside the try, so a failure here is reported the
                        // same way as an evaluation failure.
                        expP.AddVariable("x", x);
                        GH_Variant expR = expP.Evaluate(strEquation);
                        // Only a numeric variant is written, as its _Double value. Bool, string
                        // and other results fall to the error branch.
                        if (expR.IsNumeric)
                        {
                            DA.SetData(0, expR._Double);
                        }
                        else
                        {
                            // Conversions.ToString gives the Visual Basic text form of x for the
                            // message.
                            base.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Equation failed to return a number for: " + Conversions.ToString(x));
                        }
                    }
                    catch (Exception ex)
                    {
                        // The message includes the x value that caused the failure, so each
                        // failing iteration is identifiable.
                        base.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, string.Format("Equation generated an error for ({0}): {1}", x, ex.Message));
                    }
                }
            }
        }

        protected override Bitmap Icon
        {
            get
            {
                return null;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{D3E721B4-F5EA-4e40-85FC-B68616939E47}");
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }
    }

    [Obsolete]
    public class Component_Function_XY_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Same rules as F(x), with variables x and y registered before each evaluation.
        /// </summary>
        public Component_Function_XY_OBSOLETE() : base("F(x,y) [OBSOLETE]", "F(x,y)", "A function of two variables x and y", "Maths", "Script")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Function", "F", "The function script", GH_ParamAccess.item, "Sin(x) + Cos(y)");
            pManager.AddNumberParameter("Variable x", "x", "The first variable", GH_ParamAccess.item);
            pManager.AddNumberParameter("Variable y", "y", "The second variable", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Result", "r", "Expression result", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string expParam = null;
            var x = double.NaN;
            var y = double.NaN;
            // All three reads must succeed in order; the first failure stops the others and skips
            // the solve.
            if (DA.GetData(0, ref expParam) && DA.GetData(1, ref x) && DA.GetData(2, ref y))
            {
                if (!string.IsNullOrEmpty(expParam))
                {
                    GH_ExpressionParser expP = new GH_ExpressionParser();
                    try
                    {
                        expP.AddVariable("x", x);
                        expP.AddVariable("y", y);
                        GH_Variant expR = expP.Evaluate(expParam);
                        if (expR.IsNumeric)
                        {
                            DA.SetData(0, expR._Double);
                        }
                        else
                        {
                            // The message lists the (x,y) pair, for example "(1,2)" for x = 1 and
                            // y = 2.
                            base.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, string.Format("Equation failed to return a number for: ({0},{1})", x, y));
                        }
                    }
                    catch (Exception ex)
                    {
                        base.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, string.Format("Equation generated an error for ({0},{1}): {2}", x, y, ex.Message));
                    }
                }
            }
        }

        protected override Bitmap Icon
        {
            get
            {
                return null;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{D2B10B82-F612-4763-91CA-0CBDBE276171}");
            }
        }
    }

    [Obsolete]
    public class Component_Function_XYZ_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Same rules as F(x), with variables x, y and z.
        /// </summary>
        public Component_Function_XYZ_OBSOLETE() : base("F(x,y,z) [OBSOLETE]", "F(x,y,z)", "A function of three variables x, y and z", "Maths", "Script")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // This default is used when the input is unconnected. For example, x = 0, y = 0, z = 2
            // gives 0 + 1 + 4 = 5.
            pManager.AddTextParameter("Function", "F", "The function script", GH_ParamAccess.item, "Sin(x) + Cos(y) + z^2");
            pManager.AddNumberParameter("Variable x", "x", "The first variable", GH_ParamAccess.item);
            pManager.AddNumberParameter("Variable y", "y", "The second variable", GH_ParamAccess.item);
            pManager.AddNumberParameter("Variable z", "z", "The third variable", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Result", "r", "Expression result", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string sEquation = null;
            var x = double.NaN;
            var y = double.NaN;
            var z = double.NaN;

            // All four reads are chained with &&, so a missing input stops the reading at that
            // point.
            if (DA.GetData(0, ref sEquation) && DA.GetData(1, ref x) && DA.GetData(2, ref y) && DA.GetData(3, ref z))
            {
                if (!string.IsNullOrEmpty(sEquation))
                {
                    GH_ExpressionParser expP = new GH_ExpressionParser();
                    try
                    {
                        expP.AddVariable("x", x);
                        expP.AddVariable("y", y);
                        expP.AddVariable("z", z);
                        GH_Variant expR = expP.Evaluate(sEquation);
                        if (expR.IsNumeric)
                        {
                            DA.SetData(0, expR._Double);
                        }
                        else
                        {
                            base.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, string.Format("Equation failed to return a number for: ({0},{1},{2})", x, y, z));
                        }
                    }
                    catch (Exception ex)
                    {
                        base.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, string.Format("Equation generated an error for ({0},{1},{2}): {3}", x, y, z, ex.Message));
                    }
                }
            }
        }

        protected override Bitmap Icon
        {
            get
            {
                return null;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{E1C4BCCC-4ECF-4f18-885D-DFD8983E572A}");
            }
        }
    }

    [Obsolete]
    public class Component_Function_ABCD_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Same rules as F(x), with four variables a, b, c and d that each default to zero.
        /// </summary>
        public Component_Function_ABCD_OBSOLETE() : base("F(a,b,c,d) [OBSOLETE]", "F(a,b,c,d)", "A function of four variables a, b, c and d", "Maths", "Script")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Function", "F", "The function script", GH_ParamAccess.item, "Sin(a+b) + Cos(c-d)");
            // The 0.0 defaults let an unconnected a, b, c or d read as zero, so GetData succeeds
            // without wiring.
            pManager.AddNumberParameter("Variable a", "a", "The first variable", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("Variable b", "b", "The second variable", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("Variable c", "c", "The third variable", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("Variable d", "d", "The fourth variable", GH_ParamAccess.item, 0.0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Result R", "R", "Equation solution", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string strEquation = null;
            var a = double.NaN;
            var b = double.NaN;
            var c = double.NaN;
            var d = double.NaN;

            if (DA.GetData(0, ref strEquation) && DA.GetData(1, ref a) && DA.GetData(2, ref b) && DA.GetData(3, ref c) && DA.GetData(4, ref d))
            {
                // The | operator evaluates every test. Any NaN among a to d, or a null string,
                // skips the solve with no message, for example when a is NaN.
                if (!(double.IsNaN(a) | double.IsNaN(b) | double.IsNaN(c) | double.IsNaN(d) | strEquation is null))
                {
                    // An empty string passes the null test above and is skipped here, again
                    // without a message.
                    if (!string.IsNullOrEmpty(strEquation))
                    {
                        GH_ExpressionParser expP = new GH_ExpressionParser();
                        try
                        {
                            // All four variables are registered before Evaluate, so the expression
                            // can use any of them.
                            expP.AddVariable("a", a);
                            expP.AddVariable("b", b);
                            expP.AddVariable("c", c);
                            expP.AddVariable("d", d);
                            GH_Variant expR = expP.Evaluate(strEquation);
                            if (expR.IsNumeric)
                            {
                                DA.SetData(0, expR._Double);
                            }
                            else
                            {
                                base.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, string.Format("Equation failed to return a number for: ({0},{1},{2},{3})", a, b, c, d));
                            }
                        }
                        catch (Exception ex)
                        {
                            base.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, string.Format("Equation generated an error for ({0},{1},{2},{3}): {4}", a, b, c, d, ex.Message));
                        }
                    }
                }
            }
        }

        protected override Bitmap Icon
        {
            get
            {
                return null;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{0F3A13D4-5BB7-499e-9B57-56BB6DCE93FD}");
            }
        }
    }

    /// <summary>
    /// Canvas attributes for the cached-expression components. A double-click on the component body
    /// opens the expression editor of its first input.
    /// </summary>
    public class AbstractFunctionComponentAttributes : GH_ComponentAttributes
    {
        public AbstractFunctionComponentAttributes(Component_AbstractFunction_OBSOLETE comp) : base(comp)
        {
        }

        public override GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            GH_ObjectResponse cResult;
            // Only a double-click inside the component bounds is handled; any other location
            // returns Ignore so other objects can respond.
            if (this.Bounds.Contains(e.CanvasLocation))
            {
                ((ExpressionParameter)Owner.Params.Input[0]).DisplayExpressionEditor();
                // Returning Handled tells the canvas that the double-click has been used.
                cResult = GH_ObjectResponse.Handled;
            }
            else
                cResult = GH_ObjectResponse.Ignore;

            return cResult;
        }
    }

    /// <summary>
    /// Base for expression components with a cached expression. Subclasses supply the variable
    /// names through InputVariableNames, and this class builds the inputs, attributes and solve
    /// logic around them.
    /// </summary>
    public abstract class Component_AbstractFunction_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Holds the raw text of the last expression that was rewritten and cached. It is compared
        /// with each new input to decide whether to rebuild m_CachedQueue.
        /// </summary>
        protected string m_CachedExpression;
        /// <summary>
        /// Holds the parsed symbol queue for m_CachedExpression. It is reused on every solve until
        /// the expression text changes.
        /// </summary>
        protected Queue<GH_ParserSymbol> m_CachedQueue;
        /// <summary>
        /// Each name becomes one optional variant input after the function input, in array order. A
        /// null array registers only the function input.
        /// </summary>
        protected abstract string[] InputVariableNames { get; }
        protected abstract override Bitmap Icon { get; }
        public abstract override Guid ComponentGuid { get; }

        protected Component_AbstractFunction_OBSOLETE(string sName, string sAbbreviation, string sDescription) : base(sName, sAbbreviation, sDescription, "Maths", "Script")
        {
            // Starting as null makes the first solve differ from the cache, which forces a rewrite
            // and fills m_CachedQueue.
            m_CachedExpression = null;
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The function input must stay at index 0 and be an ExpressionParameter, because the
            // attributes class casts Input[0] to that type on double-click.
            var exp_param = new ExpressionParameter();
            pManager.AddParameter(exp_param, "Function", "F", "Expression to solve", GH_ParamAccess.item);
            var vars = InputVariableNames;
            if (vars != null)
            {
                int i = 0;
                foreach (string input in vars)
                {
                    // i is incremented before use, so descriptions start at "Variable #1". For
                    // names {"x","y"}, x gets "Variable #1" and y gets "Variable #2".
                    i += 1;
                    var param = new VariantParameter();
                    // Variable inputs are optional, so an unconnected variable does not stop the
                    // solve. It reaches the parser as an empty variant.
                    param.Optional = true;
                    pManager.AddParameter(param, input, input, "Variable #" + Conversions.ToString(i), GH_ParamAccess.item);
                }
            }
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // The output is generic because the result goes through ToGoo and can be any variant
            // type.
            pManager.AddGenericParameter("Result", "r", "Expression result", GH_ParamAccess.item);
        }

        public override void CreateAttributes()
        {
            // Installs the custom attributes so that a double-click opens the expression editor
            // instead of using the default behaviour.
            m_attributes = new AbstractFunctionComponentAttributes(this);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_String sTemp = null;
            List<string> names;
            List<GH_Variant> values;
            GH_ExpressionParser expP;
            // The function is read as a GH_String, so the text is taken from its Value. A failed
            // read ends the solve with no output.
            if (DA.GetData(0, ref sTemp))
            {
                if (sTemp != null && !string.IsNullOrEmpty(sTemp.Value))
                {
                    // Some inputs may not be valid expressions variable names
                    // and the parser will throw a fit, so we need to ignore it
                    foreach (IGH_Param param in Params.Input)
                    {
                        // This check only adds messages; the loop below still registers every
                        // variant input under its nickname, valid or not.
                        if (param is VariantParameter)
                        {
                            if (!GH_ExpressionParser.IsValidVariableName(param.NickName))
                            {
                                base.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, string.Format("Parameter name {0} is not a valid expression syntax variable name", param.NickName));
                            }
                        }
                    }
                    names = new List<string>();
                    values = new List<GH_Variant>();
                    int loopTo = Params.Input.Count - 1;
                    // Walks every input but keeps only VariantParameter ones. names and values
                    // stay parallel lists, while i remains the full input index passed to GetData.
                    for (int i = 0; i <= loopTo; i++)
                    {
                        if (Params.Input[i] is VariantParameter)
                        {
                            GH_Variant value = null;
                            names.Add(Params.Input[i].NickName);
                            DA.GetData(i, ref value);
                            // A missing or unreadable value is replaced with an empty variant, so
                            // the two lists keep the same length.
                            if (value is null)
                                value = new GH_Variant();
                            values.Add(value);
                        }
                    }

                    // The parser is new each solve; only the symbol queue is kept across solves,
                    // in the fields.
                    expP = new GH_ExpressionParser();
                    // if input expression is different from cached one,
                    // update cache and re-write expression
                    if (!sTemp.Value.Equals(m_CachedExpression))
                    {
                        // RewriteAll normalises the text before it is tokenised. The resulting
                        // symbols are cached on this parser and then copied into the field on the
                        // next line.
                        expP.CacheSymbols(GH_ExpressionSyntaxWriter.RewriteAll(sTemp.Value));
                        m_CachedQueue = expP.CachedSymbols();
                        // The raw text, not the rewritten form, is stored, so the next solve
                        // compares like with like.
                        m_CachedExpression = sTemp.Value;
                    }

                    try
                    {
                        int loopTo1 = names.Count - 1;
                        // Variables are added by nickname, so renaming a variable input changes
                        // the name the expression must use.
                        for (int i = 0; i <= loopTo1; i++)
                            expP.AddVariableEx(names[i], values[i]);
                        // Evaluates the cached queue directly, so an unchanged expression is not
                        // parsed again on every solve.
                        var result = expP.Evaluate(m_CachedQueue);
                        // A null result is a warning rather than an error. The method returns
                        // before writing any output.
                        if (result.Type == GH_VariantType.@null)
                        {
                            string msg = "";
                            foreach (var value in values)
                                msg += string.Format(" {0},", value.ToString());
                            // Each value is appended as " value,", and TrimEnd drops only the
                            // final comma. For example, values 1 and 2 give " 1, 2".
                            msg = msg.TrimEnd(",".ToCharArray());
                            base.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, string.Format("Equation failed to return a value for: {0}", msg));
                            return;
                        }

                        // Any non-null result, of any type, is written as goo.
                        DA.SetData(0, result.ToGoo());
                    }
                    catch (Exception ex)
                    {
                        // Builds the same value list as the warning path, so the error names the
                        // inputs that were used.
                        string msg = "";
                        foreach (var value in values)
                            msg += string.Format(" {0},", value.ToString());
                        msg = msg.TrimEnd(",".ToCharArray());
                        base.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, string.Format("Expression generated an error for ({0}): {1}", msg, ex.Message));
                    }
                }
            }
        }
    }

    /// <summary>
    /// A cached-expression component with a single variable input named x.
    /// </summary>
    [Obsolete]
    public class Component_Function_X : Component_AbstractFunction_OBSOLETE
    {
        public Component_Function_X() : base("F1", "F(x)", "A function of a single variable; {x}.")
        {
        }

        protected override string[] InputVariableNames
        {
            get
            {
                // One name means the component has two inputs: F, then x.
                return new[] { "x" };
            }
        }

        protected override Bitmap Icon
        {
            get
            {
                return null;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{0B7D1129-7B88-4322-AAD3-56FD1036A8F6}");
            }
        }
    }

    /// <summary>
    /// A cached-expression component with variable inputs x and y.
    /// </summary>
    [Obsolete]
    public class Component_Function_XY : Component_AbstractFunction_OBSOLETE
    {
        public Component_Function_XY() : base("F2", "F(x,y)", "A function of two variables; {x,y}")
        {
        }

        protected override string[] InputVariableNames
        {
            get
            {
                // The order here sets the order of the inputs, x then y, after F.
                return new[] { "x", "y" };
            }
        }

        protected override Bitmap Icon
        {
            get
            {
                return null;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{00EC9ECD-4E1D-45ba-A8FC-DFF716DBD9E4}");
            }
        }
    }
}
