/*
 * Grasshopper component that draws points as styled symbols in the Rhino viewports. Each solution
 * starts in BeforeSolveInstance, which empties the clipping box and the point groups. Every
 * SolveInstance iteration then grows the box by its point and adds the point to the list keyed by
 * its display properties. DrawViewportWires issues one DrawPoints call per distinct display, and
 * ClippingBox reports the gathered box.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;

namespace FieldComponents
{
    /// <summary>
    /// Draws symbols on screen.
    /// </summary>
    public class Component_SymbolDisplay : GH_Component
    {
        /// <summary>
        /// Union of every accepted point in the current solution, so the viewport's clipping range
        /// includes all symbols.
        /// </summary>
        private BoundingBox _clip = BoundingBox.Empty;
        /// <summary>
        /// Points whose SymbolDisplay keys compare equal share one list and are drawn in a single
        /// call.
        /// </summary>
        private readonly Dictionary<SymbolDisplay, List<Point3d>> _symbols = new Dictionary<SymbolDisplay, List<Point3d>>();

        /// <inheritdoc />
        public Component_SymbolDisplay()
          : base("Symbol Display", "Symbol", "Display symbols", "Display", "Preview")
        { }


        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            var displayParam = new Parameter_SymbolDisplayProperties();
            pManager.AddPointParameter("Location", "P", "Symbol location", GH_ParamAccess.item);
            pManager.AddParameter(displayParam, "Display", "D", displayParam.Description, GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        { }

        protected override void BeforeSolveInstance()
        {
            _clip = BoundingBox.Empty;
            this._symbols.Clear();
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            SymbolDisplay display = null;
            Point3d point = Point3d.Unset;

            if (!DA.GetData(0, ref point)) return;
            if (!DA.GetData(1, ref display)) return;

            // Invalid points and displays are skipped, so they neither widen _clip nor get drawn.
            if (!point.IsValid) return;
            if (!display.IsValid) return;

            _clip = BoundingBox.Union(_clip, point);

            if (_symbols.TryGetValue(display, out var list)) list.Add(point);
            else
            {
                list = new List<Point3d> { point };
                _symbols.Add(display, list);
            }
        }

        public override BoundingBox ClippingBox
        {
            get
            {
                // A locked component contributes no clipping box, matching DrawViewportWires,
                // which draws nothing while locked.
                if (Locked) return BoundingBox.Empty;
                return _clip;
            }
        }

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            if (Locked) return;
            if (this._symbols.Count == 0) return;

            foreach (var pair in _symbols)
            {
                var display = pair.Key;
                var points = pair.Value;
                // The last argument is the inverse of WorldSpace, which the advanced symbol
                // component sets from its Adjust input.
                args.Display.DrawPoints(points, display.Style, display.EdgeColour, display.FillColour, display.PrimaryRadius, display.EdgeWidth, display.SecondaryRadius, display.Rotation, !display.WorldSpace);
            }
        }

        /// <inheritdoc />
        public override Guid ComponentGuid => new Guid("{62D5EAD4-53C4-4D0B-B5CE-6BD6E0850AB8}");

        /// <inheritdoc />
        protected override System.Drawing.Bitmap Icon => Properties.Resources.SymbolDisplay_24x24;

        /// <inheritdoc />
        public override GH_Exposure Exposure => GH_Exposure.tertiary | GH_Exposure.obscure;
    }
}
