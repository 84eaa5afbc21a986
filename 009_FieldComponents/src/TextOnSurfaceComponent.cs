/*
 * Grasshopper component that turns a string into text breps, scales them to a height and lays them
 * along a base curve, optionally thickened. SolveInstance builds the letters at unit height on
 * world XY. ResizeSymbols then places their left middle point at the origin, and ClipBaseLine
 * trims the curve to a centred piece as long as the text. PositionSymbol maps each brep from its
 * spot on the straight text axis to the same fraction of length along that piece, oriented by
 * DefineNormal's function.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.DocObjects;
using Rhino.Geometry;
using Font = Rhino.DocObjects.Font;

namespace FieldComponents
{
    public sealed class TextOnSurfaceComponent : GH_Component
    {
        public TextOnSurfaceComponent()
            : base("Text On Surface", "TextSrf", "Create a collection of textual symbols aligned on a surface.", "Sets", "Text") { }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.TextOnSurface_24x24;
        public override GH_Exposure Exposure => GH_Exposure.senary | GH_Exposure.obscure;
        public override Guid ComponentGuid => new Guid("{28504F1F-A8D9-40C8-B8AA-529413456258}");

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Text", "T", "Text to create.", GH_ParamAccess.item, "ABCdef123");
            pManager.AddTextParameter("Font", "F", "Font name, with optional 'Bold' or 'Italic' tags.", GH_ParamAccess.item, "Sans Bold:no Italic:no");
            pManager.AddNumberParameter("Height", "H", "Height of text shapes.", GH_ParamAccess.item, 1.0);
            pManager.AddNumberParameter("Depth", "D", "Depth of text shapes.", GH_ParamAccess.item, 0.4);
            pManager.AddCurveParameter("Base Line", "B", "Base line for text.", GH_ParamAccess.item);
            pManager.AddGenericParameter("Base Surface", "S", "Optional base surface for text orientation. Surfaces, meshes and SubDs are all allowed.", GH_ParamAccess.item);
            // Only the surface is optional; without it DefineNormal falls back to normals taken
            // from the base curve.
            pManager[5].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Symbols", "S", "Symbols making up the text shapes.", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string txt = null;
            string fnt = null;
            double height = 0;
            double depth = 0;

            Curve baseCurve = null;
            object baseSurface = null;

            if (!DA.GetData(0, ref txt)) return;
            if (!DA.GetData(1, ref fnt)) return;
            if (!DA.GetData(2, ref height)) return;
            if (!DA.GetData(3, ref depth)) return;
            if (!DA.GetData(4, ref baseCurve)) return;
            // The result is ignored: a missing surface leaves baseSurface null, which selects the
            // curve-based normal.
            DA.GetData(5, ref baseSurface);

            // Empty or whitespace-only text yields no output rather than an error.
            if (string.IsNullOrWhiteSpace(txt)) return;

            var symbols = CreateSymbols(txt, fnt);
            if (symbols == null || symbols.Length == 0) throw new Exception("Could not create any valid text shapes.");

            var normal = DefineNormal(baseSurface, baseCurve);
            if (normal == null) throw new Exception("Normal resolver logic could not be constructed for the given base surface.");

            // The base curve's length caps the text width.
            var bbox = ResizeSymbols(symbols, height, baseCurve.GetLength());
            // After ResizeSymbols the box's left middle point is at the origin, so this axis runs
            // along +X from the origin over the full text width, at mid height.
            var symbolPath = new Line(bbox.PointAt(0, 0.5, 0.5), bbox.PointAt(1, 0.5, 0.5));
            // Alignment 0 centres the text: a 10-unit curve with 4-unit text keeps the stretch
            // from length 3 to length 7.
            baseCurve = ClipBaseLine(baseCurve, symbolPath.Length, 0);

            for (var i = 0; i < symbols.Length; i++)
            {
                var newSymbol = PositionSymbol(symbolPath, baseCurve, symbols[i], depth, normal);
                if (newSymbol != null) symbols[i] = newSymbol;
            }

            DA.SetDataList(0, symbols);
        }


        private static Func<Point3d, Vector3d> DefineNormal(object surface, Curve curve)
        {
            // Grasshopper wrappers are unwrapped first so the type tests below see plain Rhino
            // geometry.
            if (surface is GH_Surface srf) surface = srf.Value;
            if (surface is GH_Brep brp) surface = brp.Value;
            if (surface is GH_Mesh msh) surface = msh.Value;
            if (surface is GH_SubD sbd) surface = sbd.Value;

            if (surface is Surface s) return p => Normal(p, s);
            if (surface is Brep b) return p => Normal(p, b);
            if (surface is Mesh m) return p => Normal(p, m);

            // The SubD is converted to a brep once, outside the lambda, so the conversion is not
            // repeated for every letter.
            if (surface is SubD d)
            {
                var brep = d.ToBrep();
                return p => Normal(p, brep);
            }

            // Anything else, including null, uses the base curve's perpendicular frame instead of
            // a surface.
            return p => Normal(p, curve);
        }

        private static Vector3d Normal(Point3d point, Surface surface)
        {
            return surface.ClosestPoint(point, out var u, out var v) ? surface.NormalAt(u, v) : Vector3d.ZAxis;
        }

        private static Vector3d Normal(Point3d point, Brep brep)
        {
            // No distance cap, so a closest point is sought however far the curve lies from the
            // brep; world Z is the fallback.
            const double maximumDistance = double.MaxValue;

            return brep.ClosestPoint(point, out _, out _, out _, out _, maximumDistance, out var normal)
                ? normal
                : Vector3d.ZAxis;
        }

        private static Vector3d Normal(Point3d point, Mesh mesh)
        {
            const double maximumDistance = double.MaxValue;

            var meshPoint = mesh.ClosestMeshPoint(point, maximumDistance);
            return meshPoint != null ? mesh.NormalAt(meshPoint) : Vector3d.ZAxis;
        }

        private static Vector3d Normal(Point3d point, Curve curve)
        {
            // The frame's X axis is perpendicular to the curve tangent, so it stands in for a
            // surface normal.
            return (curve.ClosestPoint(point, out var t) && curve.PerpendicularFrameAt(t, out var f))
                ? f.XAxis
                : Vector3d.ZAxis;
        }

        private static Brep[] CreateSymbols(string text, string font)
        {
            // Building at height 1 on world XY gives ResizeSymbols a known starting size and lets
            // PositionSymbol treat world X as the text direction.
            var entity = new TextEntity { PlainText = text, TextHeight = 1.0, Plane = Plane.WorldXY, Font = ParseFont(font) };
            if (entity.Font == null) throw new InvalidOperationException("Invalid font specification.");

            return entity.CreateSurfaces(new DimensionStyle(), 1.0, 0.0);
        }

        private static Font ParseFont(string name)
        {
            // Upper-casing makes tag matching case-insensitive, but it also upper-cases the family
            // name passed to Font.
            name = name.ToUpperInvariant();
            var style = Font.FontStyle.Upright;

            // Explicit yes/no tags are removed first so the bare ITALIC check below does not match
            // them; a bare ITALIC still sets italic.
            if (name.Contains("ITALIC:YES"))
            {
                style = Font.FontStyle.Italic;
                name = name.Replace("ITALIC:YES", string.Empty);
            }
            else if (name.Contains("ITALIC:NO"))
            {
                style = Font.FontStyle.Upright;
                name = name.Replace("ITALIC:NO", string.Empty);
            }
            if (name.Contains("ITALIC"))
            {
                style = Font.FontStyle.Italic;
                name = name.Replace("ITALIC", string.Empty);
            }

            var weight = Font.FontWeight.Normal;

            // Bold follows the same order. Example: the default "Sans Bold:no Italic:no" loses
            // both tags and leaves family SANS, normal weight, upright.
            if (name.Contains("BOLD:YES"))
            {
                weight = Font.FontWeight.Bold;
                name = name.Replace("BOLD:YES", string.Empty);
            }
            else if (name.Contains("BOLD:NO"))
            {
                weight = Font.FontWeight.Normal;
                name = name.Replace("BOLD:NO", string.Empty);
            }
            if (name.Contains("BOLD"))
            {
                weight = Font.FontWeight.Bold;
                name = name.Replace("BOLD", string.Empty);
            }

            name = name.Trim();

            return new Font(name, weight, style, false, false);
        }

        private static BoundingBox ResizeSymbols(Brep[] symbols, double targetHeight, double maximumWidth)
        {
            // The tight boxes of all letters are combined so the whole string is scaled as one
            // block.
            var bbox = BoundingBox.Empty;

            foreach (var symbol in symbols)
                bbox.Union(symbol.GetBoundingBox(true));

            // Height is the Y extent of the text. Example: an extent of 0.7 with a target of 1.4
            // gives a uniform factor of 2.
            var height   = bbox.Diagonal.Y;
            var origin   = bbox.PointAt(0, 0.5, 0.5);
            // Translating before scaling puts the left middle point at the origin, and scaling
            // about the origin keeps it there.
            var toOrigin = Transform.Translation(Point3d.Origin - origin);
            var toTarget = Transform.Scale(Point3d.Origin, targetHeight / height) * toOrigin;

            bbox.Transform(toTarget);

            foreach (var symbol in symbols)
                symbol.Transform(toTarget);

            var width = bbox.Diagonal.X;

            // Text that is too wide is squeezed only along X and keeps its height. Example: width
            // 10 against an 8-unit curve gives an X factor of 0.8.
            if (width > maximumWidth)
            {
                // Scaling about world XY's origin keeps the left end of the text at the origin.
                var toMaximum = Transform.Scale(Plane.WorldXY, maximumWidth / width, 1.0, 1.0);

                foreach (var symbol in symbols)
                    symbol.Transform(toMaximum);

                bbox.Transform(toMaximum);
            }

            return bbox;
        }

        private static Curve ClipBaseLine(Curve baseLine, double targetLength, int alignment)
        {
            var length = baseLine.GetLength();
            // A curve no longer than the text, within 0.0001, is used whole.
            if (length < targetLength + 0.0001) return baseLine;

            var interval = baseLine.Domain;

            // Negative alignment keeps the start of the curve, positive keeps the end and zero
            // keeps the middle; this component only passes zero.
            if (alignment < 0)
            {
                baseLine.LengthParameter(targetLength, out var end);
                interval.T1 = end;
            }
            else if (alignment > 0)
            {
                baseLine.LengthParameter(length - targetLength, out var start);
                interval.T0 = start;
            }
            else
            {
                baseLine.LengthParameter(0.5 * length - 0.5 * targetLength, out var start);
                baseLine.LengthParameter(0.5 * length + 0.5 * targetLength, out var end);
                interval.T0 = start;
                interval.T1 = end;
            }

            var clipped = baseLine.Trim(interval);
            return clipped ?? baseLine;
        }

        private static Brep PositionSymbol(Line axis, Curve baseLine, Brep symbol, double depth, Func<Point3d, Vector3d> normal)
        {
            // Each letter is placed by its box centre, whose position along the text axis picks
            // where it lands on the curve.
            var center = symbol.GetBoundingBox(true).Center;
            var parameterOnPath = axis.ClosestParameter(center);
            // Converts the axis fraction to the curve parameter at the same fraction of arc
            // length. Example: a centre 25% along a 4-unit axis lands 1 unit along the 4-unit
            // clipped curve.
            baseLine.NormalizedLengthParameter(parameterOnPath, out var parameter);

            var pointOnBaseLine  = baseLine.PointAt(parameter);
            var textLinePosit    = axis.PointAt(parameterOnPath);
            var tangent          = baseLine.TangentAt(parameter);
            var surfaceNormal    = normal(pointOnBaseLine);
            // Normal crossed with tangent gives the letter's up direction within the surface, so
            // the target plane's own normal follows the surface normal.
            var curveNormal      = Vector3d.CrossProduct(surfaceNormal, tangent);
            var from             = new Plane(textLinePosit, Vector3d.XAxis, Vector3d.YAxis);
            var to               = new Plane(pointOnBaseLine, tangent, curveNormal);
            // Maps world X/Y at the letter's axis point to tangent and side at the curve point, so
            // each letter moves rigidly rather than bending along the curve.
            var transform        = Transform.PlaneToPlane(from, to);

            symbol.Transform(transform);

            if (depth > 0.0) symbol = ExtrudeSymbol(symbol, depth, surfaceNormal);

            return symbol;
        }

        private static Brep ExtrudeSymbol(Brep symbol, double depth, Vector3d normal)
        {
            // A zero-length normal cannot be unitized, so the flat letter is returned.
            if (!normal.Unitize()) return symbol;

            var lowBrep  = symbol.DuplicateBrep();
            var highBrep = symbol.DuplicateBrep();

            // The two copies sit half the depth on either side of the flat letter, so the solid is
            // centred on it.
            lowBrep.Translate(normal * -0.5 * depth);
            highBrep.Translate(normal * 0.5 * depth);

            // Outer and inner open edges of the low copy are swept over the full depth, so the
            // walls reach the high copy and letter holes get walls too.
            var curves    = lowBrep.DuplicateNakedEdgeCurves(true, true);
            var extruded  = new Brep[curves.Length + 2];

            extruded[0] = lowBrep;
            extruded[1] = highBrep;

            for (var i = 0; i < curves.Length; i++)
                extruded[i + 2] = Surface.CreateExtrusion(curves[i], normal * depth).ToBrep();

            // Joined at tolerance 0.01; pieces that do not join are returned together in one brep.
            var joined = Brep.JoinBreps(extruded, 0.01);
            // If joining gives nothing, the separate caps and walls are used as they are.
            if (joined == null || joined.Length == 0) joined = extruded;
            if (joined.Length == 1) return joined[0];

            var combined = new Brep();
            foreach (var piece in joined) combined.Append(piece);

            return combined;
        }
    }
}
