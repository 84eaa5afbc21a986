/*
 * Evaluates a curve at a fraction of its arc length and outputs the point, the tangent and the
 * curve parameter found there. SolveInstance reads the curve, the length factor and the normalized
 * flag. A length given in curve units is divided by the curve length to get a 0..1 fraction.
 * Values within 1e-10 of either end are snapped onto 0 or 1, and anything further out is rejected
 * with a warning worded for the active mode. NormalizedLengthParameter turns the fraction into a
 * curve parameter, and all three outputs are evaluated at it.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino;
using Rhino.Collections;
using Rhino.Geometry;

namespace AnalysisComponents
{
  public class Component_ArcLengthPoint : GH_Component, IGH_InitCodeAware
  {
    public Component_ArcLengthPoint()
      : base("Evaluate Length", "Eval",
        "Evaluate a curve at a certain factor along its length. Length factors can be supplied both in curve units and normalized units. Change the [N] parameter to toggle between the two modes.",
        "Curve", "Analysis")
    {
    }

    /// <summary>
    /// Routes init code to input index 1, the Length parameter.
    /// </summary>
    public void SetInitCode(string code)
    {
      this.AssignInitCodeToInputParameter(1, code);
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("Curve", "C", "Curve to evaluate", GH_ParamAccess.item);
      pManager.AddNumberParameter("Length", "L", "Length factor for curve evaluation", GH_ParamAccess.item);
      pManager.AddBooleanParameter("Normalized", "N", "If True, the Length factor is normalized (0.0 ~ 1.0)",
        GH_ParamAccess.item, true);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddPointParameter("Point", "P", "Point at the specified length", GH_ParamAccess.item);
      pManager.AddVectorParameter("Tangent", "T", "Tangent vector at the specified length", GH_ParamAccess.item);
      pManager.AddNumberParameter("Parameter", "t", "Curve parameter at the specified length", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess access)
    {
      Curve curve = null;
      if (!access.GetData(0, ref curve))
        return;

      double length_factor = double.NaN;
      if (!access.GetData(1, ref length_factor))
        return;
      // Rejects NaN and other values RhinoMath treats as invalid before any division or
      // comparison.
      if (!RhinoMath.IsValidDouble(length_factor))
        return;

      bool normalized = false;
      if (!access.GetData(2, ref normalized))
        return;

      // In curve-unit mode the length becomes a fraction: a length of 5 on a 20-unit curve gives
      // 0.25. A curve reporting zero or negative length is evaluated at its start.
      if (!normalized)
      {
        double length = curve.GetLength();
        if (length <= 0.0)
          length_factor = 0.0;
        else
          length_factor /= length;
      }

      // The 1e-10 tolerance is applied to the fraction, so in curve-unit mode it scales with curve
      // length. A fraction of -1e-11 snaps to 0, while -0.001 is rejected.
      if (length_factor < 0.0)
      {
        if (length_factor >= -1e-10)
          length_factor = 0.0;
        else
        {
          if (normalized)
          {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Normalized length cannot be smaller than zero.");
            return;
          }

          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Length factor cannot be smaller than zero.");
          return;
        }
      }

      // Same snap at the far end: 1.00000000005 becomes 1.0, while 1.01 warns. In curve-unit mode
      // a length of 10.1 on a 10-unit curve becomes 1.01 and fails here.
      if (length_factor > 1.0)
      {
        if (length_factor - 1.0 < 1e-10)
          length_factor = 1.0;
        else
        {
          if (normalized)
          {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Normalized length cannot be larger than one.");
            return;
          }

          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
            "Length factor cannot be larger than the length of the curve.");
          return;
        }
      }

      double t;
      // Maps the 0..1 fraction to a parameter in the curve domain.
      if (curve.NormalizedLengthParameter(length_factor, out t))
      {
        access.SetData(0, curve.PointAt(t));
        access.SetData(1, curve.TangentAt(t));
        access.SetData(2, t);
      }
      else
      {
        // The message shows the fraction, so in curve-unit mode it prints the divided value rather
        // than the typed length.
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
          $"Curve could not be evaluated at: {length_factor:0.00}");
      }
    }

    /// <summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    /// </summary>
    protected override Bitmap Icon => CurveComponents.Properties.Resources.ArcLength_24x24;

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid => new Guid("{6B021F56-B194-4210-B9A1-6CEF3B7D0848}");

    public override GH_Exposure Exposure => GH_Exposure.quarternary;
  }
}
