/*
 * Supplies the angular-dimension pieces for the shared DimensionEditCommand flow: the prompt,
 * dialog title, view model, panel and help page used after the user picks one
 * AngularDimensionObject to edit.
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
  public class AngularDimensionEditCommand : DimensionEditCommand<AngularDimensionObject , AngularDimension>
  {
    public override string EnglishName => LOC.COMMANDNAME("AngularDimensionEdit");

    protected override string CommandPrompt => Localization.LocalizeString("Angular Dimension to Edit", 643);
    protected override string DialogTitle => Localization.LocalizeString("Edit Angular Dimension", 644);

    internal override AnnotationViewModel AnnotationViewModel(RhinoDoc doc, AngularDimensionObject[] objects)
    {
      return new AngularDimensionViewModel(0U, doc , objects, Cep.CurrentEditPart);
    }

    /// <summary>
    /// A new panel is built on each read, so the base command reads this once per run and shows
    /// that same instance.
    /// </summary>
    internal override AnnotationPanel AnnotationPanel => new AngularDimensionPanel(false);
    protected override string HelpLink => @"commands/dimangle.htm";
  }
}
