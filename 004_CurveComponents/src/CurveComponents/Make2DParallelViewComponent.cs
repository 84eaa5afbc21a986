/*
 * Builds a parallel-projection Make2D view from a rectangle. The camera sits at the rectangle's
 * centre and looks along the rectangle plane's Z axis, with the plane's Y axis pointing up. The
 * frustum matches the rectangle exactly.
 */
using System;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.DocObjects;
using System.Drawing;

namespace CurveComponents
{
  public class Make2DParallelViewComponent : GH_Component
  {
    public Make2DParallelViewComponent()
      : base("Make2D Parallel View", "M2D Parallel", "Define a parallel view for a Make2D solution", "Display", "Dimensions")
    { }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddRectangleParameter("Projection", "P", "View projection.", GH_ParamAccess.item);
      pManager.HideParameter(0);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddParameter(new Make2DViewParameter("View", "V", "Parallel view", "Display", "Dimensions", GH_ParamAccess.item));
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{3FC08088-D75D-43BC-83CC-7A654F156CB7}"); }
    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.quinary; }
    }

    protected override Bitmap Internal_Icon_24x24
    {
      get { return Properties.Resources.Make2DParallelProjection_24x24; }
    }

    protected override void SolveInstance(IGH_DataAccess access)
    {
      Rectangle3d r = Rectangle3d.Unset;
      if (!access.GetData(0, ref r))
        return;

      ViewportInfo v = new ViewportInfo();
      v.ChangeToParallelProjection(true);
      v.SetCameraLocation(r.Center);
      v.SetCameraDirection(r.Plane.ZAxis);
      v.SetCameraUp(r.Plane.YAxis);
      // The frustum is centred on the camera, so a 10 by 4 rectangle gives left -5, right 5,
      // bottom -2 and top 2. Its far plane is half the circumference away, 14 in this example.
      v.SetFrustum(-0.5 * r.Width, 0.5 * r.Width, -0.5 * r.Height, 0.5 * r.Height, 0.001, 0.5 * r.Circumference);
      // The screen port is a fixed 600 by 400 with depth 0 to 100, whatever the size of the
      // rectangle.
      v.SetScreenPort(0, 600, 0, 400, 0, 100);

      access.SetData(0, v);
    }
  }
}
