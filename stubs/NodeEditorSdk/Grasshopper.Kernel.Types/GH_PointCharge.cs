// Stand-in for the node editor's point charge field element: an inverse-square force pushing away from the
// location (pulling towards it for a negative charge), not defined at the location itself.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
  public class GH_PointCharge : IGH_FieldElement
  {
    public GH_PointCharge(Point3d location, double charge) { Location = location; Charge = charge; }

    public Point3d Location { get; }

    public double Charge { get; }

    public Vector3d Force(Point3d location)
    {
      var d = location - Location;
      double r = d.Length;
      if (r <= Rhino.RhinoMath.ZeroTolerance)
        return Vector3d.Unset;
      return d * (Charge / (r * r * r));
    }

    public override string ToString() => System.FormattableString.Invariant($"Point charge {Charge} at {Location}");
  }
}
