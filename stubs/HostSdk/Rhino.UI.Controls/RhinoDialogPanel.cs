// Stand-in for the host SDK's dialog content panel: an Eto panel with the host's dialog padding (drawn by nothing here).
namespace Rhino.UI.Controls
{
  public class RhinoDialogPanel : Eto.Forms.Panel
  {
  }
}
