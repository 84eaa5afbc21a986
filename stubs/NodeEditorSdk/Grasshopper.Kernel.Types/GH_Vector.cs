// Stand-in for the node editor's Vector goo, with its casts: 3d vector.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
  public class GH_Vector : GH_Goo<Vector3d>
  {
    public GH_Vector() { }

    public GH_Vector(Vector3d vector) : base(vector) { }

    public GH_Vector(GH_Vector other) : base(other) { }

    public override bool IsValid => Rhino.RhinoMath.IsValidDouble(m_value.X) && Rhino.RhinoMath.IsValidDouble(m_value.Y) && Rhino.RhinoMath.IsValidDouble(m_value.Z);

    public override string TypeName => "Vector";

    public override string TypeDescription => "A 3D vector";

    public override IGH_Goo Duplicate() => new GH_Vector(m_value);

    public override string ToString() => m_value.ToString();

    public override bool CastFrom(object source)
    {
      if (!GH_Convert.ToVector3d(source, out var value, GH_Conversion.Both))
        return false;
      m_value = value;
      return true;
    }

    public override bool CastTo<Q>(out Q target)
    {
      if (typeof(Q) == typeof(Point3d) || typeof(Q) == typeof(GH_Point))
      {
        var p = new Point3d(m_value.X, m_value.Y, m_value.Z);
        target = typeof(Q) == typeof(Point3d) ? (Q)(object)p : (Q)(object)new GH_Point(p);
        return true;
      }
      return base.CastTo(out target);
    }
  }
}
