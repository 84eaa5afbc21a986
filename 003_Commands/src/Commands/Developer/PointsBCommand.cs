/*
 * Lets the user pick points one after another, showing them through a display conduit. When input
 * ends after at least one pick, the command adds them all to the document. The conduit keeps the
 * picks; the GetPoint only gathers input and offers each earlier pick as a snap point.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Result = Rhino.Commands.Result;
using Rhino.Collections;

namespace Commands.Commands.Developer
{
    /// <summary>
    /// Holds picked points and draws them in the overlay of every view while enabled.
    /// </summary>
    class DrawPointsConduit : DisplayConduit
    {
        Point3dList m_points;

        public Point3dList Points
        {
            get { return m_points; }
        }

        public void AddPoint(Point3d point)
        {
            // The list is created on the first add, so Points stays null until a point is picked.
            if( m_points==null )
              m_points = new Point3dList();
            if (m_points != null)
                m_points.Add(point);
        }

        /// <summary>
        /// Including the points keeps them from being clipped by the view's bounds.
        /// </summary>
        protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
        {
            if (m_points != null)
                e.IncludeBoundingBox(m_points.BoundingBox);
            base.CalculateBoundingBox(e);
        }

        protected override void DrawOverlay(DrawEventArgs e)
        {
            if (m_points != null)
            {
                for (int i = 0; i < m_points.Count; i++)
                {
                    e.Display.DrawPoint(m_points[i]);
                }
            }
        }
    }

    [CommandStyle(Style.Hidden)]
    public class PointsBCommand : Command
    {
        public override string EnglishName
        {
            get { return "TestMPointsB"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            Result rc = Result.Failure;
            // Enabled at once so each pick shows as soon as it is added.
            var conduit = new DrawPointsConduit { Enabled = true };
            var gp = new GetPoint();
            gp.SetCommandPrompt(Rhino.UI.Localization.LocalizeString("Location of point object", 161));

            while (true)
            {
                GetResult res = gp.Get();
                if (res != GetResult.Point)
                {
                    // Once a point is picked, rc is Success, so Enter or cancel afterwards still
                    // adds the points gathered so far.
                    if (rc != Result.Success) // If no points were picked
                        rc = gp.CommandResult(); // Return the result of the get
                    break;                    // Break the loop and return result
                }
                conduit.AddPoint(gp.Point());
                gp.AddSnapPoint(gp.Point());
                gp.SetCommandPrompt(Rhino.UI.Localization.LocalizeString("Location of point object. Press Enter when done", 186));
                // From the second prompt on, Enter returns Nothing and ends the loop.
                gp.AcceptNothing(true);
                rc = Result.Success;
            }

            if (rc == Result.Success && conduit.Points != null)
            {
                for (int i = 0; i < conduit.Points.Count; i++)
                {
                    doc.Objects.AddPoint(conduit.Points[i]);
                }
            }

            // The conduit must be turned off before returning or it would keep drawing.
            conduit.Enabled = false;
            doc.Views.Redraw();

            return rc;
        }
    }
}
