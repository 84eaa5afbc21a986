/*
 * Finds clashes between two lists of meshes and reports each clash as a point, a radius and the
 * positions of the two meshes in their input lists. SolveInstance reads all four inputs and stops
 * with no output if any read fails. It then hands the lists, the distance and the result cap to
 * MeshClash.Search, and unpacks the returned clash records into four parallel output lists plus a
 * count. When the cap is zero or negative, or the search finds nothing, SetNullResults fills every
 * output with zero or an empty list, so downstream components still receive data.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ClashComponents
{
    public class ClashComponent : GH_Component
    {
        #region Constructors and Destructors

        public ClashComponent()
          : base("Clash", "Clash", "Perform clash analysis on a set of shapes.", "Intersect", "Physical")
        {
        }
        #endregion

        #region properties
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quarternary | GH_Exposure.obscure; }
        }

        public override Guid ComponentGuid
        {
            // The GUID identifies this component in saved definitions, so it must stay fixed once
            // released.
            get { return new Guid("4439A51B-8D24-4924-B8E2-F77E7F8F5BEC"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return XformComponents.Properties.Resources.Clash_24x24;
            }
        }
        #endregion

        #region methods
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("First Set", "A", "First set of shapes", GH_ParamAccess.list);
            pManager.AddMeshParameter("Second Set", "B", "Second set of shapes", GH_ParamAccess.list);
            pManager.AddNumberParameter("Distance", "D", "Distance tolerance for clash detection", GH_ParamAccess.item, 0.0);
            pManager.AddIntegerParameter("Result Limit", "L", "Maximum number of results to search for.", GH_ParamAccess.item, 100);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Clash Count", "N", "Number of clashes found", GH_ParamAccess.item);
            pManager.AddPointParameter("Clash Points", "P", "Collection of clashing points.", GH_ParamAccess.list);
            pManager.AddNumberParameter("Clash Radii", "R", "Collection of clashing radii (one for each point).", GH_ParamAccess.list);
            pManager.AddIntegerParameter("First Index", "i", "Index of clashing mesh in first set.", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Second index", "j", "Index of clashing mesh in second set.", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="access">
        /// The DA object is used to retrieve from inputs and store in outputs.
        /// </param>
        protected override void SolveInstance(IGH_DataAccess access)
        {
            var setA = new List<Mesh>();
            var setB = new List<Mesh>();
            var distance = 0.0;
            var maxResults = 0;

            if (!access.GetDataList(0, setA)) { return; }
            if (!access.GetDataList(1, setB)) { return; }
            if (!access.GetData(2, ref distance)) { return; }
            if (!access.GetData(3, ref maxResults)) { return; }

            // A non-positive limit ends the solve before any search runs; for example L = 0 yields
            // N = 0 and four empty lists.
            if (maxResults <= 0)
            {
                SetNullResults(access);
                return;
            }

            var clashes = MeshClash.Search(setA, setB, distance, maxResults);
            // A null result and an empty result are handled the same way.
            if (clashes == null || clashes.Length == 0)
            {
                SetNullResults(access);
                return;
            }

            // The four arrays share the index i, so entry i of P, R, i and j all describe the same
            // clash.
            var points = new Point3d[clashes.Length];
            var radii = new double[clashes.Length];
            var idxA = new int[clashes.Length];
            var idxB = new int[clashes.Length];

            for (var i = 0; i < clashes.Length; i++)
            {
                points[i] = clashes[i].ClashPoint;
                radii[i] = clashes[i].ClashRadius;
                // IndexOf maps the clash's mesh back to its position in the input list and gives
                // -1 if that mesh is not an element of the list. If the same mesh appears twice in
                // a set, the first position is reported.
                idxA[i] = setA.IndexOf(clashes[i].MeshA);
                idxB[i] = setB.IndexOf(clashes[i].MeshB);
            }

            // The count output equals the length of each of the four lists set below.
            access.SetData(0, clashes.Length);
            access.SetDataList(1, points);
            access.SetDataList(2, radii);
            access.SetDataList(3, idxA);
            access.SetDataList(4, idxB);
        }

        /// <summary>
        /// Writes a zero count and empty lists to all five outputs, in the order used by
        /// RegisterOutputParams. This gives every output a definite value instead of leaving it
        /// unset.
        /// </summary>
        private void SetNullResults(IGH_DataAccess access)
        {
            access.SetData(0, 0);
            access.SetDataList(1, new Point3d[0]);
            access.SetDataList(2, new double[0]);
            access.SetDataList(3, new int[0]);
            access.SetDataList(4, new int[0]);
        }
        #endregion
    }
}
