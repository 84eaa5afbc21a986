/*
 * Supplies the ordinate-dimension prompt, dialog title, view model, panel and help page for the
 * shared DimensionEditCommand flow, which lets the user pick one OrdinateDimensionObject and edit
 * it in a modal dialog.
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
  public class OrdinateDimensionEditCommand : DimensionEditCommand<OrdinateDimensionObject, OrdinateDimension>
  {
    public override string EnglishName => LOC.COMMANDNAME("OrdinateDimensionEdit");

    protected override string CommandPrompt => Localization.LocalizeString("Ordinate Dimension to Edit", 645);
    protected override string DialogTitle => Localization.LocalizeString("Edit Ordinate Dimension", 704);

    internal override Rhino.UI.ViewModels.AnnotationViewModel AnnotationViewModel(RhinoDoc doc, OrdinateDimensionObject[] objects)
    {
      return new OrdinateDimensionViewModel(0U, doc, objects, Cep.CurrentEditPart);
    }

    /// <summary>
    /// Each read builds a new panel; the base command reads it once per run.
    /// </summary>
    internal override AnnotationPanel AnnotationPanel => new OrdinateDimensionPanel(false);
    protected override string HelpLink => @"commands/dimordinate.htm";
  }
}
