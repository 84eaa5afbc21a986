/*
 * Builds the horizontal Back, Next and Finish buttons placed at the bottom of each wizard page.
 * Each button is wired to the view model's navigation commands. Each page chooses whether Back and
 * Next start enabled: the first page disables Back, and the second page disables Next.
 */
using Commands.ViewModels;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;

namespace Commands.UI.MeshRepair
{
  class NextBackButtons : Panel
  {
    public NextBackButtons(MeshRepairWizardViewModel dataContext, bool isBackEnabled, bool isNextEnabled)
    {
      var stack = new StackLayout
      {
        Padding = 0,
        Spacing = MeshRepairWizardPanel.Spacing,
        Orientation = Orientation.Horizontal,
        HorizontalContentAlignment = HorizontalAlignment.Right,
        Items = { null }
      };

      stack.Items.Add(new Button
      {
        Text = "Back".Localize(),
        Command = dataContext.BackCommand,
        Enabled = isBackEnabled,
      });

      stack.Items.Add(new Button
      {
        Text = "Next".Localize(),
        Command = dataContext.NextCommand,
        Enabled = isNextEnabled,
      });

      // Finish takes no flag, so the constructor never disables it.
      stack.Items.Add(new Button
      {
        Text = "Finish".Localize(),
        Command = dataContext.FinishCommand,
      });

      base.Content = stack;
    }
  }
}
