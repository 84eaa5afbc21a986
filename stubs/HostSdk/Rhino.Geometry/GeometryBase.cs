// Stand-in for the host SDK's base of all geometry.
namespace Rhino.Geometry
{
  public abstract class GeometryBase : System.IDisposable
  {
    public void Dispose() { }

    public abstract bool Transform(Transform xform);

    public virtual DocObjects.ObjectType ObjectType => DocObjects.ObjectType.None;
  }
}
