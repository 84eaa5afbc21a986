/*
 * Splits a curve at its kinks and reports the shortest and longest resulting pieces together with
 * their parameter intervals. Break parameters come from the curve ends and from every C1
 * discontinuity whose tangents on either side do not point the same way; smooth discontinuities
 * are dropped. The sorted breaks are paired into neighbouring intervals and measured with
 * GetLength. A closed curve with a smooth seam adds one piece that wraps across the seam. Outputs
 * stay empty when no piece is measured.
 */
using Grasshopper.Kernel;
using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino;
using Grasshopper;

namespace AnalysisComponents
{
    public class Component_CurveSegmentLengths : GH_Component
    {
        public Component_CurveSegmentLengths() : base("Segment Lengths", "LenSeg", "Finds the shortest and longest segments of a curve.", "Curve", "Analysis") { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager) => pManager.AddCurveParameter("Curve", "C", "Curve to measure", GH_ParamAccess.item);

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Shortest Length", "Sl", "Length of shortest segment", GH_ParamAccess.item);
            pManager.AddIntervalParameter("Shortest Domain", "Sd", "Curve domain of shortest segment", GH_ParamAccess.item);
            pManager.AddNumberParameter("Longest Length", "Ll", "Length of longest segment", GH_ParamAccess.item);
            pManager.AddIntervalParameter("Longest Domain", "Ld", "Curve domain of longest segment", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve crv = null;
            if (!DA.GetData(0, ref crv)) return;

            // Only tangent-level (C1) breaks are searched for; each one found is then checked
            // geometrically in the loop below.
            Continuity cont = Continuity.C1_locus_continuous;

            double start = crv.Domain.Min;
            double end = crv.Domain.Max;
            double t = start;

            RhinoDoc doc = Instances.ActiveRhinoDoc;
            // Angle tolerance for deciding whether a break is a kink: the document's model angle
            // tolerance, or one degree in radians when no Rhino document is active.
            double tolerance = doc == null ? RhinoMath.ToRadians(1.0) : doc.ModelAngleToleranceRadians;

            List<double> points = new List<double>();
            // IsParallelTo returns 1 only for tangents that point the same way. A closed curve
            // therefore gets its ends as breaks only when the seam is a corner or a cusp. An open
            // curve always gets both ends.
            if (crv.IsClosed)
            {
                var ta = crv.TangentAt(start);
                var tb = crv.TangentAt(end);
                if (ta.IsParallelTo(tb, tolerance) != 1)
                {
                    points.Add(start);
                    points.Add(end);
                }
            }
            else
            {
                points.Add(start);
                points.Add(end);
            }

            // Set for a closed curve with a smooth seam; its first and last pieces are then
            // treated as one piece across the seam.
            bool wrapSeam = crv.IsClosed && points.Count == 0;
            while (true)
            {
                // Each search starts at the previous break, so the loop walks forward through the
                // domain. A break within SqrtEpsilon of the end is the end itself and stops the
                // walk.
                if (!crv.GetNextDiscontinuity(cont, start, end, out t)) break;
                if (Math.Abs(end - t) < RhinoMath.SqrtEpsilon) break;

                start = t;
                var tangentBelow = crv.DerivativeAt(t, 1, CurveEvaluationSide.Below)[1];
                var tangentAbove = crv.DerivativeAt(t, 1, CurveEvaluationSide.Above)[1];

                // Same test as at the seam: a discontinuity is kept only when the first
                // derivatives below and above it do not point the same way.
                if (tangentBelow.IsParallelTo(tangentAbove, tolerance) != 1)
                    points.Add(t);
            }
            // Pieces are built from neighbouring sorted parameters. A closed curve with no end
            // parameters measures the piece across the seam separately.
            points.Sort();

            // Sentinel values: they survive only if no piece is measured, and the checks at the
            // end then leave the outputs unset.
            double shortest = double.MaxValue;
            double longest = double.MinValue;
            var shortInt = Interval.Unset;
            var longInt = Interval.Unset;

            // A smooth closed curve with no interior kinks has no breaks, so the whole domain
            // becomes the single piece measured by the loop.
            if (wrapSeam && points.Count == 0)
            {
                points.Add(crv.Domain.Min);
                points.Add(crv.Domain.Max);
            }
            else if (wrapSeam)
            {
                // Example: domain 0 to 10 with kinks at 2 and 7. The loop measures the piece from
                // 2 to 7. The seam piece is the length from 7 to 10 plus the length from 0 to 2,
                // reported as the decreasing interval 7 to 2. It seeds both extremes, so the loop
                // compares against it.
                double first = points[0];
                double last = points[points.Count - 1];
                shortest = longest = crv.GetLength(new Interval(last, crv.Domain.Max)) + crv.GetLength(new Interval(crv.Domain.Min, first));
                shortInt = longInt = new Interval(last, first);
            }

            for (int i = 0; i < points.Count - 1; i++)
            {
                var interval = new Interval(points[i], points[i + 1]);
                // Skips zero-length intervals made by duplicate parameters.
                if (interval.IsSingleton) continue;
                var length = crv.GetLength(interval);
                if (length < shortest)
                {
                    shortest = length;
                    shortInt = interval;
                }
                if (length > longest)
                {
                    longest = length;
                    longInt = interval;
                }
            }

            if (shortest != double.MaxValue)
            {
                DA.SetData(0, shortest);
                DA.SetData(1, shortInt);
            }
            if (longest != double.MinValue)
            {
                DA.SetData(2, longest);
                DA.SetData(3, longInt);
            }
        }

        public override GH_Exposure Exposure => GH_Exposure.quarternary | GH_Exposure.obscure;

        public override Guid ComponentGuid => new Guid("{F88A6CD9-1035-4361-B896-4F2DFE79272D}");

        protected override Bitmap Icon => CurveComponents.Properties.Resources.CurveSegmentLength_24x24;
    }
}
