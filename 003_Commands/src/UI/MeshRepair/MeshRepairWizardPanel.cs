/*
 * Base class for the mesh repair wizard pages. It holds the view model passed in by each page and
 * supplies spacing and a help page path.
 */
using Commands.ViewModels;
using Rhino.UI.Controls;
using Eto.Forms;
using Eto.Drawing;
using Rhino.ApplicationSettings;

namespace Commands.UI.MeshRepair
{
  abstract class MeshRepairWizardPanel : Panel, Rhino.UI.IHelp
  {
    protected MeshRepairWizardPanel(MeshRepairWizardViewModel dataContext)
    {
      this.ViewModel = dataContext;
    }
    protected MeshRepairWizardViewModel ViewModel { get; }

    public static int Spacing
    {
      get { return RhinoLayout.Spacing(RhinoLayout.SpacingType.Paragraph).Height; }
    }

    public string HelpUrl => "commands/meshrepair.htm";

    /// <summary>
    /// Set once when the type initializes, from the paragraph spacing height, so later setting
    /// changes don't reach it.
    /// </summary>
    public static Size SpacingSize = new Size(Spacing, Spacing);
  }
}
