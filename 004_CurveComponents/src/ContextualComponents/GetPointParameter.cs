/*
 * Lets a user pick points in the Rhino viewport, stores them as this parameter's contextual data,
 * and converts points to and from [x,y,z] JSON arrays. AutoAssignContextualData uses one GetPoint
 * per pick and adds each point to a list that it pushes through AssignContextualData. It
 * recomputes with doc.NewSolution on every mouse move when Realtime is on, or after each pick when
 * Immediate is set. The Realtime flag comes from a menu toggle and is saved and loaded with the
 * document. ToT reads the same arrays that VolatileDataToJsonArray writes.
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

using GH_IO.Serialization;

using Newtonsoft.Json.Linq;

using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;


namespace ContextualComponents
{

    /// <summary>
    /// Point-typed contextual parameter with viewport preview; the IGH_PreviewObject members
    /// forward to the base class Preview_ helpers, and Hidden is kept in m_hidden.
    /// </summary>
    [Guid("997704BA-C1D3-4262-9090-927C81347CE6")]
    public sealed class GetPointParameter : ContextualParameter<GH_Point>, IGH_PreviewObject
    {
        /// <summary>
        /// Starts true, and only RealtimeClickHandler and Read change it. When true, picks redraw
        /// the full frame and every mouse move recomputes the document with the hover point
        /// appended.
        /// </summary>
        public bool Realtime
        {
            get;
            private set;
        } = true;

        bool m_hidden;

        public GetPointParameter() : base("Get Point", "Get Point", "Contextual point input.") { }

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
            ComponentServer.EmitObjectIcon(new Guid("FBAC3E32-F100-4292-8692-77240A42FD1A"))
        );


        protected override void Menu_AppendContextualItems(ToolStripDropDown menu)
        {
            var item = Menu_AppendItem(menu, "Realtime", RealtimeClickHandler, true, Realtime);
            item.ToolTipText = "Controls whether solutions are recomputed during point picks.";
        }

        /// <summary>
        /// Records undo before flipping so that undo brings back the previous value.
        /// </summary>
        void RealtimeClickHandler(object sender, EventArgs e)
        {
            RecordUndoEvent("Realtime context");
            Realtime = !Realtime;
        }

        public override bool Write(GH_IWriter writer)
        {
            writer.SetBoolean("Realtime", Realtime);

            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {

            bool realtime = true;
            // When the key is absent, realtime keeps its default of true, so documents saved without
            // it load with Realtime on.
            reader.TryGetBoolean("Realtime", ref realtime);
            Realtime = realtime;

            return base.Read(reader);
        }

        /// <summary>
        /// Returns false with no document, on cancel, or when Enter ends the loop with no points.
        /// Returns true when points were assigned, or when Undo with no points steps
        /// context.SolveIndex down.
        /// </summary>
        public override bool AutoAssignContextualData(GH_ParameterContext context)
        {
            var doc = OnPingDocument();
            if (doc == null)
                return false;
            
            var points = new List<Point3d>();
            // Clearing the data first, and solving at once when Realtime is on, makes downstream
            // results start from an empty list.
            AssignContextualData(points);

            if (Realtime)
                doc.NewSolution(false);

            for (; ; )
            {
                using (var gp = new GetPoint())
                {
                    // int.MaxValue stands for Undo not being offered, so OptionIndex never matches
                    // it.
                    int undoIdx = int.MaxValue;
                    if (context.SolveIndex > 0 || points.Count > 0)
                        undoIdx = gp.AddOption("Undo");

                    if (Realtime)
                        gp.FullFrameRedrawDuringGet = true;

                    gp.AcceptNothing(true);
                    // Previously picked points and the cursor are drawn as size-5 navy X marks.
                    gp.DynamicDraw += (s, e) =>
                    {
                        e.Display.DrawPoints(points, PointStyle.X, 5, Color.Navy);
                        e.Display.DrawPoint(e.CurrentPoint, PointStyle.X, 5, Color.Navy);
                    };
                    gp.MouseMove += (s, e) =>
                    {
                        if (Realtime)
                        {
                            // A copy of the list gets the hover point, so the trial point never
                            // enters the picked list itself.
                            AssignContextualData(new List<Point3d>(points) { e.Point });
                            doc.NewSolution(false);
                        }
                    };
                    gp.SetCommandPrompt(String.Format(ImpliedPrompt, points.Count));

                    if (points.Count > 0)
                    {
                        gp.AddSnapPoints(points.ToArray());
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
                        // AtMost caps the count: with AtMost 3, the third pick ends the loop
                        // without the Immediate refresh, and the assignment after the loop covers
                        // it.
                        points.Add(gp.Point());
                        if (points.Count >= AtMost)
                        {
                            break;
                        }
                        else if (Immediate)
                        {
                            AssignContextualData(points);
                            doc.NewSolution(false);
                        }
                    }
                    else if (rc == GetResult.Option && gp.OptionIndex() == undoIdx)
                    {
                        // Undo drops the last point and asks again. With no points left but
                        // context.SolveIndex above zero, it clears the data, decrements SolveIndex
                        // and returns true.
                        if (points.Count > 0)
                        {
                            points.RemoveAt(points.Count - 1);
                            AssignContextualData(points);
                            doc.NewSolution(false);
                        }
                        else if (context.SolveIndex > 0)
                        {
                            points.Clear();
                            AssignContextualData(points);
                            doc.NewSolution(false);
                            context.SolveIndex--;
                            return true;
                        }
                        continue;
                    }
                }
            }

            if (points.Count == 0)
            {
                return false;
            }

            AssignContextualData(points);
            return true;
        }

        protected override GH_Point ToT(object value)
        {
            if (value is Point3d pt)
            {
                return new GH_Point(pt);
            }
            else if (value is JArray arr)
            {
                // A JArray must hold at least three numbers, read as x, y and z; for example
                // [1,2,3] gives the point (1,2,3). Other inputs return null.
                pt = new Point3d((double)arr[0], (double)arr[1], (double)arr[2]);
                return new GH_Point(pt);
            }

            return null;
        }

        protected override object FromT(GH_Point value)
        {
            return value.Value;
        }

        /// <summary>
        /// Every value castable to Point3d is written as an indented [x,y,z] row, with commas
        /// between rows; nulls are skipped, and values that fail the cast are dropped. Two points
        /// (0,0,0) and (1,2,3) yield "[", "  [0,0,0],", "  [1,2,3]", "]".
        /// </summary>
        public override string VolatileDataToJsonArray(int padding)
        {
            string pad = "".PadRight(padding);
            var sb = new System.Text.StringBuilder();
            sb.AppendLine("[");

            var points = new List<Point3d>();
            foreach (var val in VolatileData.AllData(true))
            {
                if (val.CastTo(out Point3d pt))
                    points.Add(pt);
            }

            var written = false;
            foreach(var pt in points)
            {
                if (written)
                    sb.AppendLine(",");

                // Numbers are formatted with the invariant culture, so the decimal separator is
                // always a period and the array syntax stays intact.
                sb.Append(pad + String.Format(System.Globalization.CultureInfo.InvariantCulture, "  [{0},{1},{2}]", pt.X, pt.Y, pt.Z));
                written = true;
            }

            sb.AppendLine();
            sb.AppendLine(pad + "]");
            return sb.ToString();
        }
    }
}
