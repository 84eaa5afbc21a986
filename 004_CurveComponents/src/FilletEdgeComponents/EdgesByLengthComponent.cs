/*
 * Selects the brep edges whose length falls inside an inclusive minimum–maximum range.
 * SolveInstance reads the brep and both bounds and stores the bounds in an EdgeLengthChecker. It
 * then passes that checker's Check method as the edge test to FilletEdgeComponent.BrepEdges, and
 * the edge curves and indices it returns go straight to the two outputs.
 */
using System;
using System.Drawing;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace FilletEdgeComponents
{
    public sealed class EdgesByLengthComponent : GH_Component
    {
        public EdgesByLengthComponent()
          : base("Edges from Length", "EdgesLen",
              "Select brep edges based on length", "Surface", "Util")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "B", "Brep for edge extraction", GH_ParamAccess.item);
            pManager.AddNumberParameter("Minimum", "L-", "Minimum edge length for inclusion.", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("Maximum", "L+", "Maximum edge length for inclusion.", GH_ParamAccess.item, 100.0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Edges", "E", "Found edges", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Indices", "I", "Edge indices", GH_ParamAccess.list);
        }

        protected override Bitmap Icon => CurveComponents.Properties.Resources.EdgesByLength_24x24;

        public override Guid ComponentGuid => new Guid("{FF187E6A-84BC-4BB9-A572-B39006A0576D}");
        public override GH_Exposure Exposure => GH_Exposure.quinary | GH_Exposure.obscure;

        protected override void SolveInstance(IGH_DataAccess access)
        {
            Brep brep = null;
            double min = 0.0;
            double max = double.MaxValue;

            // If any input cannot be read, the solve stops without setting outputs.
            if (!access.GetData(0, ref brep)) { return; }
            if (!access.GetData(1, ref min)) { return; }
            if (!access.GetData(2, ref max)) { return; }
            if (brep is null) { return; }

            var checker = new EdgeLengthChecker(min, max);
            FilletEdgeComponent.BrepEdges(brep, checker.Check, out Curve[] edges, out int[] indices);
            access.SetDataList(0, edges);
            access.SetDataList(1, indices);
        }

        /// <summary>
        /// Holds the bounds so the test can be passed as a method that takes only the edge.
        /// </summary>
        private class EdgeLengthChecker
        {
            private readonly double _min;
            private readonly double _max;

            public EdgeLengthChecker(double min, double max)
            {
                _min = min;
                _max = max;
            }

            /// <summary>
            /// Both ends are inclusive: with bounds 5 and 10, edges of length exactly 5 or exactly
            /// 10 are kept. A minimum above the maximum keeps nothing.
            /// </summary>
            public bool Check(BrepEdge edge)
            {
                double len = edge.GetLength();
                return len >= _min && len <= _max;
            }
        }
    }
}
