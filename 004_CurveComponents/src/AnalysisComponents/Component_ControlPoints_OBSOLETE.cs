/*
 * Keeps an older, hidden variant of the control-point component that outputs only control point
 * locations and weights, without knots. Unlike the current version, it produces nothing and shows
 * no message for a curve that fails the validity check. It sizes both lists to the control point
 * count up front. Its own GUID lets definitions saved with it still load, while the hidden
 * exposure keeps it off the toolbar.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace AnalysisComponents
{
  /// <summary>
  /// Component to extract the control vertices and weights of a Nurbs curve.
  /// </summary>
  [Obsolete]
  public class Component_ControlPoints_OBSOLETE : GH_Component
  {
    /// <summary>
    /// Default constructor.
    /// </summary>
    public Component_ControlPoints_OBSOLETE()
      : base("Control Points", "CP", "Extract the nurbs control points of a curve.", "Curve", "Analysis")
    {
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("Curve", "C", "Base curve", GH_ParamAccess.item);
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddPointParameter("Points", "P", "Control points of the Nurbs-form.", GH_ParamAccess.list);
      pManager.AddNumberParameter("Weights", "W", "Weights of control points.", GH_ParamAccess.list);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Curve curve = null;
      if (!DA.GetData(0, ref curve)) { return; }

      // An invalid curve ends the solve with no message and no outputs set.
      if (!curve.IsValid) { return; }
      List<GH_Point> points = null;
      List<GH_Number> weights = null;

      NurbsCurve nurbsCrv = curve.ToNurbsCurve();
      if (nurbsCrv is null)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve could not be converted to Nurbs curve");
      }
      else
      {
        // Both lists get a capacity of Points.Count, since exactly one entry per control point is
        // added below; if the conversion fails they stay null.
        points = new List<GH_Point>(nurbsCrv.Points.Count);
        weights = new List<GH_Number>(nurbsCrv.Points.Count);

        for (int i = 0; i < nurbsCrv.Points.Count; i++)
        {
          ControlPoint p = nurbsCrv.Points[i];
          points.Add(new GH_Point(p.Location));
          weights.Add(new GH_Number(p.Weight));
        }
      }

      DA.SetDataList(0, points);
      DA.SetDataList(1, weights);
    }

    public override GH_Exposure Exposure
    {
      // Hidden keeps the component out of the toolbar, while saved definitions that use it can
      // still load it.
      get { return GH_Exposure.hidden; }
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{D7DF7658-E02D-4a48-A345-2195A68DB4EF}"); }
    }

    protected override System.Drawing.Bitmap Icon
    {
      get { return CurveComponents.Properties.Resources.CurveCVs_24x24; }
    }

  }
}
