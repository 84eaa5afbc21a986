/*
 * Grasshopper component that builds an interpolated NURBS curve through a list of points and
 * outputs the curve, its length and its domain. SolveInstance reads the degree, the periodic flag
 * and the knot-spacing index first. It turns each one into a usable value with a warning rather
 * than failing. It then collects the valid points, closes the list for periodic curves and passes
 * everything to Curve.CreateInterpolatedCurve. Component_InterpCurveUpgrader maps the component
 * declared by Component_InterpCurve_OBSOLETE to this one and adds the K input.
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
  public class Component_InterpCurve : GH_Component, IGH_InitCodeAware
  {
    public Component_InterpCurve()
      : base("Interpolate", "IntCrv",
      "Create an interpolated curve through a set of points.",
      "Curve", "Spline")
    { }

    /// <summary>
    /// Initialization code typed when the component is placed is routed to input 1, the Degree
    /// parameter.
    /// </summary>
    void IGH_InitCodeAware.SetInitCode(string code)
    {
      AssignInitCodeToInputParameter(1, code);
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Vertices", "V", "Interpolation points", GH_ParamAccess.list);
      pManager.AddIntegerParameter("Degree", "D", "Curve degree", GH_ParamAccess.item, 3);
      pManager.AddBooleanParameter("Periodic", "P", "Periodic curve", GH_ParamAccess.item, false);
      // Default 1 selects chord spacing. The named values below give the integer input a pick
      // list, and the as-cast guard skips them if index 3 is not a Param_Integer.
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
      int degree = 0;
      int ks = 0;
      bool periodic = false;

      // Get input
      if (!DA.GetData(1, ref degree)) { return; }
      if (!DA.GetData(2, ref periodic)) { return; }
      if (!DA.GetData(3, ref ks)) { return; }

      // Test degree for valid number
      if (degree < 1)
      {
        // Out-of-range degrees are clamped with a warning instead of failing: 0 becomes 1, and 15
        // becomes 11.
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Curve degree must be higher than zero");
        degree = 1;
      }
      if (degree > 11)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Curve degree must be less than twelve");
        degree = 11;
      }
      // Test degree for even degree
      switch (degree)
      {
        // Even degrees are raised to the next odd one, e.g. 4 becomes 5. Clamping has already
        // capped the value at 11, so the largest even case, 10, still ends at 11.
        case 2:
        case 4:
        case 6:
        case 8:
        case 10:
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Interpolation does not allow even degrees");
          degree++;
          break;
      }

      // Test parameter for valid number
      if (ks < 0)
      {
        // Negative indices become 0 and indices above 2 become 2, so the switch below only ever
        // sees 0, 1 or 2.
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid knot spacing values are 0, 1 and 2");
        ks = 0;
      }
      if (ks > 2)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid knot spacing values are 0, 1 and 2");
        ks = 2;
      }

      // Get new parameter
      CurveKnotStyle knotStyle = CurveKnotStyle.Uniform;
      // Each spacing index is paired with its periodic variant when P is true, e.g. ks=2 with P
      // gives ChordSquareRootPeriodic. Index 0 falls to the default branch.
      switch (ks)
      {
        case 1:
          knotStyle = (periodic ? CurveKnotStyle.ChordPeriodic : CurveKnotStyle.Chord);
          break;
        case 2:
          knotStyle = (periodic ? CurveKnotStyle.ChordSquareRootPeriodic : CurveKnotStyle.ChordSquareRoot);
          break;
        default:
          knotStyle = (periodic ? CurveKnotStyle.UniformPeriodic : CurveKnotStyle.Uniform);
          break;
      }

      // Get points
      List<GH_Point> ghPts = new List<GH_Point>();
      // Points are read after the scalar inputs. Null or invalid items are dropped, so a list of
      // five with two nulls yields three points.
      if (!DA.GetDataList(0, ghPts)) { return; }
      List<Point3d> pts = new List<Point3d>();
      foreach (GH_Point gp in ghPts)
      {
        if (null != gp && gp.IsValid)
        {
          pts.Add(gp.Value);
        }
      }

      // Require two points
      if (pts.Count < 2)
      {
        // Fewer than two valid points is an error, and no outputs are set.
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Insufficient interpolation points for a curve");
        return;
      }

      // Test distance between first and last point for required distance if it should be a periodic curve
      if (periodic)
      {
        // A periodic curve needs a closed list. If the last point is farther than ZeroTolerance
        // from the first, the first is appended, so A,B,C becomes A,B,C,A. A list that already
        // ends on its start is left as is, so it gets no duplicate end point.
        if (pts[0].DistanceTo(pts[pts.Count - 1]) > RhinoMath.ZeroTolerance)
        {
          pts.Add(pts[0]);
        }
      }

      // Create resulting curve
      Curve crv = Curve.CreateInterpolatedCurve(pts, degree, knotStyle);

      // if succeeded, set output
      if (null != crv)
      {
        // curve
        DA.SetData(0, crv);
        // length
        double l = crv.GetLength();
        // A length that is not a valid double is reported as 0.0, so L is filled whenever a curve
        // was created.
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
        return GH_Exposure.primary;
      }
    }

    /// <summary>
    /// Matches UpgradeTo in Component_InterpCurveUpgrader; changing it breaks that upgrade mapping.
    /// </summary>
    public override Guid ComponentGuid => new Guid("{2B2A4145-3DFF-41d4-A8DE-1EA9D29EEF33}");

    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Properties.Resources.InterpCrv_24x24;
      }
    }
  }
}
