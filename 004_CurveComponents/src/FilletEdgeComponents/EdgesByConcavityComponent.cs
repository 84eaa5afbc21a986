/*
 * Sorts every edge of the input brep into three index lists by sampling its concavity along its
 * length: edges seen only convex, only concave, or both. SolveInstance walks the edges in index
 * order and gets two flags per edge from EdgeConcavity, so each list comes out ascending. An edge
 * with neither flag appears in no output, for example one not shared by exactly two faces or one
 * sampled as neither convex nor concave everywhere.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace FilletEdgeComponents
{
    public sealed class EdgesByConcavityComponent : GH_Component
    {
        public EdgesByConcavityComponent()
          : base("Convex Edges", "EdgesCvx",
              "Select concave or convex brep edges.", "Surface", "Util")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "B", "Brep for edge extraction", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Convex", "Cv", "Fully convex edge indices", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Concave", "Cc", "Fully concave edge indices", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Mixed", "Mx", "Mixed concavity edge indices", GH_ParamAccess.list);
        }

        protected override Bitmap Icon => CurveComponents.Properties.Resources.EdgesByConcavity_24x24;

        public override Guid ComponentGuid => new Guid("{8248DA39-0729-4E04-8395-267B3259BC2F}");
        public override GH_Exposure Exposure => GH_Exposure.quinary | GH_Exposure.obscure;

        protected override void SolveInstance(IGH_DataAccess access)
        {
            Brep brep = null;
            if (!access.GetData(0, ref brep)) { return; }
            if (brep is null) { return; }

            var cvx = new List<int>();
            var ccv = new List<int>();
            var mix = new List<int>();

            // The loop index is the brep edge index reported in the outputs.
            for (int i = 0; i < brep.Edges.Count; i++)
            {
                BrepEdge edge = brep.Edges[i];
                EdgeConcavity(edge, out bool convex, out bool concave);

                // Both flags set means the edge changes concavity somewhere along it. This test
                // has to come before the single-flag tests, or mixed edges would land in the
                // convex list.
                if (convex && concave)
                {
                    mix.Add(i);
                    continue;
                }
                if (convex)
                {
                    cvx.Add(i);
                    continue;
                }
                if (concave)
                {
                    ccv.Add(i);
                    continue;
                }
            }

            access.SetDataList(0, cvx);
            access.SetDataList(1, ccv);
            access.SetDataList(2, mix);
        }

        /// <summary>
        /// Raises convex or concave as soon as any sample reports that state. The flags start false
        /// and are never lowered, so one concave sample is enough to mark the edge concave.
        /// </summary>
        private static void EdgeConcavity(BrepEdge edge, out bool convex, out bool concave)
        {
            convex = false;
            concave = false;

            var faces = edge.AdjacentFaces();
            // Concavity is only evaluated between two faces, so naked and non-manifold edges keep
            // both flags false.
            if (faces.Length != 2)
            {
                return;
            }

            // Uses five intervals per degree per span and samples both ends: a 2-span degree-3
            // edge gives 30 intervals and 31 parameters from Domain.Min to Domain.Max.
            int count = edge.SpanCount * edge.Degree * 5;
            double min = edge.Domain.Min;
            double max = edge.Domain.Max;

            for (int i = 0; i <= count; i++)
            {
                double t = i / (double)count;
                t = min + t * (max - min);
                Concavity concavity = edge.ConcavityAt(t, 0.001);

                if (concavity is Concavity.Concave)
                {
                    concave = true;
                }
                else if (concavity is Concavity.Convex)
                {
                    convex = true;
                }
            }
        }

    }
}
