using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using Rhino.Geometry;
using Rhino.Display;




////////////////////////////////////////////////////////////////
//
// You'll need to select your two rails and make sure they are
// oriented correctly. To see what orientation to use, think
// of extruding your wire along the rails. For two rails that
// emanate from a common point, the rails must point in the
// same direction. This will give you a "proper" surface. If you
// want an "improper" surface, select different corners of the rails.
//
////////////////////////////////////////////////////////////////


namespace Commands.Commands
{
  public class DevLoftCommand : Command
  {
    public DevLoftCommand()
    {
      Instance = this;
    }

    /// <summary>The only instance of this command.</summary>
    public static DevLoftCommand Instance
    {
      get; private set;
    }

    /// <returns>The command name as it appears on the Rhino command line.</returns>
    public override string EnglishName
    {
      get { return LOC.COMMANDNAME("DevLoft"); }
    }
    private int m_ruling_density = -1;
    /// <summary>
    /// This is static, so the curvature display choice carries over between runs.
    /// </summary>
    private static bool curvaturedisplay = false;

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      return RunCmdLine(doc, mode != RunMode.Scripted);
    }

    /// <summary>
    /// ReplayHistory rejects records whose version differs from this value. Changing it stops
    /// surfaces made with the old value from rebuilding.
    /// </summary>
    int m_history_version = 20180907;
    public Result RunCmdLine(RhinoDoc doc, bool script_mode)
    {
      var rc = Result.Nothing;

      DevLoftVM vm = new DevLoftVM(doc.RuntimeSerialNumber);

      ObjRef railref0, railref1;
      rc = PickRails(out railref0, out railref1);
      if (rc != Result.Success)
      {
        return rc;
      }

      double crv_t0;
      double crv_t1;

      var crv0 = railref0.CurveParameter(out crv_t0);
      var crv1 = railref1.CurveParameter(out crv_t1);

      if (null == crv0 || null == crv1)
      {
        return Result.Failure;
      }

      vm.InputCurve0 = crv0;
      vm.InputCurve1 = crv1;

      // The pick position sets the rail direction. A pick past the middle of a rail's domain flips
      // that rail, so picking near the other end reverses it. This lets the user choose a "proper"
      // or "improper" surface.
      vm.Flip0 = crv_t0 > crv0.Domain.Mid ? true : false;
      vm.Flip1 = crv_t1 > crv1.Domain.Mid ? true : false;

      // Set default ruling density
      if(m_ruling_density < 2)
      {
        int rhinoDefaultRulingDensity = 3;
        // Set default ruling density
        int n = vm.Rail0.Points.Count;
        int m = vm.Rail1.Points.Count;
        // The default density comes from the rail with more control points: count / order + 3. For
        // example, 10 points at order 4 gives 10 / 4 + 3 = 5 (integer division).
        int N = n > m ? (n / vm.Rail0.Order + rhinoDefaultRulingDensity) : (m / vm.Rail1.Order + rhinoDefaultRulingDensity);
        vm.RulingDensity = N;
      }
      else
        vm.RulingDensity = m_ruling_density;

      GetResult gr = GetResult.Nothing;
      if (script_mode)
      {
        // The conduit is a shared singleton, so it is pointed at this run's vm before it is
        // enabled.
        DevRulingsConduit.Instance.vm = vm;
        DevRulingsConduit.Instance.Enabled = true;
        DevRulingsConduit.Instance.DrawCurvature = curvaturedisplay;

        vm.UntwistRulings();
        vm.ResetSurfaces();
        doc?.Views?.Redraw();
        gr = GetResult.NoResult;
        int density_option_index = -1;
        int untwist_option_index = -1;
        int addruling_option_index = -1;
        int curvature_option_index = -1;
        OptionInteger option_density = new OptionInteger(vm.RulingDensity, true, 2);
        OptionToggle option_curvaturedisplay = new OptionToggle(curvaturedisplay, LOC.COMMANDOPTIONVALUE("No"), LOC.COMMANDOPTIONVALUE("Yes"));
        // A new GetOption is built on every pass, and option_density is passed by ref so the last
        // entered value is kept.
        while (true)
        {
          GetOption gopt = new GetOption();
          gopt.AcceptNothing(true);
          gopt.SetCommandPrompt(LOC.STR("Press Enter to accept."));
          density_option_index = gopt.AddOptionInteger(LOC.COMMANDOPTIONNAME("Density"), ref option_density, LOC.STR("Ruling density"));
          untwist_option_index = gopt.AddOption(LOC.STR("Untwist"));
          addruling_option_index = gopt.AddOption(LOC.STR("AddRuling"));
          curvature_option_index = gopt.AddOptionToggle(LOC.STR("CurvatureDisplay"), ref option_curvaturedisplay);

          gr = gopt.Get();
          if (gr != GetResult.Option)
          {
            break;
          }
          if (density_option_index == gopt.Option().Index)
          {
            vm.RulingDensity = option_density.CurrentValue;
            // A density change re-untwists, so the rulings are redistributed at the new count.
            vm.UntwistRulings();
          }
          else if (untwist_option_index == gopt.Option().Index)
          {
            vm.UntwistRulings();
          }
          else if (addruling_option_index == gopt.Option().Index)
          {
            var rc2 = AddRulings(vm);
          }
          else if (curvature_option_index == gopt.Option().Index)
          {
            DevLoftCommand.curvaturedisplay = !DevLoftCommand.curvaturedisplay;
            DevRulingsConduit.Instance.DrawCurvature = DevLoftCommand.curvaturedisplay;
            doc?.Views?.Redraw();
          }
        }
        // Disable the preview once the loop ends, so it stops drawing after the command finishes.
        DevRulingsConduit.Instance.Enabled = false;
      }
      else
      {
        vm.UntwistRulings();
        vm.ResetSurfaces();
      }

      // Only an Enter press (Nothing) commits the surfaces. When the option loop is skipped, gr
      // stays Nothing, so that path always commits.
      if (gr == GetResult.Nothing)
      {
        Brep[] breps = vm.Surfaces;

        int count = breps.Count();
        // With zero breps the loop below adds nothing, and the result stays Failure.
        if(count == 0)
        {
          RhinoApp.WriteLine(LOC.STR("Surface creation failed"));
          rc = Result.Failure;
        }

        // Each brep gets its own history record holding the same rails and parameters.
        for (int i = 0; i < count; i++)
        {
          HistoryRecord hr = new HistoryRecord(this, m_history_version);
          // These keys (10, 11, 15, 16, 20, 30) must match the keys ReplayHistory reads back.
          hr.SetObjRef(10, railref0);
          hr.SetObjRef(11, railref1);
          hr.SetBool(15, vm.Flip0);
          hr.SetBool(16, vm.Flip1);
          hr.SetInt(20, vm.RulingDensity);
          List<Point2d> fr = vm.FixedRulings;
          int numr = fr.Count;
          // The list holds two values per fixed ruling: the Rail0 parameter, then the Rail1
          // parameter.
          List<double> ts = new List<double>(2*numr);
          Interval dom0 = vm.Rail0.Domain;
          Interval dom1 = vm.Rail1.Domain;
          for (int ri = 0; ri < numr; ri++)
          {
            // Fixed rulings are stored as normalized parameters so they keep their relative place
            // if a rail's domain changes. For example, t = 3 on domain [2, 6] is stored as 0.25.
            double t0 = dom0.NormalizedParameterAt(fr[ri].X);
            double t1 = dom1.NormalizedParameterAt(fr[ri].Y);
            ts.Add(t0);
            ts.Add(t1);
          }
          hr.SetDoubles(30, ts);

          doc.Objects.Add(breps[i], null, hr, false);
        }
      }
      else if (gr == GetResult.Cancel)
      {
        rc = Result.Cancel;
      }
      else rc = Result.Failure;

      doc?.Objects.UnselectAll();
      doc?.Views?.Redraw();

      if(rc == Result.Success)
      {
        // The density is kept for the next run only when the command succeeds.
        m_ruling_density = vm.RulingDensity;
      }

      return rc;
    }

