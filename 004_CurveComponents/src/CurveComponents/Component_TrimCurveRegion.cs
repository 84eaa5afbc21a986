/*
 * Trims a curve against one closed region, or through static overloads against a list, inside a
 * plane: both are projected onto the plane, the curve's crossing parameters are collected, and
 * each piece is classed by whether its midpoint lies inside. SolveInstance uses these helpers as
 * FitPlane, IntersectCurveRegion, Component_ShatterCurve.ShatterCurve and then IsCurveInRegion, in
 * that order. The list overloads are also called from Component_TrimCurveMultipleRegions. With no
 * plane input, a plane is fitted to points sampled along the curve.
 */
using Grasshopper.Kernel;
using Rhino.Collections;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System;
using System.Collections.Generic;

namespace CurveComponents
{
  public class Component_TrimCurveRegion : Grasshopper.Kernel.GH_Component
  {
    public Component_TrimCurveRegion()
        : base("Trim with Region", "Trim",
            "Trim a curve with a region.", "Intersect",
            "Region")
    {
    }

    protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("Curve", "C", "Curve to trim", Grasshopper.Kernel.GH_ParamAccess.item);
      pManager.AddCurveParameter("Region", "R", "Region to trim against", Grasshopper.Kernel.GH_ParamAccess.item);

      pManager.AddPlaneParameter("Plane", "P", "Optional solution plane. If omitted the curve best-fit plane is used.", Grasshopper.Kernel.GH_ParamAccess.item);
      pManager[2].Optional = true;
    }

    protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Inside", "Ci", "Split curves inside the region", Grasshopper.Kernel.GH_ParamAccess.list);
      pManager.AddCurveParameter("Outside", "Co", "Split curves outside the region", Grasshopper.Kernel.GH_ParamAccess.list);
    }

    protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
    {
      Rhino.Geometry.Curve crv = null;
      Rhino.Geometry.Curve reg = null;
      Rhino.Geometry.Plane solPlane = Rhino.Geometry.Plane.Unset;

      if (!DA.GetData(0, ref crv)) { return; }
      if (!DA.GetData(1, ref reg)) { return; }
      // An open region only raises a warning. IsCurveInRegion returns false for it, so the curve
      // and all its pieces end up in Outside.
      if (!reg.IsClosed) { AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Warning, "Curves should only be trimmed with a closed Region."); }
      // The fitted plane is used only when the optional plane input delivers no data.
      if (!DA.GetData(2, ref solPlane)) { solPlane = FitPlane(crv); }

      double[] splitParams = IntersectCurveRegion(crv, reg, solPlane);
      if (splitParams.Length == 0)
      {
        if (IsCurveInRegion(crv, reg, solPlane))
        {
          DA.SetDataList(0, new Rhino.Geometry.Curve[] { crv });
          DA.SetDataList(1, null);
          return;
        }

        DA.SetDataList(0, null);
        DA.SetDataList(1, new Rhino.Geometry.Curve[] { crv });
        return;
      }

      var trimResults = Component_ShatterCurve.ShatterCurve(crv, splitParams);

      var insideCurves = new List<Rhino.Geometry.Curve>();
      var outsideCurves = new List<Rhino.Geometry.Curve>();

      foreach (var curve in trimResults)
      {
        if (IsCurveInRegion(curve, reg, solPlane))
          insideCurves.Add(curve);
        else
          outsideCurves.Add(curve);
      }

      DA.SetDataList(0, insideCurves);
      DA.SetDataList(1, outsideCurves);
      return;
    }

    /// <summary>
    /// A null curve gives WorldXY. Otherwise the plane is fitted to points sampled along the curve.
    /// </summary>
    public static Rhino.Geometry.Plane FitPlane(Rhino.Geometry.Curve crv)
    {
      if (crv == null)
        return Plane.WorldXY;

      var points = new List<Rhino.Geometry.Point3d>();
      AppendCurvePointsToSet(crv, points);
      return FitPlane(points);
    }

    /// <summary>
    /// Samples every curve in the list into one point set and fits a single plane to it. A null or
    /// empty list gives WorldXY.
    /// </summary>
    public static Rhino.Geometry.Plane FitPlane(List<Rhino.Geometry.Curve> crv)
    {
      if (crv == null)
        return Plane.WorldXY;

      if (crv.Count == 0)
        return Plane.WorldXY;

      var points = new List<Rhino.Geometry.Point3d>();
      foreach (var c in crv)
        AppendCurvePointsToSet(c, points);
      return FitPlane(points);
    }

    public static Rhino.Geometry.Plane FitPlane(List<Rhino.Geometry.Point3d> pts)
    {
      if (pts == null)
        return Plane.WorldXY;

      if (pts.Count == 0)
        return Plane.WorldXY;

      // A single point cannot set an orientation, so the plane goes through it parallel to world
      // XY.
      if (pts.Count == 1)
      {
        return new Plane(pts[0], Vector3d.XAxis, Vector3d.YAxis);
      }

      Plane pl;
      switch (Rhino.Geometry.Plane.FitPlaneToPoints(pts, out pl))
      {
        // Success and Inconclusive both return the fitted plane. Every other result falls back to
        // WorldXY.
        case Rhino.Geometry.PlaneFitResult.Success:
          return pl;
        case Rhino.Geometry.PlaneFitResult.Inconclusive:
          return pl;
        default:
          return Plane.WorldXY;
      }

    }

    static private void AppendCurvePointsToSet(Rhino.Geometry.Curve crv, List<Rhino.Geometry.Point3d> pts)
    {
      var t0 = crv.Domain.Min;
      var t1 = crv.Domain.Max;
      // Takes three samples per span, kept between 6 and 30. For example, one span gives 3, which
      // is raised to 6, so the step is 1/6. Twenty spans give 60, which is lowered to 30.
      var div = 3 * crv.SpanCount;
      div = Math.Max(div, 6);
      div = Math.Min(div, 30);
      var delt = 1.0 / div;
      // t runs over the normalized range 0..1 and is mapped onto the real domain, so curves with
      // any domain are sampled evenly by parameter.
      for (double t = 0; t <= 1.0; t += delt)
      {
        var rt = t0 + t * (t1 - t0);
        pts.Add(crv.PointAt(rt));
      }
    }

    public static bool IsCurveInRegion(Rhino.Geometry.Curve crv, Rhino.Geometry.Curve reg, Rhino.Geometry.Plane pln)
    {
      if (crv == null)
        return false;

      if (reg == null)
        return false;

      if (!reg.IsClosed)
        return false;

      // Only the point at the middle of the domain is tested. Containment for the whole curve
      // rests on that point.
      var pt = crv.PointAt(crv.Domain.Mid);
      // Any result other than Outside, including a point on the boundary within tolerance, counts
      // as inside.
      if (reg.Contains(pt, pln, GH_Component.DocumentTolerance()) != PointContainment.Outside)
        return true;

      return false;
    }

    public static bool IsCurveInRegion(Rhino.Geometry.Curve crv, System.Collections.Generic.List<Rhino.Geometry.Curve> reg, Rhino.Geometry.Plane pln)
    {
      if (crv == null)
        return false;

      if (reg == null)
        return false;

      var pt = crv.PointAt(crv.Domain.Mid);
      var tol = GH_Component.DocumentTolerance();
      // Open regions in the list are skipped. The first closed region that contains the midpoint
      // decides the result.
      foreach (var r in reg)
        if (r.IsClosed)
          if (r.Contains(pt, pln, tol) != PointContainment.Outside)
            return true;

      return false;
    }

    public static double[] IntersectCurveRegion(Rhino.Geometry.Curve crv, Rhino.Geometry.Curve reg, Rhino.Geometry.Plane pln)
    {
      if (crv == null)
        return new double[0];

      if (reg == null)
        return new double[0];

      // Both curves are flattened onto the plane, so curves that do not touch in 3D still cross
      // where their projections do.
      var xform = Rhino.Geometry.Transform.PlanarProjection(pln);

      var c = crv.DuplicateCurve();
      var c2 = reg.DuplicateCurve();
      c.Transform(xform);
      c2.Transform(xform);

      var tol = GH_Component.DocumentTolerance();
      // Uses the document tolerance for intersection points and three times that for overlaps.
      // Only ParameterA, on the projected copy of crv, is kept and used to split the original
      // curve.
      var events = Rhino.Geometry.Intersect.Intersection.CurveCurve(c, c2, tol, 3 * tol);
      if (events == null)
        return new double[0];

      if (events.Count == 0)
        return new double[0];

      var t = new List<double>();
      for (int i = 0; i < events.Count; i++)
        t.Add(events[i].ParameterA);

      // The parameters are returned in ascending order.
      t.Sort();
      return t.ToArray();
    }

    public static double[] IntersectCurveRegion(Rhino.Geometry.Curve crv, System.Collections.Generic.List<Rhino.Geometry.Curve> reg, Rhino.Geometry.Plane pln)
    {
      if (crv == null)
        return new double[0];

      if (reg == null)
        return new double[0];

      if (reg.Count == 0)
        return new double[0];

      var xform = Rhino.Geometry.Transform.PlanarProjection(pln);

      var c = crv.DuplicateCurve();
      c.Transform(xform);

      var tol = GH_Component.DocumentTolerance();
      var t = new List<double>();
      // Hits from all regions go into one list and are sorted together once. Values that several
      // regions share are not merged.
      foreach (var r in reg)
      {
        var c2 = r.DuplicateCurve();
        c2.Transform(xform);
        var events = Rhino.Geometry.Intersect.Intersection.CurveCurve(c, c2, tol, 3 * tol);
        if (events == null)
          continue;

        if (events.Count == 0)
          continue;

        for (int i = 0; i < events.Count; i++)
          t.Add(events[i].ParameterA);
      }

      t.Sort();
      return t.ToArray();
    }

    /// <summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    /// </summary>
    protected override System.Drawing.Bitmap Icon
    {
      get { return Properties.Resources.TrimCurveRegion_24x24; }
    }

    /// <summary>
    /// Each component must have a unique Guid to identify it. 
    /// It is vital this Guid doesn't change otherwise old ghx files 
    /// that use the old ID will partially fail during loading.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("{3092CAF0-7CF9-4885-BCC0-E635D878832A}"); }
    }
  }
}
