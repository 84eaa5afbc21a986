// Stand-in for the host SDK's viewport: this host draws nothing; its construction plane is the world's XY plane.
namespace Rhino.Display
{
  public class RhinoViewport
  {
    Geometry.Plane m_plane = Geometry.Plane.WorldXY;

    public Geometry.Plane ConstructionPlane() => m_plane;
  }
}
