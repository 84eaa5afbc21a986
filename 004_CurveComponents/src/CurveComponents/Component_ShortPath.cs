/*
 * Finds the shortest path across a surface between two points. Each point is replaced by the u,v
 * parameters of its closest surface point. Surface.ShortPath then solves between those parameters
 * at document tolerance. A null result is reported as an error.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace CurveComponents
{
  public class Component_ShortPath : GH_Component
  {
    public Component_ShortPath()
      : base("Geodesic", "Geodesic", "Construct a surface geodesic between two points.", "Curve", "Spline") { }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddSurfaceParameter("Surface", "S", "Base surface for geodesic", GH_ParamAccess.item);
      pManager.AddPointParameter("Start", "S", "Start point of geodesic", GH_ParamAccess.item);
      pManager.AddPointParameter("End", "E", "End point of geodesic", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Geodesic", "G", "Surface geodesic", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Surface S = null;
      if (!DA.GetData(0, ref S))
        return;

      Point3d pA = Point3d.Unset;
      Point3d pB = Point3d.Unset;
      if (!DA.GetData(1, ref pA))
        return;
      if (!DA.GetData(2, ref pB))
        return;
      if (!pA.IsValid)
        return;
      if (!pB.IsValid)
        return;

      double u = 0.0, v = 0.0;
      // The closest-point success flag is not checked; u and v carry the parameters used below.
      S.ClosestPoint(pA, out u, out v);
      Point2d uvA = new Point2d(u, v);

      S.ClosestPoint(pB, out u, out v);
      Point2d uvB = new Point2d(u, v);

      // Works in the surface's parameter space, with document tolerance as the accuracy.
      Curve rc = S.ShortPath(uvA, uvB, DocumentTolerance());
      if (rc == null)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Geodesic solution failed");
        return;
      }

      DA.SetData(0, rc);
    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.secondary | GH_Exposure.obscure; }
    }

    public override Guid ComponentGuid
    {
      get
      {
        return new Guid("{CE5963B4-1CEA-4f71-ACD2-A3C28AB85662}");
      }
    }

    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Properties.Resources.ShortPath_24x24;
      }
    }
  }
}
