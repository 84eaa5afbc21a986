/*
 * Lets the user pick a point while tracking which of a list of handle points lies nearest the
 * cursor on screen, and highlights that handle. Callers fill m_handles before getting the point.
 * Each mouse move projects the cursor and every handle into screen space and stores the nearest
 * handle's index in m_point_index. Dynamic drawing reads that index to draw the handle as active,
 * over a dotted polyline that joins all handles in list order.
 */
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Display;

namespace Commands.UI
{
    public class ChooseHandlePoint : Rhino.Input.Custom.GetPoint
    {
        public List<Point3d> m_handles;
        /// <summary>
        /// -1 means no handle is chosen. The index stays -1 while m_handles is empty, because the
        /// search loop never runs.
        /// </summary>
        public int m_point_index = -1;

        public ChooseHandlePoint()
        {
          m_handles = new List<Point3d>();
          this.ConstrainToTargetPlane();
        }

        void FindClosestHandle(RhinoViewport vp, Point3d p)
        {
          Transform xform = vp.GetTransform(CoordinateSystem.World, CoordinateSystem.Screen);
          // Full world points are projected and only screen X and Y are compared, so depth along
          // the view direction is ignored for both cursor and handles.
          p.Transform(xform);
          Point2d pt = new Point2d(p.X, p.Y);
          int closest_point_index = -1;
          // The huge start distance makes the first handle always win. The strict < keeps the
          // earliest index on ties, so screen distances 5, 3, 3 give index 1.
          double closest_distance = 1e300;
          for (int i = 0, count = m_handles.Count; i < count; i++)
          {
            Point3d h = m_handles[i];
            h.Transform(xform);
            Point2d a = new Point2d(h.X, h.Y);
            double d = a.DistanceTo(pt);
            if (d < closest_distance)
            {
              closest_distance = d;
              closest_point_index = i;
            }
          }
          m_point_index = closest_point_index;
        }

        protected override void OnMouseMove(GetPointMouseEventArgs e)
        {
          base.OnMouseMove(e);
          // Unset points are skipped, so an unset value is never projected and the previous choice
          // is kept.
          if (Point3d.Unset != e.Point)
            this.FindClosestHandle(e.Viewport, e.Point);
        }

        protected override void OnDynamicDraw(GetPointDrawEventArgs e)
        {
          base.OnDynamicDraw(e);
          // Passing false leaves the polyline open, so the last handle is not joined back to the
          // first.
          e.Display.DrawDottedPolyline(m_handles, Rhino.ApplicationSettings.AppearanceSettings.FeedbackColor, false);
          foreach (Point3d p in m_handles)
          {
            e.Display.DrawPoint(p, PointStyle.ControlPoint, 3, Rhino.ApplicationSettings.AppearanceSettings.FeedbackColor);
          }
          // -1 means no handle has been chosen yet, so there is nothing to highlight as active.
          if (m_point_index >= 0)
          {
            e.Display.DrawPoint(m_handles[m_point_index], PointStyle.ActivePoint, 3, Rhino.ApplicationSettings.AppearanceSettings.FeedbackColor);
          }
        }
    }
}
