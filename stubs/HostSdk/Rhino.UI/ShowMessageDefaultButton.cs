// Stand-in for the host SDK's message box default button.
namespace Rhino.UI
{
  public enum ShowMessageDefaultButton
  {
    Button1 = 0,
    Button2 = 0x100,
    Button3 = 0x200
  }
}
