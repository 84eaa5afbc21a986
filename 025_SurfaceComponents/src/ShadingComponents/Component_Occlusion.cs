using System;
using System.Collections.Generic;
using SurfaceComponents.My.Resources;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using Rhino.Geometry.Intersect;

namespace SurfaceComponents.ShadingComponents
{
    public class Component_Occlusion : GH_Component
    {
        /// <summary>
        /// Provide basic information about the component
        /// </summary>
        public Component_Occlusion()
            : base("Occlusion", "Occ", "Solve occlusion for a collection of view rays and obstructions.", "Mesh", "Util")
        {
        }

        /// <summary>
        /// Every component needs an icon, something pretty.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.OcclusionSimple_24x24;
            }
        }

        /// <summary>
        /// Returns the unique id of this component.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{1583BD7E-4AB7-4439-B922-D6F8CD63C399}");
            }
        }

        /// <summary>
        /// Put this component in the right tab.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.quinary;
            }
        }

        /// <summary>
        /// Register a set of component inputs.
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Samples", "S", "Sample points for occlusion testing", GH_ParamAccess.list);
            pManager.AddMeshParameter("Obstructions", "O", "Obstructing geometry", GH_ParamAccess.list);
            pManager.AddVectorParameter("Rays", "R", "View rays", GH_ParamAccess.list);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Hits", "H", "Number of occluded rays per sample.", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Occlusion", "O", "Occlusion topology for every individual sample.", GH_ParamAccess.tree);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">
        /// The DA object is used to retrieve from inputs and store in outputs.
        /// </param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Obstructions are read before samples and rays, so without meshes the component
            // returns before it reads the other inputs.
            List<Mesh> meshData = new List<Mesh>();
            DA.GetDataList(1, meshData);
            if (meshData.Count == 0) return;
            Mesh mesh = CreateMasterMesh(meshData);

            List<Point3d> inData = new List<Point3d>();
            DA.GetDataList(0, inData);
            if (inData.Count == 0) return;

            List<Vector3d> rays = new List<Vector3d>();
            DA.GetDataList(2, rays);
            if (rays.Count == 0) return;

            // Each view ray is flipped and unitized, so it points from the sample towards the
            // obstruction it looks for, and the offset applied further down is exactly one
            // tolerance long.
            for (int i = 0; i <= rays.Count - 1; i++)
            {
                Vector3d vector = rays[i];
                vector.Reverse();
                vector.Unitize();
                rays[i] = vector;
            }

            List<int> booleans = new List<int>();
            GH_Structure<GH_Boolean> hBool = new GH_Structure<GH_Boolean>();
            double scale = GH_Component.DocumentTolerance();
            for (int i = 0; i <= inData.Count - 1; i++)
            {
                List<GH_Boolean> L2 = new List<GH_Boolean>();
                // The branch path is this iteration's target path of the Occlusion output
                // (output 1) with the sample index appended, so sample i gets branch {…;i}.
                GH_Path path = DA.ParameterTargetPath(1).AppendElement(i);
                // An invalid sample counts as 0 hits and gets an empty branch, which keeps the
                // Hits list and the tree branches aligned with the samples.
                if (!inData[i].IsValid)
                {
                    booleans.Add(0);
                    hBool.EnsurePath(path);
                    continue;
                }

                int count = 0;
                for (int j = 0; j <= rays.Count - 1; j++)
                {
                    // A zero vector stays zero after Unitize, so it can't make a ray; it is
                    // reported as unoccluded and its slot is kept so the booleans still line up
                    // with the rays.
                    if (rays[j].IsZero)
                    {
                        L2.Add(new GH_Boolean(false));
                        continue;
                    }

                    // The start point moves one document tolerance along the ray, so a sample
                    // lying on an obstruction surface does not count that surface as a hit. For
                    // example, with tolerance 0.01 the ray starts 0.01 units off the sample.
                    Ray3d ray = new Ray3d(inData[i] + rays[j] * scale, rays[j]);
                    double t = Intersection.MeshRay(mesh, ray);

                    // MeshRay gives a negative parameter when nothing is hit, so any value of 0 or
                    // more counts as occluded.
                    if (t < 0)
                    {
                        L2.Add(new GH_Boolean(false));
                    }
                    else
                    {
                        L2.Add(new GH_Boolean(true));
                        count += 1;
                    }
                }

                booleans.Add(count);
                hBool.AppendRange((IEnumerable<GH_Boolean>)L2, path);
            }

            DA.SetDataList(0, booleans);
            DA.SetDataTree(1, hBool);
        }

        /// <summary>
        /// This joins all meshes into one, so each ray needs a single intersection test. It returns
        /// null for a null or empty list, or when no vertices remain. A single item is returned as
        /// is, without a copy, and null entries are removed from the caller's list in place.
        /// </summary>
        internal static Mesh CreateMasterMesh(List<Mesh> data)
        {
            if (data == null) return null;
            if (data.Count == 0) return null;
            if (data.Count == 1)
            {
                if (data[0] == null) return null;
                return data[0];
            }
            data.RemoveAll(Match);
            Mesh mesh = new Mesh();

            mesh.Append(data);
            if (mesh.Vertices.Count == 0) return null;

            return mesh;
        }

        private static bool Match(Mesh obj)
        {
            return obj == null;
        }
    }
}
