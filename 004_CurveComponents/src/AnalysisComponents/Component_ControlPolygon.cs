/*
 * Provides a component that converts an input curve to NURBS form and outputs the polyline through
 * its control points, both as a single curve and as its list of vertices. Rhino's ControlPolygon
 * builds the polyline from the control point collection. An error message is raised when either
 * the NURBS conversion or the polygon construction returns null.
 */
using System;
using Rhino.Geometry;
using Grasshopper.Kernel;

namespace AnalysisComponents
{
  /// <summary>
  /// Component to extract the control polygon of a Nurbs curve.
  /// </summary>
  public class Component_ControlPolygon : GH_Component
  {
    /// <summary>
    /// Default constructor.
    /// </summary>
    public Component_ControlPolygon()
      : base("Control Polygon", "CPoly", "Extract the nurbs control polygon of a curve.", "Curve", "Analysis")
    {
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("Curve", "C", "Curve to evaluate", GH_ParamAccess.item);
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Polygon", "C", "Control polygon curve for input curve adjusted for periodicity.", GH_ParamAccess.item);
      pManager.AddPointParameter("Points", "P", "Control polygon points.", GH_ParamAccess.list);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Curve curve = null;
      if (!DA.GetData(0, ref curve)) { return; }

      Polyline polyline = null;
      NurbsCurve nurbsCrv = curve.ToNurbsCurve();

      if (nurbsCrv is null)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve could not be converted to Nurbs curve");
      }
      else
      {
        // The polygon comes from the NURBS control points, not from the input curve, so even a
        // straight line or an arc yields the polygon of its NURBS form.
        polyline = nurbsCrv.Points.ControlPolygon();
        if (polyline is null)
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Control polygon could not be created");
      }

      // The same Polyline feeds both outputs: output 0 takes it as one curve, and output 1
      // enumerates its vertices as points.
      DA.SetData(0, polyline);
      DA.SetDataList(1, polyline);
    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.primary; }
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{66D2A68E-2F1D-43d2-A53B-C6A4D17E627B}"); }
    }

    protected override System.Drawing.Bitmap Icon
    {
      get { return CurveComponents.Properties.Resources.CurveControlPolygon_24x24; }
    }
  }
}
