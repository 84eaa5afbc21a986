/*
 * Builds a licensing error dialog whose message label and buttons are exposed as properties, so
 * the code that shows it fills in the message and attaches the click handlers, since the dialog
 * wires none itself.
 */
using Eto.Forms;
using Rhino.UI;

namespace ZooClient.EtoUI
{
  class CloudZooLeaseErrorModal : Dialog
  {
    static string m_logout = Rhino.UI.Localization.LocalizeString("Logout", 75);
    public Label Message { get; }
    public LinkButton AddLicenseButton { get; }
    public LinkButton JoinTeamButton { get; }
    public Button Logout { get; }
    public LinkButton ContactAdminsButton { get; }
    public Button TryAgainButton { get; }
    public CloudZooLeaseErrorModal()
    {
      Message = new Label
      {
        Width = 480,
      };
      AddLicenseButton = new LinkButton
      {
        Text = Rhino.UI.Localization.LocalizeString("Add a License", 35),
      };
      JoinTeamButton = new LinkButton
      {
        Text = Rhino.UI.Localization.LocalizeString("Join a Team", 36),
      };
      Logout = new Button
      {
        Text = m_logout,
      };
      ContactAdminsButton = new LinkButton
      {
        Text = Rhino.UI.Localization.LocalizeString("Contact team admin(s)", 37),
      };
      TryAgainButton = new Button() { Text = Rhino.UI.Localization.LocalizeString("Try Again", 38) };

      Title = Rhino.UI.Localization.LocalizeString("Licensing", 39);
      Topmost = true;
      // When a user is signed in, the user name is appended to the logout text; otherwise the
      // plain localized text stays.
      Logout.Text = !string.IsNullOrEmpty(Rhino.RhinoApp.LoggedInUserName) ? $"{m_logout} {Rhino.RhinoApp.LoggedInUserName}" : m_logout;
      // Plain strings in Items become text rows between the button groups; only the message is
      // left-aligned, and everything else is centered.
      Content = new StackLayout
      {
        HorizontalContentAlignment = HorizontalAlignment.Center,
        Spacing = 10,
        Padding = 10,
        Items =
        {
          new StackLayoutItem(Message, HorizontalAlignment.Left, false),
          Rhino.UI.Localization.LocalizeString("You may need to:", 45),
          AddLicenseButton,
          JoinTeamButton,
          ContactAdminsButton,
          Rhino.UI.Localization.LocalizeString("Then:", 46),
          TryAgainButton,
          Rhino.UI.Localization.LocalizeString("Or:", 76),
          Logout
        }
      };
    }
  }
}
