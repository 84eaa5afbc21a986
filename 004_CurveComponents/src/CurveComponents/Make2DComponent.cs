/*
 * Provides a Grasshopper component that turns input geometry into a flattened hidden line drawing
 * and outputs visible and hidden curves, each with its source index and a type label. By default
 * it does not solve on every upstream change. ExpireSolution marks it as awaiting a trigger, and
 * SolveInstance bails out until the custom attributes' Compute button sets ComputeOverride;
 * AfterSolveInstance then clears that flag again. The attributes enlarge the component's canvas
 * bounds with a button strip below the body and swap the original bounds back in around each base
 * call, so the standard drawing and mouse handling still see the normal body size. The Automatic
 * menu item toggles AutoCompute, which is saved with the document.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace CurveComponents
{
    /// <summary>
    /// Keeps three rectangles: the body size from the base layout, the enlarged total, and the
    /// button strip. The button strip has zero height when AutoCompute is on.
    /// </summary>
    public class Make2DComponentAttributes : GH_ComponentAttributes
    {
        readonly Make2DComponent _comp;
        RectangleF _baseBounds;
        RectangleF _thisBounds;
        RectangleF _trigBounds;

        public Make2DComponentAttributes(Make2DComponent component) : base(component)
        {
            if (component == null) throw new ArgumentNullException("component");
            _comp = component;
        }

        /// <summary>
        /// The base layout first sets Bounds to the plain body, which is saved before Bounds is
        /// widened.
        /// </summary>
        protected override void Layout()
        {
            base.Layout();
            _baseBounds = Bounds;
            _thisBounds = Bounds;
            // The strip starts 5 units below the body. With body (10, 20, 100, 60) the bottom is
            // 80, so the strip is (10, 85, 100, 22) when shown, and the union is (10, 20, 100,
            // 87).
            _trigBounds = new RectangleF(Bounds.X, Bounds.Bottom + 5, Bounds.Width, 0);
            // Height stays 0 in automatic mode, so the union equals the body and no button takes
            // space.
            if (!_comp.AutoCompute) _trigBounds.Height = 22;
            _thisBounds = RectangleF.Union(Bounds, _trigBounds);
            Bounds = _thisBounds;
        }

        /// <summary>
        /// Bounds is set back to the body size for the base render, so the standard body is drawn
        /// at its normal size, then restored to the enlarged area.
        /// </summary>
        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            Bounds = _baseBounds;
            base.Render(canvas, graphics, channel);
            Bounds = _thisBounds;

            // The button is drawn only on the Wires channel, and only when the strip has height,
            // that is, in manual mode.
            if (channel == GH_CanvasChannel.Wires && _trigBounds.Height > 0)
            {
                string caption = "Done";
                GH_Palette palette = GH_Palette.Normal;
                // Shows a blue Compute caption while a solve is pending; otherwise it shows Done
                // in the normal palette.
                if (_comp.AwaitingTrigger)
                {
                    caption = "Compute";
                    palette = GH_Palette.Blue;
                }
                var capsule = GH_Capsule.CreateTextCapsule(_trigBounds, _trigBounds, palette, caption);
                capsule.Render(graphics, Selected, _comp.Locked, _comp.Hidden);
            }
        }

        /// <summary>
        /// Each mouse handler runs the base logic against the body-only bounds and then restores
        /// the enlarged bounds, so clicks and drags on the body work as usual.
        /// </summary>
        public override GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            Bounds = _baseBounds;
            var response = base.RespondToMouseDoubleClick(sender, e);
            Bounds = _thisBounds;
            return response;
        }

        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            // A click in the button strip is always consumed. It starts a solve only when one is
            // pending, so clicking Done does nothing.
            if (_trigBounds.Height > 0 && _trigBounds.Contains(e.CanvasLocation))
            {
                if (_comp.AwaitingTrigger)
                {
                    // The override must be set before expiring, because SolveInstance checks it
                    // and skips the solve without it.
                    _comp.ComputeOverride = true;
                    _comp.ExpireSolution(true);
                }
                return GH_ObjectResponse.Handled;
            }
            Bounds = _baseBounds;
            var response = base.RespondToMouseDown(sender, e);
            Bounds = _thisBounds;
            return response;
        }

        public override GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            Bounds = _baseBounds;
            var response = base.RespondToMouseMove(sender, e);
            Bounds = _thisBounds;
            return response;
        }

        public override GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            Bounds = _baseBounds;
            var response = base.RespondToMouseUp(sender, e);
            Bounds = _thisBounds;
            return response;
        }
    }

    /// <summary>
    /// Make2D component
    /// </summary>
    public class Make2DComponent : GH_Component
    {
        public Make2DComponent()
          : base("Make2D", "Make2D", "Create a hidden line drawing from geometry", "Display", "Dimensions")
        {
            // Starts in manual mode; Read sets the same default when a saved file has no stored
            // value.
            AutoCompute = false;
        }

        public bool AutoCompute { get; set; }
        /// <summary>
        /// A one-shot flag that lets a single solve run in manual mode; AfterSolveInstance resets
        /// it.
        /// </summary>
        public bool ComputeOverride { get; set; }
        /// <summary>
        /// True from an expiry in manual mode until a solve gets past the manual-mode check.
        /// </summary>
        public bool AwaitingTrigger { get; private set; }
        public override void ExpireSolution(bool recompute)
        {
            // In manual mode every expiry, such as an input change, marks a pending solve, which
            // switches the button caption to Compute.
            if (!AutoCompute) AwaitingTrigger = true;
            base.ExpireSolution(recompute);
        }

        /// <summary>
        /// Attributes are created only once, so the custom button layout is kept for the
        /// component's lifetime.
        /// </summary>
        public override void CreateAttributes()
        {
            if (m_attributes == null) m_attributes = new Make2DComponentAttributes(this);
        }

        protected override void RegisterInputParams(GH_InputParamManager manager)
        {
            manager.AddGeometryParameter("Geometry", "G", "Geometry to include (Breps, Meshes and Curves only).", GH_ParamAccess.list);
            manager.AddPlaneParameter("Clipping Planes", "C", "Optional clipping planes.", GH_ParamAccess.list);
            manager.AddParameter(new Make2DViewParameter(
              "View",
              "V",
              "Make2D projection details",
              "Display",
              "Dimensions", GH_ParamAccess.item));
            manager.AddBooleanParameter("Tangent Edges", "Te", "Whether or not to compute tangent edges.", GH_ParamAccess.item, false);
            manager.AddBooleanParameter("Tangent Seams", "Ts", "Whether or not to compute tangent seams.", GH_ParamAccess.item, false);

            // Only the clipping planes input is optional, so missing geometry, view or tangent
            // flags stop the solve.
            manager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager manager)
        {
            manager.AddCurveParameter("Visible curves", "V", "List of visible curves", GH_ParamAccess.list);
            manager.AddIntegerParameter("Visible index", "Vi", "For each visible curve, index of source object", GH_ParamAccess.list);
            manager.AddTextParameter("Visible type", "Vt", "For each visible curve, type description", GH_ParamAccess.list);
            manager.AddCurveParameter("Hidden curves", "H", "List of hidden curves", GH_ParamAccess.list);
            manager.AddIntegerParameter("Hidden index", "Hi", "For each hidden curve, index of source object", GH_ParamAccess.list);
            manager.AddTextParameter("Hidden type", "Ht", "For each hidden curve, type description", GH_ParamAccess.list);
        }

        public override Guid ComponentGuid => new Guid("{96E40F6B-BA46-4102-BF15-EBF90471F4A0}");
        /// <summary>
        /// Puts the component in the fifth section of its toolbar panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quinary;
        protected override System.Drawing.Bitmap Internal_Icon_24x24 => Properties.Resources.Make2D_24x24;

        /// <summary>
        /// Reads the inputs, builds hidden line parameters, tags each geometry with its input
        /// position, computes the drawing, and splits the segments into visible and hidden output
        /// lists.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess access)
        {
            // In manual mode with no button click, the solve ends early and gap logic is disabled
            // for this skipped run.
            if (!AutoCompute && !ComputeOverride)
            {
                access.DisableGapLogic();
                return;
            }
            // Cleared before the inputs are read, so the button returns to Done even if a read
            // below fails and the solve stops.
            AwaitingTrigger = false;

            List<IGH_GeometricGoo> goos = new List<IGH_GeometricGoo>();
            List<Plane> clippingPlanes = new List<Plane>();
            ViewportInfo viewport = null;
            bool includeTangentEdges = false;
            bool includeTangentSeams = false;

            if (!access.GetDataList(0, goos)) return;
            if (!access.GetData(2, ref viewport)) return;
            if (!access.GetData(3, ref includeTangentEdges)) return;
            if (!access.GetData(4, ref includeTangentSeams)) return;
            // Read without checking, because this input is optional and an empty list just means
            // no clipping.
            access.GetDataList(1, clippingPlanes);

            if (goos.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Geometry list is empty.");
                return;
            }

            // Uses the document's absolute tolerance, so the drawing's precision follows the model
            // settings.
            var hlParams = new HiddenLineDrawingParameters
            {
                AbsoluteTolerance = DocumentTolerance(),
                IncludeTangentEdges = includeTangentEdges,
                IncludeTangentSeams = includeTangentSeams               
            };
            hlParams.SetViewport(viewport);

            foreach (var clippingPlane in clippingPlanes)
            {
                hlParams.AddClippingPlane(clippingPlane);
            }

            // The index counts every input item, including ones that fail to convert, so the Vi
            // and Hi outputs match positions in the Geometry input list. If item 1 fails, the next
            // item is still tagged 2.
            int i = -1;
            foreach (var goo in goos) {
                i++;
                GeometryBase geometry = GH_Convert.ToGeometryBase(goo);
                if (geometry == null)
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                        $"Data of type {goo.TypeName} could not be converted into Rhino geometry.");
                else
                {
                    // The position is passed as the tag that comes back later as each segment's
                    // source object tag.
                    if (!hlParams.AddGeometry(geometry, i))
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                            $"Geometry of type {geometry.GetType().Name} is not supported for hidden line drawings.");
                }
            }            

            // Flatten is set so the output curves are projected flat.
            hlParams.Flatten = true;
            // The second argument asks for a multithreaded computation. A null result ends the
            // solve with an error and leaves all outputs unset.
            var hiddenLineDrawing = HiddenLineDrawing.Compute(hlParams, true);
            if (hiddenLineDrawing == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Hidden line drawing failed to compute.");
                return;
            }

            var visibleCurves = new List<Curve>();
            var hiddenCurves = new List<Curve>();
            var visibleIndexes = new List<int>();
            var hiddenIndexes = new List<int>();
            var visibleTypes = new List<string>();
            var hiddenTypes = new List<string>();

            foreach (var segment in hiddenLineDrawing.Segments)
            {
                // Segments with a negative index are skipped.
                if (segment.Index < 0)
                    continue;
                // Segments with Unset visibility are skipped.
                if(segment.SegmentVisibility == HiddenLineDrawingSegment.Visibility.Unset)
                    continue;

                var curveSilhouetteType = segment.ParentCurve.SilhouetteType;
                var segmentVisibility = segment.SegmentVisibility;
                int originalIndex = -1;
                // Without a source object, the index output for that segment stays -1.
                var sourceObject = segment.ParentCurve.SourceObject;
                if (sourceObject != null)
                {
                    originalIndex = (int)sourceObject.Tag;
                }


                // Several labels can apply at once and are joined with commas. A scene silhouette
                // that is also a boundary gets "Silhouette, Boundary".
                var types = new List<string>();
                if (segment.IsSceneSilhouette)
                    types.Add("Silhouette");
                if (curveSilhouetteType.HasFlag(SilhouetteType.Boundary))
                    types.Add("Boundary");
                if (curveSilhouetteType.HasFlag(SilhouetteType.Crease) ||
                    curveSilhouetteType.HasFlag(SilhouetteType.OuterCrease))
                    types.Add("Crease");
                if (curveSilhouetteType.HasFlag(SilhouetteType.Tangent) ||
                    curveSilhouetteType.HasFlag(SilhouetteType.OuterTangent))
                    types.Add("Tangent");
                if (curveSilhouetteType.HasFlag(SilhouetteType.Seam))
                    types.Add("Seam");
                if (curveSilhouetteType.HasFlag(SilhouetteType.IntersectionCurve))
                    types.Add("Section");
                if (segmentVisibility.HasFlag(HiddenLineDrawingSegment.Visibility.Clipped))
                    types.Add("Clipped");
                // A segment that matches no classification is labelled Wire.
                if (types.Count == 0)
                    types.Add("Wire");

                // Clipped segments go to the visible outputs. Any visibility other than Hidden,
                // Visible or Clipped matches no case, so the segment is dropped.
                switch (segmentVisibility)
                {
                    case HiddenLineDrawingSegment.Visibility.Hidden:
                        // Curve, index and type are added together, so each hidden output list
                        // stays aligned, and the same holds for the visible lists.
                        hiddenCurves.Add(segment.CurveGeometry.DuplicateCurve());
                        hiddenIndexes.Add(originalIndex);
                        hiddenTypes.Add(string.Join(", ", types));
                        break;
                    case HiddenLineDrawingSegment.Visibility.Visible:
                    case HiddenLineDrawingSegment.Visibility.Clipped:      
                        visibleCurves.Add(segment.CurveGeometry.DuplicateCurve());
                        visibleIndexes.Add(originalIndex);
                        visibleTypes.Add(string.Join(", ", types));
                        break;
                }
            }

            // Output order matches RegisterOutputParams: visible curves, indexes and types, then
            // the hidden ones.
            access.SetDataList(0, visibleCurves);
            access.SetDataList(1, visibleIndexes);
            access.SetDataList(2, visibleTypes);
            access.SetDataList(3, hiddenCurves);
            access.SetDataList(4, hiddenIndexes);
            access.SetDataList(5, hiddenTypes);
        }

        /// <summary>
        /// Resets the one-shot override after every solve, so the next change in manual mode waits
        /// for another click.
        /// </summary>
        protected override void AfterSolveInstance()
        {
            ComputeOverride = false;
        }

        /// <summary>
        /// The checkmark shows the current AutoCompute state.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendItem(menu, "Automatic", AutomaticClicked, true, AutoCompute);
        }

        /// <summary>
        /// Records an undo step, flips the mode and re-lays out the attributes so the button strip
        /// appears or disappears.
        /// </summary>
        private void AutomaticClicked(object sender, EventArgs e)
        {
            RecordUndoEvent("Automatic Make2D solution");
            AutoCompute = !AutoCompute;
            Attributes.ExpireLayout();
            // Turning automatic on while a solve is pending runs it at once; every other case only
            // redraws the canvas.
            if (AwaitingTrigger && AutoCompute)
            {
                ComputeOverride = true;
                ExpireSolution(true);
            }
            else
                OnDisplayExpired(true);
        }

        /// <summary>
        /// The key written here is the one Read looks for.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            writer.SetBoolean("AutoComputeMake2D", AutoCompute);
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Documents saved without the key load in manual mode.
            AutoCompute = false; // our default if nothing is read
            if (reader.ItemExists("AutoComputeMake2D"))
                AutoCompute = reader.GetBoolean("AutoComputeMake2D");
            return base.Read(reader);
        }
    }
}
