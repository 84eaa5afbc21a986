// Stand-in for the host SDK's message box buttons.
namespace Rhino.UI
{
  public enum ShowMessageButton
  {
    OK = 0,
    OKCancel = 1,
    AbortRetryIgnore = 2,
    YesNoCancel = 3,
    YesNo = 4,
    RetryCancel = 5
  }
}
