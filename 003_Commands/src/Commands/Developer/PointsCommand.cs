/*
 * Collects points in a GetPoint subclass that draws each pick during later picks and snaps to it.
 * It returns them with a result that is Success once any point was picked. The command then adds
 * the list to the document in one call.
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
    /// Owns the list of picks; GetPoints loops until input other than a point arrives.
    /// </summary>
    class GetPointList : GetPoint
    {
        private readonly Point3dList m_points = new Point3dList();

        /// <summary>
        /// Each pick also becomes a snap target for the next pick.
        /// </summary>
        void AddPoint(Point3d point)
        {
            m_points.Add(point);
            AddSnapPoint(point);
        }

        public Result GetPoints(out Point3dList points)
        {
            Result rc = Rhino.Commands.Result.Failure;
            // Leaves redrawing to the command, which redraws after adding the points.
            EnableNoRedrawOnExit(true);
            SetCommandPrompt(Rhino.UI.Localization.LocalizeString("Location of point object", 147));
            while (true)
            {
                GetResult res = Get();
                if (res != GetResult.Point)
                {
                    // Before any pick, the get's own result, such as Cancel, is returned instead
                    // of Success.
                    if (rc != Rhino.Commands.Result.Success) // If no points were picked
                        rc = CommandResult(); // Return the result of the get
                    break;                    // Break the loop and return result
                }
                AddPoint(Point());
                SetCommandPrompt(Rhino.UI.Localization.LocalizeString("Location of point object. Press Enter when done", 148));
                // Allows Enter to finish after the first point.
                AcceptNothing(true);
                rc = Rhino.Commands.Result.Success;
            }
            // The caller gets the object's own list, not a copy.
            points = m_points;
            return rc;
        }

        /// <summary>
        /// Previous picks are drawn with the dynamic feedback, so they only show while the get is
        /// running.
        /// </summary>
        protected override void OnDynamicDraw(GetPointDrawEventArgs e)
        {
            foreach (Point3d point in m_points)
            {
                e.Display.DrawPoint(point);
            }
            base.OnDynamicDraw(e);
        }
    }

    [CommandStyle(Style.Hidden)]
    public class PointsCommand : Command
    {
        public override string EnglishName
        {
            get { return "TestMPoints"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            Result rc = Result.Success;
            // Disposing the get releases it right after the points are added.
            using (var gpl = new GetPointList())
            {
                rc = gpl.GetPoints(out Point3dList pts);
                if (rc == Result.Success && pts != null)
                    doc.Objects.AddPoints(pts);
            }
            doc.Views.Redraw();
            return rc;
        }
    }
}
