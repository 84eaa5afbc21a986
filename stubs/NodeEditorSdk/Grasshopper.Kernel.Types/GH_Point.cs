// Stand-in for the node editor's Point goo, with its casts: 3d point.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
  public class GH_Point : GH_Goo<Point3d>, IGH_GeometricGoo
  {
    public GH_Point() { }

    public GH_Point(Point3d point) : base(point) { }

    public GH_Point(GH_Point other) : base(other) { }

    public override bool IsValid => m_value.IsValid;

    public override string TypeName => "Point";

    public override string TypeDescription => "A 3D point";

    public BoundingBox Boundingbox => m_value.IsValid ? new BoundingBox(m_value, m_value) : BoundingBox.Empty;

    public override IGH_Goo Duplicate() => new GH_Point(m_value);

    public override string ToString() => m_value.ToString();

    public override bool CastFrom(object source)
    {
      if (!GH_Convert.ToPoint3d(source, out var value, GH_Conversion.Both))
        return false;
      m_value = value;
      return true;
    }

    public override bool CastTo<Q>(out Q target)
    {
      if (typeof(Q) == typeof(Vector3d) || typeof(Q) == typeof(GH_Vector))
      {
        var v = (Vector3d)m_value;
        target = typeof(Q) == typeof(Vector3d) ? (Q)(object)v : (Q)(object)new GH_Vector(v);
        return true;
      }
      return base.CastTo(out target);
    }
  }
}
