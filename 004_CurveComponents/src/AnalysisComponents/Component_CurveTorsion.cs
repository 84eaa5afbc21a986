/*
 * Computes the torsion of a curve at a parameter from its first three derivatives and outputs it
 * with the point at that parameter. Where the first two derivatives are parallel, or either one is
 * zero, as on a straight segment, the torsion is reported as 0.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

namespace AnalysisComponents
{
  public class Component_CurveTorsion : GH_Component
  {
    public Component_CurveTorsion()
      : base("Torsion", "Torsion", "Evaluate the torsion of a curve at a specified parameter.", "Curve", "Analysis")
    {
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("Curve", "C", "Curve to evaluate", GH_ParamAccess.item);
      pManager.AddNumberParameter("Parameter", "t", "Parameter on curve domain to evaluate", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddPointParameter("Point", "P", "Point on curve at {t}", GH_ParamAccess.item);
      pManager.AddNumberParameter("Torsion", "T", "Curvature torsion at {t}", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Curve curve = null;
      if (!DA.GetData(0, ref curve))
        return;

      double t = double.NaN;
      if (!DA.GetData(1, ref t))
        return;
      if (!RhinoMath.IsValidDouble(t))
        return;

      // Asks for derivatives up to order 3: D[0] is the point, and D[1] to D[3] are the first to
      // third derivatives.
      Vector3d[] D = curve.DerivativeAt(t, 3);
      if (null == D)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve could not be evaluated at: " + t);
        return;
      }

      // Torsion is (D1 x D2) . D3 / |D1 x D2|^2. For D1=(1,0,0), D2=(0,1,0), D3=(0,0,2):
      // n=(0,0,1), the numerator is 2 and the denominator is 1, so torsion is 2.
      Vector3d n = Vector3d.CrossProduct(D[1], D[2]);
      if (n.IsZero)
      {
        DA.SetData(0, curve.PointAt(t));
        DA.SetData(1, 0.0);
      }
      else
      {
        double numerator = n * D[3];
        double denominator = n * n;
        // n*n can still be 0.0 when n's components are so small that their squares underflow.
        if (denominator == 0.0)
        {
          DA.SetData(0, curve.PointAt(t));
          DA.SetData(1, 0.0);
        }
        else
        {
          DA.SetData(0, curve.PointAt(t));
          DA.SetData(1, numerator / denominator);
        }
      }
    }

    public override GH_Exposure Exposure => GH_Exposure.obscure | GH_Exposure.tertiary;

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid => new Guid("{DBE9FCE4-B6B3-465f-9615-34833C4763BD}");

    /// <summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    /// </summary>
    protected override Bitmap Icon => CurveComponents.Properties.Resources.CurveTorsion_24x24;
  }
}
