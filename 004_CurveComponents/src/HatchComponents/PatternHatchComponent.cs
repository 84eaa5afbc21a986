/*
 * Grasshopper component that turns boundary curves into Rhino hatches with one of nine standard
 * patterns, previews them in the viewport and can bake them into the document; it has no outputs.
 * BeforeSolveInstance clears the shared hatch list and clipping box and reads whether the angle
 * input is in degrees. Each SolveInstance call then appends its hatches and widens the box, and
 * the draw and bake overrides read that accumulated list. Pattern choices travel as negative
 * indices, which FindOrCreatePattern decodes into a named entry in the pattern table.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;

using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;

namespace HatchComponents
{
    public sealed class PatternHatchComponent : GH_Component
    {
        /// <summary>
        /// Set once per solution in BeforeSolveInstance and read by every SolveInstance call;
        /// together with _clip and _hatches, this state accumulates across all iterations of one
        /// solution.
        /// </summary>
        bool _degrees;
        BoundingBox _clip;
        readonly List<Hatch> _hatches = new List<Hatch>();

        public PatternHatchComponent()
          : base("Pattern Hatch", "PHatch", "Create a patterned hatch", "Display", "Dimensions")
        {
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                var icon = new Bitmap(24, 24, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                using (var graphics = Graphics.FromImage(icon))
                {
                    graphics.FillRectangle(Brushes.LightGray, 0, 0, 23, 23);
                    graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    using (var hatchPen = new Pen(Color.DimGray, 2f))
                    {
                        for (int offset = -10; offset < 50; offset += 7)
                        {
                            graphics.DrawLine(hatchPen, offset, -2, offset + 10, 30);
                            graphics.DrawLine(hatchPen, -2, offset, 30, offset - 10);
                        }
                    }
                    graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
                    using (var highlightPen = new Pen(Color.FromArgb(128, 255, 255, 255)))
                    {
                        graphics.DrawRectangle(highlightPen, 1, 1, 23, 23);
                    }
                    using (var shadowPen = new Pen(Color.FromArgb(80, 0, 0, 0)))
                    {
                        graphics.DrawRectangle(shadowPen, -1, -1, 23, 23);
                    }
                    graphics.DrawRectangle(Pens.Black, 0, 0, 23, 23);
                }
                return icon;
            }
        }

        public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;
        public override Guid ComponentGuid => new Guid("{5F9E4549-8135-4A90-97C8-8A34BF05E99A}");

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter(
                "Boundaries",
                "B",
                "Boundary curves for hatch objects",
                GH_ParamAccess.list
                );

            pManager.AddIntegerParameter(
                "Pattern",
                "P",
                "Hatch pattern style",
                GH_ParamAccess.item,
                0
                );

            pManager.AddNumberParameter(
                "Scale",
                "S",
                "Pattern scale",
                GH_ParamAccess.item,
                1.0
                );

            pManager.AddAngleParameter(
                "Angle",
                "A",
                "Pattern angle",
                GH_ParamAccess.item,
                0.0
                );

            // Index 1 is the Pattern input registered above. Naming the values 0–8 lets users pick
            // patterns by name, and the numbers match the range SolveInstance clamps to and the
            // cases PatternName maps.
            var p = ((GH_ParamManager)pManager)[1] as Param_Integer;
            

            p.AddNamedValue("Solid", 0);
            p.AddNamedValue("Single Line", 1);
            p.AddNamedValue("Double Line", 2);
            p.AddNamedValue("Triple Line", 3);
            p.AddNamedValue("Dashed Line", 4);
            p.AddNamedValue("Square Grid", 5);
            p.AddNamedValue("Triangle Grid", 6);
            p.AddNamedValue("Plus Grid", 7);
            p.AddNamedValue("Squares", 8);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
        }

        /// <inheritdoc/>
        protected override void BeforeSolveInstance()
        {
            // Reset here rather than in SolveInstance because SolveInstance runs once per data
            // iteration and must add to, not replace, the hatches from earlier iterations.
            _clip = BoundingBox.Empty;
            _hatches.Clear();

            var a = Params.Input[3] as Param_Number;
            _degrees = a.UseDegrees;
        }

        /// <inheritdoc/>
        protected override void SolveInstance(IGH_DataAccess access)
        {
            var boundaries = new List<Curve>();
            var pattern_index = 0;
            var scale = 1.0;
            var angle = 0.0;

            // Any missing input ends this iteration with no hatches added.
            if (!access.GetDataList(0, boundaries)) return;
            if (!access.GetData(1, ref pattern_index)) return;
            if (!access.GetData(2, ref scale)) return;
            if (!access.GetData(3, ref angle)) return;

            // Out-of-range pattern numbers are clamped with a warning, so -2 becomes 0 (solid) and
            // 12 becomes 8.
            if (pattern_index < 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The lowest standard pattern index is zero.");
                pattern_index = 0;
            }

            if (pattern_index > 8)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The highest standard pattern index is eight.");
                pattern_index = 8;
            }

            // Unlike the pattern, a scale below 1e-6 is an error and produces nothing for this
            // iteration.
            if (scale < 1e-6)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Scale value may not be less than 1e-6");
                return;
            }

            // Hatch.Create takes the rotation in radians, so degree input is converted first.
            if (_degrees) angle = RhinoMath.ToRadians(angle);

            // The pattern number is passed as -1 - index, so pattern 3 passes -4;
            // FindOrCreatePattern reverses this when baking.
            var hatches = Hatch.Create(boundaries, -1 - pattern_index, angle, scale, Grasshopper.Instances.ActiveRhinoDoc.ModelAbsoluteTolerance);

            foreach (var hatch in hatches)
            {
                // The union with the initially empty box adopts the first hatch's box, so
                // ClippingBox ends up covering the hatches from every iteration.
                _clip.Union(hatch.GetBoundingBox(true));
                _hatches.Add(hatch);
            }
        }

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            // Hatches are drawn in the wire colour, switching to the selection colour while the
            // component is selected.
            var hatch_color = Attributes.Selected
              ? args.WireColour_Selected
              : args.WireColour;

            foreach (var hatch in _hatches)
                args.Display.DrawHatch(hatch, hatch_color, Color.Transparent);
        }

        public override BoundingBox ClippingBox => _clip;

        public override void BakeGeometry(RhinoDoc doc, ObjectAttributes att, List<Guid> obj_ids)
        {
            foreach (var self_hatch in _hatches)
            {
                // Each hatch's stored pattern index is resolved to a real entry in the target
                // document's table. A duplicate receives that index, so the previewed hatches keep
                // their encoded value for later bakes.
                var pattern = FindOrCreatePattern(doc.HatchPatterns, self_hatch.PatternIndex);
                var doc_hatch = (self_hatch.Duplicate() as Hatch);
                
                doc_hatch.PatternIndex = pattern.Index;
                obj_ids.Add(doc.Objects.AddHatch(doc_hatch, att));
            }
        }

        /// <summary>
        /// Maps 1–8 to the matching default pattern name; 0 and every other value fall back to
        /// Solid.
        /// </summary>
        static string PatternName(int patternIndex)
        {
            switch (patternIndex)
            {
                case 1: return HatchPattern.Defaults.Hatch1.Name;
                case 2: return HatchPattern.Defaults.Hatch2.Name;
                case 3: return HatchPattern.Defaults.Hatch3.Name;
                case 4: return HatchPattern.Defaults.Dash.Name;
                case 5: return HatchPattern.Defaults.Grid.Name;
                case 6: return HatchPattern.Defaults.Grid60.Name;
                case 7: return HatchPattern.Defaults.Plus.Name;
                case 8: return HatchPattern.Defaults.Squares.Name;
            }
            return HatchPattern.Defaults.Solid.Name;
        }

        /// <summary>
        /// Decodes a negative index with -i - 1 (so -4 gives 3) and leaves non-negative ones
        /// unchanged, then looks up the default pattern by name. That default is added to the table
        /// only when no entry with the name exists; either way, the returned pattern carries its
        /// index in the document table.
        /// </summary>
        internal static HatchPattern FindOrCreatePattern(HatchPatternTable table, int grasshopperIndex)
        {
            var normalisedIndex = grasshopperIndex;

            if (normalisedIndex < 0)
            {
                normalisedIndex = -normalisedIndex - 1;
            }

            var name = PatternName(normalisedIndex);

            var existing = table.FindName(name);

            if (existing == null)
            {
                switch (normalisedIndex)
                {
                    case 1: return table[table.Add(HatchPattern.Defaults.Hatch1)];
                    case 2: return table[table.Add(HatchPattern.Defaults.Hatch2)];
                    case 3: return table[table.Add(HatchPattern.Defaults.Hatch3)];
                    case 4: return table[table.Add(HatchPattern.Defaults.Dash)];
                    case 5: return table[table.Add(HatchPattern.Defaults.Grid)];
                    case 6: return table[table.Add(HatchPattern.Defaults.Grid60)];
                    case 7: return table[table.Add(HatchPattern.Defaults.Plus)];
                    case 8: return table[table.Add(HatchPattern.Defaults.Squares)];
                    default: return table[table.Add(HatchPattern.Defaults.Solid)];
                }
            }

            return existing;
        }
    }
}
