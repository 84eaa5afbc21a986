/*
 * Reshapes the end of one open curve so it meets a chosen point on a second curve with a selected
 * continuity. Two curves are picked first, and the view model is initialised from them. A modeless
 * panel then edits the match options while a point getter lets the user drag the match point,
 * tangent handle or curvature handle. Each option change or drag recomputes the match through
 * UpdateMatch and MatchCurves. A display overlay draws the result. The Closed handler of the panel
 * sets DialogResult and posts an input event, which ends the loop. On success, the first curve is
 * replaced; when averaging, the second curve is also replaced or added.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.UI;
using Commands.ViewModels;
using Commands.UI;
using Rhino.Display;
using Eto.Forms;
using Rhino.Input;

namespace Commands.Commands
{
    [System.Runtime.InteropServices.Guid("511EEFF1-CBA3-48D6-8262-9E7BD93AAA79"), Rhino.Commands.CommandStyle(Style.Hidden)]
    public class MatchCrvCommand : Rhino.Commands.Command
    {
        /// <summary>
        /// Created lazily by VM on first use and kept for the life of this command object.
        /// </summary>
        MatchCurveViewModel m_view_model;
        ChooseHandleGetPoint m_choose_handle_getpoint;

        public override string EnglishName
        {
            get { return "MatchCrv"; }
        }

        MatchCurveViewModel VM
        {
            get
            {
                if (null == m_view_model)
                    m_view_model = new MatchCurveViewModel();

                return m_view_model;
            }
        }


        ObjRef CurveRef0 { get; set; }
        ObjRef CurveRef1 { get; set; }

        /// <summary>
        /// The numeric value of the continuity enum is used as the number of leading control points
        /// that serve as handles.
        /// </summary>
        int HandleCount(Rhino.Geometry.NurbsCurve.NurbsCurveEndConditionType continuity)
        {
            return (int)continuity;
        }

        /// <summary>
        /// Turned off while the handle-choosing getter runs and back on once it returns; the
        /// overlay draws handle markers only while it is true.
        /// </summary>
        bool OverlayDrawHandles { get; set; }

        ChooseHandleGetPoint ChooseHandle
        {
            get
            {
                if (null == m_choose_handle_getpoint)
                    m_choose_handle_getpoint = new ChooseHandleGetPoint();
                return m_choose_handle_getpoint;
            }
        }

        /// <summary>
        /// "Match Curve" command main event handler.
        /// </summary>
        /// <param name="doc">The Rhino model in which to perform "MatchCrv"</param>
        /// <param name="mode">The manner in which to run the script. Interactive is user-driven. Scripted runs on its own.</param>
        /// <returns>Command result code.</returns>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // If either pick fails, the views are redrawn and that result is returned without
            // touching the view model.
            Result rc = SelectInput(doc, out ObjRef r, out ObjRef r2);
            if (rc != Result.Success)
            {
                doc.Views.Redraw();
                return rc;
            }
            CurveRef0 = r;
            CurveRef1 = r2;

            VM.Init(doc, CurveRef0, CurveRef1);
            rc = (RunMode.Scripted == mode) ?
                RunScripted(doc) : RunInteractive(doc);

            // Both picked objects are deselected whatever the outcome, since the first one was
            // highlighted during selection.
            doc.Objects.Select(CurveRef0, false);
            doc.Objects.Select(CurveRef1, false);

            if (rc == Result.Success)
            {
                if (null != VM.HandleCurve)
                {
                    // The curve is flipped according to the Rev0 flag of the view model before it
                    // replaces the first object.
                    if (VM.Rev0)
                        VM.HandleCurve.Reverse();
                    doc.Objects.Replace(CurveRef0, VM.HandleCurve);
                }
                if (VM.Average && null != VM.TargetCurve)
                {
                    if (VM.Rev1)    // we are reversed relative to matchdlg viewmodel
                        VM.TargetCurve.Reverse();
                    // When the second object cannot be replaced, the averaged curve is added as a
                    // new object instead.
                    if (!doc.Objects.Replace(CurveRef1, VM.TargetCurve))
                        doc.Objects.AddCurve(VM.TargetCurve);
                }
            }

            doc.Views.Redraw();

            return rc;
        }

        /// <summary>
        /// Run without any interaction with the Rhino user interface.
        /// No RhinoCommon.UI or Eto references.
        /// </summary>
        Result RunScripted(RhinoDoc doc)
        {
            return Result.Success;
        }

        /// <summary>
        /// Interactively run the edit using the Rhino user interface.
        /// </summary>
        Result RunInteractive(RhinoDoc doc)
        {
            Result rc = Result.Success;

            // The first match is computed with the handle distances reset, so the panel and
            // overlay have curves before the loop starts.
            UpdateMatch(true);

            // DialogResult is cleared so that a value left from an earlier run cannot end the loop
            // at once.
            DialogResult = Result.Nothing;
            MatchCurvePanel dlg = new MatchCurvePanel(doc?.RuntimeSerialNumber ?? 0)
            {
                DataContext = VM,
                Owner = RhinoEtoApp.MainWindow,
                Title = Localization.LocalizeString("Match", 117)
            };

            dlg.Show();
            // The Closed handler sets DialogResult and posts an Enter or Cancel event, which makes
            // the waiting getter return.
            dlg.Closed += Dlg_Closed;

            ChooseHandle.SetCommandPrompt("Choose point to edit");
            ChooseHandle.AcceptNothing(true);

            // The overlay and the view-model change handler are attached only for the duration of
            // the loop and removed after it.
            DisplayPipeline.DrawOverlay += DisplayPipeline_DrawOverlay;
            VM.PropertyChanged += model_PropertyChanged;

            // Each pass first checks whether the panel has closed, then refreshes the handles and
            // waits for a pick.
            while (rc == Result.Success)
            {
                if (DialogResult != Result.Nothing)
                {
                    rc = DialogResult;
                    break;
                }

                // Handles are taken from the current matched curve, and their number follows the
                // chosen continuity.
                ChooseHandle.SetHandleCurve(VM.HandleCurve, HandleCount(VM.Continuity), 0);
                OverlayDrawHandles = false;
                GetResult res = ChooseHandle.Get();
                OverlayDrawHandles = true;

                if (GetResult.Point == res)
                {
                    int curve_index = ChooseHandle.CurveKey;
                    int handle_index = ChooseHandle.HandleIndex;

                    RhinoApp.WriteLine("Curve " + curve_index + ", index " + handle_index);

                    // Handle 0 moves the match point along the target, handle 1 drags the tangent
                    // handle, and handle 2 drags the curvature handle; any other index only
                    // refreshes the curve.
                    if (0 == handle_index)
                        DragMatchPoint(VM.TargetCurve);

                    if (1 == handle_index)
                        DragMatchTangent(VM.HandleCurve, VM.TargetCurve);

                    if (2 == handle_index)
                        DragMatchCurvature(VM.HandleCurve, VM.TargetCurve, handle_index);

                    ChooseHandle.SetCurve(0, VM.HandleCurve);

                    continue;
                }
                else if (GetResult.Nothing == res)
                    break;
                else
                    rc = ChooseHandle.CommandResult();
            }

            DisplayPipeline.DrawOverlay -= DisplayPipeline_DrawOverlay;
            VM.PropertyChanged -= model_PropertyChanged;
            dlg.Close();

            return rc;
        }

        /// <summary>
        /// Draw the NURBS curve control polygon in "dotted" dots.
        /// </summary>
        protected void DrawNurbsCurveControlPolygon(DisplayPipeline display, NurbsCurve nurbs, System.Drawing.Color color)
        {
            // Degree-1 curves draw nothing. Otherwise, consecutive control points are joined with
            // dotted lines, and each control point is marked with a round point of size 2.
            if (nurbs.Degree > 1)
            {
                for (int ix = 1; ix < nurbs.Points.Count; ix++)
                {
                    display.DrawDottedLine(nurbs.Points[ix - 1].Location, nurbs.Points[ix].Location, color);
                }
                for (int ix = 0; ix < nurbs.Points.Count; ix++)
                {
                    display.DrawPoint(nurbs.Points[ix].Location,
                      Rhino.Display.PointStyle.RoundActivePoint, 2, color);
                }
            }
        }

        /// <summary>
        /// DisplayPipeline_DrawOverlay is the main display event handler.
        /// </summary>
        private void DisplayPipeline_DrawOverlay(object sender, DrawEventArgs e)
        {
            DisplayPipeline pipe = e.Display;

            // Markers are drawn at the first HandleCount control points of the handle curve; -1 is
            // passed as the highlighted index.
            if(OverlayDrawHandles)
            {
                int count = HandleCount(VM.Continuity);
                Point3d[] handles = new Point3d[count];
                for (int i = 0; i < count; i++)
                    handles[i] = VM.HandleCurve.Points[i].Location;
                CurveHandles.DrawCurveHandles(e.Display, handles, -1, ApplicationSettings.AppearanceSettings.FeedbackColor);
            }

            if (null != VM.HandleCurve)
                pipe.DrawCurve(VM.HandleCurve, ApplicationSettings.AppearanceSettings.FeedbackColor);

            if (VM.ShowPolygon)
                DrawNurbsCurveControlPolygon(pipe, VM.HandleCurve, System.Drawing.Color.MediumOrchid);

            // When there is no matched curve, the input curve supplies the curvature graph, scaled
            // by the view model's graph scale.
            if (VM.ShowCurvature)
                pipe.DrawCurvatureGraph(VM.HandleCurve ?? VM.InCurve0, ApplicationSettings.AppearanceSettings.TrackingColor, VM.CrvGraphScale);

            if (null != VM.TargetCurve)
                pipe.DrawCurve(VM.TargetCurve, ApplicationSettings.AppearanceSettings.FeedbackColor);

            if (VM.ShowPolygon)
                DrawNurbsCurveControlPolygon(pipe, VM.TargetCurve ?? VM.InCurve1, ApplicationSettings.AppearanceSettings.FeedbackColor);

            if (VM.ShowCurvature)
                pipe.DrawCurvatureGraph(VM.TargetCurve ?? VM.InCurve1, ApplicationSettings.AppearanceSettings.TrackingColor, VM.CrvGraphScale);

        }

        /// <summary>
        /// Distance 1 is set to the length of the first control leg. Distance 2 is the second leg
        /// projected onto the unit direction of the first leg. For example, with points (0,0,0),
        /// (2,0,0) and (5,1,0), the results are 2 and 3. If the first two points coincide, Unitize
        /// fails and both distances are set to 1.
        /// </summary>
        void ResetHandleDistances()
        {
            Vector3d dv0 = VM.InCurve0.Points[1].Location - VM.InCurve0.Points[0].Location;
            double len0 = dv0.Length;
            if (dv0.Unitize())
            {
                VM.SetPointDistance(1, len0);
                VM.SetPointDistance(2, dv0 * (VM.InCurve0.Points[2].Location - VM.InCurve0.Points[1].Location));
            }
            else
            {
                VM.SetPointDistance(1, 1);
                VM.SetPointDistance(2, 1);
            }
        }

        /// <summary>
        /// model_PropertyChanged is our model (VM) control event handler.
        /// </summary>
        void model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            bool reset = false;
            bool redraw = false;

            // These properties change the matched geometry, so the match is recomputed while the
            // current handle distances are kept.
            if ("InCurve0" == e.PropertyName ||
                "InCurve1" == e.PropertyName ||
                "NormalizedTargetParam" == e.PropertyName ||
                "Preserve" == e.PropertyName ||
                "Average" == e.PropertyName ||
                "PerpToEdge" == e.PropertyName
                )
            {
                redraw = true;
            }

            // A change of continuity alters the number of handles, so the distances are reset
            // rather than adjusted.
            if ("Continuity" == e.PropertyName)
            {
                reset = true;
                redraw = true;
            }

            if (redraw)
            {
                UpdateMatch(reset);
                ChooseHandle.SetHandleCurve(VM.HandleCurve, HandleCount(VM.Continuity), 0);
            }

            // The views are redrawn for every property change, including display-only ones such as
            // polygon or curvature visibility.
            VM.Document.Views.Redraw();

        }

        /// <summary>
        /// A reset recomputes the handle distances from the new curve, while a non-reset adjusts
        /// the existing ones. If MatchCurves produces nothing, the input curves are shown
        /// unchanged; without averaging, the target is always the second input curve.
        /// </summary>
        void UpdateMatch(Boolean reset)
        {
            NurbsCurve curveOut0, curveOut1;
            MatchCurves(VM.InCurve0, VM.InCurve1, VM.NormalizedTargetParam, VM.Continuity, VM.Preserve, VM.Average, out curveOut0, out curveOut1);
            if (null != curveOut0)
            {
                if (reset)
                    VM.ResetPointDistances(curveOut0);
                else
                    VM.AdjustPointDistances(curveOut0);
            }
            VM.HandleCurve = curveOut0 ?? VM.InCurve0;
            VM.TargetCurve = curveOut1 ?? VM.InCurve1;
        }

        /// <summary>
        /// Evaluate point, tangent and curvature at a normalized curve parameter.
        /// </summary>
        bool GetEndConditions(NurbsCurve curve, double normalized_t, ref Point3d p, ref Vector3d t, ref Vector3d k)
        {
            if (null != curve)
            {
                // The 0 to 1 value is mapped into the domain of the curve; for example, 0.25 on
                // the domain [2,6] gives 3. A null curve returns false and leaves the references
                // untouched.
                double param = curve.Domain.ParameterAt(normalized_t);
                p = curve.PointAt(param);
                t = curve.TangentAt(param);
                k = curve.CurvatureAt(param);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The control points needed are counted as continuity plus preserve. If they exceed the
        /// current count, the degree is raised to one less than that need. For example, enum values
        /// 3 and 2 on a 4-point curve ask for degree 4.
        /// </summary>
        void AddControl(ref NurbsCurve curve, NurbsCurve.NurbsCurveEndConditionType continuity, NurbsCurve.NurbsCurveEndConditionType preserve)
        {
            int newPoints = (int)continuity;
            int oldPoints = (int)preserve;

            int neededPoints = newPoints + oldPoints;
            if (neededPoints > curve.Points.Count)
                curve.IncreaseDegree(neededPoints - 1);
        }

        void MatchCurves(NurbsCurve curve0, NurbsCurve curve1, Double normalized_target_param, NurbsCurve.NurbsCurveEndConditionType continuity, NurbsCurve.NurbsCurveEndConditionType preserve, Boolean average, out NurbsCurve curveOut0, out NurbsCurve curveOut1)
        {
            // Both reverse flags are false here, so the start of curve0 is the end that gets
            // matched.
            MatchCurves(curve0, false, curve1, false, normalized_target_param, continuity, preserve, average, out curveOut0, out curveOut1);
        }

        /// <summary>
        /// Evaluates the end of curve0 selected by rev0 and the target point on curve1. In average
        /// mode, both curves are moved to the midpoint and to the averaged tangent and curvature.
        /// Otherwise, only curve0 is moved onto the target's values, and curveOut1 stays null. Both
        /// outputs stay null if either evaluation fails.
        /// </summary>
        void MatchCurves(NurbsCurve curve0, bool rev0, NurbsCurve curve1, bool rev1, Double normalized_target_param, NurbsCurve.NurbsCurveEndConditionType continuity, NurbsCurve.NurbsCurveEndConditionType preserve, Boolean average, out NurbsCurve curveOut0, out NurbsCurve curveOut1)
        {
            if (null == curve0)
                throw new ArgumentNullException("curve0", "CmdMatchCrv::MatchCurves");

            if (null == curve1)
                throw new ArgumentNullException("curve1", "CmdMatchCrv::MatchCurves");

            Point3d p0 = new Point3d();
            Point3d p1 = new Point3d();
            Vector3d t0 = new Vector3d();
            Vector3d t1 = new Vector3d();
            Vector3d k0 = new Vector3d();
            Vector3d k1 = new Vector3d();

            curveOut0 = null;
            curveOut1 = null;

            if (GetEndConditions(curve0, (rev0) ? 1.0 : 0.0, ref p0, ref t0, ref k0) &&
                GetEndConditions(curve1, normalized_target_param, ref p1, ref t1, ref k1))
            {
                if (average)
                {
                    curveOut0 = curve0.Duplicate() as NurbsCurve;
                    // Only the first curve gets extra control points; the second curve's end is
                    // set with its existing points.
                    AddControl(ref curveOut0, continuity, preserve);
                    curveOut1 = curve1.Duplicate() as NurbsCurve;

                    Point3d p = (p0 + p1) / 2.0;
                    // When the two reverse flags agree, the target tangent is flipped before it is
                    // averaged or copied.
                    if (rev0 == rev1) t1.Reverse();
                    Vector3d t = (t0 + t1) / 2.0;
                    Vector3d k = (k0 + k1) / 2.0;

                    // The rev flag picks which end of each duplicate receives the new condition,
                    // the same end that was evaluated.
                    curveOut0.SetEndCondition(rev0, continuity, p, t, k);
                    curveOut1.SetEndCondition(rev1, continuity, p, t, k);
                }
                else
                {
                    curveOut0 = curve0.Duplicate() as NurbsCurve;
                    AddControl(ref curveOut0, continuity, preserve);
                    if (rev0 == rev1) t1.Reverse();
                    curveOut0.SetEndCondition(rev0, continuity, p1, t1, k1);
                }
            }
        }

        /// <summary>
        /// Makes two passes, each accepting only open curves, with subcurve picking allowed and
        /// preselection turned off. On any failed pick, everything chosen so far is unselected and
        /// unhighlighted, both references are cleared, and that result is returned.
        /// </summary>
        Result SelectInput(RhinoDoc doc, out ObjRef curveRef0, out ObjRef curveRef1)
        {
            Result rc = Result.Nothing;
            curveRef0 = curveRef1 = null;
            const string prompt0 = "Select first curve near end to change";
            const string prompt1 = "Pick second curve near end to match";

            for (int i = 0; i < 2; i++)
            {
                GetObject go = new GetObject();
                go.EnablePreSelect(false, true);
                go.SubObjectSelect = true;
                if (i > 0)
                {
                    // The first pick stays selected while the second is made, and the second curve
                    // may be a reference object; if it cannot be replaced, the averaged curve is added.
                    go.DeselectAllBeforePostSelect = false;
                    go.ReferenceObjectSelect = true;
                }
                else
                    go.ReferenceObjectSelect = false;

                string prompt = (i == 0) ? prompt0 : prompt1;
                go.SetCommandPrompt(prompt);
                go.GeometryFilter = Rhino.DocObjects.ObjectType.Curve;
                go.GeometryAttributeFilter = GeometryAttributeFilter.OpenCurve;
                go.Get();
                rc = go.CommandResult();
                if (rc == Result.Success)
                {
                    Curve crv = null;
                    if (i == 0)
                    {
                        curveRef0 = go.Object(0);
                        // The first curve is deselected but highlighted, so it stays marked
                        // without counting as selected during the second pick.
                        curveRef0.Object().Select(false);
                        curveRef0.Object().Highlight(true);
                        crv = curveRef0.Curve();
                    }
                    else
                    {
                        curveRef1 = go.Object(0);
                        crv = curveRef1.Curve();
                    }
                }
                else
                {
                    curveRef0?.Object().Select(false);
                    curveRef0?.Object().Highlight(false);
                    curveRef1?.Object().Select(false);
                    curveRef1?.Object().Highlight(false);
                    curveRef0 = curveRef1 = null;
                    break;
                }
            }

            return rc;
        }

        /// <summary>
        /// Input is constrained to a line through the curvature handle along the target tangent.
        /// The handle positions and distances 1 to 4 are saved first, so a cancelled drag can
        /// restore them exactly. The handle curve is edited in place.
        /// </summary>
        GetResult DragMatchCurvature(NurbsCurve handles, NurbsCurve target, int point_idx)
        {
            MatchDragCurvatureGetPoint gp = new MatchDragCurvatureGetPoint();
            gp.TargetCurve = target;
            gp.HandleCurve = handles;
            gp.StartPoint = handles.PointAtStart;
            gp.CurvaturePoint = handles.Points[point_idx].Location;
            gp.PointIndex = point_idx;

            Rhino.Geometry.Line line = new Line(gp.CurvaturePoint, VM.TargetTangent, 1.0);
            gp.Constrain(line);
            gp.OnPointDrag += DragCurvatureMoved;

            int hc = HandleCount(VM.Continuity);
            Rhino.Geometry.Point3d[] handle_points = new Point3d[hc];
            for (int i = 0; i < hc; i++)
                handle_points[i] = handles.Points[i].Location;

            double[] distance = new double[4];
            for (int i = 0; i < 4; i++)
                distance[i] = VM.PointDistance(1 + i);

            Rhino.Input.GetResult rc = gp.Get();
            if (rc == GetResult.Point)
            {
                Point3d drag_point = gp.Point();
                Point3d pp;
                double d;
                CurvaturePointMoved(handle_points, point_idx, drag_point, out pp, out d);
                VM.SetPointDistance(point_idx, d);
                handles.Points.SetPoint(point_idx, pp);
            }
            else
            {
                for (int i = 0; i < hc; i++)
                    handles.Points.SetPoint(i, handle_points[i]);
                for (int i = 0; i < 4; i++)
                    VM.SetPointDistance(1 + i, distance[i]);
            }

            // The edited curve is handed back as the first input; the InCurve0 branch of
            // model_PropertyChanged recomputes the match when the view model reports that change.
            VM.InCurve0 = handles;

            gp.OnPointDrag -= DragCurvatureMoved;
            return rc;
        }

        /// <summary>
        /// Runs on each drag movement. Handle positions are read fresh from the live curve, so a
        /// movement under 0.001 from the current point is ignored.
        /// </summary>
        void DragCurvatureMoved(object sender, DragPointEventArgs args)
        {
            MatchDragCurvatureGetPoint gp = sender as MatchDragCurvatureGetPoint;

            NurbsCurve handles = gp.HandleCurve;
            int hc = HandleCount(VM.Continuity);
            Rhino.Geometry.Point3d[] handle_points = new Point3d[hc];
            for (int i = 0; i < hc; i++)
                handle_points[i] = handles.Points[i].Location;

            Point3d drag_pt = args.Point;
            if (drag_pt.DistanceTo(handle_points[args.PointIndex]) < 0.001)
                return;
            Point3d P;
            double d;
            CurvaturePointMoved(handle_points, args.PointIndex, drag_pt, out P, out d);
            VM.SetPointDistance(args.PointIndex, d);
            handles.Points.SetPoint(args.PointIndex, P);
            VM.InCurve0 = handles;
        }

        /// <summary>
        /// The drag point is projected onto the reversed target tangent through the handle, and d
        /// is measured from the previous handle along that direction. For example, with the handle
        /// at (2,0,0), the previous handle at (1,0,0), tangent (-1,0,0) and drag (3.5,0.4,0), P is
        /// (3.5,0,0) and d is 2.5. The index must be at least 1.
        /// </summary>
        void CurvaturePointMoved(Rhino.Geometry.Point3d[] handle_points, int point_idx, Point3d PP, out Point3d P, out double d)
        {
            Vector3d dir = VM.TargetTangent;
            dir.Reverse();
            Vector3d v0 = PP - handle_points[point_idx];
            double dis = v0 * dir;
            P = handle_points[point_idx] + dir * dis;
            Vector3d v1 = P - handle_points[point_idx - 1];
            d = dir * v1;
        }

        /// <summary>
        /// Works like the curvature drag, but the line runs through the start point and only
        /// control point 1 moves. The match is also recomputed directly after the edit.
        /// </summary>
        GetResult DragMatchTangent(NurbsCurve handles, NurbsCurve target)
        {
            MatchDragTangentGetPoint gp = new MatchDragTangentGetPoint();
            gp.TargetCurve = target;
            gp.HandleCurve = handles;
            gp.StartPoint = handles.PointAtStart;
            gp.TangentPoint = handles.Points[1].Location;

            Rhino.Geometry.Line line = new Line(gp.StartPoint, VM.TargetTangent, 1.0);
            gp.Constrain(line);
            gp.OnPointDrag += DragTangentMoved;

            int hc = HandleCount(VM.Continuity);
            Rhino.Geometry.Point3d[] handle_points = new Point3d[hc];
            for (int i = 0; i < hc; i++)
                handle_points[i] = handles.Points[i].Location;

            double[] distance = new double[4];
            for (int i = 0; i < 4; i++)
                distance[i] = VM.PointDistance(1 + i);

            Rhino.Input.GetResult rc = gp.Get();
            if (rc == GetResult.Point)
            {
                Point3d drag_point = gp.Point();
                Point3d pp;
                double d;
                TangentPointMoved(handle_points[0], handle_points[1], drag_point, out pp, out d);
                VM.SetPointDistance(1, d);
                handles.Points.SetPoint(1, pp);
            }
            else
            {
                for (int i = 0; i < hc; i++)
                    handles.Points.SetPoint(i, handle_points[i]);
                for (int i = 0; i < 4; i++)
                    VM.SetPointDistance(1 + i, distance[i]);
            }

            VM.InCurve0 = handles;
            UpdateMatch(false);

            gp.OnPointDrag -= DragTangentMoved;
            return rc;
        }

        void DragTangentMoved(object sender, DragPointEventArgs args)
        {
            MatchDragTangentGetPoint gp = sender as MatchDragTangentGetPoint;
            NurbsCurve handles = gp.HandleCurve;

            Point3d P0 = handles.Points[0].Location;
            Point3d P1 = handles.Points[1].Location;
            Point3d PP = args.Point;

            // Moves smaller than 0.01 from the current tangent point are ignored.
            if (PP.DistanceTo(P1) < 0.01)
                return;

            Point3d p;
            double d;
            TangentPointMoved(P0, P1, PP, out p, out d);
            VM.SetPointDistance(1, d);
            handles.Points.SetPoint(1, p);
            
            VM.InCurve0 = handles;
            UpdateMatch(false);
        }

        /// <summary>
        /// The offset from P0 is projected onto the target tangent, and P is placed that far along
        /// it; the stored distance is the negated projection. For example, with P0 at the origin,
        /// tangent (-1,0,0) and PP (-3,1,0), P is (-3,0,0) and d is -3.
        /// </summary>
        void TangentPointMoved(Point3d P0, Point3d P1, Point3d PP, out Point3d P, out double d)
        {
            Vector3d v = PP - P0;
            d = VM.TargetTangent * v;
            Vector3d v1 = VM.TargetTangent * d;
            P = P0 + v1;
            d = -d;
        }

        /// <summary>
        /// The drag is constrained to the target curve. The old parameter is kept so that a cancel
        /// restores it, while a pick stores the normalized parameter of the chosen point.
        /// </summary>
        GetResult DragMatchPoint(NurbsCurve target)
        {
            MatchDragPointGetPoint gp = new MatchDragPointGetPoint();
            gp.Target = target;
            gp.Constrain(target, false);
            gp.OnPointDrag += DragPointMoved;

            double t = VM.NormalizedTargetParam;
            Rhino.Input.GetResult res = gp.Get();
            if (GetResult.Point == res)
            {
                double pt;
                Curve target2 = gp.PointOnCurve(out pt);
                if (null != target2)
                    VM.NormalizedTargetParam = target2.Domain.NormalizedParameterAt(pt);
            }
            else
                VM.NormalizedTargetParam = t;

            gp.OnPointDrag -= DragPointMoved;
            return res;
        }

        /// <summary>
        /// Updates the normalized target parameter live during the drag, so the match follows the
        /// cursor.
        /// </summary>
        void DragPointMoved(object sender, DragPointEventArgs args)
        {
            MatchDragPointGetPoint gp = sender as MatchDragPointGetPoint;
            double nt = gp.Target.Domain.NormalizedParameterAt(args.OnCurve_t);
            VM.NormalizedTargetParam = nt;
        }
        /// <summary>
        /// Maps the panel outcome to Success or Cancel. It then posts an Enter or Cancel to the
        /// document so the blocked handle getter returns and the loop can finish.
        /// </summary>
        private void Dlg_Closed(object sender, EventArgs e)
        {
            MatchCurvePanel panel = sender as MatchCurvePanel;
            DialogResult = (panel.Result) ? Result.Success : Result.Cancel;

            if (VM.Document != null)
            {
                if (panel.Result)
                    UnsafeNativeMethods.CRhinoApp_PostEnterEvent(VM.Document?.RuntimeSerialNumber ?? 0, false);
                else
                    UnsafeNativeMethods.CRhinoApp_PostCancelEvent(VM.Document?.RuntimeSerialNumber ?? 0);
            }

            RhinoApp.WriteLine("Dialog closed");
        }

        /// <summary>
        /// Result.Nothing means the panel is still open; RunInteractive ends its loop as soon as
        /// this holds anything else.
        /// </summary>
        public Result DialogResult {   // Used to communicate dialog closed
            get;
            set;
        } = Result.Nothing;
    }
}
