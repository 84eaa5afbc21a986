/*
 * Finds the closest pair of points between two curves and outputs both points and the gap between
 * them. A missing curve ends the solve silently. A failed ClosestPoints call raises an error and
 * leaves all outputs empty.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

namespace AnalysisComponents
{
  public class Component_CurveProximity : GH_Component
  {
    public Component_CurveProximity()
      : base("Curve Proximity", "CrvProx", "Find the pair of closest points between two curves.", "Curve",
        "Analysis")
    {
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      // Both inputs use item access, so each solve handles one pair of curves.
      pManager.AddCurveParameter("Curve A", "A", "First curve", GH_ParamAccess.item);
      pManager.AddCurveParameter("Curve B", "B", "Second curve", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddPointParameter("Point A", "A", "Point on curve A closest to curve B", GH_ParamAccess.item);
      pManager.AddPointParameter("Point B", "B", "Point on curve B closest to curve A", GH_ParamAccess.item);
      pManager.AddNumberParameter("Distance", "D", "Smallest distance between two curves", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Curve curveA = null;
      Curve curveB = null;

      if (!DA.GetData(0, ref curveA))
        return;
      if (!DA.GetData(1, ref curveB))
        return;

      Point3d pointA;
      Point3d pointB;

      // ClosestPoints is called on curve A, so pointA lies on A and pointB lies on B, matching the
      // output order.
      if (!curveA.ClosestPoints(curveB, out pointA, out pointB))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve closest points operation failed");
        return;
      }

      DA.SetData(0, pointA);
      DA.SetData(1, pointB);
      // The distance is recomputed from the two points rather than returned by the search, so
      // touching or crossing curves give 0.
      DA.SetData(2, pointA.DistanceTo(pointB));
    }

    public override GH_Exposure Exposure => GH_Exposure.obscure | GH_Exposure.secondary;

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid => new Guid("{6B7BA278-5C9D-42F1-A61D-6209CBD44907}");

    /// <summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    /// </summary>
    protected override Bitmap Icon => CurveComponents.Properties.Resources.CurveCC_24x24;
  }
}