    protected override bool ReplayHistory(ReplayHistoryData history)
    {
      if (m_history_version != history.HistoryVersion)
        return false;

      DevLoftVM vm = new DevLoftVM(history.Document.RuntimeSerialNumber);

      ObjRef railref0 = history.GetRhinoObjRef(10);
      ObjRef railref1 = history.GetRhinoObjRef(11);
      if (null == railref0 || null == railref1)
      {
        return false;
      }

      var crv0 = railref0.Curve();
      var crv1 = railref1.Curve();

      if(null == crv0 || null == crv1)
      {
        return false;
      }

      vm.InputCurve0 = crv0;
      vm.InputCurve1 = crv1;

      bool bflip0 = false;
      bool bflip1 = false;
      history.TryGetBool(15, out bflip0);
      history.TryGetBool(16, out bflip1);
      vm.Flip0 = bflip0;
      vm.Flip1 = bflip1;

      // If no density was stored, the value already in vm is kept.
      int density = vm.RulingDensity;
      if (history.TryGetInt(20, out density))
        vm.RulingDensity = density;

      double[] ts;
      if (history.TryGetDoubles(30, out ts))
      {
        // fixed rulings in terms of rail parameters
        Interval dom0 = vm.Rail0.Domain;
        Interval dom1 = vm.Rail1.Domain;
        double t0, t1;
        List<Point2d> result = new List<Point2d>();
        // Values are read in pairs. An odd trailing value is ignored.
        for (int i = 0; i < ts.Length - 1; i += 2)
        {
          t0 = dom0.ParameterAt(ts[i + 0]);
          t1 = dom1.ParameterAt(ts[i + 1]);
          vm.AddFixedRuling(t0, t1);
        }
      }

      vm.UntwistRulings();
      vm.ResetSurfaces();
      Brep[] breps = vm.Surfaces;

      int count = breps.Count();
      if (count == 0)
      {
        return false;
      }

      // Only the first history result is updated, even if several breps were built.
      history.Results[0].UpdateToBrep(breps[0], null);

      return true;
    }

