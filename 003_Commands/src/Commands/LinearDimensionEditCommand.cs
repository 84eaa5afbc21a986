/*
 * Fills in the generic dimension edit command for linear dimensions. It supplies the prompt,
 * dialog title and help path, plus the view model and panel the base class uses to edit a single
 * linear dimension.
 */
using Rhino;
using Rhino.Input;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI.ViewModels;
using Rhino.UI.Controls;

namespace Commands.Commands
{
  [Rhino.Commands.CommandStyle(Style.Hidden)]
  public class LinearDimensionEditCommand : DimensionEditCommand<LinearDimensionObject, LinearDimension>
  {
    public override string EnglishName
    {
      get { return Rhino.UI.LOC.COMMANDNAME("LinearDimensionEdit"); }
    }

    protected override string CommandPrompt { get { return Rhino.UI.Localization.LocalizeString("Linear Dimension to Edit", 8); } }
    protected override string DialogTitle { get { return Rhino.UI.Localization.LocalizeString("Edit Linear Dimension",642); } }
    internal override AnnotationViewModel AnnotationViewModel(RhinoDoc doc, LinearDimensionObject[] objects)
    {
      // Every call builds a new view model in single-object edit mode over the objects passed in.
      return new LinearDimensionViewModel(0, doc, objects, ViewEditCreate.EditOne);
    }
    internal override AnnotationPanel AnnotationPanel { get { return new LinearDimensionPanel(false); } }

    protected override string HelpLink { get; } = "commands/dim.htm";
  }
}
