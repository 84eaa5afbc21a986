/*
 * Makes a double-click on the component open its script source editor, and reports the mouse event
 * as handled so no other double-click behaviour runs.
 */
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel;

namespace ScriptComponents.Legacy
{
    public class DotNetGenericScriptComponentAttributes : GH_ComponentAttributes
  {
    public DotNetGenericScriptComponentAttributes (ComponentLegacySdkGenericScript comp): base(comp) { }
    public override GH_ObjectResponse RespondToMouseDoubleClick (GH_Canvas sender, GH_CanvasMouseEvent e)
    {
      ((ComponentLegacySdkGenericScript)this.Owner).DisplaySourceEditor();
      return GH_ObjectResponse.Handled;
    }
  }
}
