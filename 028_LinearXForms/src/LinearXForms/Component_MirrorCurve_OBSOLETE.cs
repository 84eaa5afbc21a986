/*
 * Reflects a single point through the closest point on a curve and reports how far the point
 * moved. With the tangent option, the reflection centre is the foot of the perpendicular on the
 * curve's tangent line. Points past the curve ends therefore reflect across the extended tangent
 * rather than around the endpoint.
 */
using System;

using Grasshopper.Kernel;

using Rhino.Geometry;

using XformComponents.Properties;

namespace LinearXForms
{
  public class Component_MirrorCurve_OBSOLETE : GH_Component
  {
    public Component_MirrorCurve_OBSOLETE() : base("Mirror Curve", "Mirror", "Mirror a point in a curve.", "Transform", "Morph") { }


    #region Overrides

    public override GH_Exposure Exposure => GH_Exposure.hidden;

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Point", "P", "Points to mirror", GH_ParamAccess.item);
      pManager.AddCurveParameter("Curve", "C", "Mirror curve", GH_ParamAccess.item);
      pManager.AddBooleanParameter("Tangent", "T", "Mirror tangent (if true, mirror behaviour extends beyond curve ends)", GH_ParamAccess.item, true);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddPointParameter("Point", "P", "Mirrored point", GH_ParamAccess.item);
      pManager.AddNumberParameter("Distance", "D", "Mirror distance", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Point3d pt = Point3d.Unset;
      Curve cu = null;
      bool mirrorTangent = true;

      if (!DA.GetData(0, ref pt)) { return; }
      if (!DA.GetData(1, ref cu)) { return; }
      if (!DA.GetData(2, ref mirrorTangent)) { return; }
      if (!pt.IsValid) { return; }
      if (!cu.IsValid) { return; }

      // t is the curve parameter closest to pt. A failed lookup is reported as an error and the
      // solve stops.
      if (!cu.ClosestPoint(pt, out double t))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve closest point operation failed");
        return;
      }

      Point3d cp = cu.PointAt(t);

      if (mirrorTangent) 
      {
        Vector3d tv = cu.TangentAt(t);
        Line l = new Line(cp, cp + tv);
        // Passing false lets the foot land anywhere on the infinite tangent line, not only on the
        // segment from cp to cp + tv.
        cp = l.ClosestPoint(pt, false);
        // Reflecting through cp gives 2cp - pt. For example, pt=(0,2,0) and cp at the origin give
        // (0,-2,0), and the distance output is 4, twice the gap to the centre.
        Point3d mp = cp + (cp - pt);

        DA.SetData(0, mp);
        DA.SetData(1, pt.DistanceTo(mp));
      }
      else
      {
        // Without the tangent option, the centre is the curve's closest point itself, so beyond an
        // end the point reflects about the endpoint.
        Point3d mp = cp + (cp - pt);
        DA.SetData(0, mp);
        DA.SetData(1, pt.DistanceTo(mp));
      }
    }
    #endregion


    #region Properties

    public override Guid ComponentGuid => new Guid("{F8452DC8-AEA6-4654-A72F-C0FD62626D36}");
    protected override System.Drawing.Bitmap Icon => Resources.CurveMirror_24x24;

    #endregion
  }
}