    public static GetResult AddRulings(DevLoftVM vm)
    {
      GetResult rc = GetResult.NoResult;
      while (true)
      {
        rc = AddRuling(vm, true);
        // Keep adding rulings while the user picks points. Any other result ends the loop and is
        // returned.
        if (rc == GetResult.Point)
        {
          var rulings = vm.Surfaces;
        }
        else break;
      }
      return rc;
    }

    public static Result PickRails(out ObjRef railref0, out ObjRef railref1)
    {
      var rc = Result.Nothing;

      GetObject go = new GetObject();
      go.EnablePreSelect(true, true);
      go.GeometryFilter = ObjectType.Curve;
      go.SetCommandPrompt(LOC.STR("Select two curves"));
      // Exactly two curves are required, and they can be preselected.
      GetResult gr = go.GetMultiple(2, 2);
      if (gr == GetResult.Object && go.ObjectCount == 2)
      {
        railref0 = go.Object(0);
        railref1 = go.Object(1);
        rc = Result.Success;
      }
      else
      {
        railref0 = null;
        railref1 = null;
        rc = go.CommandResult();
      }
      go.ClearObjects();
      return rc;
    }

    // cannot use 2d point data type for callback data because points must encode their curve.
    public class GetRulingPoint : GetPoint
    {
      /// <summary>reference to owner, because callbacks cannot have custom signatures.</summary>
      public DevLoftVM m_vm;

      // rail0i is constant. it has to be in constructor.
      public int m_rail0i;
      public int m_rail1i;

      public double m_t0;
      public double m_t1 = double.NaN;
      public double m_best_t0 = double.NaN;
      public double m_best_t1 = double.NaN;

      /// <summary>
      /// Rail0 and Rail1 here are the picked rail and the other rail, not necessarily vm's Rail0
      /// and Rail1.
      /// </summary>
      public NurbsCurve Rail0 => m_rail0i == 0 ? m_vm.Rail0 : m_vm.Rail1;
      public NurbsCurve Rail1 => m_rail1i == 0 ? m_vm.Rail0 : m_vm.Rail1;
      public GetRulingPoint(int r0i, int r1i, double t0, DevLoftVM vm)
      {
        m_rail0i = r0i;
        m_rail1i = r1i;
        m_t0 = t0;
        m_vm = vm;
      }
    }


