using System;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

namespace AnalysisComponents
{
  /// <summary>
  /// Grasshopper component that evaluates a curve at one parameter and reports point, tangent and
  /// the angle between the incoming and outgoing tangents.
  /// </summary>
  public class Component_EvaluateCurve : GH_Component
  {
    public Component_EvaluateCurve()
      : base("Evaluate Curve", "Eval", "Evaluate a curve at the specified parameter.", "Curve", "Analysis")
    {
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("Curve", "C", "Curve to evaluate", GH_ParamAccess.item);
      pManager.AddNumberParameter("Parameter", "t", "Parameter on curve domain to evaluate", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddPointParameter("Point", "P", "Point on the curve at {t}", GH_ParamAccess.item);
      pManager.AddVectorParameter("Tangent", "T", "Tangent vector at {t}", GH_ParamAccess.item);
      pManager.AddNumberParameter("Angle", "A", "Angle (in Radians) of incoming vs. outgoing curve at {t}",
        GH_ParamAccess.item);
    }


    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Curve curve = null;
      if (!DA.GetData(0, ref curve))
        return;

      double t = 0.0;
      if (!DA.GetData(1, ref t))
        return;
      if (!RhinoMath.IsValidDouble(t))
        return;

      Interval domain = curve.Domain;
      // The 1e-12 slack keeps parameters that land on a domain end through rounding from raising
      // the warning; evaluation still goes ahead out of domain.
      if (t < domain.Min - 1e-12 || t > domain.Max + 1e-12)
      {
        AddRuntimeMessage(
          GH_RuntimeMessageLevel.Warning,
          "Parameter is outside the curve domain, results may be unpredictable.");
      }

      Vector3d tan0;
      Vector3d tan1;

      // Only closed curves get the seam treatment; on an open curve the domain ends have no
      // incoming or outgoing side to join.
      bool corner_test = false;
      if (curve.IsClosed)
        corner_test = (Math.Abs(t - domain.T0) < 1e-12)
                      || Math.Abs(t - domain.T1) < 1e-12;

      // If this is a corner and the curve is closed, the Evaluate method will return the
      // incorrect incoming/outgoing angle, fix this case here
      if (corner_test)
      {
        // At the seam the incoming side is the end of the domain and the outgoing side is its
        // start, so both ends are sampled instead of one side of t.
        tan0 = curve.DerivativeAt(domain.T1, 1, CurveEvaluationSide.Below)[1];
        tan1 = curve.DerivativeAt(domain.T0, 1, CurveEvaluationSide.Above)[1];
      }
      else
      {
        tan0 = curve.DerivativeAt(t, 1, CurveEvaluationSide.Below)[1];
        tan1 = curve.DerivativeAt(t, 1, CurveEvaluationSide.Above)[1];
      }

      // Both tangents must be unit length for the chord formula below to give an angle.
      tan0.Unitize();
      tan1.Unitize();

      Point3d p0 = Point3d.Origin + tan0;
      Point3d p1 = Point3d.Origin + tan1;

      // For unit vectors the chord between their tips is 2*sin(angle/2), so angle =
      // 2*asin(chord/2). Example: perpendicular tangents give chord 1.414 and angle pi/2; a smooth
      // point gives chord 0 and angle 0.
      double angle = 2.0 * Math.Asin(p0.DistanceTo(p1) * 0.5);

      DA.SetData(0, curve.PointAt(t));
      DA.SetData(1, curve.TangentAt(t));
      DA.SetData(2, angle);
    }

    /// <summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    /// </summary>
    protected override Bitmap Icon => CurveComponents.Properties.Resources.CurveEvaluate_24x24;

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid => new Guid("{FC6979E4-7E91-4508-8E05-37C680779751}");

    public override GH_Exposure Exposure => GH_Exposure.tertiary;
  }
}
