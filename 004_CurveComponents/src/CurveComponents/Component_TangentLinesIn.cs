/*
 * Takes two circles and outputs the two interior (crossing) tangent lines between them. It uses
 * the same coplanarity checks and the same solve-then-place approach as the exterior version. The
 * lines are built with A at the world origin and B on the +X axis, then moved into A's plane and
 * rotated about A's centre toward B. When the circles touch or overlap, the solver returns false
 * and its message becomes a warning.
 */
using System;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace CurveComponents
{
  public class Component_TangentLinesIn : GH_Component
  {
    public Component_TangentLinesIn()
      : base("Tangent Lines (In)", "TanIn", "Create internal tangent lines between circles", "Curve", "Primitive") { }


    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddCircleParameter("Circle A", "A", "First base circle", GH_ParamAccess.item);
      pManager.AddCircleParameter("Circle B", "B", "Second base circle", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddLineParameter("Tangent 1", "T1", "Primary interior tangent", GH_ParamAccess.item);
      pManager.AddLineParameter("Tangent 2", "T2", "Secondary interior tangent", GH_ParamAccess.item);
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

      if (Math.Abs(circle0.Plane.DistanceTo(circle1.Center)) > tolerance)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input circles must be co-planar"); return;
      }

      const double angletol = 1.0;
      // A result of 0 means the normals are more than 1 degree from parallel; antiparallel normals
      // (-1) are allowed.
      var zdot = circle0.Plane.ZAxis.IsParallelTo(circle1.Plane.ZAxis, Rhino.RhinoMath.ToRadians(angletol));

      if (zdot == 0)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input circles must be co-planar"); return;
      }


      Rhino.Geometry.Line tan0, tan1; string failure;

      if (SolveInteriorTangents(circle0, circle1, out tan0, out tan1, out failure))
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
    /// Returns false with a reason unless the circles are strictly apart, because only then do
    /// interior tangents exist.
    /// </summary>
    public static bool SolveInteriorTangents(Circle circle0, Circle circle1, out Rhino.Geometry.Line tan0, out Rhino.Geometry.Line tan1, out string failure)
    {
      tan0 = Rhino.Geometry.Line.Unset;
      tan1 = Rhino.Geometry.Line.Unset;
      failure = null;

      double r0 = circle0.Radius;
      double r1 = circle1.Radius;
      double dist = circle0.Center.DistanceTo(circle1.Center);

      // Circles that touch externally are rejected too; for example, r0 = 1, r1 = 2, dist = 3
      // gives 3 >= 3.
      if (r0 + r1 >= dist) { failure = "Circles A and B intersect, no internal tangents are possible"; return false; }


      // Create two base circles, baseCirc0 at the XY origin and baseCirc1 on the X axis

      var baseCirc0 = new Circle(Plane.WorldXY, r0);
      var baseCirc1 = new Circle(Plane.WorldXY, r1); baseCirc1.Center = new Rhino.Geometry.Point3d(dist, 0, 0);


      // Solve for interior tangent lines at angles t0 and t1 in radians

      double t = (r1 + r0) / dist;
      if (t <= -1.0) t = -1.0; else if (t >= 1.0) t = 1.0;
      double t0 = Math.Acos(t);

      tan0.From = baseCirc0.PointAt(+t0);
      tan0.To = baseCirc1.PointAt(Math.PI + t0);
      tan1.From = baseCirc0.PointAt(-t0);
      // The second tangent is the first one mirrored across the centre line.
      tan1.To = baseCirc1.PointAt(Math.PI - t0);


      // Transform tangent lines from world XY to circle0 plane

      if (circle0.Plane != Plane.WorldXY)
      {
        var xform = Rhino.Geometry.Transform.ChangeBasis(circle0.Plane, Plane.WorldXY);
        tan0.Transform(xform); tan1.Transform(xform);
      }


      // Re-align tangent lines with base circles

      double u, v;
      // B's centre, in circle0's plane coordinates, gives the rotation that turns the +X centre
      // line toward B.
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
    public override Guid ComponentGuid => new Guid("{E0168047-C46A-48c6-8595-2FB3D8574F23}");

    protected override System.Drawing.Bitmap Icon => Properties.Resources.CircleTanTan2_24x24;
  }
}