    static void Gp_DynamicDraw(object sender, GetPointDrawEventArgs e)
    {
      var gp = sender as GetRulingPoint;
      if (null != gp)
      {
        if (!double.IsNaN(gp.m_best_t1) && !double.IsNaN(gp.m_best_t1))
        {
          var p0 = gp.Rail0.PointAt(gp.m_best_t0);
          var p1 = gp.Rail1.PointAt(gp.m_best_t1);
          var clr = Color.Purple;
          e.Display.DrawLine(p0, p1, clr, 2);

          p0 = gp.Rail0.PointAt(gp.m_t0);
          p1 = gp.Rail1.PointAt(gp.m_t1);

          clr = Color.LightGray;
          e.Display.DrawLine(p0, p1, clr);
        }
      }
    }

    static void Gp_MouseMove(object sender, GetPointMouseEventArgs e)
    {
      var gp = sender as GetRulingPoint;
      if (null != gp && gp.Rail1.ClosestPoint(e.Point, out gp.m_t1))
      {
        var dom = gp.Rail1.Domain;
        var fi = gp.m_vm.FixedRulings.ToArray();
        int n = fi.Count();
        for (int i = 1; i < n; ++i)
        {
          // The Point2d indexer picks X for index 0 and Y for index 1, so m_rail1i chooses this
          // rail's parameter. The search domain is narrowed to the middle 80% between the
          // neighbouring fixed rulings. For example, neighbours at 2 and 4 give [2.2, 3.8].
          if (gp.m_t1 >= fi[i - 1][gp.m_rail1i] && gp.m_t1 <= fi[i][gp.m_rail1i])
          {
            double delta = fi[i][gp.m_rail1i] - fi[i - 1][gp.m_rail1i];
            dom.T0 = fi[i - 1][gp.m_rail1i] + 0.1 * delta;
            dom.T1 = fi[i - 1][gp.m_rail1i] + 0.9 * delta;
          }
        }

        // we have a pt on rail1 and one on rail0, can we find a good corresponding
        // point on rail0?
        var crv0 = gp.Rail0;
        var crv1 = gp.Rail1;
        // tol is passed by ref, so the call can change it.
        double tol = 1.0;
        // Rail0's parameter stays fixed at the first pick, and only the Rail1 end is searched for
        // least twist.
        gp.m_best_t0 = gp.m_t0;
        bool foundBetter = DevelopableSrf.RulingMinTwist(crv0, gp.m_t0, crv1, gp.m_t1, dom, ref gp.m_best_t1, ref tol);
      }
    }

