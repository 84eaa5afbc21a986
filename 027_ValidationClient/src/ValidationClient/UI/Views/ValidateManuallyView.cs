/*
 * Builds a read-only panel that tells the user how to get a validation code offline. It shows a
 * localized heading, a numbered step pointing to a web page, and a two-column table with the
 * license key, device name and a shortened device ID. All values are read once in the constructor,
 * so the panel does not update if they change later.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using ValidationClient.UI.ViewModels;
using ValidationClient.Views;

namespace ValidationClient.UI.Views
{
  public class ValidateManuallyView : Panel
  {
    internal ValidateManuallyView(ValidateManually step)
    {
      var fontSize = SystemFonts.Default().Size;
      var fontFamily = "Consolassta,monospace";
      // One bold font is shared by the three value labels so the key, name and ID share one style;
      // its size follows the system default font.
      var font = new Font(fontFamily, fontSize, FontStyle.Bold);

      // The key is read from the step's license data through UiModel; the step itself is only read
      // here, not kept.
      var keyLabel = new Label
      {
        Text = step.UiModel.License.Data.ProductLicense,
        TextAlignment = TextAlignment.Left,
        Font = font
      };

      // Only the first eight characters of the device ID's string form are shown; Substring(0, 8)
      // requires that string to have at least eight characters.
      var deviceIdLabel = new Label
      {
        Text = Rhino.Runtime.HostUtils.DeviceId.ToString().Substring(0, 8),
        TextAlignment = TextAlignment.Left,
        Font = font
      };

      var deviceNameLabel = new Label
      {
        Text = Rhino.Runtime.HostUtils.DeviceName,
        TextAlignment = TextAlignment.Left,
        Font = font
      };

      // The fixed 10x10 panels act as vertical spacers between the numbered steps, and the
      // 20-pixel left padding indents the link and the info table under their numbered lines.
      var layout = new StackLayout
      {
        Orientation = Orientation.Vertical,
        HorizontalContentAlignment = HorizontalAlignment.Left,
        Spacing = 5,
        Items =
        {
          Localization.LocalizeString("To get a validation code, follow these steps:", 18),

          new Panel { Size = new Size(10, 10) },

          new StackLayoutItem(Localization.LocalizeString("1. On a computer with Internet access, open:", 427), HorizontalAlignment.Left),
          new StackLayout
          {
            Orientation = Orientation.Vertical,
            HorizontalContentAlignment = HorizontalAlignment.Left,
            Padding = new Padding(20, 0, 0, 0),
            Items =
            {
              new Label { Text = "https://www.validation.example/validate", TextColor = Colors.Blue }
            }
          },

          new Panel { Size = new Size(10, 10) },

          new StackLayoutItem(Localization.LocalizeString("2. Use this information to get a validation code:", 428), HorizontalAlignment.Left),
          new TableLayout
          {
            Padding = new Padding(20, 0, 0, 0),
            Spacing = new Size(5, 5),
            Rows =
            {
              new TableRow("License Key:", keyLabel),
              new TableRow("Device Name:", deviceNameLabel),
              new TableRow("Device ID:", deviceIdLabel),
            }
          }
        }
      };

      Content = layout;
    }
  }
}
