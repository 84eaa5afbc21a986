// Stand-in for the host SDK's dialog service: icons read from an assembly's resources (null when there is none).
using System.Reflection;

namespace Rhino.UI
{
  public class RhinoUiDialogService
  {
    public System.Drawing.Icon IconFromResourceId(Assembly assembly, string resourceId) => DrawingUtilities.IconFromResource(resourceId, assembly);
  }
}
