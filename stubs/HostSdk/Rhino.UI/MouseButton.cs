// Stand-in for the host SDK's mouse buttons (flags).
namespace Rhino.UI
{
  [System.Flags]
  public enum MouseButton
  {
    None = 0,
    Left = 1,
    Right = 2,
    Middle = 4,
  }
}
