/*
 * Takes two circles and outputs the two exterior tangent lines between them. SolveInstance first
 * rejects inputs that are not coplanar: B's centre must lie within 0.0001 of A's plane, and the
 * two normals must be parallel within 1 degree. The solver builds the tangents in a fixed frame,
 * with A at the world origin and B on the +X axis at the distance between their centres. It then
 * moves them into A's plane and rotates them about A's centre toward B's real centre. When one
 * circle contains the other, the solver returns false and its message becomes a warning.
 */
using System;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace CurveComponents
{
  public class Component_TangentLinesEx : GH_Component
  {
    public Component_TangentLinesEx()
      : base("Tangent Lines (Ex)", "TanEx", "Create external tangent lines between circles", "Curve", "Primitive") { }


    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddCircleParameter("Circle A", "A", "First base circle", GH_ParamAccess.item);
      pManager.AddCircleParameter("Circle B", "B", "Second base circle", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddLineParameter("Tangent 1", "T1", "Primary exterior tangent", GH_ParamAccess.item);
      pManager.AddLineParameter("Tangent 2", "T2", "Secondary exterior tangent", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      var circle0 = Circle.Unset;
      var circle1 = Circle.Unset;

      if (!DA.GetData(0, ref circle0)) return;
      if (!DA.GetData(1, ref circle1)) return;

      if (!circle0.IsValid) return;
      if (!circle1.IsValid) return;

      const double tolerance = 0.0001;

      // DistanceTo returns a signed distance, so its absolute value is compared against the
      // tolerance.
      if (Math.Abs(circle0.Plane.DistanceTo(circle1.Center)) > tolerance)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input circles must be co-planar"); return;
      }

      const double angletol = 1.0;
      // IsParallelTo returns +1 for parallel, -1 for antiparallel and 0 otherwise, so only 0 is
      // rejected and flipped normals are accepted.
      var zdot = circle0.Plane.ZAxis.IsParallelTo(circle1.Plane.ZAxis, Rhino.RhinoMath.ToRadians(angletol));

      if (zdot == 0)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input circles must be co-planar"); return;
      }


      Rhino.Geometry.Line tan0, tan1; string failure;

      if (SolveExteriorTangents(circle0, circle1, out tan0, out tan1, out failure))
      {
        DA.SetData(0, tan0);
        DA.SetData(1, tan1);
      }
      else
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, failure);
      }
    }


    /// <summary>
    /// Returns false with a reason when no exterior tangents exist; otherwise the lines are
    /// finished in circle0's plane.
    /// </summary>
    public static bool SolveExteriorTangents(Circle circle0, Circle circle1, out Rhino.Geometry.Line tan0, out Rhino.Geometry.Line tan1, out string failure)
    {
      tan0 = Rhino.Geometry.Line.Unset;
      tan1 = Rhino.Geometry.Line.Unset;
      failure = null;

      double r0 = circle0.Radius;
      double r1 = circle1.Radius;
      double dist = circle0.Center.DistanceTo(circle1.Center);

      // Touching internally (equality) is also rejected; for example, a centre distance of 1 with
      // radii 2 and 5 gives 1 + 2 <= 5, so B contains A.
      if (dist + r0 <= r1) { failure = "Circle B contains circle A, no external tangents are possible"; return false; }
      if (dist + r1 <= r0) { failure = "Circle A contains circle B, no external tangents are possible"; return false; }


      // Create two base circles, baseCirc0 at the XY origin and baseCirc1 on the X axis

      var baseCirc0 = new Circle(Plane.WorldXY, r0);
      var baseCirc1 = new Circle(Plane.WorldXY, r1); baseCirc1.Center = new Rhino.Geometry.Point3d(dist, 0, 0);


      // Solve for exterior tangent lines at angles t0 and t1 in radians

      if (Math.Abs(r0 - r1) < 1e-9)
      {
        // Same radius
        tan0 = new Rhino.Geometry.Line(0, +r0, 0, dist, +r1, 0);
        // With equal radii the tangents run parallel to the centre line, at +r and -r.
        tan1 = new Rhino.Geometry.Line(0, -r0, 0, dist, -r1, 0);
      }
      else if (r0 < r1)
      {
        // The value is the cosine of the tangent-point angle, clamped so Acos stays in its domain.
        // Example: r0 = 1, r1 = 3, dist = 4 gives t = 0.5 and t0 = pi/3, so both tangent points
        // lie at angle 2pi/3.
        double t = (r1 - r0) / dist;
        if (t <= -1.0) t = -1.0; else if (t >= 1.0) t = 1.0;
        double t0 = Math.Acos(t);

        // Both circles use the same angle because the radii to the tangent points of an exterior
        // tangent are parallel.
        tan0.From = baseCirc0.PointAt(Math.PI - t0);
        tan0.To = baseCirc1.PointAt(Math.PI - t0);
        tan1.From = baseCirc0.PointAt(Math.PI + t0);
        tan1.To = baseCirc1.PointAt(Math.PI + t0);
      }
      else
      {
        // When A is the larger circle, the angles are measured from +X, mirroring the branch
        // above.
        double t = (r0 - r1) / dist;
        if (t <= -1.0) t = -1.0; else if (t >= 1.0) t = 1.0;
        double t0 = Math.Acos(t);

        tan0.From = baseCirc0.PointAt(+t0);
        tan0.To = baseCirc1.PointAt(+t0);
        tan1.From = baseCirc0.PointAt(-t0);
        tan1.To = baseCirc1.PointAt(-t0);
      }

      // Transform tangent lines from world XY to circle0 plane

      if (circle0.Plane != Plane.WorldXY)
      {
        // This places the lines in circle0's plane frame, so the rotation below can use circle0's
        // own u and v coordinates.
        var xform = Rhino.Geometry.Transform.ChangeBasis(circle0.Plane, Plane.WorldXY);
        tan0.Transform(xform); tan1.Transform(xform);
      }


      // Re-align tangent lines with base circles

      double u, v;
      // Atan2 of B's centre in plane coordinates gives the angle from the plane's X axis; for
      // example, u = 0, v = 5 rotates by pi/2.
      circle0.Plane.ClosestParameter(circle1.Center, out u, out v);

      if (u != 0.0 || v != 0.0)
      {
        double angle = Math.Atan2(v, u);
        var rotation = Rhino.Geometry.Transform.Rotation(angle, circle0.Normal, circle0.Center);

        tan0.Transform(rotation); tan1.Transform(rotation);
      }

      return true;
    }


    public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;

    /// <summary>
    /// Grasshopper identifies the component by this GUID in saved files, so it must stay the same.
    /// </summary>
    public override Guid ComponentGuid => new Guid("{D6D68C93-D00F-4cd5-BA89-903C7F6BE64C}");

    protected override System.Drawing.Bitmap Icon => Properties.Resources.CircleTanTan_24x24;
  }
}
