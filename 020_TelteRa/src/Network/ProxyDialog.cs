/*
 * Shows a modal login prompt for a proxy that needs credentials and reports the choice as its bool
 * result: Login closes with true, Cancel with false. The constructor builds the controls, wires
 * their events and lays them out. After the dialog closes, the caller reads the username, password
 * and remember choice through the public properties. Login stays disabled until both text fields
 * hold text.
 */
using Eto.Forms;
using System;
using System.Security.Cryptography;
using System.Security.Principal;

namespace TelteRa.Network
{
  class ProxyDialog : Dialog<bool>
  {
    public Button OkButton { get; }
    public Button CancelButton { get; }
    public TextBox Username { get; }
    public PasswordBox Password { get; }
    public CheckBox RememberCredentials { get; }

    public ProxyDialog(System.Uri proxyUri)
    {
      OkButton = new Button { Text = Rhino.UI.Localization.LocalizeString("Login", 2) };
      // Starts disabled because both fields are empty at this point; _TextChanged turns it on once
      // each has text.
      OkButton.Enabled = false;
      CancelButton = new Button { Text = Rhino.UI.Localization.LocalizeString("Cancel", 3) };
      Username = new TextBox();
      Password = new PasswordBox();
      RememberCredentials = new CheckBox { Text = Rhino.UI.Localization.LocalizeString("Remember credentials.", 4), ThreeState = false };

      Title = Rhino.UI.Localization.LocalizeString("Proxy Authentication Required", 5);

      Username.Height = 20;
      Password.Height = Username.Height;

      Username.TextChanged += _TextChanged;
      Password.TextChanged += _TextChanged;
      // Close sets the dialog's bool result, so Login yields true and Cancel yields false.
      OkButton.Click += (s, e) => Close(true);
      CancelButton.Click += (s, e) => Close(false);

      // Enter activates Login and Escape activates Cancel.
      DefaultButton = OkButton;
      AbortButton = CancelButton;

      // Null items in the stack act as stretching spacers. The one after the table pushes the
      // button row to the bottom, and the leading one in the button row pushes the buttons right.
      // The null first cell of the last table row puts the checkbox under the input column.
      var stackLayout = new StackLayout
      {
        Orientation = Orientation.Vertical,
        HorizontalContentAlignment = HorizontalAlignment.Stretch,
        Spacing = 10,
        Padding = 15,
        Items =
        {
          new StackLayoutItem(string.Format(Rhino.UI.Localization.LocalizeString("The proxy {0} requires a username and password.", 6), proxyUri.ToString())),
          new TableLayout
          {
            Spacing = new Eto.Drawing.Size(10, 10),
            Padding = new Eto.Drawing.Padding(0, 10),
            Rows =
            {
              new TableRow(
                new TableCell(new Label { Text = Rhino.UI.Localization.LocalizeString("Username", 7), TextAlignment = TextAlignment.Right }),
                new TableCell(Username, true)
              ),
              new TableRow(
                new TableCell(new Label { Text = Rhino.UI.Localization.LocalizeString("Password", 8), TextAlignment = TextAlignment.Right }),
                new TableCell(Password, true)
              ),
              new TableRow(
                null,
                new TableCell(RememberCredentials)
              )
            }
          },
          null,
          new StackLayout
          {
            Orientation = Orientation.Horizontal,
            Spacing = 10,
            Items = { null, OkButton, CancelButton }
          }
        }
      };

      Content = stackLayout;
    }

    void _TextChanged(object sender, EventArgs e)
    {
      // Both fields share this handler. Example: username "a" with an empty password gives false,
      // and once both are non-empty the result is true.
      OkButton.Enabled = !string.IsNullOrEmpty(Password.Text) && !string.IsNullOrEmpty(Username.Text);
    }
  }
}
