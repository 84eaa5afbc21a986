/*
 * Builds a closed rectangle curve on a base plane from two coordinate intervals, optionally with
 * filleted corners. SolveInstance validates the inputs and clamps the radius to half the shorter
 * side. It then outputs one of three shapes: a plain Rectangle3d when the radius is zero or less,
 * a circle when the sides are equal and the radius fills them, or a rounded polycurve that
 * RoundedRectangle builds on WorldXY and that is then moved onto the plane.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;

namespace CurveComponents
{
  public class Component_Rectangle : GH_Component
  {
    public Component_Rectangle()
      : base("Rectangle", "Rectangle", "Create a rectangle on a plane", "Curve", "Primitive")
    {
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddPlaneParameter("Plane", "P", "Rectangle base plane", GH_ParamAccess.item, Plane.WorldXY);
      pManager.AddIntervalParameter("X Size", "X", "Dimensions of rectangle in plane X direction.", GH_ParamAccess.item, new Interval(-1, 1));
      pManager.AddIntervalParameter("Y Size", "Y", "Dimensions of rectangle in plane Y direction.", GH_ParamAccess.item, new Interval(-2, 2));
      pManager.AddNumberParameter("Radius", "R", "Rectangle corner fillet radius", GH_ParamAccess.item, 0);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      // Generic rather than curve output, because the result can be a GH_Rectangle, a GH_Circle or
      // a polycurve.
      pManager.AddGenericParameter("Rectangle", "R", "Rectangle", GH_ParamAccess.item);
      pManager.AddNumberParameter("Length", "L", "Length of rectangle curve", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Plane B = Plane.Unset;
      Interval x = Interval.Unset;
      Interval y = Interval.Unset;
      double r = double.NaN;

      if (!DA.GetData(0, ref B)) return;
      if (!DA.GetData(1, ref x)) return;
      if (!DA.GetData(2, ref y)) return;
      if (!DA.GetData(3, ref r)) return;

      if (!B.IsValid) return;
      if (!x.IsValid) return;
      if (!y.IsValid) return;
      if (!RhinoMath.IsValidDouble(r)) return;

      // Flipping reversed intervals keeps their lengths positive for the radius clamp and keeps
      // the corners counterclockwise for RoundedRectangle.
      x.MakeIncreasing();
      y.MakeIncreasing();

      // Correct fillet radius.
      double a = Math.Min(x.Length, y.Length);
      // For example X [-1,1] and Y [-2,2] give a = 2, so a radius of 5 becomes 1. A zero-width
      // interval gives r = 0, which falls through to a plain rectangle.
      r = Math.Min(r, 0.5 * a);

      if (r <= 0)
      {
        Rectangle3d rec = new Rectangle3d(B, x, y);
        DA.SetData(0, new GH_Rectangle(rec));
        DA.SetData(1, rec.Circumference);
        return;
      }

      // Exact equality: only a square whose radius was clamped to, or given as, half its side
      // becomes a circle, centred at the interval midpoints.
      if (x.Length == y.Length && r == 0.5 * x.Length)
      {
        Circle circle = new Circle(new Plane(B.PointAt(x.Mid, y.Mid), B.XAxis, B.YAxis), r);
        DA.SetData(0, new GH_Circle(circle));
        DA.SetData(1, circle.Circumference);
        return;
      }

      // Build rectangle.
      var crv = RoundedRectangle(x, y, r);
      if (crv is null)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Rectangle construction failed.");
        return;
      }

      // Transform curve to base plane.
      Transform xForm = Transform.ChangeBasis(B, Plane.WorldXY);
      crv.Transform(xForm);

      // Output.
      double l = crv.GetLength();
      DA.SetData(0, crv);
      DA.SetData(1, l);
    }

    /// <summary>
    /// Walks the corners counterclockwise from (x.Min, y.Min), appending a straight edge and then a
    /// quarter arc that starts tangent to that edge. Each arc starts one radius before a corner and
    /// ends one radius past it.
    /// </summary>
    private Curve RoundedRectangle(Interval xSize, Interval ySize, double radius)
    {
      Rectangle3d rec = new Rectangle3d(Plane.WorldXY, xSize, ySize);
      Point3d c0 = rec.Corner(0);
      Point3d c1 = rec.Corner(1);
      Point3d c2 = rec.Corner(2);
      Point3d c3 = rec.Corner(3);

      Vector3d v0 = Vector3d.XAxis * radius;
      Vector3d v1 = Vector3d.YAxis * radius;
      
      PolyCurve crvRec = new PolyCurve();

      // Edges exactly two radii long are skipped so that consecutive arcs meet directly.
      if (xSize.Length > 2 * radius)
        crvRec.Append(new Line(c0 + v0, c1 - v0));
      crvRec.Append(new Arc(c1 - v0, Vector3d.XAxis, c1 + v1));

      if (ySize.Length > 2 * radius)
        crvRec.Append(new Line(c1 + v1, c2 - v1));
      crvRec.Append(new Arc(c2 - v1, Vector3d.YAxis, c2 - v0));

      if (xSize.Length > 2 * radius)
        crvRec.Append(new Line(c2 - v0, c3 + v0));
      crvRec.Append(new Arc(c3 + v0, -Vector3d.XAxis, c3 - v1));

      if (ySize.Length > 2 * radius)
        crvRec.Append(new Line(c3 - v1, c0 + v1));
      crvRec.Append(new Arc(c0 + v1, -Vector3d.YAxis, c0 + v0));

      return crvRec;
    }

    public override GH_Exposure Exposure => GH_Exposure.quarternary | GH_Exposure.obscure;

    public override Guid ComponentGuid => new Guid("{D93100B6-D50B-40b2-831A-814659DC38E3}");

    protected override System.Drawing.Bitmap Icon => CurveComponents.Properties.Resources.Rectangle_24x24;

  }
}
