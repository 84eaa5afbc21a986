/*
 * Display conduit that previews a box edit in the views of one document. On each overlay pass it
 * draws the edit box (full box, rectangle or no outline, depending on ClassifyBox) and its center
 * point, then draws each object under its pending transform. In global mode one shared box and
 * Xform come from the view model; in local mode each BoxEditObject supplies its own points and
 * Xform. Point and line settings are read from the current pipeline before drawing, and the
 * pipeline's object color is restored at the end.
 */
using System.Drawing;
using Rhino.Collections;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Commands.Commands.BoxEdit
{
    class BoxEditViewDraw
        : DisplayConduit
    {
        private BoxEditViewModel ViewModel { get; }

        /// <summary>
        /// The default box color is the document's current layer color at construction time;
        /// SetGlobalBBoxColor replaces it.
        /// </summary>
        public BoxEditViewDraw(BoxEditViewModel viewModel, bool enabled)
        {
            ViewModel = viewModel;
            m_cp_color = viewModel.Document.Layers.CurrentLayer.Color;
            Enabled = enabled;
        }

        public void SetGlobalBBoxColor(Color color)
        {
            m_cp_color = color;
        }

        /// <summary>
        /// Caches the pipeline for the draw helpers and refreshes point size, point style and curve
        /// thickness from its attributes; when the attributes are null, the previous or default
        /// values stay in effect.
        /// </summary>
        private bool SetDisplayPipeline(DisplayPipeline dp)
        {
            if (null == dp)
                return false;
            m_dp = dp;
            if (null != m_dp.DisplayPipelineAttributes)
            {
                m_n_cv_size = (int)m_dp.DisplayPipelineAttributes.PointRadius;
                m_e_cv_style = m_dp.DisplayPipelineAttributes.PointStyle;
                m_n_cp_wire_thickness = m_dp.DisplayPipelineAttributes.CurveThickness;
            }
            return true;
        }

        /// <summary>
        /// Object color is used only when single-color mode is off and DrawOverlay has decided that
        /// per-object color applies; otherwise the box uses m_cp_color.
        /// </summary>
        private Color DrawColor()
        {
            if (!m_cp_single_color && m_use_object_color)
                return m_object_color;
            return m_cp_color;
        }

        private void DrawLine(Point3d pt0, Point3d p1)
        {
            if (m_cp_hidden)
                return;
            // The solid-lines flag selects between two dash patterns passed to DrawPatternedLine.
            int pattern = m_cp_solid_lines ? 0x1111111 : 0x1111;
            m_dp.DrawPatternedLine(new Line(pt0, p1), DrawColor(), pattern, m_n_cp_wire_thickness);
        }

        private void DrawPoint(Point3d pt)
        {
            if (m_cp_hide_points)
                return;
            m_dp.DrawPoint(pt, m_e_cv_style, m_n_cv_size, DrawColor());
        }

        /// <summary>
        /// Corners 0–3 form one face and 4–7 the opposite face, joined by edges 0–4, 1–5, 2–6 and
        /// 3–7; the remaining lines join midpoints of edges.
        /// </summary>
        private void DrawBox(Point3dList corners)
        {
            if (corners.Count < 8 || m_cp_hidden)
                return;
            DrawLine(corners[0], corners[1]);
            DrawLine(corners[1], corners[2]);
            DrawLine(corners[2], corners[3]);
            DrawLine(corners[3], corners[0]);
            DrawLine(corners[4], corners[5]);
            DrawLine(corners[5], corners[6]);
            DrawLine(corners[6], corners[7]);
            DrawLine(corners[7], corners[4]);
            DrawLine(corners[0], corners[4]);
            DrawLine(corners[1], corners[5]);
            DrawLine(corners[2], corners[6]);
            DrawLine(corners[3], corners[7]);
            //center axes
            DrawLine((corners[0] + corners[4]) * 0.5, (corners[1] + corners[5]) * 0.5);
            DrawLine((corners[1] + corners[5]) * 0.5, (corners[2] + corners[6]) * 0.5);
            DrawLine((corners[2] + corners[6]) * 0.5, (corners[3] + corners[7]) * 0.5);
            DrawLine((corners[3] + corners[7]) * 0.5, (corners[0] + corners[4]) * 0.5);
            DrawLine((corners[0] + corners[3]) * 0.5, (corners[1] + corners[2]) * 0.5);
            DrawLine((corners[1] + corners[2]) * 0.5, (corners[5] + corners[6]) * 0.5);
            DrawLine((corners[5] + corners[6]) * 0.5, (corners[4] + corners[7]) * 0.5);
            DrawLine((corners[4] + corners[7]) * 0.5, (corners[0] + corners[3]) * 0.5);
            DrawLine((corners[0] + corners[1]) * 0.5, (corners[4] + corners[5]) * 0.5);
            DrawLine((corners[4] + corners[5]) * 0.5, (corners[6] + corners[7]) * 0.5);
            DrawLine((corners[6] + corners[7]) * 0.5, (corners[2] + corners[3]) * 0.5);
            DrawLine((corners[2] + corners[3]) * 0.5, (corners[0] + corners[1]) * 0.5);
            DrawLine((corners[0] + corners[2]) * 0.5, (corners[4] + corners[6]) * 0.5);
            DrawLine((corners[1] + corners[6]) * 0.5, (corners[0] + corners[7]) * 0.5);
            DrawLine((corners[0] + corners[5]) * 0.5, (corners[3] + corners[6]) * 0.5);
        }

        /// <summary>
        /// Draws the four sides plus two lines joining the midpoints of opposite sides; e.g.
        /// corners (0,0), (2,0), (2,1), (0,1) give lines (1,0)–(1,1) and (2,0.5)–(0,0.5).
        /// </summary>
        private void DrawRectangle(Point3dList corners)
        {
            if (corners.Count < 4 || m_cp_hidden)
                return;
            DrawLine(corners[0], corners[1]);
            DrawLine(corners[1], corners[2]);
            DrawLine(corners[2], corners[3]);
            DrawLine(corners[3], corners[0]);
            // center axes
            DrawLine((corners[0] + corners[1]) * 0.5, (corners[2] + corners[3]) * 0.5);
            DrawLine((corners[1] + corners[2]) * 0.5, (corners[3] + corners[0]) * 0.5);
        }
        
        protected override void DrawOverlay(DrawEventArgs e)
        {
            // Draws nothing for views of any other document, or when no objects are staged.
            if ((e.RhinoDoc == null) || (e.RhinoDoc.RuntimeSerialNumber != ViewModel.DocumentRuntimeSerialNumber))
                return;

            if (ViewModel.ObjectCount() < 1)
                return;
            if (!SetDisplayPipeline(e.Display))
                return;
            // Per-object coloring applies in local mode or when only one object is staged; e.g.
            // three objects in global mode draw the box in m_cp_color.
            m_use_object_color = ViewModel.GetLocalMode() || (1 == ViewModel.ObjectCount());
            var cur_color = e.Display.DisplayPipelineAttributes.ObjectColor;
            if (!ViewModel.GetLocalMode())
            {
                if (ViewModel.ShowBbox)
                {
                    // Copies the view model's points, so transforming them for display leaves the
                    // stored points unchanged.
                    var box = new Point3dList(ViewModel.Points);
                    box.Transform(ViewModel.Xform);
                    int quad_type = BoxEditViewModel.ClassifyBox(box, out var corners);
                    // The shared box takes the first object's color; if that object is gone, the
                    // box falls back to m_cp_color.
                    var rhobj = ViewModel.GetObjects()[0].GetObject(e.RhinoDoc);
                    if (null != rhobj)
                        m_object_color = rhobj.Attributes.DrawColor(e.RhinoDoc);
                    else
                        m_use_object_color = false;
                    // Only classification 0 or 1 draws an outline; any other value leaves just the
                    // center point at index 8.
                    if (0 == quad_type)
                        DrawBox(box);
                    else if (1 == quad_type)
                        DrawRectangle(corners);
                    DrawPoint(box[8]);
                }
                if (ViewModel.Xform.IsValid && !ViewModel.Xform.IsIdentity)
                {
                    foreach (var boxobj in ViewModel.GetObjects())
                    {
                        var rhobj = boxobj.GetObject(e.RhinoDoc);
                        if (null != rhobj)
                        {
                            m_object_color = rhobj.Attributes.DrawColor(e.RhinoDoc);
                            // The pipeline's ObjectColor is overwritten so the preview uses the
                            // object's own color; it is restored after the loops.
                            e.Display.DisplayPipelineAttributes.ObjectColor = rhobj.Attributes.DrawColor(e.RhinoDoc);
                            e.Display.DrawObject(rhobj, ViewModel.Xform);
                        }
                    }
                }
            }
            else
            {
                foreach (var boxobj in ViewModel.GetObjects())
                {
                    var rhobj = boxobj.GetObject(e.RhinoDoc);
                    if (null != rhobj)
                    {
                        m_object_color = rhobj.Attributes.DrawColor(e.RhinoDoc);
                        if (ViewModel.ShowBbox)
                        {
                            // In local mode, each object's own nine points and transform define
                            // its box and its preview.
                            var box = new Point3dList(boxobj.Points);
                            box.Transform(boxobj.Xform);
                            var quad_type = BoxEditViewModel.ClassifyBox(box, out var corners);
                            if (0 == quad_type)
                                DrawBox(box);
                            else if (1 == quad_type)
                                DrawRectangle(corners);
                            DrawPoint(box[8]);
                        }
                        if (boxobj.Xform.IsValid && !boxobj.Xform.IsIdentity)
                        {
                            e.Display.DisplayPipelineAttributes.ObjectColor = DrawColor();
                            e.Display.DrawObject(rhobj, boxobj.Xform);
                        }
                    }
                }
            }
            // Restores the color saved at the start, so later drawing in this pass is unaffected.
            e.Display.DisplayPipelineAttributes.ObjectColor = cur_color;
        }

        private DisplayPipeline m_dp;
        private int             m_n_cv_size = 2;
        private PointStyle      m_e_cv_style = PointStyle.ControlPoint;
        private int             m_n_cp_wire_thickness = 1;
        private bool            m_cp_solid_lines;
        private bool            m_cp_single_color;
        private bool            m_cp_hide_points;
        private bool            m_cp_hidden;
        private Color           m_cp_color;
        private Color           m_object_color;
        private bool            m_use_object_color;
    }
}
