/*
 * Exposes a Grasshopper component that converts one input curve to its NURBS form and lists three
 * things from that form on three outputs: the control point locations, their weights and the knot
 * vector. The point and weight lists are filled in the same loop, so item i of each describes the
 * same control point. When the conversion fails, an error is raised and all three outputs receive
 * empty lists.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace AnalysisComponents
{
  /// <summary>
  /// Component to extract the control vertices, weights, and Knots of a Nurbs curve.
  /// </summary>
  public class Component_ControlPoints : GH_Component
  {
    /// <summary>
    /// Default constructor.
    /// </summary>
    public Component_ControlPoints()
      : base("Control Points", "CP", "Extract the nurbs control points and knots of a curve.", "Curve", "Analysis")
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
      pManager.AddPointParameter("Points", "P", "Control points of the Nurbs-form.", GH_ParamAccess.list);
      pManager.AddNumberParameter("Weights", "W", "Weights of control points.", GH_ParamAccess.list);
      pManager.AddNumberParameter("Knots", "K", "Knot vector of Nurbs-form.", GH_ParamAccess.list);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Curve curve = null;
      if (!DA.GetData(0, ref curve)) { return; }

      var points = new List<GH_Point>();
      var weights = new List<GH_Number>();
      var knots = new List<GH_Number>();

      // ToNurbsCurve gives the NURBS equivalent of the input whatever its curve type, so lines,
      // arcs and polycurves also report control points here.
      NurbsCurve nurbsCrv = curve.ToNurbsCurve();
      if (nurbsCrv is null)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve could not be converted to Nurbs curve");
      }
      else
      {
        for (int i = 0; i < nurbsCrv.Points.Count; i++)
        {
          ControlPoint p = nurbsCrv.Points[i];
          points.Add(new GH_Point(p.Location));
          weights.Add(new GH_Number(p.Weight));
        }

        // Rhino's knot vector leaves out the two outermost knots of the textbook form, so
        // Knots.Count is Points.Count + Degree − 1; for example, a cubic with 4 control points
        // yields 6 knots.
        for (int i = 0; i < nurbsCrv.Knots.Count; i++)
        {
          knots.Add(new GH_Number(nurbsCrv.Knots[i]));
        }
      }

      DA.SetDataList(0, points);
      DA.SetDataList(1, weights);
      DA.SetDataList(2, knots);
    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.primary | GH_Exposure.obscure; }
    }

    public override Guid ComponentGuid
    {
      // This GUID identifies the component in saved definitions, so changing it stops existing
      // files from finding this component.
      get { return new Guid("{424EB433-2B3A-4859-BEAF-804D8AF0AFD7}"); }
    }

    protected override System.Drawing.Bitmap Icon
    {
      get { return CurveComponents.Properties.Resources.CurveCVs_24x24; }
    }
  }
}
