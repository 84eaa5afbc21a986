/*
 * Evaluates a user-written expression against a variable number of inputs and outputs one result
 * per solve iteration. The text lives in m_expression, and its parsed symbols are cached in
 * m_queue. The Expression setter clears that cache whenever the text changes, so the next
 * SolveInstance parses it again. The editor opens from the context menu or, through
 * ExpressionComponentAttributes_OBSOLETE, on a double click. Its preview button swaps in a
 * temporary expression, expires the solution, then puts the stored text and cache back. Write and
 * Read keep only the expression text, under the key "Expression".
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Expressions;
using Grasshopper.Kernel.Types;
using MathComponents.My;

namespace MathComponents.ExpressionComponentsObsolete
{
    /// <summary>
    /// Expression component with variable amount of input parameters.
    /// </summary>
    [System.Obsolete]
    public class Component_Expression_N_OBSOLETE : GH_Component, IGH_VarParamComponent
    {
        /// <summary>
        /// Expression text; null or empty means SolveInstance sets no output at all.
        /// </summary>
        protected string m_expression;
        /// <summary>
        /// Parsed symbols cached from m_expression; null means they must be rebuilt on the next
        /// solve, and every code path that changes the text sets this to null.
        /// </summary>
        protected Queue<GH_ParserSymbol> m_queue;

        public Component_Expression_N_OBSOLETE()
            : base("Variable Expression", "Exp", "Expression component with a variable amount of input parameters.", "Maths", "Script")
        {
            // A new component has no expression, so it produces nothing until one is entered.
            m_expression = null;
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Only a and b exist at first; further inputs come from ConstructVariable through the
            // variable parameter manager.
            MathComponents.ExpressionComponents.VariantParameter paramA = new MathComponents.ExpressionComponents.VariantParameter();
            MathComponents.ExpressionComponents.VariantParameter paramB = new MathComponents.ExpressionComponents.VariantParameter();
            pManager.AddParameter(paramA, "Variable a", "a", "Input expression variable", GH_ParamAccess.item);
            pManager.AddParameter(paramB, "Variable b", "b", "Input expression variable", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Result", "r", "Expression result", GH_ParamAccess.item);
        }

        public override void CreateAttributes()
        {
            // Swaps in attributes whose double-click handler opens the expression editor.
            m_attributes = new ExpressionComponentAttributes_OBSOLETE(this);
        }
        #region IGH_VarParamComponent
        public bool IsInputVariable
        {
            get { return true; }
        }

        public bool IsOutputVariable
        {
            get { return false; }
        }

        public bool IsVariableParam(GH_VarParamEventArgs e)
        {
            // Inputs may be added or removed freely, while the single output stays fixed.
            if(e.Side == GH_VarParamSide.Input)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the name and description of a variable input parameter from its nickname.
        /// </summary>
        /// <param name="param"></param>
        private void FixParameterFields(IGH_Param param)
        {
            // For example, nickname "c" gives the name "Variable c" and the description
            // "Expression input variable c".
            param.Name = string.Format("Variable {0}", param.NickName);
            param.Description = string.Format("Expression input variable {0}", param.NickName);
        }

        public IGH_Param ConstructVariable(GH_VarParamEventArgs e)
        {
            if(e.Side == GH_VarParamSide.Input)
            {
                MathComponents.ExpressionComponents.VariantParameter param = new MathComponents.ExpressionComponents.VariantParameter();
                // ParametersModified later applies the same naming to every input again, so names
                // follow any nickname change.
                FixParameterFields(param);
                return param;
            }
            else
            {
                // output parameter
                return null;
            }
        }

        public void ManagerConstructed(GH_VarParamSide side, GH_VariableParameterManager manager)
        {
            // New input nicknames are drawn from this pattern of letters.
            manager.NameConstructor = new GH_StringPattern("abcdxyz");
        }

        public void ParametersModified(GH_VarParamSide side)
        {
            if(side == GH_VarParamSide.Input)
            {
                // All inputs are renamed, not just the changed one, so every name and description
                // matches its current nickname.
                foreach(IGH_Param param in Params.Input)
                {
                    FixParameterFields(param);
                }
            }
        }

        public List<MathComponents.ExpressionComponents.VariantParameter> VariantInputParameters()
        {
            List<MathComponents.ExpressionComponents.VariantParameter> result = new List<MathComponents.ExpressionComponents.VariantParameter>();
            foreach(IGH_Param param in Params.Input)
            {
                // Hard cast; it holds while inputs come only from RegisterInputParams and
                // ConstructVariable, which both create VariantParameter.
                result.Add((MathComponents.ExpressionComponents.VariantParameter)param);
            }

            return result;
        }
        #endregion
        public string Expression
        {
            get { return m_expression; }
            set
            {
                // Null over an already null or empty text normalizes to null and keeps the cache.
                // Any other change compares null as empty, so "a+b" to "a+b" does nothing, while
                // "a+b" to "a*b" stores the text and drops the cached symbols.
                if(value == null && string.IsNullOrEmpty(m_expression))
                {
                    m_expression = null;
                }
                else if(string.CompareOrdinal(m_expression ?? string.Empty, value ?? string.Empty) != 0)
                {
                    m_expression = value;
                    m_queue = null;
                }
            }
        }

        public void DisplayExpressionEditor()
        {
            GH_ExpressionEditor editor = new GH_ExpressionEditor();
            // The preview button calls back into ExpressionEditorPreviewButtonClicked, which
            // solves with the unsaved text.
            editor.PreviewDelegate = new GH_ExpressionEditor.GH_PreviewExpression(ExpressionEditorPreviewButtonClicked);
            List<MathComponents.ExpressionComponents.VariantParameter> parameters = VariantInputParameters();
            if(parameters != null)
            {
                foreach(MathComponents.ExpressionComponents.VariantParameter param in parameters)
                {
                    // The first item of each input's current data becomes the sample value shown
                    // in the editor; an input with no data gets an empty variant instead.
                    MathComponents.ExpressionComponents.VariantType variant = ((GH_Structure<MathComponents.ExpressionComponents.VariantType>)(object)param.VolatileData).get_FirstItem(true);
                    if(variant == null)
                    {
                        editor.Variables.Add(param.NickName, new GH_Variant());
                    }
                    else
                    {
                        editor.Variables.Add(param.NickName, variant.Value);
                    }
                }
            }

            editor.Expression = (m_expression);
            GH_WindowsFormUtil.CenterFormOnCursor(editor, true);
            DialogResult result = editor.ShowDialog(Grasshopper.Instances.DocumentEditor);
            if(result == DialogResult.OK)
            {
                // Only OK commits, and it goes through the property so the symbol cache is cleared
                // when the text changed.
                Expression = (editor.Expression);
            }


            // Expires even on Cancel, so output left by a preview is replaced by output from the
            // stored expression.
            ExpireSolution(true);
        }

        /// <summary>
        /// Solves the component once with a temporary expression, then restores the stored one.
        /// </summary>
        /// <param name="sExpression"></param>
        protected void ExpressionEditorPreviewButtonClicked(string sExpression)
        {
            // The stored text and cache are saved so the preview cannot change what is later
            // solved or written to file.
            string text = m_expression;
            Queue<GH_ParserSymbol> queue = m_queue;
            m_expression = sExpression;
            m_queue = null;
            // An empty preview text is treated as no expression, matching the check in
            // SolveInstance.
            if(m_expression.Length == 0)
            {
                m_expression = null;
            }

            ExpireSolution(true);
            // Restored after the expire call, leaving m_expression and m_queue exactly as before
            // the preview.
            m_expression = text;
            m_queue = queue;
        }

        /// <summary>
        /// Adds an expression editing item to the context menu
        /// </summary>
        /// <param name="menu"></param>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem item = Menu_AppendItem(menu, "Edit Expression…", new EventHandler(Menu_EditClicked));
            item.Font = GH_FontServer.NewFont(item.Font, FontStyle.Bold);
        }

        private void Menu_EditClicked(object sender, EventArgs e)
        {
            DisplayExpressionEditor();
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Without an expression the method returns without setting any output.
            if(!string.IsNullOrEmpty(m_expression))
            {
                // Nicknames are checked only on the first iteration, so each bad name gives one
                // error per solution rather than one per iteration.
                if(DA.Iteration == 0)
                {
                    foreach(IGH_Param param in Params.Input)
                    {
                        if(!GH_ExpressionParser.IsValidVariableName(param.NickName))
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, string.Format("Parameter name {0} is not a valid expression syntax variable name", param.NickName));
                        }
                    }
                }

                //These are the input parameters ordered as listed.
                List<GH_Variant> variables = new List<GH_Variant>();
                for(int i = 0; i <= Params.Input.Count - 1; i++)
                {
                    GH_Variant goo = null;
                    // Missing data becomes an empty variant, so variables[i] always lines up with
                    // Params.Input[i] when binding names below.
                    DA.GetData(i, ref goo);
                    if(goo == null)
                    {
                        goo = new GH_Variant();
                    }

                    variables.Add(goo);
                }

                // A fresh parser is made each iteration, but the symbol queue is parsed once and
                // reused across iterations and solutions until the expression changes.
                GH_ExpressionParser parser = new GH_ExpressionParser();
                if (m_queue == null)
                {
                    string text = GH_ExpressionSyntaxWriter.RewriteAll(m_expression);
                    parser.CacheSymbols(text);
                    m_queue = parser.CachedSymbols();
                }
                try
                {
                    for(int j = 0; j <= Params.Input.Count - 1; j++)
                    {
                        // Each input's nickname is bound to the value at the same index; a
                        // duplicate or invalid nickname was only reported above, not skipped.
                        parser.AddVariableEx(Params.Input[j].NickName, variables[j]);
                    }

                    GH_Variant result = parser.Evaluate(m_queue);
                    // A null result clears the output and warns with the input values; for inputs
                    // 1 and 2 the text is " 1, 2," and then trimmed to " 1, 2".
                    if(result.Type == GH_VariantType.Null)
                    {
                        string valuesText = "";
                        foreach(GH_Variant v in variables)
                        {
                            valuesText = valuesText + string.Format(" {0},", v.ToString());
                        }

                        valuesText = valuesText.TrimEnd(",".ToCharArray());
                        DA.SetData(0, null);
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, string.Format("Equation failed to return a value for: {0}", valuesText));
                    }
                    else
                    {
                        DA.SetData(0, result.ToGoo());
                    }
                }
                catch(Exception ex)
                {
                    // A parse or evaluation failure is reported as an error listing the same
                    // trimmed values; no output is set for this iteration.
                    Exception exception = ex;
                    string valuesText = "";
                    foreach(GH_Variant v in variables)
                    {
                        valuesText = valuesText + string.Format(" {0},", v.ToString());
                    }
                    valuesText = valuesText.TrimEnd(",".ToCharArray());
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, string.Format("Expression generated an error for ({0}): {1}", valuesText, exception.Message));
                }
            }
        }

        protected override Bitmap Icon
        {
            get { return null; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        /// <summary>
        /// Unique ID for this component. Never change this ID in any release or bad things will happen.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("{EF4EAD41-6762-4adf-8A20-12B973BDF008}"); }
        }

        #region serialization
        public override bool Write(GH_IWriter writer)
        {
            // Null is written as an empty string; after Read that empty text makes SolveInstance
            // skip just as null would.
            string text = m_expression;
            if(text == null)
            {
                text = string.Empty;
            }

            writer.SetString("Expression", text);
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            // Reset first, so a file without the key loads with no expression rather than keeping
            // the previous one.
            m_expression = null;
            if(reader.ItemExists("Expression"))
            {
                m_expression = reader.GetString("Expression");
            }

            return base.Read(reader);
        }
        #endregion
    }
}
