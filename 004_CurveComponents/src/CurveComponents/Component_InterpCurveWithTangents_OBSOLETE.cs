/*
 * Hidden Grasshopper component that interpolates a curve of a chosen degree through points with
 * start and end tangents, always with uniform knot spacing. SolveInstance rejects invalid degrees,
 * then reads both tangents and the valid points and calls Curve.CreateInterpolatedCurve.
 * Component_InterpCurveWithTangentsUpgrader replaces it with the component declared by
 * Component_InterpCurveWithTangents_OBSOLETEASWELL and adds a K input.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino;

namespace CurveComponents
{
  public class Component_InterpCurveWithTangents_OBSOLETE : GH_Component, IGH_InitCodeAware
  {
    public Component_InterpCurveWithTangents_OBSOLETE()
      : base("Interpolate (t)", "IntCrv(t)",
      "Create an interpolated curve through a set of points with tangents.",
      "Curve", "Spline")
    { }

    void IGH_InitCodeAware.SetInitCode(string code)
    {
      // Initialization code is routed to input 1, the Degree parameter.
      AssignInitCodeToInputParameter(1, code);
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Vertices", "V", "Interpolation points", GH_ParamAccess.list);
      pManager.AddIntegerParameter("Degree", "D", "Curve degree", GH_ParamAccess.item, 3);
      pManager.AddVectorParameter("Tangent Start", "Ts", "Tangent at start of curve", GH_ParamAccess.item, Vector3d.Zero);
      pManager.AddVectorParameter("Tangent End", "Te", "Tangent at end of curve", GH_ParamAccess.item, Vector3d.Zero);
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Curve", "C", "Resulting nurbs curve", GH_ParamAccess.item);
      pManager.AddNumberParameter("Length", "L", "Curve length", GH_ParamAccess.item);
      pManager.AddIntervalParameter("Domain", "D", "Curve domain", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      int D = 0;
      if (!DA.GetData(1, ref D)) { return; }
      // Unlike Component_InterpCurve, an out-of-range degree is not clamped: 0 or 12 stops the
      // solution with an error naming the value. Even degrees pass through unchanged.
      if (D < 1 || D > 11)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, string.Format("Invalid curve degree ({0})", D));
        return;
      }
      // Unset is only the starting value. A successful GetData replaces it, and both parameters
      // default to Vector3d.Zero.
      Vector3d ds = Vector3d.Unset;
      Vector3d de = Vector3d.Unset;
      if (!DA.GetData(2, ref ds)) { return; }
      if (!DA.GetData(3, ref de)) { return; }

      List<GH_Point> ghPts = new List<GH_Point>();
      // Null or invalid points are skipped; if fewer than two remain, an error is shown.
      if (!DA.GetDataList(0, ghPts)) { return; }
      List<Point3d> pts = new List<Point3d>();
      foreach (GH_Point gp in ghPts)
      {
        if (null != gp && gp.IsValid)
        {
          pts.Add(gp.Value);
        }
      }

      if (pts.Count < 2)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Insufficient vertices for a curve");
        return;
      }

      // Knot spacing is always Uniform here.
      Curve crv = Curve.CreateInterpolatedCurve(
        pts,
        D,
        CurveKnotStyle.Uniform,
        ds,
        de);
      if (null != crv)
      {
        DA.SetData(0, crv);

        double l = crv.GetLength();
        // Lengths that are not valid doubles are output as 0.0.
        if (RhinoMath.IsValidDouble(l))
        {
          DA.SetData(1, l);
        }
        else
        {
          DA.SetData(1, 0.0);
        }
        DA.SetData(2, crv.Domain);
      }
    }

    public override GH_Exposure Exposure
    {
      get
      {
        // Hidden exposure keeps this component off the toolbar panels.
        return GH_Exposure.hidden;
      }
    }

    /// <summary>
    /// Matches UpgradeFrom in Component_InterpCurveWithTangentsUpgrader.
    /// </summary>
    public override Guid ComponentGuid => new Guid("{E8E00FBB-9710-4cfa-A60F-2AAE50B79D06}");

    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Properties.Resources.InterpCrvWithTangents_24x24;
      }
    }
  }
}
