// Stand-in for the host SDK's group box with the host's spacing for its layout (drawn by nothing here).
namespace Rhino.UI.Controls
{
  public class RhinoGroupBox : Eto.Forms.GroupBox
  {
    public RhinoGroupBox(RhinoLayout.SpacingType spacingType) { }
  }
}
