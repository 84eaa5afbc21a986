/*
 * Selects brep edges by how far they stray from a straight line, keeping those whose largest
 * deviation lies in an inclusive range. Each edge is sampled densely and a line is fitted through
 * the samples. The greatest distance from any sample to that infinite line is the deviation
 * compared with the bounds. The test lives in EdgeChecker, whose Check method is passed to
 * FilletEdgeComponent.BrepEdges, and the curves and indices it returns go to the outputs.
 */
using System;
using System.Drawing;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace FilletEdgeComponents
{
    public sealed class EdgesByLinearityComponent : GH_Component
    {
        public EdgesByLinearityComponent()
          : base("Edges from Linearity", "EdgesLin",
              "Select brep edges based on linearity", "Surface", "Util")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "B", "Brep for edge extraction", GH_ParamAccess.item);
            pManager.AddNumberParameter("Minimum", "L-", "Minimum linearity deviation for edge inclusion.", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("Maximum", "L+", "Maximum linearity deviation for edge inclusion.", GH_ParamAccess.item, 1.0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Edges", "E", "Found edges", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Indices", "I", "Edge indices", GH_ParamAccess.list);
        }

        protected override Bitmap Icon => CurveComponents.Properties.Resources.EdgesByLinearity_24x24;

        public override Guid ComponentGuid => new Guid("{E4FF8101-73C9-4802-8C5D-704D8721B909}");
        public override GH_Exposure Exposure => GH_Exposure.quinary | GH_Exposure.obscure;

        protected override void SolveInstance(IGH_DataAccess access)
        {
            Brep brep = null;
            double min = 0.0;
            double max = double.MaxValue;

            if (!access.GetData(0, ref brep)) { return; }
            if (!access.GetData(1, ref min)) { return; }
            if (!access.GetData(2, ref max)) { return; }
            if (brep is null) { return; }

            var checker = new EdgeChecker(min, max);
            FilletEdgeComponent.BrepEdges(brep, checker.Check, out Curve[] edges, out int[] indices);
            access.SetDataList(0, edges);
            access.SetDataList(1, indices);
        }

        private class EdgeChecker
        {
            private readonly double _min;
            private readonly double _max;

            public EdgeChecker(double min, double max)
            {
                _min = min;
                // The upper bound is lifted to a tiny positive value, so a zero or negative
                // maximum still admits straight edges whose measured deviation is only rounding
                // noise.
                _max = Math.Max(max, 2.3283064365386963e-10);
            }

            public bool Check(BrepEdge edge)
            {
                // Uses ten intervals per degree per span: a single-span degree-3 edge gives 30
                // intervals and 31 points, including both ends.
                int numPts = edge.SpanCount * edge.Degree * 10;
                var pts = new Point3d[numPts + 1];
                double min = edge.Domain.Min;
                double max = edge.Domain.Max;

                for (int i = 0; i <= numPts; i++)
                {
                    double t = i / (double)numPts;
                    t = min + t * (max - min);
                    pts[i] = edge.PointAt(t);
                }
                // Edges through whose samples no line can be fitted are left out.
                if (!Line.TryFitLineToPoints(pts, out Line line))
                {
                    return false;
                }

                // Starts at the lowest double so the first distance always replaces it; pts is
                // never empty, so at least one distance is measured.
                double val = double.MinValue;
                foreach (Point3d pt in pts)
                {
                    // Passing false measures against the infinite line rather than the segment, so
                    // samples past the fitted segment's ends are measured by their perpendicular
                    // offset.
                    double dist = line.DistanceTo(pt, false);
                    val = Math.Max(val, dist);
                }
                return val >= _min && val <= _max;
            }
        }
    }
}
