/*
 * Finds the parameters along a curve where it breaks a chosen continuity level and outputs them
 * together with the matching points. The integer level input is mapped to a Rhino continuity
 * value. The curve's start is then added or skipped, depending on whether the curve is closed and
 * smooth at its seam. Next, GetNextDiscontinuity is stepped from start to end, and finally an open
 * curve's end is appended. At level 1, each reported break is rechecked by comparing one-sided
 * tangents, so only real direction changes are kept. Parameters and points are output in the order
 * found.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Rhino.Collections;
using Rhino.DocObjects;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;

namespace AnalysisComponents
{
  /// <summary>
  /// Component to analize discontinuities on a curve.
  /// </summary>
  public class Component_CurveDiscontinuity : GH_Component
  {
    /// <summary>
    /// Default constructor.
    /// </summary>
    public Component_CurveDiscontinuity()
      : base("Discontinuity", "Disc", "Find all discontinuities along a curve.", "Curve", "Analysis")
    {
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("Curve", "C", "Curve to analyze", GH_ParamAccess.item);
      // Level defaults to 1 when nothing is connected; the named values below give the three
      // allowed levels readable labels.
      pManager.AddIntegerParameter("Level", "L", "Level of discontinuity to test for (1=C1, 2=C2, 3=Cinfinite)", GH_ParamAccess.item, 1);

      Param_Integer level = pManager[1] as Param_Integer;
      if (level != null)
      {
        level.AddNamedValue("C1 (tangency)", 1);
        level.AddNamedValue("C2 (curvature)", 2);
        level.AddNamedValue("Câˆž (analytic)", 3);
      }
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddPointParameter("Points", "P", "Points at discontinuities", GH_ParamAccess.list);
      pManager.AddNumberParameter("Parameters", "t", "Curve parameters at discontinuities", GH_ParamAccess.list);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Curve curve = null;
      int level = 1;
      if (!DA.GetData(0, ref curve)) { return; }
      if (!DA.GetData(1, ref level)) { return; }

      Continuity c = Continuity.C1_locus_continuous;
      // Any level other than 1, 2 or 3 stops the solve with an error and leaves the outputs unset.
      switch (level)
      {
        case 1:
          c = Continuity.C1_locus_continuous;
          break;
        case 2:
          c = Continuity.C2_locus_continuous;
          break;
        case 3:
          c = Continuity.Cinfinity_continuous;
          break;
        default:
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid discontinuity level. Allowed values are: 1, 2, 3");
          return;
      }

      double t0 = curve.Domain.Min;
      double t1 = curve.Domain.Max;

      // Prepend discontinuity at start of curve.
      double t = t0;

      // The angle tolerance comes from the active Rhino document, or is 1 degree in radians when
      // no document is open; both the seam test and the interior tangent test use it.
      double angleTol = Grasshopper.Instances.ActiveRhinoDoc?.ModelAngleToleranceRadians ?? Rhino.RhinoMath.ToRadians(1.0);

      List<double> discontinuities = new List<double>();
      switch (c)
      {
        case Continuity.C1_locus_continuous:
          // A closed curve's start counts as a break only if the end tangents are not parallel.
          // IsParallelTo returns 1 only for same-direction vectors, so a tangent that reverses at
          // the seam also counts. An open curve always reports its start.
          if (curve.IsClosed)
          {
            Vector3d t1a = curve.TangentAt(t0);
            Vector3d t1b = curve.TangentAt(t1);
            if (t1a.IsParallelTo(t1b, angleTol) != 1)
              discontinuities.Add(t0);
          }
          else
          {
            discontinuities.Add(t0);
          }
          break;
        case Continuity.C2_locus_continuous:
          if (curve.IsClosed)
          {
            double k0 = curve.CurvatureAt(t0).Length;
            double k1 = curve.CurvatureAt(t1).Length;

            // The curvature magnitudes at the two ends must agree within 1e-6: for k0 = 0.5 and k1
            // = 0.5000005 the difference is 5e-7, so the seam is treated as smooth.
            if (Math.Abs(k0 - k1) > 1e-6)
              discontinuities.Add(t0);
          }
          else
          {
            discontinuities.Add(t0);
          }
          break;
        case Continuity.Cinfinity_continuous:
          // The analytic level always reports the start, whether the curve is closed or not.
          discontinuities.Add(t0);
          break;
      }

      // Search for discontinuities
      while (curve.GetNextDiscontinuity(c, t, t1, out double tup))
      {
        // A hit at t1 is the curve's own end, which is handled after the loop, so the search stops
        // there. Otherwise t moves to the hit, so the next search begins past it.
        if (Math.Abs(t1 - tup) < 4.9407e-320)
          break;
        t = tup;

        // At level 1, the first derivatives from below and above the break are compared, and a
        // change in speed alone is dropped; for example, derivatives (1,0,0) and (3,0,0) are
        // parallel, so that parameter is not kept.
        if (level == 1)
        {
          // Special case for C1 continuity
          Vector3d t0a = curve.DerivativeAt(tup, 1, CurveEvaluationSide.Below)[1];
          Vector3d t0b = curve.DerivativeAt(tup, 1, CurveEvaluationSide.Above)[1];
          if (t0a.IsParallelTo(t0b, angleTol) != 1)
            discontinuities.Add(tup);
        }
        else
        {
          // Any other discontinuity level
          discontinuities.Add(tup);
        }
      }

      // Append discontinuity at end of curve.
      if (!curve.IsClosed)
        discontinuities.Add(t1);

      // Set output parameters.
      var t_out = new List<GH_Number>();
      var P_out = new List<GH_Point>();
      // Each stored parameter is evaluated on the curve, so the t and P outputs stay
      // index-aligned.
      foreach (var tspan in discontinuities)
      {
        t_out.Add(new GH_Number(tspan));
        P_out.Add(new GH_Point(curve.PointAt(tspan)));
      }
      DA.SetDataList(0, P_out);
      DA.SetDataList(1, t_out);
    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.secondary; }
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{269EAA85-9997-4d77-A9BA-4C58CB45C9D3}"); }
    }

    protected override System.Drawing.Bitmap Icon
    {
      get { return CurveComponents.Properties.Resources.Discontinuity_24x24; }
    }

  }
}
