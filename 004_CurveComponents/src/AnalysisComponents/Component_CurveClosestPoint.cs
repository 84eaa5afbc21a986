/*
 * Projects a point onto a curve and outputs the closest curve point, its parameter and the
 * distance to it. SolveInstance stops silently on missing or invalid input and raises an error
 * only when the projection itself fails.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

namespace AnalysisComponents
{
  public class Component_CurveClosestPoint : GH_Component
  {
    public Component_CurveClosestPoint()
      : base("Curve Closest Point", "Crv CP", "Find the closest point on a curve.", "Curve", "Analysis")
    {
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Point", "P", "Point to project onto curve", GH_ParamAccess.item);
      pManager.AddCurveParameter("Curve", "C", "Curve to project onto", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddPointParameter("Point", "P", "Point on the curve closest to the base point", GH_ParamAccess.item);
      pManager.AddNumberParameter("Parameter", "t", "Parameter on curve domain of closest point", GH_ParamAccess.item);
      pManager.AddNumberParameter("Distance", "D", "Distance between base point and curve", GH_ParamAccess.item);
    }

    /// <summary>
    /// Extra search terms, so the component is also found under these words as well as under its
    /// name.
    /// </summary>
    public override IEnumerable<string> Keywords => new[] {"CP", "Nearest"};

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Point3d point = Point3d.Unset;

      if (!DA.GetData(0, ref point))
        return;
      // An Unset or otherwise invalid point ends the solve with no output and no message.
      if (!point.IsValid)
        return;

      Curve curve = null;
      if (!DA.GetData(1, ref curve))
        return;

      double t = double.NaN;

      // ClosestPoint yields only the parameter, so the point is rebuilt from t with PointAt.
      if (!curve.ClosestPoint(point, out t))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve projection failed.");
        return;
      }

      Point3d curvePt = curve.PointAt(t);
      DA.SetData(0, curvePt);
      DA.SetData(1, t);
      // Distance is measured from the input point to the evaluated curve point, so it is 0 when
      // the point already lies on the curve.
      DA.SetData(2, point.DistanceTo(curvePt));
    }

    public override GH_Exposure Exposure => GH_Exposure.secondary;

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid => new Guid("{2DC44B22-B1DD-460a-A704-6462D6E91096}");

    /// <summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    /// </summary>
    protected override Bitmap Icon => CurveComponents.Properties.Resources.CurveClosestPoint_24x24;
  }
}
