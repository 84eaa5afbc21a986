/*
 * Computes a NURBS knot vector of N + P − 1 values for N control points at degree P. The degree is
 * clamped into 1..min(11, N − 1) with a warning for each adjustment. Periodic output counts 0, 1,
 * 2, … uniformly. Non-periodic output repeats the first and last values P times, so the curve ends
 * are clamped.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace CurveComponents
{
  public class Component_NurbsKnotVector : GH_Component
  {
    public Component_NurbsKnotVector()
      : base("Knot Vector", "Knots", "Construct a nurbs curve knot vector.", "Curve", "Spline") { }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddIntegerParameter("Count", "N", "Control point count.", GH_ParamAccess.item);
      // Degree defaults to 3.
      pManager.AddIntegerParameter("Degree", "D", "Curve Degree.", GH_ParamAccess.item, 3);
      pManager.AddBooleanParameter("Periodic", "P", "Curve periodicity", GH_ParamAccess.item, false);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddNumberParameter("Knots", "K", "Nurbs Knot Vector.", GH_ParamAccess.list);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      int N = 0, P = 0;
      bool Per = false;

      if (!DA.GetData(0, ref N))
        return;
      if (!DA.GetData(1, ref P))
        return;
      if (!DA.GetData(2, ref Per))
        return;

      if (N < 2)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Cannot compute knot vector for less than 2 points.");
        return;
      }

      if (P <= 0)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Degrees cannot be lower than 1.");
        P = 1;
      }
      if (P > 11)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Degrees cannot be higher than 11.");
        P = 11;
      }
      // A degree cannot exceed N − 1. For example, 3 points at degree 5 become degree 2.
      if (P > N - 1)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Degrees cannot be higher than [PointCount - 1].");
        P = N - 1;
      }


      // Rhino's knot count rule: control points + degree − 1.
      double[] knots = new double[P + N - 1];

      if (Per)
      {
        for (int i = 0; i < knots.Length; i++)
          knots[i] = i;
      }
      else
      {
        // uix rises only between the clamped ends. For example, N = 5 and P = 3 give
        // 0,0,0,1,2,2,2.
        int uix = 0;
        for (int i = 0; i < knots.Length; i++)
        {
          knots[i] = uix;
          if (i > P - 2 && i < knots.Length - P)
            uix++;
        }
      }

      DA.SetDataList(0, knots);
    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.tertiary | GH_Exposure.obscure; }
    }

    public override Guid ComponentGuid
    {
      get
      {
        return new Guid("{846470BD-4918-4d00-9388-7E022B2CBA73}");
      }
    }

    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Properties.Resources.KnotVector_24x24;
      }
    }
  }
}
