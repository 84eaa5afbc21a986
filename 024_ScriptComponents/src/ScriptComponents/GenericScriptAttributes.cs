/*
 * Canvas attributes for script components. A double-click on a component of either abstract script
 * base class opens its script editor and marks the event handled; any other owner gets the default
 * behaviour. Tooltips are first set up by the base class, then overridden by the component's own
 * text and description when those are non-empty.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.Script;

using System.CodeDom.Compiler;
using System.Drawing;

namespace ScriptComponents
{
  public class GenericScriptAttributes : GH_ComponentAttributes
  {
    public GenericScriptAttributes(IGH_Component comp) : base(comp) { }

    public override GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e)
    {
      // Component_AbstractScript is tested before the Roslyn base, and each match returns Handled
      // so the default double-click response does not also run.
      if (Owner is Component_AbstractScript scripted)
      {
        scripted.ShowScriptEditor();
        return GH_ObjectResponse.Handled;
      }

      if (Owner is Component_AbstractScript_Roslyn roslyn)
      {
        roslyn.ShowScriptEditor();
        return GH_ObjectResponse.Handled;
      }

      return base.RespondToMouseDoubleClick(sender, e);
    }

    public override void SetupTooltip(PointF canvasPoint, GH_TooltipDisplayEventArgs e)
    {
      // The base call runs first so that the component's own tooltip text and description
      // overwrite the defaults rather than being overwritten by them.
      base.SetupTooltip(canvasPoint, e);
      if (Owner is Component_AbstractScript scripted)
      {
        if (!string.IsNullOrEmpty(scripted.TooltipText))
        {
          e.Text = scripted.TooltipText;
        }

        if (!string.IsNullOrEmpty(scripted.TooltipDesc))
        {
          e.Description = scripted.TooltipDesc;
        }
      }
    }
  }
}