    // can't use a reference to 2d point data type as output because points must encode their curve.
    public static GetResult AddRuling(DevLoftVM vm, bool addoptions)
    {
      int option_index_UT = -1;
      int undo_option_index = -1;
      GetResult rc = GetResult.NoResult;
      while (true)
      {
        // Segment 0 of this polycurve is Rail0 and segment 1 is Rail1. The segment index of the
        // pick tells which rail was hit. It is rebuilt each pass because the rails come from vm.
        PolyCurve rail01 = new PolyCurve();
        rail01.Append(vm.Rail0);
        rail01.AppendSegment(vm.Rail1);

        GetPoint gp = new GetPoint();
        gp.AcceptNothing(true);
        // constrain on 01, but move from dragged.
        // Look at the initial segment index to read which curve was intersected.

        gp.Constrain(rail01, false);
        gp.SetCommandPrompt(LOC.STR("Pick ruling point on one curve"));
        // Undo is offered only while rulings added in this session remain.
        int added_count = vm.AddedCount;
        if (added_count > 0)
        {
          undo_option_index = gp.AddOption(LOC.STR("Undo"));
        }
        if (addoptions)
        {
          option_index_UT = gp.AddOption(LOC.STR("Untwist"));
        }
        rc = gp.Get();
        if (rc == GetResult.Option)
        {
          if (option_index_UT == gp.Option().Index)
          {
            vm.UntwistRulings();
          }
          else if (undo_option_index == gp.Option().Index)
          {
            // Fixed rulings are always added at the end, but they are
            // not necessarily removed from the end when they are "undone."
            // The prior fixed ruling might be an inherited one at the boundary.
            // The vm.FixedRulings contain the parameter from each rail that is fixed.
            int j = vm.PopAddedRuling();
            if (j >= 0)
            {
              // Remove the value from Rulings first, because FixedRulings[j] is read here before
              // RemoveAt drops it.
              vm.Rulings.Remove(vm.FixedRulings[j]);
              vm.FixedRulings.RemoveAt(j);
              vm.ResetSurfaces();
              vm.Document?.Views?.Redraw();
            }
          }
          // Options never end the loop. Picking resumes afterwards.
          continue;
        }
        else
        {
          int seg = -1;
          if (rc != GetResult.Point) break;

          int fixed_ruling_index = -1;
          int fixed_ruling_rail = -1;

          const double testDistance = 12.0; // pixels
          List<Point2d> fixedRulings = vm.FixedRulings;
          Point2d[] rulings = fixedRulings.ToArray();

          double t = double.NaN;
          if (gp.PointOnCurve(out t) != null)
          {
            seg = rail01.SegmentIndex(t);
            double crvParam = rail01.SegmentCurveParameter(t);

            // Find out pixels per unit to convert the desired 12 pixel test distance
            double pixelsPerUnit = 1.0;
            Point3d pointWorld = gp.Point();
            if (gp.View().ActiveViewport.GetWorldToScreenScale(pointWorld, out pixelsPerUnit))
            {
              // look for a ruling end near point
              Curve curve = seg == 0 ? vm.Rail0 : vm.Rail1;
              var pointInWorld = rail01.PointAt(t);

              if (fixedRulings != null)
              {
                // The 12-pixel pick radius is converted to world units. For example, at 24 pixels
                // per unit it becomes 0.5 units.
                double dist = testDistance / pixelsPerUnit;
                int count = fixedRulings.Count();
                for (int i = 0; i < count; i++)
                {
                  // The Point2d holds the Rail0 parameter in X and the Rail1 parameter in Y.
                  double paramInWorld = seg == 0 ? rulings[i].X : rulings[i].Y;
                  if (curve.PointAt(paramInWorld).DistanceTo(pointInWorld) < dist)
                  {
                    fixed_ruling_index = i;
                    fixed_ruling_rail = seg;
                    break;
                  }
                }
              }
            }

            if (fixed_ruling_index >= 0 && fixed_ruling_rail >= 0)
            {
              // drag existing fixed rulings
              gp.ClearCommandOptions();
              gp.ClearConstraints();
              gp.Constrain(fixed_ruling_rail == 0 ? vm.Rail0 : vm.Rail1, false);
              gp.SetCommandPrompt(LOC.STR("Adjust ruling point"));
              // The base point is the ruling's end on the other rail, so the rubber line shows the
              // ruling being moved.
              Point3d basePoint = fixed_ruling_rail == 0 ? vm.Rail1.PointAt(rulings[fixed_ruling_index].Y) : vm.Rail0.PointAt(rulings[fixed_ruling_index].X);
              gp.SetBasePoint(basePoint, false);
              gp.DrawLineFromPoint(basePoint, false);
              rc = gp.Get();
              if (rc == GetResult.Cancel)
              {
                // Cancel or Enter while dragging returns to picking and does not end the command.
                continue;
              }
              else if (rc == GetResult.Nothing)
              {
                continue;
              }
              else if (rc == GetResult.Point) // if successful,
              {
                // for point on point, our custom callbacks won't work, mousemove is never called.
                if (gp.PointOnCurve(out t) != null)
                {
                  if (fixed_ruling_rail == 0)
                  {
                    vm.SetFixedRuling(fixed_ruling_index, t, rulings[fixed_ruling_index].Y);
                  }
                  else
                  {
                    vm.SetFixedRuling(fixed_ruling_index, rulings[fixed_ruling_index].X, t);
                  }
                }
              }
            }
            else
            {
              // get a point on the other curve.
              int other_rail = 1 - seg;
              // The callbacks are static, so they read their state (rails, vm, parameters) from
              // this object.
              GetRulingPoint gp_crv = new GetRulingPoint(seg, other_rail, crvParam, vm);
              gp_crv.SetCommandPrompt(LOC.STR("Pick ruling point on other curve"));
              gp_crv.Constrain(seg == 0 ? vm.Rail1 : vm.Rail0, false);
              gp_crv.DynamicDraw += Gp_DynamicDraw;
              gp_crv.MouseMove += Gp_MouseMove;

              rc = gp_crv.Get();

              // The handlers are removed right after Get so they do not stay attached.
              gp_crv.MouseMove -= Gp_MouseMove;
              gp_crv.DynamicDraw -= Gp_DynamicDraw;

              if (rc != GetResult.Point)
              {
                break;
              }

              // this is the second point for the ruling.
              if (gp_crv.PointOnCurve(out t) != null)
              {
                // we cannot dump this in vm.Rulings, because the points will change as they maintain
                // relative position, not absolute location to their own curve. After untwisting, all
                // rulings are positioned relative to whichever curve is NOT controlling their t parameter.
                // So, rulings will "move" when untwisted to remain stationary.
                double other_t = t;
                // AddFixedRuling always takes the Rail0 parameter first, whichever rail was picked
                // first.
                if (seg == 0)
                {
                  vm.AddFixedRuling(crvParam, other_t);
                }
                else
                {
                  vm.AddFixedRuling(other_t, crvParam);
                }
              }
            }
          }
        }

        // Re-untwist after each pass so the free rulings adapt to the fixed ones.
        vm.UntwistRulings();
      }
      return rc;
    }



