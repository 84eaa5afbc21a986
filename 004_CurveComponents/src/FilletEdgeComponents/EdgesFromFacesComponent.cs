/*
 * Collects every edge that bounds the faces the given points lie on, plus any edges the points
 * touch directly. Each point is matched to coincident brep faces and edges within the document
 * tolerance. All edges adjacent to the found faces are then added. The result is output as copied
 * curves with their indices, sorted by index.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace FilletEdgeComponents
{
    public sealed class EdgesFromFacesComponent : GH_Component
    {
        public EdgesFromFacesComponent()
          : base("Edges from Faces", "EdgesFaces",
              "Select all brep edges that delineate certain faces", "Surface", "Util")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "B", "Brep for edge extraction", GH_ParamAccess.item);
            pManager.AddPointParameter("Points", "P", "Points for face coincidence check", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Edges", "E", "Found edges", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Indices", "I", "Edge indices", GH_ParamAccess.list);
        }

        protected override Bitmap Icon => CurveComponents.Properties.Resources.EdgesFromFaces_24x24;

        public override Guid ComponentGuid => new Guid("{71E99DBB-2D79-4F02-A8A6-E87A09D54F47}");
        public override GH_Exposure Exposure => GH_Exposure.quinary | GH_Exposure.obscure;

        protected override void SolveInstance(IGH_DataAccess access)
        {
            Brep brep = null;
            var pts = new List<Point3d>();

            if (!access.GetData(0, ref brep)) { return; }
            if (!access.GetDataList(1, pts)) { return; }

            if (brep is null) { return; }
            if (pts.Count is 0) { return; }

            // The hash sets drop duplicates when several points hit the same face or edge, or when
            // two faces share an edge.
            var all_faces = new HashSet<int>();
            var all_edges = new HashSet<int>();

            foreach (Point3d pt in pts)
            {
                // Coincident vertices are returned here but not used.
                brep.FindCoincidentBrepComponents(pt, DocumentTolerance(), out int[] faces, out int[] edges, out int[] vertices);
                all_faces.UnionWith(faces);
                all_edges.UnionWith(edges);
            }

            // A point anywhere on one face of a box adds all four of that face's edges.
            foreach (int fi in all_faces)
            {
                var face = brep.Faces[fi];
                all_edges.UnionWith(face.AdjacentEdges());
            }

            var indices = new int[all_edges.Count];
            var curves = new Curve[all_edges.Count];

            int count = 0;
            foreach (int ei in all_edges)
            {
                indices[count] = ei;
                curves[count] = brep.Edges[ei].DuplicateCurve();
                count++;
            }
            // Sorting keys and items together puts both arrays in ascending index order while
            // keeping each curve paired with its index, since hash-set enumeration order is not
            // defined.
            Array.Sort(indices, curves);

            access.SetDataList(0, curves);
            access.SetDataList(1, indices);
        }
    }
}
