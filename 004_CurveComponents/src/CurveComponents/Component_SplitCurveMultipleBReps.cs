/*
 * Splits one curve at every place it meets any Brep in a list, producing the curve pieces and the
 * points where the cuts fall. Compute gets the intersection parameters from IntersectCurveBreps,
 * evaluates a point for each parameter and cuts the curve with ShatterCurve. SolveInstance either
 * starts Compute as a task during pre-solve or, when GetSolveResults yields nothing, reads the
 * inputs again and computes directly.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace CurveComponents
{
  public class Component_SplitCurveMultipleBReps : GH_TaskCapableComponent<Component_SplitCurveMultipleBReps.SolveResults>
  {
    public Component_SplitCurveMultipleBReps()
      : base("Split with Breps", "Split",
          "Split a curve with multiple Breps.",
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
      pManager.AddCurveParameter("Curve", "C", "Curve to trim", GH_ParamAccess.item);
      pManager.AddBrepParameter("Brep", "B", "Brep to trim against", GH_ParamAccess.list);

    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Curve", "C", "Split curves", GH_ParamAccess.list);
      pManager.AddPointParameter("Points", "P", "Split points", GH_ParamAccess.list);

    }

    /// <summary>
    /// usingTasks is passed straight through to IntersectCurveBreps. It is true only on the
    /// pre-solve task path and false when Compute runs inline.
    /// </summary>
    private SolveResults Compute(Curve crv, List<Brep> breps, bool usingTasks)
    {
      // Intersect.
      double[] ts = Component_ShatterCurve.IntersectCurveBreps(crv, breps, usingTasks);

      // Prepare points.
      var pts = new Point3d[ts.Length];
      for (int i = 0; i < ts.Length; i++) pts[i] = crv.PointAt(ts[i]);

      // Split.
      var segs = Component_ShatterCurve.ShatterCurve(crv, ts);

      // Prepare results.
      return new SolveResults { Points = pts, Segments = segs };
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      if (InPreSolve)
      {
        Curve c = null;
        var breps = new List<Brep>();
        Task<SolveResults> task = null;
        // The Brep list must be read successfully for a task to start. Otherwise a null task is
        // queued so that later iterations still line up with their results.
        if (DA.GetData(0, ref c) && DA.GetDataList(1, breps))
        {
          task = Task.Run(() => Compute(c, breps, true), CancelToken);
        }
        TaskList.Add(task);
        return;
      }

      if (!GetSolveResults(DA, out SolveResults res))
      {
        Curve c = null;
        var breps = new List<Brep>();
        if (!DA.GetData(0, ref c)) return;
        if (!DA.GetDataList(1, breps)) return;

        res = Compute(c, breps, false);
      }

      if (res != null)
      {
        DA.SetDataList(1, res.Points);
        DA.SetDataList(0, res.Segments);
      }
    }

    /// <summary>
    /// The GUID identifies the component in saved definitions, so it has to stay fixed.
    /// </summary>
    public override Guid ComponentGuid => new Guid("{5B742537-9BCB-4f06-9613-866DA5BF845E}");
    protected override Bitmap Icon => Properties.Resources.SplitCurveMultipleBRep_24x24;
    public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;
  }
}
