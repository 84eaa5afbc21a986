// Stand-in for the node editor's Geometry parameter: holds any geometry, each value in the goo of its own kind.
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Parameters
{
  public class Param_Geometry : GH_PersistentParam<IGH_GeometricGoo>
  {
    public Param_Geometry() : base("Geometry", "Geo", "Contains a collection of generic geometry", "Params", "Geometry") { }

    public override System.Guid ComponentGuid => new System.Guid("00000000-0000-4000-8000-000000000130");

    public override string TypeName => "Geometry";

    public override IGH_GeometricGoo Cast(object data) => Geometry(data) ?? base.Cast(data);

    /// <summary>The geometry goo of a value's own kind (an arc as its arc curve); null when it is no geometry.</summary>
    internal static IGH_GeometricGoo Geometry(object data)
    {
      if (data is IGH_GeometricGoo geometry)
        return geometry;
      switch (data is IGH_Goo goo ? goo.ScriptVariable() : data)
      {
        case Point3d p: return new GH_Point(p);
        case Line l: return new GH_Line(l);
        case Arc a: return new GH_Curve(new ArcCurve(a));
        case Curve c: return new GH_Curve(c);
        case Plane pl: return new GH_Plane(pl);
        case Box b: return new GH_Box(b);
        case Rectangle3d r: return new GH_Rectangle(r);
        case Mesh m: return new GH_Mesh(m);
        case Brep b: return new GH_Brep(b);
        case Surface s: return new GH_Surface(s);
      }
      return null;
    }
  }
}
