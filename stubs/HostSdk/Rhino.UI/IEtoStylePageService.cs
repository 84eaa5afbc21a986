// Stand-in for the host SDK's platform service that gives a section the host's own look (asked of the platform, which
// offers none here).
namespace Rhino.UI
{
  public interface IEtoStylePageService
  {
    void ApplyRhinoStyle(Rhino.UI.Controls.ICollapsibleSection section);
  }
}
