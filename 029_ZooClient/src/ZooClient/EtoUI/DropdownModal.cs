/*
 * Shows a message and a list that the caller fills through EntityList, with Get License and Other
 * Options buttons. Get License raises OnTryAgainButtonClicked and leaves the dialog open so
 * subscribers can act; Other Options closes it.
 */
using Eto.Drawing;
using Eto.Forms;
using System;

namespace ZooClient.EtoUI
{
  public class DropdownModal : Dialog
  {
    public ListBox EntityList { get; private set; }
    public Label MessageLabel { get; private set; }
    public event EventHandler<EventArgs> OnTryAgainButtonClicked;
    public DropdownModal(string message, bool centerOnScreen = true)
    {
      Topmost = true;

      if (centerOnScreen)
      {
        var screen = Screen.Bounds;
        // Offsets from the screen's middle by half the current client size, so the client area is
        // centered on the screen.
        Location = new Eto.Drawing.Point((int)screen.MiddleX - (ClientSize.Width / 2), (int)screen.MiddleY - (ClientSize.Height / 2));
      }

      var other_options_button = new Button(OnOtherOptionsClicked) { Text = Rhino.UI.Localization.LocalizeString("Other Options", 13) };
      var try_again_button = new Button(OnGetLicenseClicked) { Text = Rhino.UI.Localization.LocalizeString("Get License", 47) };
      MessageLabel = new Label { Text = message };
      EntityList = new ListBox();

      // Making Other Options the abort button gives the Escape key the same closing behavior.
      AbortButton = other_options_button;
      
      // The null items are spacers that take the free space, which pushes the two buttons to the
      // right end of their row.
      Content = new StackLayout
      {
        Orientation = Orientation.Vertical,
        Padding = 10,
        Spacing = 10,
        HorizontalContentAlignment = HorizontalAlignment.Stretch,
        Items =
        {
          new StackLayoutItem(null, false),
          MessageLabel,
          EntityList,
          null,
          new StackLayout { Orientation = Orientation.Horizontal, Spacing = 10, Items = {
              null,
              try_again_button,
              other_options_button }}
        }
      };
    }
    void OnOtherOptionsClicked(object sender, EventArgs e)
    {
      Close();
    }
    void OnGetLicenseClicked(object sender, EventArgs e)
    {
      // With no subscribers, a click does nothing.
      OnTryAgainButtonClicked?.Invoke(this, e);
    }
  }
}