    public class DevRulingsConduit : DisplayConduit
    {
      public DevLoftVM vm;


      private static DevRulingsConduit _instance = null;
      /// <summary>
      /// The conduit is created once, on first use, and reused across runs.
      /// </summary>
      static internal DevRulingsConduit Instance => _instance ?? (_instance = new DevRulingsConduit());

      private bool m_bDrawCurvature = false;
      public bool DrawCurvature
      {
        get => m_bDrawCurvature;
        set { m_bDrawCurvature = value; }
      }
      protected override void PreDrawObjects(DrawEventArgs e)
      {
        if (DrawCurvature)
        {
          var breps = vm.Surfaces;

          // workaround for failed untwists and the like that leave a ruling line
          // but not an actual brep. Breps shouldn't be valid if all their edges 
          // aren't closed. In extruding surfaces, extruding a curve upon itself
          // is an edge case.
          if (null == breps || breps.Count() == 0 || null == breps[0] || null == breps[0].Faces || breps.Count() == 0 || null == breps[0].Faces[0])
          {
            return;
          }

          var meshes = vm.Meshes;
          foreach (var mesh in meshes)
          {
            if(null != mesh)
            {
              e.Display.DrawMeshFalseColors(mesh);
            }
          }
        }
      }

      protected override void DrawOverlay(DrawEventArgs e)
      {
        var breps = vm.Surfaces;

        // workaround for failed untwists and the like that leave a ruling line
        // but not an actual brep. Breps shouldn't be valid if all their edges 
        // aren't closed. In extruding surfaces, extruding a curve upon itself
        // is an edge case.
        if (null != breps && 0 < breps.Count() && null != breps[0] 
          && null != breps[0].Faces && 0 < breps.Count() && null != breps[0].Faces[0])
        {
          foreach (var brep in breps)
          {
            e.Display.DrawBrepWires(brep, Color.LightGray);
          }
        }


        // Rulings are drawn from vm, X on Rail0 and Y on Rail1, even when no brep was built.
        if (null == vm?.Rulings) return;
        foreach (var r in vm.Rulings)
        {
          var p0 = vm.Rail0.PointAt(r.X);
          var p1 = vm.Rail1.PointAt(r.Y);

          e.Display.DrawLine(p0, p1, Color.DarkRed, 1);
        }

      }
    }
  }
}
