/*
 * Trims a curve against a list of Breps and separates the resulting pieces into inside and outside
 * lists. Compute warns once if any Brep is not solid and gets the intersection parameters from
 * IntersectCurveBreps. When there are no intersections, it classifies the whole curve in a single
 * test instead of cutting it. Otherwise it cuts the curve with ShatterCurve and tests each piece
 * against the Brep list. SolveInstance runs Compute as tasks in pre-solve, or inline as a
 * fallback, and uses the NoIntersectionsAndInbrep flag to decide how each output is filled.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace CurveComponents
{
  public class Component_TrimCurveMultipleBReps : GH_TaskCapableComponent<Component_TrimCurveMultipleBReps.SolveResults>
  {
    public Component_TrimCurveMultipleBReps()
      : base("Trim with Breps", "Trim",
          "Trim a curve with multiple Breps.",
          "Intersect", "Region")
    {
    }

    public class SolveResults
    {
      public List<Curve> Interior { get; set; }
      public List<Curve> Exterior { get; set; }
      /// <summary>
      /// The flag has three states: true means there were no intersections and the curve is inside,
      /// false means there were no intersections and it is outside, and null means the curve was
      /// cut and both lists are filled.
      /// </summary>
      public bool? NoIntersectionsAndInbrep { get; set; }
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("Curve", "C", "Curve to trim", GH_ParamAccess.item);
      pManager.AddBrepParameter("Brep", "B", "Breps to trim against", GH_ParamAccess.list);
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Inside", "Ci", "Split curves on the inside of the trimming Breps", GH_ParamAccess.list);
      pManager.AddCurveParameter("Outside", "Co", "Split curves on the outside of the trimming Breps", GH_ParamAccess.list);
    }

    private SolveResults Compute(Curve crv, List<Brep> breps, bool usingTasks)
    {
      foreach (var brp in breps)
      {
        if (!brp.IsSolid)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Only closed breps ought to be used.");
          // Breaking after the first non-solid Brep keeps the warning to a single message per
          // call.
          break;
        }
      }

      SolveResults res = new SolveResults();
      var ts = Component_ShatterCurve.IntersectCurveBreps(crv, breps, usingTasks);

      // With no intersections, the curve is kept whole and tested once. The list for the side it
      // is not on is left null rather than empty.
      if (ts.Length == 0)
      {
        if (Component_ShatterCurve.IsSegmentInBrep(crv, breps))
        {
          res.NoIntersectionsAndInbrep = true;
          res.Interior = new List<Curve>
          {
            crv
          };
          res.Exterior = null;
        }
        else
        {
          res.NoIntersectionsAndInbrep = false;
          res.Interior = null;
          res.Exterior = new List<Curve>
          {
            crv
          };
        }
        return res;
      }
      else
      {
        res.NoIntersectionsAndInbrep = null;
      }

      var segs = Component_ShatterCurve.ShatterCurve(crv, ts);

      var inside = new List<Curve>();
      var outside = new List<Curve>();
      foreach (var seg in segs)
      {
        if (Component_ShatterCurve.IsSegmentInBrep(seg, breps)) inside.Add(seg);
        else outside.Add(seg);
      }

      res.Interior = inside;
      res.Exterior = outside;

      return res;
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      if (InPreSolve)
      {
        Curve c = null;
        var breps = new List<Brep>();
        Task<SolveResults> task = null;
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
        // The flag tells which list is null, so ToArray is only called on the list that was set.
        if (res.NoIntersectionsAndInbrep != null)
        {
          if (res.NoIntersectionsAndInbrep.Value)
          {
            DA.SetDataList(0, res.Interior.ToArray());
            DA.SetDataList(1, null);
          }
          else
          {
            DA.SetDataList(0, null);
            DA.SetDataList(1, res.Exterior.ToArray());
          }
        }
        else
        {
          // When the curve was cut, both lists are set, possibly empty, and are output as they
          // are.
          DA.SetDataList(0, res.Interior);
          DA.SetDataList(1, res.Exterior);
        }
      }
    }

    public override Guid ComponentGuid => new Guid("{916E7EBC-524C-47ce-8936-E50A09A7B43C}");
    protected override Bitmap Icon => Properties.Resources.TrimCurveMultipleBRep_24x24;
  }
}
