/*
 * Supplies the radial-dimension prompt, dialog title, view model, panel and help page for the
 * shared DimensionEditCommand flow, which lets the user pick one RadialDimensionObject and edit it
 * in a modal dialog.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using Rhino.UI.ViewModels;

namespace Commands.Commands
{
  [CommandStyle(Style.Hidden)]
  public class RadialDimensionEditCommand : DimensionEditCommand<RadialDimensionObject, RadialDimension>
  {
    public override string EnglishName => LOC.COMMANDNAME("RadialDimensionEdit");

    protected override string CommandPrompt => Localization.LocalizeString("Radial Dimension to Edit", 705);
    protected override string DialogTitle => Localization.LocalizeString("Edit Radial Dimension", 706);

    internal override AnnotationViewModel AnnotationViewModel(RhinoDoc doc, RadialDimensionObject[] objects)
    {
      return new RadialDimensionViewModel(0U, doc, objects, Cep.CurrentEditPart);
    }

    /// <summary>
    /// Each read builds a new panel; the base command reads it once per run.
    /// </summary>
    internal override AnnotationPanel AnnotationPanel => new RadialDimensionPanel(false);
    protected override string HelpLink => @"commands/dimradius.htm";
  }
}
