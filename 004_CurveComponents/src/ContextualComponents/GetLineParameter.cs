/*
 * Lets a user pick lines in the Rhino viewport, stores them as this parameter's contextual data,
 * and converts lines to and from a JSON form. AutoAssignContextualData runs a loop in which each
 * pass asks for a start point and then an end point, with an Undo option. It pushes the growing
 * list through AssignContextualData and recomputes the document when Realtime or Immediate calls
 * for it. The Realtime flag is set from a menu toggle, kept with the document by Write and Read,
 * and read by the pick loop. ToT accepts the same {"from","to"} objects that
 * VolatileDataToJsonArray writes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using static Grasshopper.Instances;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Newtonsoft.Json.Linq;

using GH_IO.Serialization;

using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;


namespace ContextualComponents
{
    /// <summary>
    /// Line-typed contextual parameter that also draws its data in the viewport; the
    /// IGH_PreviewObject members pass straight to the base class Preview_ helpers, with Hidden held
    /// in m_hidden.
    /// </summary>
    [Guid("AF519C71-7DC1-4524-B8CC-ADD5544E2EF6")]
    public sealed class GetLineParameter : ContextualParameter<GH_Line>, IGH_PreviewObject
    {
        /// <summary>
        /// Starts true and is changed only by RealtimeClickHandler and Read. When true, the pick
        /// loop redraws the full frame and, once a start point is set, recomputes the document on
        /// every mouse move.
        /// </summary>
        public bool Realtime
        {
            get;
            private set;
        } = true;

        bool m_hidden;


        public GetLineParameter() : base("Get Line", "Get Line", "Contextual line input.") { }

        #region IGH_PreviewObject Members

        public bool Hidden
        {
            get => m_hidden;
            set => m_hidden = value;
        }

        public bool IsPreviewCapable
        {
            get => true;
        }

        public BoundingBox ClippingBox
        {
            get => Preview_ComputeClippingBox();
        }

        public void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            Preview_DrawMeshes(args);
        }

        public void DrawViewportWires(IGH_PreviewArgs args)
        {
            Preview_DrawWires(args);
        }

        #endregion

        protected override Bitmap Internal_Icon_24x24 => ContextualiseIcon
        (
            ComponentServer.EmitObjectIcon(new Guid("8529DBDF-9B6F-42e9-8E1F-C7A2BDE56A70"))
        );

        /// <summary>
        /// Returns null for anything that is neither a Line nor a JObject holding both "from" and
        /// "to" keys. Each key must hold at least three numbers; for example
        /// {"from":[0,0,0],"to":[1,2,3]} gives a line from the origin to (1,2,3).
        /// </summary>
        protected override GH_Line ToT(object value)
        {

            if (value is Line ln)
            {
                return new GH_Line(ln);
            }
            else if (value is JObject obj &&
                     obj.TryGetValue("from", out JToken jfrom) &&
                     obj.TryGetValue("to", out JToken jto)
                )
            {
                var from = new Point3d((double)jfrom[0], (double)jfrom[1], (double)jfrom[2]);
                var to = new Point3d((double)jto[0], (double)jto[1], (double)jto[2]);
                return new GH_Line(new Line(from, to));
            }

            return null;
        }

        /// <summary>
        /// Unwraps the Rhino Line held by the goo wrapper, the inverse of the first branch of ToT.
        /// </summary>
        protected override object FromT(GH_Line value)
        {
            return value.Value;
        }

        protected override void Menu_AppendContextualItems(ToolStripDropDown menu)
        {
            var item = Menu_AppendItem(menu, "Realtime", RealtimeClickHandler, true, Realtime);
            item.ToolTipText = "Controls whether solutions are recomputed during point picks.";
        }

        /// <summary>
        /// The undo record is taken before the flag flips so that undoing restores the earlier
        /// value.
        /// </summary>
        void RealtimeClickHandler(object sender, EventArgs e)
        {
            RecordUndoEvent("Realtime context");
            Realtime = !Realtime;
        }

        /// <summary>
        /// The flag is written under the key "Realtime", which Read looks up, before the base data
        /// is written.
        /// </summary>
        public override bool Write(GH_IWriter writer)
        {
            writer.SetBoolean("Realtime", Realtime);

            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {

            bool realtime = true;
            // If the key is missing, realtime stays true, so files without it open with Realtime
            // on.
            reader.TryGetBoolean("Realtime", ref realtime);
            Realtime = realtime;

            return base.Read(reader);
        }

        /// <summary>
        /// Returns false when the parameter has no document, when the user cancels, or when Enter
        /// ends picking with no lines. Returns true when at least one line was assigned, or when
        /// Undo steps back with context.SolveIndex above zero.
        /// </summary>
        public override bool AutoAssignContextualData(GH_ParameterContext context)
        {
            var doc = OnPingDocument();
            if (doc == null)
                return false;

            // Assigning the empty list first drops any data left from an earlier run before
            // picking starts.
            var lines = new List<Line>();
            AssignContextualData(lines);

            for (;;)
            {
                // Each pass uses a fresh GetPoint, so handlers, options and the start point do not
                // carry over; the first Get takes the start point and the second takes the end
                // point.
                using (var gp = new GetPoint())
                {
                    // Endpoints go in pairs: line i fills slots 2i and 2i+1, so two lines give
                    // four snap points.
                    var pts = new Point3d[lines.Count * 2];
                    for (int i = 0; i < lines.Count; i++)
                    {
                        pts[i * 2] = lines[i].From;
                        pts[i * 2 + 1] = lines[i].To;
                    }
                    if (pts.Length > 0)
                    {
                        gp.AddSnapPoints(pts);
                    }


                    // int.MaxValue marks Undo as not offered, so the option checks below cannot
                    // match it.
                    int undoIdx = int.MaxValue;
                    if (context.SolveIndex > 0 || lines.Count > 0)
                        undoIdx = gp.AddOption("Undo");


                    // The draw and mouse handlers capture this local, so they see no start during
                    // the first Get and the chosen start during the second Get.
                    var startPoint = Point3d.Unset;
                    if (Realtime)
                        gp.FullFrameRedrawDuringGet = true;

                    gp.AcceptNothing(true);
                    gp.DynamicDraw += (s, e) =>
                    {
                        var preLine = false;
                        // One slot per endpoint plus the cursor, and one more when a start point
                        // exists: two lines with a start point give six slots, with endpoints in 0
                        // to 3, the start in 4 and the cursor in 5.
                        var len = lines.Count * 2 + 1;
                        if (startPoint.IsValid)
                        {
                            preLine = true;
                            ++len;
                        }

                        var drawPts = new Point3d[len];
                        for(int i = 0; i < lines.Count; i++)
                        {
                            drawPts[i * 2] = lines[i].From;
                            drawPts[i * 2 + 1] = lines[i].To;
                        }

                        if (preLine)
                        {
                            drawPts[drawPts.Length - 2] = startPoint;
                        }
                        drawPts[drawPts.Length - 1] = e.CurrentPoint;

                        e.Display.DrawLines(lines, Color.Navy);
                        e.Display.DrawPoints(drawPts, PointStyle.X, 5, Color.Navy);


                    };
                    // During the second Get with Realtime on, the assigned data is the picked
                    // lines plus a trial line from the start to the cursor, and the document is
                    // recomputed on each move.
                    gp.MouseMove += (s, e) =>
                    {
                        if (Realtime)
                        {
                            if (startPoint.IsValid)
                            {
                                AssignContextualData(new List<Line>(lines) { new Line(startPoint, e.Point) });
                                doc.NewSolution(false);
                            }
                        }
                    };
                    gp.SetCommandPrompt(String.Format(ImpliedPrompt, lines.Count));

                    if (lines.Count > 0)
                    {
                        var snapPts = new Point3d[lines.Count * 2];
                        for (int i = 0; i < lines.Count; i++)
                        {
                            snapPts[i * 2] = lines[i].From;
                            snapPts[i * 2 + 1] = lines[i].To;
                        }

                        gp.AddSnapPoints(snapPts);

                    }

                    var rc = gp.Get();
                    if (rc == GetResult.Cancel)
                    {
                        return false;
                    }
                    else if (rc == GetResult.Nothing)
                    {
                        break;
                    }
                    else if (rc == GetResult.Point)
                    {
                        startPoint = gp.Point();
                    }
                    else if (rc == GetResult.Option && undoIdx == gp.OptionIndex())
                    {
                        // Undo in the first Get removes the last line and restarts the loop. With
                        // no lines but context.SolveIndex above zero, it clears the data, lowers
                        // SolveIndex and returns true.
                        if (lines.Count > 0)
                        {
                            lines.RemoveAt(lines.Count - 1);
                            AssignContextualData(lines);
                            doc.NewSolution(false);
                            continue;
                        }
                        else if (context.SolveIndex > 0)
                        {
                            lines.Clear();
                            AssignContextualData(lines);
                            doc.NewSolution(false);
                            context.SolveIndex--;
                            return true;
                        }
                    }

                    // Any first-Get result that set no start point ends the pick with false.
                    if (!startPoint.IsValid)
                    {
                        return false;
                    }
                    

                    // The start point becomes the base point, and a rubber-band line is drawn from
                    // it to the cursor during the second Get.
                    gp.SetBasePoint(startPoint, true);
                    gp.DrawLineFromPoint(startPoint, true);

                    rc = gp.Get();
                    if (rc == GetResult.Cancel)
                    {
                        return false;
                    }
                    else if (rc == GetResult.Nothing)
                    {
                        break;
                    }
                    else if (rc == GetResult.Point)
                    {

                        // Once the list reaches AtMost the loop stops and the assignment after the
                        // loop covers it; otherwise, when Immediate is set, the data and solution
                        // are refreshed after each line.
                        lines.Add(new Line(startPoint, gp.Point()));
                        if (lines.Count >= AtMost)
                        {
                            break;
                        }
                        else if (Immediate)
                        {
                            AssignContextualData(lines);
                            doc.NewSolution(false);
                        }
                    }
                    else if (rc == GetResult.Option && undoIdx == gp.OptionIndex())
                    {
                        // Undo during the second Get discards the pending start: the data is reset
                        // to the finished lines, dropping any realtime trial line, and the next
                        // pass asks for a new start.
                        AssignContextualData(lines);
                        doc.NewSolution(false);
                    }
                }
            }

            // Enter pressed with no lines picked ends with false; otherwise the final list is
            // assigned.
            if (lines.Count == 0)
            {
                return false;
            }

            AssignContextualData(lines);
            return true;
        }

        /// <summary>
        /// Each value that casts to Line becomes one {"from","to"} object on its own padded row,
        /// with commas between rows and nulls skipped. One line from (0,0,0) to (1,2,3) with
        /// padding 0 gives "[", then "  {"from": [0,0,0], "to": [1,2,3]}", then "]". With no lines
        /// the output is "[", an empty row, and "]".
        /// </summary>
        public override string VolatileDataToJsonArray(int padding)
        {
            string pad = "".PadRight(padding);
            var sb = new System.Text.StringBuilder();
            sb.AppendLine("[");

            var lines = new List<Line>();
            foreach (var val in VolatileData.AllData(true))
            {
                if (val.CastTo(out Line line))
                    lines.Add(line);
            }

            var written = false;
            foreach (var line in lines)
            {
                if (written)
                    sb.AppendLine(",");

                // The doubled braces are escaped literal braces in String.Format. Numbers use the
                // invariant culture, so the decimal separator is always a period.
                sb.Append(pad + String.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "  {{\"from\": [{0},{1},{2}], \"to\": [{3},{4},{5}]}}",
                    line.FromX, line.FromY, line.FromZ, line.ToX, line.ToY, line.ToZ
                ));
                written = true;
            }

            sb.AppendLine();
            sb.AppendLine(pad + "]");
            return sb.ToString();
        }
    }
}
