// Stand-in for the host SDK's hatch object; nothing in this host makes hatches.
namespace Rhino.DocObjects
{
  public class HatchObject : RhinoObject
  {
    internal HatchObject(Geometry.Hatch hatch, ObjectAttributes attributes) : base(hatch, attributes) { }

    public Geometry.Hatch HatchGeometry => Geometry as Geometry.Hatch;
  }
}
