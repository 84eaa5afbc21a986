/*
 * Hidden Grasshopper component that interpolates a curve of a chosen degree through points,
 * optionally periodic and always with uniform knot spacing. It outputs the curve, its length and
 * its domain. SolveInstance rejects degrees outside 1..11, gathers the valid points, closes the
 * list when periodic, and picks UniformPeriodic or Uniform to match. Component_InterpCurveUpgrader
 * replaces it with Component_InterpCurve and adds a K input.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino;
using Rhino.Collections;

namespace CurveComponents
{
  public class Component_InterpCurve_OBSOLETE : GH_Component, IGH_InitCodeAware
  {
    public Component_InterpCurve_OBSOLETE()
      : base("Interpolate", "IntCrv",
      "Create an interpolated curve through a set of points.",
      "Curve", "Spline")
    { }

    void IGH_InitCodeAware.SetInitCode(string code)
    {
      // Initialization code is assigned to input 1, the Degree parameter.
      AssignInitCodeToInputParameter(1, code);
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Vertices", "V", "Interpolation points", GH_ParamAccess.list);
      pManager.AddIntegerParameter("Degree", "D", "Curve degree", GH_ParamAccess.item, 3);
      pManager.AddBooleanParameter("Periodic", "P", "Periodic curve", GH_ParamAccess.item, false);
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
      bool P = false;
      if (!DA.GetData(1, ref D)) { return; }
      if (!DA.GetData(2, ref P)) { return; }

      // Degrees outside 1..11 are an error rather than being clamped. Even values such as 4 are
      // accepted and passed on.
      if (D < 1 || D > 11)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, string.Format("Invalid curve degree ({0})", D));
        return;
      }

      List<GH_Point> ghPts = new List<GH_Point>();
      // Null or invalid points are dropped before the two-point check.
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
      if (P)
      {
        // For a periodic curve, the first point is appended when the last lies more than
        // ZeroTolerance away, turning A,B,C into A,B,C,A. A list that already ends on its start
        // gets no duplicate.
        if (pts[0].DistanceTo(pts[pts.Count - 1]) > RhinoMath.ZeroTolerance)
        {
          pts.Add(pts[0]);
        }
      }
      // Create curve
      Curve crv;
      // The periodic flag alone selects the knot style; there is no spacing choice.
      if (P)
      {
        crv = Curve.CreateInterpolatedCurve(pts, D, CurveKnotStyle.UniformPeriodic);
      }
      else
      {
        // curve not closed
        crv = Curve.CreateInterpolatedCurve(pts, D, CurveKnotStyle.Uniform);
      }
      if (null != crv)
      {
        DA.SetData(0, crv);

        double l = crv.GetLength();
        // Lengths that are not valid doubles become 0.0.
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
    /// Matches UpgradeFrom in Component_InterpCurveUpgrader.
    /// </summary>
    public override Guid ComponentGuid => new Guid("{F5EA9D41-F062-487e-8DBF-7666CA53FBCD}");

    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Properties.Resources.InterpCrv_24x24;
      }
    }
  }
}
