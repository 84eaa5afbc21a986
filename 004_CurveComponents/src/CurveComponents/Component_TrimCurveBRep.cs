/*
 * Trims a curve against one Brep, sorting its pieces into those inside the Brep and those outside
 * it. Compute warns when the Brep is not solid, cuts the curve at its intersection parameters with
 * ShatterCurve, and tests each piece with IsSegmentInBrep to pick its list. SolveInstance follows
 * the task-capable pattern: it queues one Compute task per iteration in pre-solve, then emits that
 * task's result, falling back to an inline Compute when no result is available.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace CurveComponents
{
  public class Component_TrimCurveBRep : GH_TaskCapableComponent<Component_TrimCurveBRep.SolveResults>
  {
    public Component_TrimCurveBRep()
      : base("Trim with Brep", "Trim",
          "Trim a curve with a Brep.",
          "Intersect", "Region")
    {
    }

    public class SolveResults
    {
      public List<Curve> Interior { get; set; }
      public List<Curve> Exterior { get; set; }
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("Curve", "C", "Curve to trim", GH_ParamAccess.item);
      pManager.AddBrepParameter("Brep", "B", "Brep to trim against", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Inside", "Ci", "Split curves inside the Brep", GH_ParamAccess.list);
      pManager.AddCurveParameter("Outside", "Co", "Split curves outside the Brep", GH_ParamAccess.list);
    }

    private SolveResults Compute(Curve crv, Brep brp)
    {
      // A non-solid Brep only raises a warning, and trimming still goes ahead with it.
      if (!brp.IsSolid)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Curves should only be trimmed with a closed Brep.");
      }

      // Intersect.
      double[] ts = Component_ShatterCurve.IntersectCurveBrep(crv, brp);

      // Split.
      var segs = Component_ShatterCurve.ShatterCurve(crv, ts);
      // When ShatterCurve returns no pieces, the whole curve is used as the only piece. The input
      // therefore still lands in exactly one of the two outputs, instead of both outputs being
      // empty.
      if (segs.Length == 0) segs = new Curve[] { crv };

      // Sort them.
      var inside = new List<Curve>();
      var outside = new List<Curve>();
      foreach (var seg in segs)
      {
        // Each piece goes to exactly one list, so the two outputs together hold all the pieces.
        if (Component_ShatterCurve.IsSegmentInBrep(seg, brp)) inside.Add(seg);
        else outside.Add(seg);
      }

      // Prepare results.
      return new SolveResults { Interior = inside, Exterior = outside };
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
        DA.SetDataList(0, res.Interior);
        DA.SetDataList(1, res.Exterior);
      }
    }

    public override Guid ComponentGuid => new Guid("{3EBA04BC-00E8-416d-B58F-A3DC8B3E22E2}");
    protected override Bitmap Icon => Properties.Resources.TrimCurveBRep_24x24;
  }
}
