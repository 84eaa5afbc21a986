using System.Windows.Forms;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Attributes;

namespace MathComponents.ExpressionComponentsObsolete
{
    /// <summary>
    /// Component attributes exra functionality.
    /// </summary>
    [System.Obsolete]
    public class ExpressionComponentAttributes_OBSOLETE : GH_ComponentAttributes
    {
        /// <summary>
        /// The class constructor.
        /// </summary>
        /// <param name="comp">Component to allow expressions.</param>
        public ExpressionComponentAttributes_OBSOLETE(Component_Expression_N_OBSOLETE comp)
            : base(comp) { }
        #region methods
        /// <summary>
        /// Associated click events.
        /// </summary>
        /// <param name="sender">Canvas doing the click.</param>
        /// <param name="e">The event.</param>
        public override GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, Grasshopper.GUI.GH_CanvasMouseEvent e)
        {
            // Only double-clicks inside the component bounds open the editor. The cast below
            // relies on the constructor only accepting a Component_Expression_N_OBSOLETE owner.
            if(Bounds.Contains(e.CanvasLocation))
            {
                ((Component_Expression_N_OBSOLETE)Owner).DisplayExpressionEditor();
                return GH_ObjectResponse.Handled;
            }

            // Clicks outside the bounds are ignored so the canvas can handle them.
            return GH_ObjectResponse.Ignore;
        }
        #endregion
    }
}
