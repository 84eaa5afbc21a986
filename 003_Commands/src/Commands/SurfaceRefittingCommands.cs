/*
 * Implements the RefitTrim and FitCurveToSurface commands and the static helpers they share. Each
 * command first calls a picker helper that runs GetObject loops, prompting again whenever an
 * option is clicked and copying option values back through ref parameters only on success. The
 * command then chooses a parametric direction with getEdgeUorVFlow or getCurveUorVFlow. It spaces
 * extra knots evenly inside each span of that direction, normalized to [0,1], optionally inserts
 * one more knot value, and passes the list to the fitting routine. RefitTrim turns the refit
 * surfaces into breps and may delete its input, while FitCurveToSurface adds the curves returned
 * by a native fit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Input.Custom;
using Rhino.Runtime;
using Rhino.Runtime.InteropWrappers;
using Rhino.UI;
using static Rhino.UI.Localization;

namespace Commands.Commands
{
    /// <summary>
    /// Common utilities for the surface refitting commands.
    /// </summary>
    [CommandStyle(Style.Hidden)]
    public static class SurfaceRefittingCommandHelpers
    {
        /// <summary>
        /// Prompts for one trimming boundary edge and lets the user change the extra-knot count and
        /// the DeleteInput and CurrentLayer toggles. It returns Success only once an object
        /// reference resolves to a BrepEdge. Clicking an option prompts again, and any other result
        /// returns Cancel without writing back the ref parameters. On success, brepObject holds the
        /// edge reference, so the caller can reach the owning object and its attributes.
        /// </summary>
        internal static Result PickFitTrimEdgeStuff(out BrepEdge brepEdge, ref int nExtraKnotsPerSpan,
            ref double knotExtrema, ref bool bDeleteInput, ref bool bCurrentLayer, out ObjRef brepObject)
        {
            brepEdge = null;

            //get Option
            var gOpIntExtraKnotsPerSpan = new OptionInteger(nExtraKnotsPerSpan);
            var gOpDouKnotExtrema = new OptionDouble(knotExtrema);
            var gOpBoolDeleteInput = new OptionToggle(bDeleteInput, LocalizeCommandOptionValue("No", 2129),
                LocalizeCommandOptionValue("Yes", 2130));
            var gOpBoolCurrentLayer = new OptionToggle(bCurrentLayer, LocalizeCommandOptionValue("No", 2138),
                LocalizeCommandOptionValue("Yes", 2139));

            brepObject = null;
            // Each pass builds a fresh GetObject and re-adds the options, whose current values
            // live in the option objects declared above, so the user's choices survive a repeated
            // prompt.
            while (true)
            {
                var go = new GetObject();
                go.SubObjectSelect = true;
                go.SetCommandPrompt(LocalizeString("Select a trimmed surface edge", 2049));
                go.GeometryFilter = ObjectType.EdgeFilter;
                // Together with EdgeFilter, this limits picks to edges that lie on a trimming
                // boundary of a surface.
                go.GeometryAttributeFilter = GeometryAttributeFilter.TrimmingBoundaryEdge;
                go.AddOptionInteger(LocalizeCommandOptionName("ExtraKnotsPerSpan", 2118), ref gOpIntExtraKnotsPerSpan,
                    LocalizeString("Extra knots per span", 2050));
                go.AddOptionToggle(LocalizeCommandOptionName("DeleteInput", 2119), ref gOpBoolDeleteInput);
                go.AddOptionToggle(LocalizeCommandOptionName("CurrentLayer", 2137), ref gOpBoolCurrentLayer);

                var rc = go.Get();
                // An option click has already updated its option object, so the loop only needs to
                // prompt again.
                if (rc == Rhino.Input.GetResult.Option)
                    continue;
                if (rc != Rhino.Input.GetResult.Object || go.ObjectCount != 1)
                    return Result.Cancel;

                var rhcurve = go.Object(0);
                // If the reference does not yield an edge, the loop prompts again instead of
                // failing.
                if (rhcurve != null)
                {
                    brepEdge = rhcurve.Edge();
                    brepObject = rhcurve;
                    if (brepEdge != null) break;
                }
            }

            // Values are copied back only here, after a valid edge was picked.
            bDeleteInput = gOpBoolDeleteInput.CurrentValue;
            bCurrentLayer = gOpBoolCurrentLayer.CurrentValue;
            knotExtrema = gOpDouKnotExtrema.CurrentValue;
            nExtraKnotsPerSpan = gOpIntExtraKnotsPerSpan.CurrentValue;
            return Result.Success;
        }

        /// <summary>
        /// Two-stage picker used by FitCurveToSurface: it asks first for a surface, then for a
        /// curve, and both prompts share the options ExtraKnotsPerSpan, BezierOutput, Mode
        /// (Pull/Project) and, when bAskFoMeetCurve is true, MeetCurve. brep1Face receives a
        /// one-face brep made from the first face of the selected brep, and curve receives a NURBS
        /// form of the picked curve. projDir stays the zero vector unless Project mode is chosen,
        /// in which case it becomes the active construction plane's normal.
        /// </summary>
        internal static Result PickFitCurveStuff(RhinoDoc doc, out Brep brep1Face,
            out Curve curve, out Vector3d projDir, ref int nExtraKnotsPerSpan,
            ref double knotExtrema, ref bool bBezier, ref bool bAskFoMeetCurve, ref bool bMeetCurve)
        {
            brep1Face = null;
            curve = null;
            projDir = Vector3d.Zero;
            const double knotExtremaDefault = -1.0;

            //get Option
            var gOpIntExtraKnotsPerSpan = new OptionInteger(nExtraKnotsPerSpan);
            var gOpBooBezier = new OptionToggle(bBezier, LocalizeCommandOptionValue("Off", 2131),
                LocalizeCommandOptionValue("On", 2132));
            // Mode starts at Pull on every call; the toggle's on value is Project.
            const bool pullToSurface = false;
            var gOpBooPullToSurface = new OptionToggle(pullToSurface, LocalizeCommandOptionValue("Pull", 2133),
                LocalizeCommandOptionValue("Project", 2134));
            // bMeetCurve is reset to false on entry, so MeetCurve always starts Off.
            bMeetCurve = false;
            var gOpBooMeetCurve = new OptionToggle(bMeetCurve, LocalizeCommandOptionValue("Off", 2135),
                LocalizeCommandOptionValue("On", 2136));
            var gOpDouKnotExtrema = new OptionDouble(knotExtrema);

            while (true)
            {
                var go = new GetObject();
                go.SubObjectSelect = true;
                go.SetCommandPrompt(LocalizeString("Select a surface", 2104));
                go.GeometryFilter = ObjectType.Surface;
                go.AddOptionInteger(LocalizeCommandOptionName("ExtraKnotsPerSpan", 2120), ref gOpIntExtraKnotsPerSpan,
                    LocalizeString("Extra knots per span", 2105));
                go.AddOptionToggle(LocalizeCommandOptionName("BezierOutput", 2121), ref gOpBooBezier);
                go.AddOptionToggle(LocalizeCommandOptionName("Mode", 2122), ref gOpBooPullToSurface);
                // The MeetCurve toggle is offered only when the caller asks for it.
                if (bAskFoMeetCurve)
                    go.AddOptionToggle(LocalizeCommandOptionName("MeetCurve", 2123), ref gOpBooMeetCurve);

                var rc = go.Get();
                if (rc == Rhino.Input.GetResult.Option)
                    continue;
                if (rc != Rhino.Input.GetResult.Object || go.ObjectCount != 1)
                    return Result.Cancel;

                var srfObj = go.Object(0);
                var brep1Input = srfObj.Brep();
                // A null brep or a failed face duplication cancels the whole command rather than
                // prompting again.
                if (brep1Input == null)
                    return Result.Cancel;

                // DuplicateFace builds a new single-face brep from Faces[0], and later steps work
                // on that instead of the document object.
                brep1Face = brep1Input.Faces[0].DuplicateFace(false);
                if (brep1Face == null)
                    return Result.Cancel;

                break;
            }

            while (true)
            {
                // The curve stage repeats the same options so they can still be changed after the
                // surface was picked. Changes carry over because both loops share the same option
                // objects.
                var go = new GetObject();
                go.ClearObjects();
                // Curves selected before this prompt are accepted.
                go.EnablePreSelect(true, true);
                go.SetCommandPrompt(LocalizeString("Select a curve", 2106));
                go.GeometryFilter = ObjectType.Curve;
                go.AddOptionInteger(LocalizeCommandOptionName("ExtraKnotsPerSpan", 2124), ref gOpIntExtraKnotsPerSpan,
                    LocalizeString("Extra Knots Per Span", 2107));
                go.AddOptionToggle(LocalizeCommandOptionName("BezierOutput", 2125), ref gOpBooBezier);
                go.AddOptionToggle(LocalizeCommandOptionName("Mode", 2126), ref gOpBooPullToSurface);
                if (bAskFoMeetCurve)
                    go.AddOptionToggle(LocalizeCommandOptionName("MeetCurve", 2127), ref gOpBooMeetCurve);

                // Clear all objects in going into GetMultiple since we often
                // want to auto-select the input curve (RhinoPreSelect will
                // select the first time, but if the user repaints the screen,
                // the auto-selection will disappear)
                go.DeselectAllBeforePostSelect = false;

                var rc = go.Get();
                if (rc == Rhino.Input.GetResult.Option)
                    continue;
                if (rc != Rhino.Input.GetResult.Object || go.ObjectCount != 1)
                    return Result.Cancel;

                ObjRef objref = go.Object(0);
                var brep1EdgeInput = objref.Curve();
                // A curve that cannot be converted to NURBS cancels the command.
                curve = brep1EdgeInput.ToNurbsCurve();
                if (curve == null)
                    return Result.Cancel;

                break;
            }

            // CurrentValue true means the toggle shows Project; getCurveUorVFlow later treats the
            // zero vector left in Pull mode as closest-point mode.
            if (gOpBooPullToSurface.CurrentValue)
            {
                RhinoView ActiveView = doc.Views.ActiveView;
                if (ActiveView != null)
                    projDir = ActiveView.ActiveViewport.ConstructionPlane().Normal;
            }

            // knotExtrema is always returned as -1, whatever the caller passed in.
            knotExtrema = knotExtremaDefault;
            nExtraKnotsPerSpan = gOpIntExtraKnotsPerSpan.CurrentValue;
            bBezier = gOpBooBezier.CurrentValue;
            return Result.Success;
        }

        /// <summary>
        /// Casts a line through P along ProjDir and reports whether it hits the surface. For a unit
        /// ProjDir, the line runs halfDiag + dist from P in both directions, which is enough to
        /// cross the whole bounding box wherever P lies. For example, with a half diagonal of 5 and
        /// P 20 units from the box center, it reaches 25 units each way. It returns true at the
        /// first point-type intersection and false when there is none. u and v are written only
        /// when that point is within tol of the line; otherwise the caller's values stay.
        /// </summary>
        static bool projectPointToSurface(Point3d P, Surface surface, Vector3d ProjDir,
            double tol, ref double u, ref double v)
        {
            var boundingBox = surface.GetBoundingBox(true);
            var midPoint = new Point3d();
            for (int i = 0; i < 3; i++)
                midPoint[i] = (boundingBox.Min[i] + boundingBox.Max[i]) / 2;

            // Half the bounding box diagonal, that is, the distance from the box center to its
            // minimum corner.
            double halfDiag = midPoint.DistanceTo(boundingBox.Min);
            double dist = P.DistanceTo(midPoint);

            var Pstart = P + (halfDiag + dist) * ProjDir;
            var Pend = P - (halfDiag + dist) * ProjDir;

            var line = new Line(Pstart, Pend);
            var crv = line.ToNurbsCurve();
            var intrs = Intersection.CurveSurface(crv, surface, tol, 0.0);
            if (intrs.Count > 0)
            {
                int n = intrs.Count;
                bool bBreak = false;
                for (int i = 0; i < n && !bBreak; i++)
                    if (intrs[i].IsPoint)
                    {
                        var X = intrs[i].PointB;
                        // d is the signed distance along ProjDir from P to the hit point, and
                        // dist12 is how far the hit lies off the projection line.
                        double d = (X - P) * ProjDir;

                        Point3d Pd = P + d * ProjDir;
                        double dist12 = Pd.DistanceTo(X);

                        if (dist12 < tol)
                        {
                            var ivl = intrs[i].OverlapB;
                            u = ivl.T0;
                            v = ivl.T1;
                        }

                        return true;
                    }
            }

            return false;
        }

        /// <summary>
        /// Decides whether a curve lying on or projected onto a surface runs mostly along u (true)
        /// or v (false). It samples 101 points over the trimmed curve domain and maps each to (u,
        /// v). Only points strictly inside a 1% margin of the surface domain are kept. It then
        /// compares the u and v extents of the kept points as fractions of the domain widths. With
        /// no valid points, both fractions are 0 and the result is false.
        /// </summary>
        public static bool getCurveUorVFlow(Curve curve, Surface surface, double tol, Vector3d ProjDir)
        {
            const int n = 100;
            const double percent = 0.01;

            double umin = surface.Domain(0).Min;
            double vmin = surface.Domain(1).Min;
            double umax = surface.Domain(0).Max;
            double vmax = surface.Domain(1).Max;
            double t0 = curve.Domain.Min;
            double t1 = curve.Domain.Max;
            double du = percent * (umax - umin);
            double dv = percent * (vmax - vmin);
            // Example: a curve domain [0,100] gives t0 = 1, then t1 = 100 - 0.01 × 99 = 99.01,
            // because t1 is trimmed after t0 has moved.
            t0 += percent * (t1 - t0);
            t1 -= percent * (t1 - t0);

            double ums_i = 0.0;
            double uMs_i = 0.0;
            double vms_i = 0.0;
            double vMs_i = 0.0;
            int nValidPoints = 0;

            // A zero ProjDir selects closest-point mapping; any other vector selects projection
            // along it.
            bool hasProjDir = !ProjDir.IsZero;

            for (int i = 0; i <= n; i++)
            {
                bool hasValid = false;
                double w = i / (double)n;
                w = (1.0 - w) * t0 + w * t1;
                var crvPt = curve.PointAt(w);
                double u1 = 0.0;
                double v1 = 0.0;

                if (hasProjDir)
                {
                    bool bFound = projectPointToSurface(crvPt, surface, ProjDir, tol, ref u1, ref v1);
                    // A point counts only if the projection hit the surface and (u1, v1) lies
                    // strictly inside the domain minus a 1% margin on every side, for example u in
                    // (1, 99) for a u domain [0,100].
                    if (bFound && u1 > umin + du && u1 < umax - du && v1 > vmin + dv && v1 < vmax - dv) hasValid = true;

                    if (hasValid)
                        nValidPoints++;
                }
                else
                {
                    // The native closest-point search fills u1 and v1 with the surface parameters
                    // nearest crvPt.
                    UnsafeNativeMethods.ON_Surface_GetClosestPoint(Interop.NativeGeometryConstPointer(surface),
                        crvPt, ref u1, ref v1);

                    var pt = surface.PointAt(u1, v1);
                    var nrm = surface.NormalAt(u1, v1);
                    // dist12 is how far crvPt lies off the surface normal line through pt, so a
                    // point is valid only when its offset from the surface runs along the normal
                    // within tol and its parameters clear the margin.
                    double dot = (crvPt - pt) * nrm;

                    var Pd = pt + dot * nrm;
                    double dist12 = crvPt.DistanceTo(Pd);

                    if (dist12 < tol && u1 > umin + du && u1 < umax - du && v1 > vmin + dv && v1 < vmax - dv)
                        hasValid = true;

                    if (hasValid)
                        ++nValidPoints;
                }

                if (hasValid)
                {
                    // The first valid point sets the u and v minimum and maximum; later valid
                    // points widen them.
                    if (nValidPoints == 1)
                    {
                        ums_i = uMs_i = u1;
                        vms_i = vMs_i = v1;
                    }
                    else
                    {
                        ums_i = u1 < ums_i ? u1 : ums_i;
                        uMs_i = u1 > uMs_i ? u1 : uMs_i;
                        vms_i = v1 < vms_i ? v1 : vms_i;
                        vMs_i = v1 > vMs_i ? v1 : vMs_i;
                    }
                }
            }

            // Example: kept u values spanning 2 to 8 on a u domain [0,10] give ufrac 0.6, and v
            // values spanning 4 to 5 on [0,10] give vfrac 0.1, so the result is true (u).
            double ufrac = (uMs_i - ums_i) / (umax - umin);
            double vfrac = (vMs_i - vms_i) / (vmax - vmin);
            return ufrac > vfrac;
        }

        /// <summary>
        /// Decides whether a trim edge runs mostly along the face's u (true) or v (false)
        /// direction. It samples 5 points over the edge domain, shortened by 1% of its length at
        /// each end. Each point is mapped to the nearest (u, v) on the face's NURBS surface, and
        /// the u and v extents are compared as fractions of the domain widths. Unlike
        /// getCurveUorVFlow, it applies no distance or margin test, so every sample counts.
        /// </summary>
        internal static bool getEdgeUorVFlow(BrepEdge brepEdge, BrepFace brepFace)
        {
            const int n = 4;
            double percent = 0.01;

            var surface = brepFace.ToNurbsSurface();

            double umin = surface.Domain(0).Min;
            double vmin = surface.Domain(1).Min;
            double umax = surface.Domain(0).Max;
            double vmax = surface.Domain(1).Max;

            var curve = brepEdge.ToNurbsCurve();

            double t0 = curve.Domain.Min;
            double t1 = curve.Domain.Max;

            // percent becomes an absolute parameter length: for an edge domain [0,50] it is 0.5,
            // giving t0 = 0.5 and t1 = 49.5.
            percent *= t1 - t0;
            t0 += percent;
            t1 -= percent;
            double ums_i = 0.0;
            double uMs_i = 0.0;
            double vms_i = 0.0;
            double vMs_i = 0.0;

            for (int i = 0; i <= n; i++)
            {
                double w = i / (double)n;
                w = (1.0 - w) * t0 + w * t1;
                var crvPt = curve.PointAt(w);
                double p_t1 = 0.0, p_t2 = 0.0;
                UnsafeNativeMethods.ON_Surface_GetClosestPoint(Interop.NativeGeometryConstPointer(surface),
                    crvPt, ref p_t1, ref p_t2);

                // The first sample sets the extents; later samples widen them.
                if (i == 0)
                {
                    ums_i = uMs_i = p_t1;
                    vms_i = vMs_i = p_t2;
                }
                else
                {
                    ums_i = p_t1 < ums_i ? p_t1 : ums_i;
                    uMs_i = p_t1 > uMs_i ? p_t1 : uMs_i;
                    vms_i = p_t2 < vms_i ? p_t2 : vms_i;
                    vMs_i = p_t2 > vMs_i ? p_t2 : vMs_i;
                }
            }

            double ufrac = (uMs_i - ums_i) / (umax - umin);
            double vfrac = (vMs_i - vms_i) / (vmax - vmin);
            return ufrac > vfrac;
        }
    }

    /// <summary>
    /// RefitTrimCommand command.
    /// </summary>
    public class RefitTrimCommand : Command
    {
        /// <summary>
        /// Defaults used when the stored DeleteInput and CurrentLayer settings have not been
        /// written yet.
        /// </summary>
        const bool s_bDeleteInputDefault = false;
        const bool s_bCurrentLayerDefault = false;

        /// <summary>
        /// Backed by the command's persistent settings, so the last choice is offered again the
        /// next time the command runs.
        /// </summary>
        bool DeleteInput
        {
            get => Settings.GetBool("DeleteInput", s_bDeleteInputDefault);
            set => Settings.SetBool("DeleteInput", value);
        }

        bool CurrentLayer
        {
            get => Settings.GetBool("CurrentLayer", s_bCurrentLayerDefault);
            set => Settings.SetBool("CurrentLayer", value);
        }

        /// <inheritdoc />
        public override string EnglishName => LOC.COMMANDNAME("RefitTrim");

        /// <inheritdoc />
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Starts with no extra knots and knotExtrema set to -1, so the knot list stays empty
            // unless the picker changes these values.
            int nExtraKnotsPerSpan = 0;
            double tolerance = doc.ModelAbsoluteTolerance;
            double max_deviation = 0.0;
            double knotExtrema = -1.0;
            bool bDeleteInput = DeleteInput;
            bool bCurrentLayer = CurrentLayer;

            var rc = SurfaceRefittingCommandHelpers.PickFitTrimEdgeStuff(out var edge, ref nExtraKnotsPerSpan,
                ref knotExtrema, ref bDeleteInput, ref bCurrentLayer, out var trimRef);
            if (rc != Result.Success)
                return rc;

            // Toggle choices are saved only after a successful pick, so a cancelled prompt leaves
            // the stored settings as they were.
            DeleteInput = bDeleteInput;
            CurrentLayer = bCurrentLayer;

            var trim = edge.Brep;

            // Only a single-face brep whose face has exactly one loop is refit; every other case
            // prints a failure message and returns Nothing.
            int trimFaceCount = trim.Faces.Count;
            if (trimFaceCount != 1)
            {
                RhinoApp.WriteLine(LocalizeString("RefitTrim failed.", 2112));
                return Result.Nothing;
            }

            var face = trim.Faces[0];
            // Recorded so each refit brep can be flipped to match the input face's orientation.
            bool bFlipSurface = face.OrientationIsReversed;

            int trimFaceLoopCount = face.Loops.Count;
            if (trimFaceLoopCount != 1)
            {
                RhinoApp.WriteLine(LocalizeString("RefitTrim failed.", 2113));
                return Result.Nothing;
            }

            var oG_Knots = new List<double>(0);
            {
                // Extra knots are spaced evenly inside every span of the direction the edge mostly
                // follows. Example: span vector {0, 1, 2} with nExtraKnotsPerSpan 1 gives t = 0.5
                // and 1.5, stored normalized over [0,2] as 0.25 and 0.75.
                if (nExtraKnotsPerSpan != 0)
                {
                    bool bUDir = SurfaceRefittingCommandHelpers.getEdgeUorVFlow(edge, face);
                    var surface = face.DuplicateSurface();
                    // dir 0 is the u direction and dir 1 is the v direction.
                    int dir = bUDir ? 0 : 1;
                    int spanCount = surface.SpanCount(dir);
                    double[] spanVector = surface.GetSpanVector(dir);
                    double spanStart = spanVector[0];
                    double spanEnd = spanVector[spanCount];
                    for (int i = 0; i < spanCount; i++)
                    {
                        double s0 = spanVector[i];
                        double s1 = spanVector[i + 1];
                        for (int j = 0; j < nExtraKnotsPerSpan; j++)
                        {
                            double w = (j + 1.0) / (nExtraKnotsPerSpan + 1.0);
                            double t = (1.0 - w) * s0 + w * s1;
                            oG_Knots.Add((t - spanStart) / (spanEnd - spanStart));
                        }
                    }
                }

                // A positive knotExtrema is inserted once, in sorted position: before the first
                // knot, after the last, or between the two neighbors it falls strictly between. A
                // value equal to an existing knot is not added. Example: {0.25, 0.75} with 0.5
                // becomes {0.25, 0.5, 0.75}.
                if (knotExtrema > 0.0)
                {
                    int n = oG_Knots.Count;
                    if (n == 0)
                        oG_Knots.Add(knotExtrema);
                    else if (knotExtrema < oG_Knots[0])
                        oG_Knots.Insert(0, knotExtrema);
                    else if (knotExtrema > oG_Knots[n - 1])
                        oG_Knots.Add(knotExtrema);
                    else
                    {
                        for (int i = 0; i < n - 1; i++)
                        {
                            if (knotExtrema > oG_Knots[i] && knotExtrema < oG_Knots[i + 1])
                            {
                                oG_Knots.Insert(i + 1, knotExtrema);
                                break;
                            }
                        }
                    }
                }
            }

            // Refits the face along the picked edge using the normalized knot list; an empty
            // result is reported as failure.
            var nurbssrfs = face.RefitTrim(edge, oG_Knots, tolerance, false, ref max_deviation);

            int n_new_objects = nurbssrfs.Length;
            if (n_new_objects == 0)
            {
                RhinoApp.WriteLine(LocalizeString("RefitTrim failed.", 2114));
                return Result.Nothing;
            }

            // Read before any deletion, because the input object is removed at the end.
            bool bGripsOnInput = trimRef.Object().GripsOn;

            for (int i = 0; i < n_new_objects; i++)
            {
                var brep = Brep.CreateFromSurface(nurbssrfs[i]);

                if (bFlipSurface)
                    brep.Flip();

                Guid newId;

                // With CurrentLayer on, the brep is added with the document's current attributes;
                // with it off, it copies the input object's attributes, including its layer.
                if (bCurrentLayer)
                    newId = doc.Objects.Add(brep);
                else
                    newId = doc.Objects.Add(brep, trimRef.Object().Attributes);

                // Grips are turned on for each new object only when the input had them on and is
                // being deleted.
                if (bDeleteInput && bGripsOnInput)
                {
                    var rhinoObject = doc.Objects.Find(newId);

                    if (rhinoObject != null)
                        rhinoObject.GripsOn = true;
                }
            }

            // Delete the original object
            if (bDeleteInput)
                doc.Objects.Delete(trimRef.Object());

            RhinoApp.WriteLine(LocalizeString("Trim was successfully refit.", 2110));
            doc.Views.Redraw();

            return Result.Success;
        }

        /// <summary>
        /// Hidden command nested inside RefitTrimCommand that fits a curve to a surface. It gets a
        /// surface face, a curve and a projection direction from PickFitCurveStuff with the
        /// MeetCurve option kept off the prompts. It builds the knot list the same way as
        /// RefitTrim, but chooses the direction with getCurveUorVFlow. Every curve the native fit
        /// returns is added to the document.
        /// </summary>
        [CommandStyle(Style.Hidden)]
        public class FitCurveToSurfaceCommand : Command
        {
            public override string EnglishName => LOC.COMMANDNAME("FitCurveToSurface");

            protected override Result RunCommand(RhinoDoc doc, RunMode mode)
            {
                Brep brep1Face = null;
                Curve curve;

                int n_new_objects = 1;
                int nExtraKnotsPerSpan = 0;
                bool bBezier = false;
                double tolerance = doc.ModelAbsoluteTolerance;
                double max_deviation = 0.0;
                double knotExtrema = -1.0;
                var projDir = new Vector3d();
                // False keeps the MeetCurve option off the prompts.
                bool askForMeetCurve = false;
                bool oG_MeetCurve = false;

                var rc = SurfaceRefittingCommandHelpers.PickFitCurveStuff(doc, out brep1Face, out curve, out projDir,
                    ref nExtraKnotsPerSpan, ref knotExtrema, ref bBezier, ref askForMeetCurve, ref oG_MeetCurve);
                if (rc != Result.Success)
                    return rc;

                var face0 = brep1Face.Faces[0];
                // The underlying surface ignores the face's trims; both the direction test and the
                // knot spans use it.
                var face0_surface = face0.UnderlyingSurface();

                var oG_Knots = new List<double>(0);
                {
                    if (nExtraKnotsPerSpan != 0)
                    {
                        bool bUDir = SurfaceRefittingCommandHelpers.getCurveUorVFlow(curve, face0_surface, tolerance, projDir);
                        int dir = bUDir ? 0 : 1;
                        int spanCount = face0_surface.SpanCount(dir);
                        double[] spanVector = face0_surface.GetSpanVector(dir);
                        double spanStart = spanVector[0];
                        double spanEnd = spanVector[spanCount];
                        for (int i = 0; i < spanCount; i++)
                        {
                            double s0 = spanVector[i];
                            double s1 = spanVector[i + 1];
                            for (int j = 0; j < nExtraKnotsPerSpan; j++)
                            {
                                double w = (j + 1.0) / (nExtraKnotsPerSpan + 1.0);
                                double t = (1.0 - w) * s0 + w * s1;
                                oG_Knots.Add((t - spanStart) / (spanEnd - spanStart));
                            }
                        }
                    }

                    if (knotExtrema > 0.0)
                    {
                        int n = oG_Knots.Count;
                        if (n == 0)
                            oG_Knots.Add(knotExtrema);
                        else if (knotExtrema < oG_Knots[0])
                            oG_Knots.Insert(0, knotExtrema);
                        else if (knotExtrema > oG_Knots[n - 1])
                            oG_Knots.Add(knotExtrema);
                        else
                        {
                            for (int i = 0; i < n - 1; i++)
                            {
                                if (knotExtrema > oG_Knots[i] && knotExtrema < oG_Knots[i + 1])
                                {
                                    oG_Knots.Insert(i + 1, knotExtrema);
                                    break;
                                }
                            }
                        }
                    }

                    if (knotExtrema > 0.0)
                    {
                        int n = oG_Knots.Count;
                        if (n == 0)
                            oG_Knots.Add(knotExtrema);
                        else if (knotExtrema < oG_Knots[0])
                            oG_Knots.Insert(0, knotExtrema);
                        else if (knotExtrema > oG_Knots[n - 1])
                            oG_Knots.Add(knotExtrema);
                        else
                        {
                            for (int i = 0; i < n - 1; i++)
                            {
                                if (knotExtrema > oG_Knots[i] && knotExtrema < oG_Knots[i + 1])
                                {
                                    oG_Knots.Insert(i + 1, knotExtrema);
                                    break;
                                }
                            }
                        }
                    }
                }

                // The knot list and an output curve array are wrapped so the native fit can read
                // the knots and fill the curve array.
                var oG_KnotsSimpleArray = new SimpleArrayDouble(oG_Knots);
                var resultCrvs = new SimpleArrayCurvePointer();

                n_new_objects = UnsafeNativeMethods.RHC_RhFitCurveToSurface(Interop.NativeGeometryConstPointer(face0_surface),
                    Interop.NativeGeometryConstPointer(curve), projDir,
                    oG_KnotsSimpleArray.ConstPointer(), tolerance, bBezier,
                    resultCrvs.NonConstPointer(), ref max_deviation);

                // The native call returns how many curves it produced; 0 means the fit failed and
                // nothing is added.
                if (n_new_objects == 0)
                {
                    RhinoApp.WriteLine(LocalizeString("FitCurveToSurface failed.", 2116));
                    return Result.Nothing;
                }

                // Each returned curve is added to the document with default attributes.
                var resultNurbsCurves = resultCrvs.ToNonConstArray();
                for (int i = 0; i < n_new_objects; i++)
                    doc.Objects.Add(resultNurbsCurves[i]);

                doc.Views.Redraw();

                return Result.Success;
            }
        }
    }
}
