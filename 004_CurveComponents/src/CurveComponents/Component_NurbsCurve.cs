/*
 * Builds a NURBS curve from control points, optional weights and a full knot vector. The degree
 * comes from the list sizes. NurbsCurve.Create makes a curve of matching size, and its control
 * points and knots are then overwritten with the inputs. The curve, its length and its domain are
 * output, with the length forced to 0 when not computable.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

namespace CurveComponents
{
  public class Component_NurbsCurve : GH_Component
  {
    public Component_NurbsCurve()
      : base("Nurbs Curve PWK", "NurbCrv", "Construct a nurbs curve from control points, weights and knots.", "Curve", "Spline") { }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Points", "P", "Curve control points", GH_ParamAccess.list);
      pManager.AddNumberParameter("Weights", "W", "Optional control point weights", GH_ParamAccess.list);
      pManager.AddNumberParameter("Knots", "K", "Nurbs knot vector", GH_ParamAccess.list);

      // Weights may be left unconnected; an empty list is later filled with 1 for every point.
      pManager[1].Optional = true;
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Curve", "C", "Resulting nurbs curve", GH_ParamAccess.item);
      pManager.AddNumberParameter("Length", "L", "Curve length", GH_ParamAccess.item);
      pManager.AddIntervalParameter("Domain", "D", "Curve domain", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      List<Point3d> Pts = new List<Point3d>();
      if (!DA.GetDataList(0, Pts))
        return;

      List<double> Wts = new List<double>();
      // The result is ignored because the weights input is optional.
      DA.GetDataList(1, Wts);

      List<double> Kts = new List<double>();
      if (!DA.GetDataList(2, Kts))
        return;

      if (Pts.Count < 2)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Insufficient points for a nurbs curve");
        return;
      }

      // Missing weights default to 1 for every point.
      if (Wts.Count == 0)
        for (int i = 0; i < Pts.Count; i++)
          Wts.Add(1);

      if (Pts.Count != Wts.Count)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You must supply equal numbers of weights and points");
        return;
      }

      // Rhino knot vectors hold points + degree − 1 values, so degree = knots − points + 1. For
      // example, 4 points with 6 knots give degree 3. Degrees outside 1..11 are rejected.
      int deg = (Kts.Count - Pts.Count + 1);
      if (deg <= 0 || deg > 11)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "This curve does not have a valid degree");
        return;
      }

      // A non-periodic curve of this degree over these points has as many control points and knots
      // as the inputs, which the index loops below rely on.
      NurbsCurve Crv = NurbsCurve.Create(false, deg, Pts);

      if (Crv == null)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Nurbs curve is not valid");
        return;
      }

      // Each control point is replaced with the input location and its weight.
      for (int i = 0; i < Crv.Points.Count; i++)
        Crv.Points[i] = new ControlPoint(Pts[i], Wts[i]);

      for (int i = 0; i < Crv.Knots.Count; i++)
        Crv.Knots[i] = Kts[i];

      // Overwritten knots can form an unusable vector, such as a decreasing one; the validity
      // check reports that instead of outputting it.
      if (!Crv.IsValid)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Nurbs curve is not valid");
        return;
      }

      DA.SetData(0, Crv);
      double C_Length = Crv.GetLength();

      // A length that is not a valid double is output as 0, so the Length output always receives a
      // value.
      if (RhinoMath.IsValidDouble(C_Length))
        DA.SetData(1, C_Length);
      else
        DA.SetData(1, 0.0);
      
      DA.SetData(2, Crv.Domain);
    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.tertiary | GH_Exposure.obscure; }
    }

    public override Guid ComponentGuid
    {
      get
      {
        return new Guid("{1F8E1FF7-8278-4421-B39D-350E71D85D37}");
      }
    }

    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Properties.Resources.NurbsCurveEx_24x24;
      }
    }
  }
}
