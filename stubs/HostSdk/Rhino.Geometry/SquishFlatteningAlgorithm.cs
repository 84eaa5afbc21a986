// Stand-in for the host SDK's ways of flattening a squished shape.
namespace Rhino.Geometry
{
  public enum SquishFlatteningAlgorithm
  {
    Geometric,
    PhysicalStress,
  }
}
