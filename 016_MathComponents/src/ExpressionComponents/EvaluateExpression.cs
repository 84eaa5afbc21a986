/*
 * A Grasshopper component that evaluates an expression against a user-adjustable set of variable
 * inputs and returns one result. Input 0 always holds the expression, and each later input is a
 * variable whose converted nickname is its name in the expression. The
 * IGH_VariableParameterComponent members keep that first slot fixed and the output side closed. On
 * the first iteration of a solve the nicknames are checked, and the verdict is kept in m_valid for
 * the remaining iterations. Each iteration then rewrites the expression, reuses or builds its
 * parsed symbol queue through m_cache, binds the variables and evaluates.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Expressions;
using Grasshopper.Kernel.Types;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace MathComponents.ExpressionComponents
{
    /// <summary>
    /// Adds a tooltip hint and a double-click shortcut to the expression editor, both limited to
    /// the component body and an unwired expression input.
    /// </summary>
    public class Component_Evaluate_Attributes : GH_ComponentAttributes
    {
        public Component_Evaluate_Attributes(Component_Evaluate owner) : base(owner) { }
        public override void SetupTooltip(PointF canvasPoint, Grasshopper.GUI.GH_TooltipDisplayEventArgs e)
        {
            base.SetupTooltip(canvasPoint, e);

            // Sets the hint only when the expression input has no sources, which matches the
            // condition in the double-click handler below.
            if (m_innerBounds.Contains(canvasPoint))
            {
                if (Owner.Params.Input[0].SourceCount == 0)
                    e.Description = "Double click to edit the expression";
            }
        }
        public override GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            if (m_innerBounds.Contains(e.CanvasLocation))
            {
                if (Owner.Params.Input[0].SourceCount == 0)
                {
                    // If input 0 is not an ExpressionParameter, the cast gives null and the click
                    // falls through to the base handler.
                    var p = Owner.Params.Input[0] as ExpressionParameter;
                    if (p != null)
                    {
                        p.DisplayExpressionEditor();
                        return GH_ObjectResponse.Handled;
                    }
                }
            }
            return base.RespondToMouseDoubleClick(sender, e);
        }
    }
    public class Component_Evaluate : GH_Component, IGH_VariableParameterComponent
    {
        public Component_Evaluate()
          : base("Evaluate", "Eval",
            "Evaluate an expression with a flexible number of variables.",
            "Maths", "Script")
        {
            m_valid = true;
            // Maps rewritten expression text to its parsed symbol queue, so repeated text is
            // parsed only once for the life of the component.
            m_cache = new SortedDictionary<string, Queue<GH_ParserSymbol>>();
            // Subscribes to nickname changes, because a variable's nickname is its name inside the
            // expression.
            Params.ParameterNickNameChanged += ParamNameChanged;
        }
        public override void CreateAttributes() { m_attributes = new Component_Evaluate_Attributes(this); }
        protected override System.Drawing.Bitmap Icon { get { return MathComponents.My.Resources.Resources.EvaluateExpression_24x24; } }
        public override GH_Exposure Exposure { get { return GH_Exposure.primary; } }
        public override Guid ComponentGuid { get { return new Guid("{CC2B626F-6EFF-4d08-9829-2877560693F4}"); } }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            ExpressionParameter p0;
            VariantParameter p1, p2;
            p0 = new ExpressionParameter();
            p1 = new VariantParameter();
            p2 = new VariantParameter();
            pManager.AddParameter(p0, "Expression", "F", "Expression to evaluate", GH_ParamAccess.item);
            // Starts with two variables, x and y, whose empty names and descriptions are filled in
            // by VariableParameterMaintenance, for example "Variable x".
            pManager.AddParameter(p1, "", "x", "", GH_ParamAccess.item);
            pManager.AddParameter(p2, "", "y", "", GH_ParamAccess.item);
            VariableParameterMaintenance();
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Result", "r", "Expression result", GH_ParamAccess.item);
        }
        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {
            // Refusing index 0 keeps the expression as the first input; inserting at index 1 is
            // still allowed and places a new variable directly after it.
            if (side == GH_ParameterSide.Output) return false;
            if (index == 0) return false;
            return true;
        }
        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            if (side == GH_ParameterSide.Output) return false;
            if (index == 0) return false;
            return true;
        }
        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
        {
            var p = new VariantParameter();
            // Asks the parameter server for a nickname from this letter sequence that is not
            // already used by an input, so the first variable added after x and y would get a
            // letter not yet taken.
            p.NickName = GH_ComponentParamServer.InventUniqueNickname("xyzuvwabcdefghklmnopqrst", Params.Input);
            return p;
        }
        public bool DestroyParameter(GH_ParameterSide side, int index) { return true; }
        public void VariableParameterMaintenance()
        {
            int lastInput = Params.Input.Count - 1;
            // Starts at 1 so the expression input is left untouched. Variables are made optional,
            // so an unconnected variable still lets the component solve and is bound as an empty
            // variant.
            for (int index = 1; index <= lastInput; index++)
            {
                IGH_Param input = Params.Input[index];
                input.Optional = true;
                input.Access = GH_ParamAccess.item;
                input.Name = string.Format("Variable {0}", input.NickName);
                input.Description = "Expression variable";
            }
        }

        /// <summary>
        /// Set during iteration 0 and read by every later iteration of the same solve.
        /// </summary>
        private bool m_valid;
        void ParamNameChanged(object sender, GH_ParamServerEventArgs e)
        {
            // Only nickname changes on variable inputs trigger a re-solve; changes to the
            // expression input or the output are ignored.
            if (e.ParameterSide != GH_ParameterSide.Output && e.ParameterIndex != 0)
            {
                if (e.OriginalArguments.Type == GH_ObjectEventType.NickName)
                    ExpireSolution(true);
            }
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Do some input validation first!
            if (DA.Iteration == 0)
            {
                var lastInput = Params.Input.Count - 1;
                m_valid = true;
                for (int index = 1; index <= lastInput; index++)
                {
                    // Uses the same conversion that is applied later when binding, so the checked
                    // name is exactly the name the parser sees.
                    string s = GH_Convert.ToVariableName(Params.Input[index].NickName);
                    if (!GH_ExpressionParser.IsValidVariableName(s))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, string.Format("Parameter \"{0}\" has an invalid name. Only use alphanumeric characters and don't start with a number.", s));
                        m_valid = false;
                    }
                }
            }
            // When any name failed, every iteration returns here without setting the output.
            if (!m_valid) return;

            // If everything is okay, solve as normal.
            string expression = null;
            if (!DA.GetData(0, ref expression)) return;
            if (expression == null || expression.Length == 0) return;
            // The rewrite may turn non-empty text into an empty string, or give null for text it
            // cannot rewrite, which is checked again below.
            expression = GH_ExpressionSyntaxWriter.RewriteAll(expression);
            if (expression == null || expression.Length == 0) return;
            
            // A parser is created for each call, so variables bound in one iteration are not
            // carried into the next.
            var parser = OnPingDocument().CreateExpressionParser();
            Queue<GH_ParserSymbol> queue;
            // The key is the rewritten text, so inputs that rewrite to the same string share one
            // queue.
            if (m_cache.ContainsKey(expression)) queue = m_cache[expression];
            else
            {
                // If parsing fails, the method returns with no output and caches nothing, so the
                // same text is parsed again on the next call.
                if (!parser.CacheSymbols(expression)) return;
                queue = parser.CachedSymbols();
                m_cache.Add(expression, queue);
            }
            if (queue == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Parser symbol queue could not be constructed"); return; }

            try
            {
                var lastInput = Params.Input.Count - 1;
                for (int index = 1; index <= lastInput; index++)
                {
                    string name = Params.Input[index].NickName;
                    name = GH_Convert.ToVariableName(name);
                    GH_Variant value = null;
                    DA.GetData(index, ref value);
                    // Missing data leaves the value null, and it is replaced with an empty variant
                    // so every declared variable is still bound.
                    if (value == null) value = new GH_Variant();
                    parser.AddVariableEx(name, value);
                }
                GH_Variant result = parser.Evaluate(queue);
                // An empty result sets a null output and a warning naming all the variables, for
                // example "Expression failed to return a value for: x, y".
                if (result.Type == GH_VariantType.Empty)
                {
                    var names = new List<string>(); 
                    var lastVariableInput = Params.Input.Count - 1;
                    for (int index = 1; index <= lastVariableInput; index++)
                        names.Add(GH_Convert.ToVariableName(Params.Input[index].NickName));
                    DA.SetData(0, null);
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, string.Format("Expression failed to return a value for: {0}", string.Join(", ", names.ToArray())));
                }
                else
                {
                    DA.SetData(0, result.ToGoo());
                }
            }
            catch (Exception ex)
            {
                // Any exception from binding or evaluation also sets a null output, and the error
                // message lists the variable names along with the exception text.
                var names = new List<string>();
                var lastInput = Params.Input.Count - 1;
                for (int index = 1; index <= lastInput; index++)
                    names.Add(GH_Convert.ToVariableName(Params.Input[index].NickName));
                DA.SetData(0, null);
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, string.Format("Expression generated an error for ({0}): {1}", string.Join(", ", names.ToArray()), ex.Message));
            }
        }

        private SortedDictionary<string, Queue<GH_ParserSymbol>> m_cache;
    }
}
