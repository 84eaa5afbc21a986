// Stand-in for the host SDK's drawing helpers: an icon read from an assembly's resources at a size.
using System.Drawing;
using System.Reflection;

namespace Rhino.UI
{
  public static class DrawingUtilities
  {
    /// <summary>The resource's icon at the size; null when the resource is absent.</summary>
    public static Icon IconFromResource(string resourceName, Size size, Assembly assembly)
    {
      using (var stream = assembly.GetManifestResourceStream(resourceName))
        return stream == null ? null : new Icon(stream, size);
    }
  }
}
