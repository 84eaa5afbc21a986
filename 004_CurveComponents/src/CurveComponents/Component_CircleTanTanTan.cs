/*
 * Searches for a circle tangent to three curves, starting from a guide point. SolveInstance
 * samples points in pseudo-random directions at growing distances from the guide. It projects each
 * point onto the three curves to get parameter guesses and passes those to Circle.TryFitCircleTTT.
 * It stops at the first valid fit. The search distance is tied to the mean curve length, and a
 * fixed seed makes the same inputs give the same result on every solve.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino;

namespace CurveComponents
{
  public class Component_CircleTanTanTan : GH_Component
  {
    public Component_CircleTanTanTan()
      : base("Circle TanTanTan", "CircleTTT", "Create a circle tangent to three curves.", "Curve", "Primitive")
    { }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("Curve A", "A", "First curve for tangency constraint", GH_ParamAccess.item);
      pManager.AddCurveParameter("Curve B", "B", "Second curve for tangency constraint", GH_ParamAccess.item);
      pManager.AddCurveParameter("Curve C", "C", "Third curve for tangency constraint", GH_ParamAccess.item);
      pManager.AddPointParameter("Point", "P", "Circle center point guide", GH_ParamAccess.item);
    }
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddCircleParameter("Circle", "C", "Resulting circle", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      //Get curve data
      Curve ca = null;
      Curve cb = null;
      Curve cc = null;
      if (!DA.GetData(0, ref ca)) return;
      if (!DA.GetData(1, ref cb)) return;
      if (!DA.GetData(2, ref cc)) return;

      // Get point data
      Point3d pt = Point3d.Unset;
      if (!DA.GetData(3, ref pt)) return;

      //Test data
      if (!pt.IsValid) return;

      // Making a set of initial guesses from origin point
      double ca_length = ca.GetLength();
      double cb_length = cb.GetLength();
      double cc_length = cc.GetLength();

      // The search radius is a quarter of the mean curve length; curves of lengths 3, 4 and 5 give
      // 0.25 × 4 = 1. If all three lengths are zero, the loop never runs and only the final error
      // is reported.
      double radiusStep = 0.25 * ((ca_length + cb_length + cc_length) / 3.0); //I'll run until I hit a quarter of a third of the perimeter
      double progress = 0;
      // Seed 1 makes the sample directions repeat identically from one solve to the next.
      Random r = new Random(1);
      Interval catInterval = new Interval(0, 2 * Math.PI);
      Interval nonCatInterval = new Interval(-0.5 * Math.PI, 0.5 * Math.PI);
      while (progress < radiusStep)
      {
        double cat = catInterval.ParameterAt(r.NextDouble());
        double nonCat = nonCatInterval.ParameterAt(r.NextDouble());
        Vector3d v = new Vector3d(Math.Cos(cat) * Math.Sin(Math.Abs(nonCat)),
                          Math.Sin(cat) * Math.Sin(Math.Abs(nonCat)),
                         Math.Sin(nonCat));
        // Scaling by progress makes the first sample the guide point itself and moves later
        // samples outward as progress grows.
        v *= progress;
        Point3d pt2 = pt + v;
        double t1;
        // Each closest-point parameter becomes the starting guess for tangency on that curve.
        if (!ca.ClosestPoint(pt2, out t1))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Cannot project to Curve A");
          return;
        }
        double t2;
        if (!cb.ClosestPoint(pt2, out t2))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Cannot project to Curve B");
          return;
        }
        double t3;
        if (!cc.ClosestPoint(pt2, out t3))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Cannot project to Curve C");
          return;
        }

        Circle cp = Circle.TryFitCircleTTT(ca, cb, cc, t1, t2, t3);
        if (cp.IsValid)
        {
          DA.SetData(0, cp);
          return;
        }
        else
        {
          // The warning is added only after the first failed attempt, while progress is still
          // zero.
          if (progress == 0.0) AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Circle could not be fit in one attempt");
        }
        // At 1% of the search radius per step, the loop makes about 100 attempts before it gives
        // up.
        progress += 0.01 * radiusStep; //We'll try to fit in 100 steps
      }
      AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No circle could be fit");
    }

    public override GH_Exposure Exposure { get { return GH_Exposure.secondary | GH_Exposure.obscure; } }

    public override Guid ComponentGuid { get { return new Guid("{DCAA922D-5491-4826-9A22-5ADEFA139F43}"); } }


    /// <summary>
    /// Returns the Bitmap image to represent the component in the user interface. This
    /// is normally a 24x24 graphic.
    /// </summary>
    protected override System.Drawing.Bitmap Icon
    {
      get { return Properties.Resources.CircleTanTanTan_24x24; }
    }

  }



}
