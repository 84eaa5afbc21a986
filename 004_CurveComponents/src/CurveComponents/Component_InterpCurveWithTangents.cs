/*
 * Grasshopper component that interpolates a degree-3 curve through a list of points with given
 * start and end tangents. It outputs the curve, its length and its domain. SolveInstance clamps
 * the knot-spacing index, reads both tangents, collects the valid points and calls
 * Curve.CreateInterpolatedCurve with a fixed degree of 3.
 * Component_InterpCurveWithTangentsUpgrader2 maps the component declared by
 * Component_InterpCurveWithTangents_OBSOLETEASWELL to this one by removing its Degree input.
 */
using System;
using System.Collections.Generic;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino;

namespace CurveComponents
{
  public class Component_InterpCurveWithTangents : GH_Component
  {
    public Component_InterpCurveWithTangents()
      : base("Interpolate (t)", "IntCrv(t)",
      "Create an interpolated curve through a set of points with tangents.",
      "Curve", "Spline")
    { }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Vertices", "V", "Interpolation points", GH_ParamAccess.list);
      // Both tangents default to Vector3d.Zero, so an unconnected Ts or Te still supplies a value
      // and the solution proceeds.
      pManager.AddVectorParameter("Tangent Start", "Ts", "Tangent at start of curve", GH_ParamAccess.item, Vector3d.Zero);
      pManager.AddVectorParameter("Tangent End", "Te", "Tangent at end of curve", GH_ParamAccess.item, Vector3d.Zero);
      pManager.AddIntegerParameter("KnotStyle", "K", "Knot spacing (0=uniform, 1=chord, 2=sqrtchord)", GH_ParamAccess.item, 1);
      Param_Integer styleParam = pManager[3] as Param_Integer;
      if (null != styleParam)
      {
        styleParam.AddNamedValue("Uniform Spacing", 0);
        styleParam.AddNamedValue("Chord Spacing", 1);
        styleParam.AddNamedValue("Sqrt(Chord) Spacing", 2);
      }
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Curve", "C", "Resulting nurbs curve", GH_ParamAccess.item);
      pManager.AddNumberParameter("Length", "L", "Curve length", GH_ParamAccess.item);
      pManager.AddIntervalParameter("Domain", "D", "Curve domain", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      int ks = 0;
      // The knot index is read first; if it is missing, the solution ends with no outputs.
      if (!DA.GetData(3, ref ks)) { return; }
      // Test parameter for valid number
      if (ks < 0)
      {
        // Out-of-range indices are clamped with a warning: -1 becomes 0, and 7 becomes 2.
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid knot spacing values are 0, 1 and 2");
        ks = 0;
      }
      if (ks > 2)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid knot spacing values are 0, 1 and 2");
        ks = 2;
      }

      // Only non-periodic styles are offered. Index 0 keeps the Uniform initializer because the
      // switch has no default branch.
      CurveKnotStyle knotstyle = CurveKnotStyle.Uniform;
      switch (ks)
      {
        case 1:
          knotstyle = CurveKnotStyle.Chord;
          break;
        case 2:
          knotstyle = CurveKnotStyle.ChordSquareRoot;
          break;
      }

      Vector3d ds = Vector3d.Zero;
      Vector3d de = Vector3d.Zero;
      if (!DA.GetData(1, ref ds)) { return; }
      if (!DA.GetData(2, ref de)) { return; }

      List<GH_Point> ghPts = new List<GH_Point>();
      // Null or invalid points are dropped before the count check.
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
        // At least two valid points are needed; otherwise an error is shown and nothing is output.
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Insufficient vertices for a curve");
        return;
      }

      // Degree is fixed at 3 here because this component has no Degree input.
      Curve crv = Curve.CreateInterpolatedCurve(
        pts,
        3,
        knotstyle,
        ds,
        de);
      if (null != crv)
      {
        DA.SetData(0, crv);

        double l = crv.GetLength();
        // An invalid length is output as 0.0, so L is filled whenever a curve exists.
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
        return GH_Exposure.primary | GH_Exposure.obscure;
      }
    }

    /// <summary>
    /// Matches UpgradeTo in Component_InterpCurveWithTangentsUpgrader2.
    /// </summary>
    public override Guid ComponentGuid => new Guid("{75EB156D-D023-42F9-A85E-2F2456B8BCCE}");

    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Properties.Resources.InterpCrvWithTangents_24x24;
      }
    }
  }
}
