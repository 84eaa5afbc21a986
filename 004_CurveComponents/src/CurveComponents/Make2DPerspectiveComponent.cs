/*
 * Builds a perspective Make2D view from a camera point and a frame rectangle. The camera is first
 * moved onto the rectangle's normal axis, so it looks straight at the frame's centre. The frame
 * then becomes the near clipping plane.
 */
using System;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.DocObjects;
using System.Drawing;

namespace CurveComponents
{
  public class Make2DPerspectiveComponent : GH_Component
  {
    public Make2DPerspectiveComponent()
      : base("Make2D Perspective View", "M2D Perspective", "Define a perspective view for a Make2D solution", "Display", "Dimensions")
    { }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Camera", "C", "Camera position", GH_ParamAccess.item);
      pManager.AddRectangleParameter("Frame", "F", "Projection framing.", GH_ParamAccess.item);
      pManager.HideParameter(0);
      pManager.HideParameter(1);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddParameter(new Make2DViewParameter("View", "V", "Parallel view", "Display", "Dimensions", GH_ParamAccess.item));
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{33359C6D-984E-42F3-A869-0C3364AB33B6}"); }
    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.quinary; }
    }

    protected override Bitmap Internal_Icon_24x24
    {
      get { return Properties.Resources.Make2DPerspectiveProjection_24x24; }
    }

    protected override void SolveInstance(IGH_DataAccess access)
    {
      Point3d p = Point3d.Unset;
      Rectangle3d r = Rectangle3d.Unset;
      if (!access.GetData(0, ref p))
        return;
      if (!access.GetData(1, ref r))
        return;

      // The point is projected onto the infinite line through the frame centre along its normal. A
      // camera placed off-axis is therefore moved sideways onto that axis.
      Line l = new Line(r.Center, r.Plane.ZAxis);
      p = l.ClosestPoint(p, false);

      // v runs from the camera to the frame plane, giving both the view direction and the camera
      // distance.
      Vector3d v = r.Plane.ClosestPoint(p) - p;
      // A camera closer than 1% of the frame's circumference is rejected. For a 10 by 4 frame the
      // circumference is 28, so the camera must be at least 0.28 away.
      if (v.Length < 0.01 * r.Circumference)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Camera point too close to frame.");
        return;
      }

      ViewportInfo vp = new ViewportInfo();
      vp.IsPerspectiveProjection = true;
      vp.SetCameraLocation(p);
      vp.SetCameraDirection(v);
      vp.SetCameraUp(r.Plane.YAxis);
      // The near plane is set at the camera distance, so the frame rectangle is exactly the near
      // window. The far plane is three times further away.
      vp.SetFrustum(-0.5 * r.Width, 0.5 * r.Width, -0.5 * r.Height, 0.5 * r.Height, v.Length, 3.0 * v.Length);
      vp.SetScreenPort(0, 600, 0, 400, 0, 100);

      Point3d origin;
      Vector3d camX, camY, camZ;
      vp.GetCameraFrame(out origin, out camX, out camY, out camZ);

      access.SetData(0, vp);
    }
  }
}
