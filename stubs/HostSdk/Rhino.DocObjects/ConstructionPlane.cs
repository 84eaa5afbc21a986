// Stand-in for the host SDK's construction plane: a plane with its name (empty for a plane of no name).
namespace Rhino.DocObjects
{
  public class ConstructionPlane
  {
    public Geometry.Plane Plane { get; set; } = Geometry.Plane.WorldXY;

    public string Name { get; set; } = "";
  }
}
