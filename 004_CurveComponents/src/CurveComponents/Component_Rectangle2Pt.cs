/*
 * Makes a rectangle on a base plane whose opposite corners are the two input points projected into
 * that plane, optionally with rounded corners, and outputs it with its length. SolveInstance turns
 * the points into plane-coordinate intervals and clamps the corner radius. A radius of zero or
 * less gives a plain rectangle, and a fully rounded square gives a circle. Otherwise
 * RoundedRectangle builds lines and quarter arcs around the world origin, which are then moved
 * onto the plane. The output is generic because it can carry a rectangle, a circle or a curve.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;

namespace CurveComponents
{
  public class Component_Rectangle2Pt : GH_Component
  {
    public Component_Rectangle2Pt()
      : base("Rectangle 2Pt",    // Name
            "Rec 2Pt",          // Nickname
            "Create a rectangle from a base plane and two points", // Description
            "Curve",            // Category
            "Primitive")        // Subcategory
    {
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddPlaneParameter("Plane", "P", "Rectangle base plane", GH_ParamAccess.item, Plane.WorldXY);
      pManager.AddPointParameter("Point A", "A", "First corner point.", GH_ParamAccess.item, new Point3d(0,0,0));
      pManager.AddPointParameter("Point B", "B", "Second corner point.", GH_ParamAccess.item, new Point3d(10,5,0));
      pManager.AddNumberParameter("Radius", "R", "Rectangle corner fillet radius", GH_ParamAccess.item,0);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddGenericParameter("Rectangle", "R", "Rectangle defined by P, A and B", GH_ParamAccess.item);
      pManager.AddNumberParameter("Length", "L", "Length of rectangle curve", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {

      Plane basePlane = Plane.Unset;
      Point3d a = Point3d.Unset;
      Point3d b = Point3d.Unset;
      double r = double.NaN;
      if (!DA.GetData(0, ref basePlane)) return;
      if (!DA.GetData(1, ref a)) return;
      if (!DA.GetData(2, ref b)) return;
      if (!DA.GetData(3, ref r)) return;

      if (!basePlane.IsValid) return;
      if (!a.IsValid) return;
      if (!b.IsValid) return;
      if (!RhinoMath.IsValidDouble(r)) return;

      double a1, b1;
      // These are the plane coordinates of both points, and making the intervals increasing keeps
      // the sizes positive whichever point is lower-left. With the default plane and points
      // (0,0,0) and (10,5,0), the sizes are 10 by 5.
      if (!basePlane.ClosestParameter(a, out a1, out b1)) return;
      double a2, b2;
      if (!basePlane.ClosestParameter(b, out a2, out b2)) return;

      Interval x_size = new Interval(a1, a2);
      Interval y_size = new Interval(b1, b2);
      x_size.MakeIncreasing();
      y_size.MakeIncreasing();

      double min_size = Math.Min(x_size.Length, y_size.Length);
      // The radius cannot exceed half the shorter side, which is 2.5 in that example. A negative
      // input or a zero-sized side leaves it at or below zero, giving the plain rectangle.
      r = Math.Min(r, 0.5 * min_size);

      // Plain rectangle
      if( r <= 0.0 )
      {
        Rectangle3d rec = new Rectangle3d(basePlane, x_size, y_size);
        DA.SetData(0, new GH_Rectangle(rec));
        DA.SetData(1, rec.Circumference);
        return;
      }

      // Clamping sets r to exactly half the side, so for a square any radius at least that large
      // lands here and the fully rounded square is output as a circle.
      if (x_size.Length == y_size.Length && r == 0.5 * x_size.Length)
      {
        Plane cp = new Plane(basePlane.PointAt(x_size.Mid, y_size.Mid), basePlane.XAxis, basePlane.YAxis);
        Circle circle = new Circle(cp, r);
        DA.SetData(0, new GH_Circle(circle));
        DA.SetData(1, circle.Circumference);
        return;
      }

      // Rounded rectangle
      Curve rectangle = RoundedRectangle(x_size, y_size, r);
      if( rectangle == null )
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Rectangle construction failed.");
        return;
      }

      // Carries the curve built in world coordinates onto the base plane.
      Transform xform = Transform.ChangeBasis(basePlane, Plane.WorldXY);
      rectangle.Transform(xform);
      double length = rectangle.GetLength();

      DA.SetData(0, rectangle);
      DA.SetData(1, length);

    }

    /// <summary>
    /// Walks corners 0 to 3 anticlockwise from the low-x, low-y corner, adding each side shortened
    /// by r at both ends, followed by a quarter arc around the next corner.
    /// </summary>
    private Curve RoundedRectangle(Interval x_size, Interval y_size, double r)
    {
      // Construct plain rectangle
      Rectangle3d irec = new Rectangle3d(Plane.WorldXY, x_size, y_size);
      Point3d[] corner = new Point3d[4];
      corner[0] = irec.Corner(0);
      corner[1] = irec.Corner(1);
      corner[2] = irec.Corner(2);
      corner[3] = irec.Corner(3);
      Vector3d vx = Vector3d.XAxis * r;
      Vector3d vy = Vector3d.YAxis * r;

      // Compose result curve
      PolyCurve fillet_cv = new PolyCurve();
      // A side exactly 2r long has no straight part left, so only its arcs are added; for 10 by 5
      // with r 2.5, the short sides disappear.
      if (x_size.Length > 2.0 * r)
        fillet_cv.Append(new Line(corner[0] + vx, corner[1] - vx));
      // Each arc starts along the side just finished and ends on the next side.
      fillet_cv.Append(new Arc(corner[1] - vx, Vector3d.XAxis, corner[1] + vy));
      if (y_size.Length > 2.0 * r)
        fillet_cv.Append(new Line(corner[1] + vy, corner[2] - vy));
      fillet_cv.Append(new Arc(corner[2] - vy, Vector3d.YAxis, corner[2] - vx));
      if (x_size.Length > 2.0 * r)
        fillet_cv.Append(new Line(corner[2] - vx, corner[3] + vx));
      fillet_cv.Append(new Arc(corner[3] + vx, -Vector3d.XAxis, corner[3] - vy));
      if (y_size.Length > 2.0 * r)
        fillet_cv.Append(new Line(corner[3] - vy, corner[0] + vy));
      fillet_cv.Append(new Arc(corner[0] + vy, -Vector3d.YAxis, corner[0] + vx));

      return fillet_cv;

    }

    /// <summary>
    /// Gets the exposure level for the component
    /// </summary>
    /// <since>6.3</since>
    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.quarternary | GH_Exposure.obscure; }
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{575660B1-8C79-4b8d-9222-7AB4A6DDB359}"); }
    }

    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Properties.Resources.Rectangle2Pt_24x24;
      }
    }
  }
}
