// Stand-in for the host SDK's notification: shown modally, it prints its title and message on the command line and
// reads the answer; the confirm button's title confirms, anything else cancels.
using System;

namespace Rhino.Runtime.Notifications
{
  public class Notification
  {
    public string Title { get; set; }

    public string Message { get; set; }

    public string ConfirmButtonTitle { get; set; }

    public string CancelButtonTitle { get; set; }

    public Action<ButtonType> ButtonClicked { get; set; }

    bool m_shown;

    public void ShowModal()
    {
      m_shown = true;
      RhinoApp.WriteLine($"{Title}: {Message}");
      var answer = RhinoApp.ReadAnswer($"{ConfirmButtonTitle} or {CancelButtonTitle}");
      if (m_shown && string.Equals(answer, ConfirmButtonTitle, StringComparison.OrdinalIgnoreCase))
        ButtonClicked?.Invoke(ButtonType.Confirm);
      m_shown = false;
    }

    public void HideModal() => m_shown = false;
  }
}
