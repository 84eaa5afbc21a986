/*
 * Builds a regular polygon in the world XY plane, optionally with every corner rounded, then maps
 * it onto the base plane and reports its length. SolveInstance validates the plane, the radius,
 * the side count and the fillet radius. RoundedPolygon then emits the edges as lines and arcs in
 * order around the origin, and the result is transformed before output.
 */
using System;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;

namespace CurveComponents
{
  public class Component_Polygon : GH_Component
  {
    public Component_Polygon()
      : base("Polygon",  // Name
              "Polygon",  // Nickname
              "Create a polygon with optional round edges.", // Description
              "Curve", // Category
              "Primitive")  // Subcategory
    {
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddPlaneParameter("Plane", "P", "Polygon base plane", GH_ParamAccess.item, Plane.WorldXY);
      pManager.AddNumberParameter("Radius", "R", "Radius of polygon (distance from center to tip).", GH_ParamAccess.item, 3.0);
      pManager.AddIntegerParameter("Segments", "S", "Number of segments", GH_ParamAccess.item, 6);
      pManager.AddNumberParameter("Fillet Radius", "Rf", "Polygon corner fillet radius", GH_ParamAccess.item, 0);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Polygon", "P", "Polygon", GH_ParamAccess.item);
      pManager.AddNumberParameter("Length", "L", "Length of polygon curve", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // Input parameters
      Plane basePlane = Plane.Unset;
      double span = double.NaN;
      int sides = 0;
      double r = double.NaN;

      // Collect input
      if (!DA.GetData(0, ref basePlane)) return;
      if (!DA.GetData(1, ref span)) return;
      if (!DA.GetData(2, ref sides)) return;
      if (!DA.GetData(3, ref r)) return;

      // Validate input
      if (!basePlane.IsValid) return;
      if (!RhinoMath.IsValidDouble(span)) return;
      if (!RhinoMath.IsValidDouble(r)) return;
      if (sides < 3)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Polygon must have at least 3 sides");
        return;
      }

      // Validate radius
      if (Math.Abs(span) < 1e-12)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Polygon span cannot be zero");
        return;
      }

      // Create curve
      Curve polyCurve =  RoundedPolygon(span, sides, r);

      if (polyCurve == null)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Rectangle construction failed");
        return;
      }
      
      // Transform
      var x = Transform.ChangeBasis(basePlane, Plane.WorldXY);
      polyCurve.Transform(x);
      double length = polyCurve.GetLength();

      DA.SetData(0, polyCurve);
      DA.SetData(1, length);
    }

    private static Curve RoundedPolygon(double span, int sides, double r)
    {
      // ang is the angle between neighbouring corners and d is the edge length, e.g. 3 for radius
      // 3 and six sides.
      double ang = 2.0 * Math.PI / sides;

      // Clamp fillet radius to tangent points distance from corners
      double d = 2 * span * Math.Sin(0.5 * ang);
      // t is how far each fillet's tangent points sit from its corner, r·tan(ang/2), about 0.577
      // for six sides and r = 1. Clamping to half an edge keeps neighbouring fillets from
      // overlapping; the arc is built from its end points, so a clamped t gives a smaller arc
      // radius than r.
      double t = Math.Tan(0.5 * ang) * r;
      t = Math.Max(t, 0.0);
      t = Math.Min(t, 0.5 * d);

      PolyCurve poly = new PolyCurve();
      // The loop runs once per side; the 0.1·ang margin keeps rounding in the summed angle from
      // adding an extra pass.
      for (double i = 0; i < 2.0 * Math.PI - 0.1 * ang; i += ang)
      {
        // Corner points of polygon
        Point3d ptA = new Point3d(span * Math.Cos(i + 0 * ang), span * Math.Sin(i + 0 * ang), 0);
        Point3d ptB = new Point3d(span * Math.Cos(i + 1 * ang), span * Math.Sin(i + 1 * ang), 0);

        // Non-filleted polygon
        if (r <= 0)
        {
          poly.Append(new Line(ptA, ptB));
          continue;
        }

        // ptC is the corner after B; on the last pass its angle wraps past 2π to the second
        // corner, so the final arc rounds the first corner and ends where the first line starts.
        Point3d ptC = new Point3d(span * Math.Cos(i + 2 * ang), span * Math.Sin(i + 2 * ang), 0);

        // Filleted polygon
        Vector3d tangentAB = ptB - ptA;
        Vector3d tangentBC = ptC - ptB;
        tangentAB.Unitize();
        tangentBC.Unitize();

        // The line runs from just after A to just before B, and the arc turns from B's incoming
        // edge onto its outgoing edge.
        Point3d tanPtA = ptA + (tangentAB * t);
        Point3d tanPtB = ptB - (tangentAB * t);
        Point3d tanPtC = ptB + (tangentBC * t);

        // When the fillets use up a whole edge, the two tangent points coincide and the
        // zero-length line is left out.
        if (tanPtA.DistanceTo(tanPtB) != 0.0)
        {
          poly.Append(new Line(tanPtA, tanPtB));
        }

        Arc radiusArc = new Arc(tanPtB, tangentAB, tanPtC);
        poly.Append(radiusArc);

      }

      return poly;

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
      get { return new Guid("{845527A6-5CEA-4ae9-A667-96AE1667A4E8}"); }
    }

    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Properties.Resources.Polygon_24x24;
      }
    }
  }
}
