/*
 * Builds a rectangle of given width and height centred on the origin of a base plane, optionally
 * with filleted corners. SolveInstance validates the numbers, rejects near-zero sides and clamps
 * the radius. It then builds one of three curves on WorldXY: a closed polyline from Rectangle, a
 * circle, or a polycurve from RoundedRectangle. The chosen curve is transformed onto the plane and
 * output with its length.
 */
using System;

using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

namespace CurveComponents
{
  public class Component_Rectangle_OBSOLETE : GH_Component
  {
    public Component_Rectangle_OBSOLETE()
      : base("Rectangle", "Rectangle", "Create a rectangle on a plane", "Curve", "Primitive")
    { }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddPlaneParameter("Plane", "P", "Rectangle base plane", GH_ParamAccess.item, Plane.WorldXY);
      pManager.AddNumberParameter("X Size", "X", "Dimensions of rectangle in plane X direction.", GH_ParamAccess.item, 3.0);
      pManager.AddNumberParameter("Y Size", "Y", "Dimensions of rectangle in plane y direction.", GH_ParamAccess.item, 0.5);
      // Unlike the sizes, the radius has no default, so the component does nothing until a radius
      // is supplied.
      pManager.AddNumberParameter("Radius", "R", "Rectangle corner fillet radius", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Rec", "R", "Rectangle", GH_ParamAccess.item);
      pManager.AddNumberParameter("Length", "L", "Length of rectangle curve", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Plane B = Plane.Unset;
      double sx = double.NaN;
      double sy = double.NaN;
      double r = double.NaN;

      if (!DA.GetData(0, ref B)) return;
      if (!DA.GetData(1, ref sx)) return;
      if (!DA.GetData(2, ref sy)) return;
      if (!DA.GetData(3, ref r)) return;

      if (!B.IsValid) return;
      if (!RhinoMath.IsValidDouble(sx)) return;
      if (!RhinoMath.IsValidDouble(sy)) return;
      if (!RhinoMath.IsValidDouble(r)) return;

      if (Math.Abs(sx) < 1e-12 || Math.Abs(sy) < 0.000000000001)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Rectangle diagonal cannot be zero length.");
        return;
      }

      // Correct fillet radius.
      double a = Math.Min(sx, sy);
      // With X 3 and Y 0.5, a = 0.5 and any radius above 0.25 is cut to 0.25. A negative size
      // makes a negative, so r drops below zero and the plain rectangle is used.
      r = Math.Min(r, 0.5 * a);

      // Build rectangle.
      Curve crv = null;

      if (r <= 0)
        crv = Rectangle(sx, sy);
      else if (sx == sy && r == 0.5 * sx)
        crv = new ArcCurve(new Circle(Plane.WorldXY, r));
      else
        crv = RoundedRectangle(sx, sy, r);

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
    /// Traces the four corners counterclockwise and repeats the first one so the polyline closes.
    /// </summary>
    private Curve Rectangle(double x, double y)
    {
      Polyline recPline = new Polyline();
      recPline.Add(-0.5 * x, -0.5 * y, 0);
      recPline.Add(0.5 * x, -0.5 * y, 0);
      recPline.Add(0.5 * x, 0.5 * y, 0);
      recPline.Add(-0.5 * x, 0.5 * y, 0);
      recPline.Add(-0.5 * x, -0.5 * y, 0);
      return new PolylineCurve(recPline);
    }

    private Curve RoundedRectangle(double x, double y, double r)
    {
      // Halving turns the sizes into half-extents around the origin. The values l, b, d and u are
      // the coordinates where the fillets meet the straight edges.
      x *= 0.5;
      y *= 0.5;

      double l = -x + r;
      double b = x - r;
      double d = -y + r;
      double u = y - r;

      // A to H run counterclockwise from the bottom edge, each pair marking the end of one edge
      // and the start of the next fillet. For X 3, Y 0.5 and r 0.25: l = -1.25, b = 1.25, d = u =
      // 0.
      Point3d A = new Point3d(l, -y, 0);
      Point3d B = new Point3d(b, -y, 0);
      Point3d C = new Point3d(x, d, 0);
      Point3d D = new Point3d(x, u, 0);
      Point3d E = new Point3d(b, y, 0);
      Point3d F = new Point3d(l, y, 0);
      Point3d G = new Point3d(-x, u, 0);
      Point3d H = new Point3d(-x, d, 0);


      PolyCurve crvRec = new PolyCurve();

      // Equal ends mean the edge has zero length because the radius equals the half-extent, so the
      // edge is skipped and the arcs join directly. In the example above both vertical edges are
      // dropped.
      if (l != b)
        crvRec.Append(new Line(A, B));

      // Each arc starts tangent to the preceding edge direction, which fixes its quarter circle
      // between the two points.
      Arc crvArc1 = new Arc(B, new Vector3d(1, 0, 0), C);
      crvRec.Append(crvArc1);

      if (d != u)
        crvRec.Append(new Line(C, D));

      Arc crvArc2 = new Arc(D, new Vector3d(0, 1, 0), E);
      crvRec.Append(crvArc2);

      if (l != b)
        crvRec.Append(new Line(E, F));

      Arc crvArc3 = new Arc(F, new Vector3d(-1, 0, 0), G);
      crvRec.Append(crvArc3);

      if (d != u)
        crvRec.Append(new Line(G, H));


      Arc crvArc4 = new Arc(H, new Vector3d(0, -1, 0), A);
      crvRec.Append(crvArc4);

      return crvRec;
    }

    public override GH_Exposure Exposure => GH_Exposure.hidden;

    public override Guid ComponentGuid => new Guid("{0CA0A214-396C-44ea-B22F-D3A1757C32D6}");

    protected override System.Drawing.Bitmap Icon => CurveComponents.Properties.Resources.Rectangle_24x24;

  }
}
