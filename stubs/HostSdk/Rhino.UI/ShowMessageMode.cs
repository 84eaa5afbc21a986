// Stand-in for the host SDK's message box modality.
namespace Rhino.UI
{
  public enum ShowMessageMode
  {
    ApplicationModal = 0,
    SystemModal = 0x1000,
    TaskModal = 0x2000,
    Modal = ApplicationModal
  }
}
