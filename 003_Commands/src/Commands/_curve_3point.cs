/*
 * Picks points for a polyline or degree-2 curve, preview included, in the shape of a dimension
 * style's leader. GetNC.GetCurve runs the pick loop and makes a new GetCurvePoint on each pass
 * from the points collected so far. GetCurvePoint builds a NURBS curve whose last control point
 * follows the mouse, works out an arrowhead transform at the curve start and draws both during
 * dynamic draw. Undo removes a point, the Style option switches the current dimension style, and
 * Enter with at least two points ends with success and returns the construction plane of the first
 * pick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

namespace Commands.Commands
{  
  #region GetNC
  /// <summary>
  /// Preview getter: m_nc holds the picked points plus one trailing control point that follows the
  /// cursor, and m_arrow_xform places the leader arrowhead at the curve start.
  /// </summary>
  class GetCurvePoint : GetPoint
  {
    private RhinoDoc doc { get; set; }
    private NurbsCurve m_nc;

    private Transform m_arrow_xform;
    private readonly Arrowhead m_arrowhead;

    private readonly DimensionStyle m_dimstyle;
    public GetCurvePoint(RhinoDoc Doc, DimensionStyle dimstyle, int degree, ref List<Point3d> pts) : base()
    {
      var type = dimstyle.LeaderArrowType;
      var id = dimstyle.LeaderArrowBlockId;

      doc = Doc;
      m_dimstyle = dimstyle;

      // Any degree other than 2 becomes 1, and a single point always gives a line. With no points,
      // or two degree-2 points short, no curve is built and nothing is previewed.
      if (degree != 2)
        degree = 1;
      if (pts.Count == 1)
        degree = 1;

      if (pts.Count >= degree)
      {
        // One extra control point is a copy of the last picked point and is later moved to the
        // cursor. For example, three points at degree 2 give a curve with four control points.
        m_nc = new NurbsCurve(degree, pts.Count + 1);
        for (var i = 0; i < pts.Count; i++)
          m_nc.Points.SetPoint(i, pts[i]);
        m_nc.Points.SetPoint(pts.Count, pts.Last());
        m_nc.Knots.CreateUniformKnots(1.0);
      }

      m_arrowhead = new Arrowhead(type, id);
    }

    private void UpdateCurve(Point3d point)
    {
      if (m_nc != null)
      {
        var lastloc = m_nc.Points.Count;
        if (1 < lastloc)
        {
          // The cursor point is taken only when it lies more than 0.01 from the previous control
          // point, so two control points never coincide.
          if (0.01 < point.DistanceTo(m_nc.Points[lastloc - 2].Location))
          {
            m_nc.Points[lastloc - 1] = (ControlPoint)point;
            m_nc.Knots.CreateUniformKnots(1.0);
          }
        }
      }
    }

    protected override void OnMouseMove(GetPointMouseEventArgs e)
    {
      // UpdateCurve is here to make sure that the curve is updated properly
      UpdateCurve(e.Point);

      Rhino.Display.RhinoViewport viewport = e.Viewport;
      if (m_nc != null)
      {
        if (2 <= m_nc.Points.Count())
        {

          Plane plane;
          if (GetPlanarConstraint(ref viewport, out plane))
          {
            var tangent2Curve = m_nc.TangentAtStart;
            if (0.9 < tangent2Curve.Length)
            {
              var Origin = m_nc.PointAtStart;
              Origin = plane.ClosestPoint(Origin);
              var pt_on_plane = Origin + tangent2Curve;
              plane.Origin = Origin;

              double u, v;
              plane.ClosestParameter(pt_on_plane, out u, out v);
              m_arrow_xform = Transform.PlaneToPlane(Plane.WorldXY, plane);

              // u and v are the unit start tangent's coordinates in a plane whose origin is the
              // projected start point. The rotation uses -v as sine and -u as cosine, which turns
              // the arrow toward the reverse of the tangent. With no planar constraint or a
              // near-zero tangent, the previous transform is kept.
              m_arrow_xform *= Transform.Rotation(-v, -u, Plane.WorldXY.ZAxis, Plane.WorldXY.Origin);
            }
          }
        }

      }

      base.OnMouseMove(e);
    }

    protected void DrawNurbsCurveControlPolygon(DisplayPipeline dp, ref NurbsCurve nc)
    {
      var color = doc.Layers.CurrentLayer.Color;
      dp.DrawCurve(m_nc, color);

      // The dotted control polygon and the control points are drawn only for degree 2; a polyline
      // shows just the curve.
      if (1 < nc.Degree)
      {
        for (var i = 1; i < nc.Points.Count; i++)
          dp.DrawDottedLine(nc.Points[i - 1].Location, nc.Points[i].Location, color);

        for (var i = 0; i < nc.Points.Count; i++)
          dp.DrawPoint(nc.Points[i].Location, PointStyle.ControlPoint, 3, color);
      }
    }

    protected override void OnDynamicDraw(GetPointDrawEventArgs e)
    {
      if (m_nc != null)
      {
        DrawNurbsCurveControlPolygon(e.Display, ref m_nc);
        if (1 < m_nc.Points.Count)
        {
          var color = doc.Layers.CurrentLayer.Color;
          var dimscale = AnnotationBase.GetDimensionScale(e.RhinoDoc, m_dimstyle, e.Viewport);
          dimscale *= m_dimstyle.LeaderArrowLength;
          // The scale is applied before m_arrow_xform, so the arrow is sized at the world origin
          // and then moved and rotated onto the curve start.
          var xform = m_arrow_xform * Transform.Scale(Plane.WorldXY.Origin, dimscale);
          e.Display.DrawAnnotationArrowhead(m_arrowhead, xform, color);
        }
      }

      base.OnDynamicDraw(e);
    }
  }

  class GetNC
  {
    private ViewportType m_viewporttype;
    public Result GetCurve(ref Plane plane, ref List<Point3d> pts, ref ObjRef first_point_ref, RhinoDoc doc, RunMode mode)
    {
      var rc = Rhino.Commands.Result.Nothing;

      GetResult gp_res = GetResult.NoResult;
      var cplane = new Plane(Plane.Unset);
      var leader_curve_type = doc.DimStyles.Current.LeaderCurveType;

      // Each pass rebuilds the getter from pts, so added or undone points show up at once; Enter
      // or Escape ends the loop.
      while((gp_res != Rhino.Input.GetResult.Cancel) && (gp_res != Rhino.Input.GetResult.Nothing))
      {
        Guid arrow_block_id = Guid.Empty;
        if   (DimensionStyle.ArrowType.UserBlock==doc.DimStyles.Current.LeaderArrowType)
           arrow_block_id = doc.DimStyles.Current.LeaderArrowBlockId;

        var gp = new GetCurvePoint(doc, doc.DimStyles.Current, (DimensionStyle.LeaderCurveStyle.Polyline == leader_curve_type) ? 1 : 2, ref pts);
        gp.DynamicDrawColor = doc.Layers.CurrentLayer.Color;
        var color = gp.DynamicDrawColor;
        
        if (pts.Count == 0)
        {
          gp.SetCommandPrompt(Localization.LocalizeString("First curve point",533));
          // The first point can't be undone or skipped, and later picks allow both.
          gp.AcceptUndo(false);
          gp.AcceptNothing(false);
        }
        else
        {
          if (1 == pts.Count)
            gp.SetCommandPrompt(Localization.LocalizeString("Next curve point",534));
          else
            gp.SetCommandPrompt(Localization.LocalizeString("Next curve point. Press Enter when done",535));

          // The construction plane is set only by the first picked point, so later points stay in
          // that plane.
          if (Plane.Unset != cplane)
            gp.Constrain(cplane, false);
          gp.SetBasePoint(pts[pts.Count - 1], false);
          gp.AcceptUndo(true);
          gp.AcceptNothing(true);
        }

        int option_index;
        if  (mode == RunMode.Interactive) 
        {
          option_index = gp.AddOption(Localization.LocalizeString("Style",611), doc.DimStyles.Current.Name);
        }
        else
        {
          var opt_values = doc.DimStyles.Select(ds => ds.Name);
          // Scripted runs take the style from a list option indexed by dimension-style order, and
          // interactive runs open a selector dialog instead.
          option_index = gp.AddOptionList(Localization.LocalizeString("Style", 612), opt_values, doc.DimStyles.Current.Index);
        }
        gp_res = gp.Get();
        if (GetResult.Option == gp_res)
        {
          if (option_index == gp.OptionIndex())
          {
            string selected_name = null;
            if  (mode == RunMode.Interactive) 
            {
              var dlg = new UI.DimstyleSelectorDialog(doc.DimStyles.Select(ds => ds.Name), doc.DimStyles.Current.Name);
              if (dlg.ShowModal(RhinoEtoApp.MainWindow))
                selected_name = dlg.SelectedDimstyleName;
            }
            else
            {
              selected_name = doc.DimStyles.Select((ds, i) => new { name = ds.Name, idx = i }).Single(o => o.idx == gp.Option().CurrentListOptionIndex).name;
            }

            if (selected_name != null)
            {
              var ds = doc.DimStyles.FindName(selected_name);
              if (null != ds)
                doc.DimStyles.SetCurrent(ds.Index, false);
            }
          }
        }
        else if (GetResult.Point == gp_res)
        {
          if(0==pts.Count)
            first_point_ref = gp.PointOnObject();
          var pt = gp.Point();          
          pts.Add(pt);

          if (Plane.Unset == cplane)
          {
            var view = gp.View();
            if (null!=view)
            {
              cplane = new Plane(view.ActiveViewport.ConstructionPlane());
              cplane.Origin = pts[0];
            }
          }
        }
        else if (GetResult.Undo == gp_res)
        {
          if (0<pts.Count())
            pts.RemoveAt(pts.Count()-1);
        }
        else if (gp_res == GetResult.Nothing)
        {
          // Enter with fewer than two points ends the loop with Failure, because Nothing also
          // stops the loop.
          if (1<pts.Count())
          {
            rc = Rhino.Commands.Result.Success;
            m_viewporttype = gp.View().ActiveViewport.ViewportType;
          }
          else
          {
            rc = Rhino.Commands.Result.Failure;
          }
        }
        else if (gp_res == GetResult.Cancel)
        {
          rc = Rhino.Commands.Result.Cancel;
        }
      }

      // The caller's plane changes only on success and only if a view gave a construction plane.
      if (rc == Rhino.Commands.Result.Success && Plane.Unset != cplane)
        plane = cplane;

      return rc;
    }
    public ViewportType ViewportType { get { return m_viewporttype; } }
  }
  #endregion
}
