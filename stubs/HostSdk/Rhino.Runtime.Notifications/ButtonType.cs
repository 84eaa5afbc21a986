// Stand-in for the host SDK's notification buttons: which button of a notification was clicked, or that it was closed.
namespace Rhino.Runtime.Notifications
{
  public enum ButtonType
  {
    Confirm,
    OK = Confirm,
    Accept = Confirm,
    Cancel,
    Alternate,
    Closed
  }
}
