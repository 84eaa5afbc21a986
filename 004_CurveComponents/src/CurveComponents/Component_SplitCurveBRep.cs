/*
 * Splits one curve at the places where it meets one Brep, and outputs the pieces along with the
 * points at those places. Compute finds the curve parameters of the intersections, evaluates a
 * point at each one, and hands the same parameters to ShatterCurve to cut the curve. SolveInstance
 * runs in two passes under the task-capable base. The pre-solve pass starts one Compute task per
 * iteration. The output pass collects that task's result or, when none is available, runs Compute
 * on the spot.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace CurveComponents
{
  public class Component_SplitCurveBRep : GH_TaskCapableComponent<Component_SplitCurveBRep.SolveResults>
  {
    public Component_SplitCurveBRep()
      : base("Split with Brep", "Split",
          "Split a curve with a Brep.",
          "Intersect", "Region")
    {
    }

    public class SolveResults
    {
      public Point3d[] Points { get; set; }
      public Curve[] Segments { get; set; }
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("Curve", "C", "Curve to split", GH_ParamAccess.item);
      pManager.AddBrepParameter("Brep", "B", "Brep to split with", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Curve", "C", "Split curves", GH_ParamAccess.list);
      pManager.AddPointParameter("Points", "P", "Split points", GH_ParamAccess.list);
    }

    /// <summary>
    /// Points and segments both come from the same parameter array, so a ts of length 2 gives
    /// exactly 2 points, with pts[i] lying at ts[i].
    /// </summary>
    private SolveResults Compute(Curve crv, Brep brp)
    {
      // Intersect.
      double[] ts = Component_ShatterCurve.IntersectCurveBrep(crv, brp);

      // Prepare points.
      var pts = new Point3d[ts.Length];
      for (int i = 0; i < ts.Length; i++) pts[i] = crv.PointAt(ts[i]);

      // Split.
      var segs = Component_ShatterCurve.ShatterCurve(crv, ts);

      // Prepare results.
      return new SolveResults { Segments = segs, Points = pts };
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      if (InPreSolve)
      {
        Curve c = null;
        Brep b = null;
        Task<SolveResults> task = null;
        if (DA.GetData(0, ref c) && DA.GetData(1, ref b))
        {
          task = Task.Run(() => Compute(c, b), CancelToken);
        }
        // A null task is still added when the inputs are missing, so each iteration keeps its own
        // slot in the task list.
        TaskList.Add(task);
        return;
      }

      if (!GetSolveResults(DA, out SolveResults res))
      {
        Curve c = null;
        Brep b = null;
        if (!DA.GetData(0, ref c)) return;
        if (!DA.GetData(1, ref b)) return;

        res = Compute(c, b);
      }

      if (res != null)
      {
        DA.SetDataList(1, res.Points);
        DA.SetDataList(0, res.Segments);
      }
    }

    public override Guid ComponentGuid => new Guid("{4BDC2EB0-24ED-4c90-A27B-A32DB069EAEF}");
    protected override Bitmap Icon => Properties.Resources.SplitCurveBRep_24x24;
    public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;
  }
}
