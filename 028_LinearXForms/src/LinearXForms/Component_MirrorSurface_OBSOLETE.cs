/*
 * Reflects a point in a surface input, read as a Brep, and reports the distance moved. With the
 * frame option, the mirror is the tangent frame of the first face at the closest location.
 * Otherwise the point reflects through the closest point itself.
 */
using System;

using Grasshopper.Kernel;

using Rhino.Geometry;

using XformComponents.Properties;

namespace LinearXForms
{
  public class Component_MirrorSurface_OBSOLETE : GH_Component
  {
    public Component_MirrorSurface_OBSOLETE() : base("Mirror Surface", "Mirror", "Mirror a point in a surface.", "Transform", "Morph") { }


    #region Overrides

    public override GH_Exposure Exposure => GH_Exposure.hidden;

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Point", "P", "Point to mirror", GH_ParamAccess.item);
      pManager.AddSurfaceParameter("Surface", "S", "Mirror surface", GH_ParamAccess.item);
      pManager.AddBooleanParameter("Frame", "F", "Mirror frame (if true, mirror behaviour extends beyond surface edge)", GH_ParamAccess.item, true);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddPointParameter("Point", "P", "Mirrored point", GH_ParamAccess.item);
      pManager.AddNumberParameter("Distance", "D", "Mirror distance", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Point3d pt = Point3d.Unset;
      Brep bp = null;
      bool frame = true;

      if (!DA.GetData(0, ref pt)) { return; }
      if (!DA.GetData(1, ref bp)) { return; }
      if (!DA.GetData(2, ref frame)) { return; }
      if (!pt.IsValid) { return; }
      if (!bp.IsValid) { return; }

      // The closest point is searched over the whole Brep, and an invalid result is treated as a
      // failure.
      Point3d cp = bp.ClosestPoint(pt);
      if (!cp.IsValid)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Brep closest point operation failed");
        return;
      }

      if (frame)
      {
        // The frame is always taken from face 0, whichever face cp lies on.
        Surface srf = bp.Faces[0].DuplicateSurface();
        // Converts cp into u,v parameters on that face's surface.
        if (!srf.ClosestPoint(cp, out double u, out double v))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Surface closest point operation failed");
          return;
        }

        // The frame's Z axis follows the surface normal at (u,v). Mirroring in this plane reflects
        // pt across the tangent plane, which extends past the surface edge.
        srf.FrameAt(u, v, out Plane p);

        Transform x = Transform.Mirror(p);
        Point3d mp = pt;
        mp.Transform(x);

        DA.SetData(0, mp);
        DA.SetData(1, pt.DistanceTo(mp));
      }
      else
      {
        // Point reflection through cp gives 2cp - pt, so the distance output is twice |pt - cp|.
        Point3d mp = cp + (cp - pt);
        DA.SetData(0, mp);
        DA.SetData(1, pt.DistanceTo(mp));
      }
    }

    #endregion


    #region Properties

    public override Guid ComponentGuid => new Guid("{3431F5C6-7578-4d26-A2B6-DFC064A9C65E}");
    protected override System.Drawing.Bitmap Icon => Resources.SurfaceMirror_24x24;

    #endregion
  }
}
