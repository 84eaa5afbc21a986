/*
 * Builds a small modal dialog with a message label and Cancel and OK buttons, centred on its
 * screen unless the caller opts out. The buttons are exposed as properties with no click handlers
 * attached here. Their order follows each platform's convention: Cancel before OK on Mac, OK
 * before Cancel elsewhere.
 */
#region using
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
#endregion


namespace ValidationClient.UI
{
  public class TextModal : Dialog
  {
    public Label Message { get; private set; }
    public Button CancelButton { get; private set; }
    public Button ConfirmButton { get; private set; }

    public TextModal(bool centerOnScreen = true)
    {
      ClientSize = new Size(480, 120);

      if (centerOnScreen)
      {
        // Centring uses the fixed client size, e.g. a screen MiddleX of 960 and a width of 480
        // place the left edge at 720.
        RectangleF primaryScreenBounds = this.Screen.Bounds;
        Location = new global::Eto.Drawing.Point(
          (int)primaryScreenBounds.MiddleX - (ClientSize.Width / 2),
          (int)primaryScreenBounds.MiddleY - (ClientSize.Height / 2)
          );
      }

      CancelButton = new Button { Text = Localization.LocalizeString("Cancel", 108) };

      ConfirmButton = new Button { Text = Localization.LocalizeString("OK", 4) };

      // As the abort button, Cancel is triggered by the Escape key.
      AbortButton = CancelButton;

      Message = new Label();

      Control leftButton, rightButton;
      if (Application.Instance.Platform.IsMac)
      {
        leftButton = CancelButton;
        rightButton = ConfirmButton;
      }
      else
      {
        leftButton = ConfirmButton;
        rightButton = CancelButton;
      }

      Content = new StackLayout
      {
        Orientation = Orientation.Vertical,
        Padding = 10,
        Spacing = 10,
        HorizontalContentAlignment = HorizontalAlignment.Center,
        Items =
        {
          new StackLayoutItem(null), 
          Message,
          null,
          new StackLayout
          {
            Orientation = Orientation.Horizontal,
            HorizontalContentAlignment = HorizontalAlignment.Right,
            Items = { leftButton, rightButton }
          }
        }
      };
    }
  }
}
