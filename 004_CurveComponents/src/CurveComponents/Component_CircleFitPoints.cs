/*
 * Fits a single circle to a list of points and reports how far the points stray from it.
 * SolveInstance drops null and invalid points, then FitCircle picks a strategy by how many points
 * remain. Zero or one point is an error, two points give the circle that has them as a diameter,
 * three give the circle through them, and more use a fitted plane cut by a fitted sphere. Each
 * helper posts its own runtime error and returns false on failure, which makes SolveInstance stop
 * before setting any output.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace CurveComponents
{
  public class Component_CircleFitPoints : GH_Component
  {
    public Component_CircleFitPoints()
      : base("Circle Fit", "FCircle", "Fit a circle to a collection of points.", "Curve", "Primitive")
    {
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Points", "P", "Points to fit", GH_ParamAccess.list);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddCircleParameter("Circle", "C", "Resulting circle", GH_ParamAccess.item);
      pManager.AddNumberParameter("Radius", "R", "Circle radius", GH_ParamAccess.item);
      pManager.AddNumberParameter("Deviation", "D", "Maximum distance between circle and points", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess access)
    {
      var ghpoints = new List<GH_Point>();
      if (!access.GetDataList(0, ghpoints)) { return; }

      // Only points that are non-null and valid are kept, so the count used to pick a strategy can
      // be lower than the input count.
      var points = new List<Point3d>(ghpoints.Count);
      foreach (var ghp in ghpoints)
        if (ghp?.IsValid == true)
          points.Add(ghp.Value);

      Circle circle;
      if (!FitCircle(points.ToArray(), out circle)) { return; }

      // The deviation is the largest gap between a point's 3D distance from the center and the
      // radius; for example, a point 3 units from the center of a circle of radius 2.5 contributes
      // 0.5.
      var max = 0.0;
      foreach (var pt in points)
      {
        var z = Math.Abs(pt.DistanceTo(circle.Center) - circle.Radius);
        if (z > max)
          max = z;
      }
      // Values below 1e-16 are floating-point noise, so they are reported as exactly zero.
      if (max < 1e-16)
        max = 0;

      access.SetData(0, circle);
      access.SetData(1, circle.Radius);
      access.SetData(2, max);
    }

    private bool FitCircle(Point3d[] points, out Circle circle)
    {
      // Each case returns false after posting its own error, so callers only need to test the
      // bool.
      switch (points.Length)
      {
        case 0:
        case 1:
          return FitCircleTooFew(points, out circle);
        case 2:
          return FitCircle2(points, out circle);
        case 3:
          return FitCircle3(points, out circle);
        default:
          return FitCircleN(points, out circle);
      }
    }

    private bool FitCircleTooFew(Point3d[] points, out Circle circle)
    {
      AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "At least two valid, distinct points are needed.");
      circle = Circle.Unset;
      return false;
    }

    private bool FitCircle2(Point3d[] points, out Circle circle)
    {
      // Two equal points fix no radius, so this is treated the same as having too few points.
      if (points[0].Equals(points[1]))
        return FitCircleTooFew(points, out circle);

      // The two points are the ends of a diameter; for (0,0,0) and (2,0,0) the center is (1,0,0)
      // and the radius is 1.
      var diameter = points[1] - points[0];
      var cp = 0.5 * points[0] + 0.5 * points[1];
      var radius = 0.5 * diameter.Length;

      var planeNormal = diameter;
      planeNormal.Unitize();

      // The default plane is parallel to world XY through the midpoint; if the diameter has any Z
      // component, the plane's X axis is rotated onto the diameter about the midpoint so both
      // points lie on the circle.
      var plane = new Plane(cp, Vector3d.XAxis, Vector3d.YAxis);
      if (Math.Abs(planeNormal.Z) > 1e-16)
      {
        var xform = Transform.Rotation(Vector3d.XAxis, diameter, cp);
        plane.Transform(xform);
      }

      circle = new Circle(plane, radius);
      return true;
    }

    /// <summary>
    /// When one pair of points coincides, only two distinct points remain, so the two-point fit is
    /// used; if all three coincide, the first test passes on an equal pair and FitCircle2 reports
    /// the error.
    /// </summary>
    private bool FitCircle3(Point3d[] points, out Circle circle)
    {
      // If one pair of points is equal, fit circle through other two
      if (points[0].Equals(points[1]))
        return FitCircle2(new[] { points[0], points[2] }, out circle);
      if (points[0].Equals(points[2]))
        return FitCircle2(new[] { points[0], points[1] }, out circle);
      if (points[1].Equals(points[2]))
        return FitCircle2(new[] { points[0], points[1] }, out circle);

      // Three distinct but colinear points produce an invalid circle, which falls through to the
      // error below.
      circle = new Circle(points[0], points[1], points[2]);
      if (circle.IsValid)
        return true;

      AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Could not fit circle to these three points.");
      return false;
    }

    /// <summary>
    /// The result is the circle where the best-fit plane cuts the best-fit sphere, and each of
    /// these three steps can fail with its own message.
    /// </summary>
    private bool FitCircleN(Point3d[] points, out Circle circle)
    {
      Plane pl;

      if (Plane.FitPlaneToPoints(points, out pl) == PlaneFitResult.Failure)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No plane could be fitted to these points");
        circle = Circle.Unset;
        return false;
      }

      var sphere = Sphere.FitSphereToPoints(points);
      if (!sphere.IsValid)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No sphere could be fitted to these points.");
        circle = Circle.Unset;
        return false;
      }

      // Only the Circle intersection kind counts as success; a tangent point or no intersection
      // gives the error below.
      if (Intersection.PlaneSphere(pl, sphere, out circle) == PlaneSphereIntersection.Circle)
        return true;

      AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Fitted sphere and plane did not intersect.");
      return false;
    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.secondary | GH_Exposure.obscure; }
    }
    public override Guid ComponentGuid
    {
      get { return new Guid("{BE52336F-A2E1-43b1-B5F5-178BA489508A}"); }
    }

    protected override System.Drawing.Bitmap Icon => Properties.Resources.FitCircleToPoints_24x24;
  }
}
