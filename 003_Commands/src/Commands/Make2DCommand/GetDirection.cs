/*
 * Extends GetPoint so that, while the user picks, an arrow is drawn live from a start point to the
 * cursor. DrawArrowFromPoint must be called before Get; it stores the start point, an optional
 * reference point and the distance flag, which OnMouseMove and OnDynamicDraw read on each cursor
 * move. When a valid reference point was given, the reference arrow and two 30-degree wedges
 * around it are drawn as well.
 */
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.UI;

namespace Commands.Commands.Make2DCommand
{
    public class GetDirection : GetPoint
    {
        private Point3d m_draw_arrow_point = Point3d.Unset;
        private Point3d m_dir_point = Point3d.Unset;
        /// <summary>
        /// The default Line has zero length and so is invalid; it stays that way unless a valid
        /// reference point is given, and the reference arrow and wedges are then skipped.
        /// </summary>
        private Line m_dir_line;
        private bool m_draw_arrow;
        private bool m_show_distance;

        public void DrawArrowFromPoint(Point3d startPoint, Point3d dirPt, bool showDistanceInStatusBar)
        {
            m_draw_arrow = true;
            m_show_distance = showDistanceInStatusBar;
            m_draw_arrow_point = startPoint;
            m_dir_point = dirPt;
            if (startPoint.IsValid)
            {
                // Setting the base point and adding a snap point lets the cursor snap back onto
                // the start point.
                SetBasePoint(startPoint, showDistanceInStatusBar);
                AddSnapPoint(startPoint);
                if (m_dir_point.IsValid)
                    m_dir_line = new Line(m_draw_arrow_point, dirPt);
            }
        }

        public void EnableDrawArrowFromPoint(bool enable)
        {
            m_draw_arrow = enable;
        }

        protected override void OnMouseMove(GetPointMouseEventArgs e)
        {
            // The status-bar distance is shown only when that was asked for in DrawArrowFromPoint.
            if (m_draw_arrow && m_show_distance && m_draw_arrow_point.IsValid)
                StatusBar.SetDistancePane(m_draw_arrow_point.DistanceTo(e.Point));
            base.OnMouseMove(e);
        }

        protected override void OnDynamicDraw(GetPointDrawEventArgs e)
        {
            if (m_draw_arrow && m_draw_arrow_point.IsValid)
            {
                var line = new Line(m_draw_arrow_point, e.CurrentPoint);
                e.Display.DrawPoint(m_draw_arrow_point, DynamicDrawColor);
                if (line.IsValid)
                {
                    e.Display.DrawLine(line, DynamicDrawColor);
                    e.Display.DrawArrow(line, DynamicDrawColor);

                    if (m_dir_line.IsValid)
                    {
                        e.Display.DrawLine(m_dir_line, DynamicDrawColor);
                        e.Display.DrawArrow(m_dir_line, DynamicDrawColor);

                        Vector3d d1 = m_dir_line.To - m_dir_line.From;
                        d1.Unitize();

                        Vector3d d2 = line.To - line.From;
                        d2.Unitize();

                        // n is perpendicular to both arrows, so the wedge plane holds the
                        // reference arrow and is at right angles to the plane of the two arrows.
                        Vector3d n = Vector3d.CrossProduct(d2, d1);
                        n.Unitize();
                        if (n.IsValid)
                        {
                            var plane = new Plane(m_draw_arrow_point, d1, n);
                            // When the arrows are parallel, n is zero and cannot be unitized, so
                            // the plane is invalid and the wedges are skipped.
                            if (plane.IsValid)
                            {
                                // The radius is a third of the reference length, so a reference 9
                                // units long gives arcs of radius 3, swept +30 and -30 degrees
                                // from the reference.
                                var tangent_arc = new Arc(plane, m_draw_arrow_point, m_dir_line.Length / 3.0, RhinoMath.ToRadians(30.0));
                                e.Display.DrawArc(tangent_arc, DynamicDrawColor);
                                e.Display.DrawLine(tangent_arc.EndPoint, m_draw_arrow_point, DynamicDrawColor);

                                var tangent_arc2 = new Arc(plane, m_draw_arrow_point, m_dir_line.Length / 3.0, RhinoMath.ToRadians(-30.0));
                                e.Display.DrawArc(tangent_arc2, DynamicDrawColor);
                                e.Display.DrawLine(tangent_arc2.EndPoint, m_draw_arrow_point, DynamicDrawColor);
                            }
                        }
                    }
                }
            }
            base.OnDynamicDraw(e);
        }
    }
}
