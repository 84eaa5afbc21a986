using Grasshopper.Kernel;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace DimensionComponents
{
    /// <summary>
    /// A common component class from which all dimension components derive.
    /// </summary>
    public abstract class Component_AbstractDimension : GH_Component
    {
        /// <summary>
        /// One entry is added per solve iteration and the list is emptied in ClearData, so it holds
        /// exactly the current solution's dimensions.
        /// </summary>
        internal readonly List<IDimension> _dims = new List<IDimension>();
        private BoundingBox _box;

        protected Component_AbstractDimension(string name, string nickname, string description)
          : base(name, nickname, description, "Display", "Dimensions")
        { }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // We don't need any output parameters because dimensions are previews and will be
            // baked directly to Rhino as dimensions with the RhinoDoc context.
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        public override void ClearData()
        {
            base.ClearData();
            _box = BoundingBox.Empty;
            _dims.Clear();
        }
        /// <summary>
        /// Overriden to create a valid clipping box.
        /// </summary>
        protected override void AfterSolveInstance()
        {
            // Rebuilt after every iteration has run, so the box covers every dimension in the
            // solution.
            _box = BoundingBox.Empty;
            foreach (var dim in _dims)
                _box.Union(dim.BoundingBox);
        }

        /// <summary>
        /// Clipping box fo this dimension.
        /// </summary>
        public override BoundingBox ClippingBox
        {
            get
            {
                BoundingBox box = base.ClippingBox;
                // Uniting with the dimension box keeps previews from being clipped when they lie
                // outside the base geometry.
                box.Union(_box);
                return box;
            }
        }

        /// <summary>
        /// Perfom the actual viewport dawing operation, overriden to draw each dimension.
        /// </summary>
        /// <param name="args">Drawing arguments, including display and viewport information.</param>
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            // Mind that this is a 'viewport' render method, so will draw on viewport wire rendering.

            base.DrawViewportWires(args);

            // We use the same color used by other Grasshopper viewport components
            var color = args.WireColour;
            // Selected components use the selected wire colour, the same way standard previews do.
            if (Attributes.Selected) color = args.WireColour_Selected;

            foreach (var dim in _dims)
            {
                dim.Draw(args.Display, args.Viewport, color);
            }
        }

        /// <summary>
        /// Perform the actual bake operation, overriden to add each dimension.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="att">Set of attributes used by Grasshopper nodes (not bake) - null if not supplied.</param>
        /// <param name="obj_ids">List of all baked object guids, should be at least the size of _dims, not larger.</param>
        public override void BakeGeometry(RhinoDoc doc, ObjectAttributes att, List<Guid> obj_ids)
        {
            // Note that this method deals with the standard Rhino Object System.

            // The ObjectAttributes instance passed in may be null. In that case we create a new one:
            if (att == null) att = doc.CreateDefaultAttributes();

            // I do have access to layer information from att above, but that delegation can be
            // done on the dimension level, which allows for greater flexibility. We simply pass
            // down the att instance.

            base.BakeGeometry(doc, att, obj_ids);

            foreach (var dim in _dims)
            {
                Guid id;
                // Only successful bakes add an id, so obj_ids can end up with fewer entries than
                // _dims.
                if (dim.BakeGeometry(doc, att, out id))
                    obj_ids.Add(id);
            }
        }
    }

    /// <summary>
    /// A common component for all marker dimensions which allow for arbitrary connection of
    /// preview line to the text.
    /// </summary>
    public class Component_MarkerDimension : Component_AbstractDimension
    {
        public Component_MarkerDimension() : base("Marker Dimension", "MarkDim",
            "Create a text annotation at a point")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddLineParameter("Line", "L", "Dimension base line", GH_ParamAccess.item);
            // The default format uses argument index 2, so whatever MarkerDimension formats must
            // supply at least three arguments.
            pManager.AddTextParameter("Text", "T", "Dimension text", GH_ParamAccess.item, "Z={2:0.0}");
            pManager.AddNumberParameter("Size", "S", "Dimension size", GH_ParamAccess.item, 1.0);
            pManager.HideParameter(0); // mark as hidden, it will never show up because of drawing override
        }

        protected override System.Drawing.Bitmap Icon => CurveComponents.Properties.Resources.DimensionMarker_24x24;
        public override Guid ComponentGuid => new Guid("{C5208969-16F9-48AF-8A86-E500C033FB76}");

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Line line = Line.Unset;
            string text = null;
            double size = double.NaN;

            if (!DA.GetData(0, ref line))
                return;
            if (!DA.GetData(1, ref text))
                return;
            if (!DA.GetData(2, ref size))
                return;

            var dim = new MarkerDimension(line, text, size);
            // Nothing goes to an output; the dimension lives only in _dims for preview and bake.
            _dims.Add(dim);
        }
    }
    /// <summary>
    /// A common component for all line dimensions which dimension distance along a line.
    /// </summary>
    public class Component_LineDimension : Component_AbstractDimension
    {
        public Component_LineDimension() : base("Line Dimension", "LineDim",
            "Create a distance annotation along a line.")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddLineParameter("Line", "L", "Dimension base line", GH_ParamAccess.item);
            pManager.AddTextParameter("Text", "T", "Dimension text", GH_ParamAccess.item, "{0:0.00}");
            pManager.AddNumberParameter("Size", "S", "Dimension size", GH_ParamAccess.item, 1.0);
            pManager.HideParameter(0); // mark as hidden, it will never show up because of drawing override
        }

        public override Guid ComponentGuid => new Guid("{D78F026A-0109-4BCC-BF91-D08475711466}");
        protected override System.Drawing.Bitmap Icon => CurveComponents.Properties.Resources.DimensionLine_24x24;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Line line = Line.Unset;
            string text = null;
            double size = double.NaN;

            if (!DA.GetData(0, ref line))
                return;
            if (!DA.GetData(1, ref text))
                return;
            if (!DA.GetData(2, ref size))
                return;

            var dim = new LineDimension(line, text, size);
            // Each iteration adds its own dimension; they accumulate until ClearData runs.
            _dims.Add(dim);
        }
    }
}
