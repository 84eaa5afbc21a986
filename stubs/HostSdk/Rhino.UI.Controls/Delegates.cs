// Stand-in for the host SDK's control delegates: what the native side calls a control it places with.
namespace Rhino.UI.Controls
{
  public class Delegates
  {
    /// <summary>Moves the control of that serial number to the rectangle (left, top, right, bottom), repainting it if asked.</summary>
    public delegate void MOVEPROC(int serialNumber, int l, int t, int r, int b, int bRepaint, int bRepaintNC);
  }
}
