using System;
using System.Drawing;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Expressions;
using Grasshopper.Kernel.Types;

namespace MathComponents.ExpressionComponents
{
    /// <summary>
    /// The expression input of the Evaluate and F1..F8 components: text, which a double-click on
    /// the component opens in the expression editor.
    /// </summary>
    public class ExpressionParameter : GH_PersistentParam<GH_String>
    {
        public ExpressionParameter()
            : base("Expression", "F", "Expression text", "Params", "Primitive")
        {
        }

        protected override Bitmap Icon { get { return MathComponents.My.Resources.Resources.ExpressionParameter_24x24; } }

        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

        public override Guid ComponentGuid { get { return new Guid("{5C1D9E4B-7A23-4E8F-B6D0-2F9A3C8E1B47}"); } }

        /// <summary>
        /// Opens the expression editor on the first expression this parameter holds; on OK the
        /// edited text becomes its persistent value and the owner solves again.
        /// </summary>
        public void DisplayExpressionEditor()
        {
            var editor = new GH_ExpressionEditor();
            var first = PersistentData.FirstItem(true);
            editor.Expression = first == null ? string.Empty : first.Value;
            var result = editor.ShowDialog(Instances.DocumentEditor);
            if (result != System.Windows.Forms.DialogResult.OK)
                return;
            RecordUndoEvent("Change Expression");
            PersistentData.Clear();
            PersistentData.Append(new GH_String(editor.Expression));
            ExpireSolution(true);
        }
    }
}
