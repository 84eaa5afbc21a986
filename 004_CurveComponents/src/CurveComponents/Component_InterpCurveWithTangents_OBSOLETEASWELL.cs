/*
 * Hidden Grasshopper component that interpolates a degree-3 curve through points with start and
 * end tangents and a selectable knot spacing. SolveInstance first reads the degree and spacing
 * index, forcing the degree to 3 and clamping the index with warnings. It then reads the tangents
 * and valid points and calls Curve.CreateInterpolatedCurve.
 * Component_InterpCurveWithTangentsUpgrader maps the component declared by
 * Component_InterpCurveWithTangents_OBSOLETE to this class.
 * Component_InterpCurveWithTangentsUpgrader2 maps this class on to
 * Component_InterpCurveWithTangents by removing its Degree input.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino;

namespace CurveComponents
{
  public class Component_InterpCurveWithTangents_OBSOLETEASWELL : GH_Component, IGH_InitCodeAware
  {
    public Component_InterpCurveWithTangents_OBSOLETEASWELL()
      : base("Interpolate (t)", "IntCrv(t)",
      "Create an interpolated curve through a set of points with tangents.",
      "Curve", "Spline")
    { }

    void IGH_InitCodeAware.SetInitCode(string code)
    {
      // Initialization code goes to input 1, the Degree parameter.
      AssignInitCodeToInputParameter(1, code);
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Vertices", "V", "Interpolation points", GH_ParamAccess.list);
      pManager.AddIntegerParameter("Degree", "D", "Curve degree (at the moment only 3 is a valid degree).", GH_ParamAccess.item, 3);
      pManager.AddVectorParameter("Tangent Start", "Ts", "Tangent at start of curve", GH_ParamAccess.item, Vector3d.Zero);
      pManager.AddVectorParameter("Tangent End", "Te", "Tangent at end of curve", GH_ParamAccess.item, Vector3d.Zero);
      pManager.AddIntegerParameter("KnotStyle", "K", "Knot spacing (0=uniform, 1=chord, 2=sqrtchord)", GH_ParamAccess.item, 1);
      // The knot parameter sits at index 4 here, after the two tangents, so the named-value lookup
      // uses pManager[4].
      Param_Integer styleParam = pManager[4] as Param_Integer;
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
      int D = 0;
      int ks = 0;
      // Degree and knot index are read before tangents and points; if either is missing, the
      // solution ends with no outputs.
      if (!DA.GetData(1, ref D)) { return; }
      if (!DA.GetData(4, ref ks)) { return; }

      // Any degree other than 3 raises a warning and is reset, so D = 5 still yields a cubic curve
      // rather than an error.
      if (3 != D)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "We're sorry, but at the moment only degree=3 curves are possible.");
        D = 3;
      }

      // Clamping keeps the switch input in 0..2: -4 becomes 0, and 3 becomes 2.
      if (ks < 0)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid knot spacing values are 0, 1 and 2");
        ks = 0;
      }
      if (ks > 2)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid knot spacing values are 0, 1 and 2");
        ks = 2;
      }

      // Index 0 keeps the Uniform initializer, and no periodic styles are offered.
      CurveKnotStyle st = CurveKnotStyle.Uniform;
      switch (ks)
      {
        case 1:
          st = CurveKnotStyle.Chord;
          break;
        case 2:
          st = CurveKnotStyle.ChordSquareRoot;
          break;
      }

      Vector3d ds = Vector3d.Zero;
      Vector3d de = Vector3d.Zero;
      if (!DA.GetData(2, ref ds)) { return; }
      if (!DA.GetData(3, ref de)) { return; }

      List<GH_Point> ghPts = new List<GH_Point>();
      // Null or invalid items are dropped before at least two points are required.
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

      // The degree argument is the literal 3, matching the reset above.
      Curve crv = Curve.CreateInterpolatedCurve(
        pts,
        3,
        st,
        ds,
        de);
      if (null != crv)
      {
        DA.SetData(0, crv);

        double l = crv.GetLength();
        // A length that is not a valid double is output as 0.0.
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
        return GH_Exposure.hidden;
      }
    }

    /// <summary>
    /// This GUID is UpgradeTo in Component_InterpCurveWithTangentsUpgrader and UpgradeFrom in
    /// Component_InterpCurveWithTangentsUpgrader2, so both rules depend on it.
    /// </summary>
    public override Guid ComponentGuid => new Guid("{50870118-BE51-4872-AB3C-410D79F2356E}");

    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Properties.Resources.InterpCrvWithTangents_24x24;
      }
    }
  }
}
