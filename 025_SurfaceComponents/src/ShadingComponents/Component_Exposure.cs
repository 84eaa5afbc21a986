/*
 * Computes a summed exposure value for each vertex of the input shape mesh over a set of light
 * directions. A direction counts for a vertex only if a ray cast from just off that vertex,
 * against the direction, hits nothing in a combined mesh. That mesh is built by
 * Component_Occlusion.CreateMasterMesh from the shape and any optional obstructions. Each
 * unblocked ray adds its energy, which defaults to 1.0 per ray, and is scaled by the ray/normal
 * dot product when Lambert is on. The per-vertex list goes to output 0 and the smallest-to-largest
 * interval to output 1.
 */
using System;
using System.Collections.Generic;
using SurfaceComponents.My.Resources;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace SurfaceComponents.ShadingComponents
{
    public class Component_Exposure : GH_Component
    {
        /// <summary>
        /// Provide basic information about the component
        /// </summary>
        public Component_Exposure()
            : base("Exposure", "Exposure", "Solve mesh exposure for a collection of energy rays and obstructions.", "Mesh", "Util")
        {
        }

        /// <summary>
        /// Every component needs an icon, something ugly.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.OcclusionAdvanced_24x24;
            }
        }

        /// <summary>
        /// Returns the unique id of this component.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{A78E3FBC-D199-4bd9-8DF0-FC4C2743EB31}");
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
            pManager.AddMeshParameter("Shape", "S", "Mesh for exposure solution", GH_ParamAccess.item);
            pManager.AddMeshParameter("Obstructions", "O", "Optional additional obstructing geometry", GH_ParamAccess.list);
            pManager.AddVectorParameter("Rays", "R", "Light ray directions", GH_ParamAccess.list);
            pManager.AddNumberParameter("Energy", "E", "Optional Energy values for each ray", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Lambert", "L", "If true, Lambertian shading will be applied,", GH_ParamAccess.item, false);
            pManager[1].Optional = true;
            pManager[3].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Exposure", "E", "Combined exposure for every individual mesh vertex.", GH_ParamAccess.list);
            pManager.AddIntervalParameter("Range", "R", "Exposure Range for the entire mesh.", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">
        /// The DA object is used to retrieve from inputs and store in outputs.
        /// </param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Mesh shape = null;
            DA.GetData(0, ref shape);
            // With no shape only the Range output is set, to the empty interval [0,0]; the
            // Exposure output receives nothing.
            if (shape == null)
            {
                DA.SetData(1, new Interval(0.0, 0.0));
                return;
            }

            List<Mesh> obstructions = new List<Mesh>();
            // The shape is put in the list ahead of the optional obstructions, so the mesh that
            // rays are tested against can include the shape itself.
            obstructions.Add(shape);
            DA.GetDataList(1, obstructions);

            // CreateMasterMesh hands back a single entry unchanged; otherwise it drops null meshes
            // and appends the rest into one new mesh.
            Mesh mesh = Component_Occlusion.CreateMasterMesh(obstructions);

            bool lambert = false;
            DA.GetData(4, ref lambert);

            List<Vector3d> sunRays = new List<Vector3d>();
            DA.GetDataList(2, sunRays);
            if (sunRays.Count == 0)
            {
                DA.SetData(1, new Interval(0.0, 0.0));
                return;
            }

            List<double> energies = new List<double>();
            DA.GetDataList(3, energies);

            // A mismatch raises an error but does not stop the solve: the energies are discarded
            // and every ray falls back to 1.0. For example, 3 rays with 2 energies give energies
            // 1, 1, 1.
            if (energies.Count != 0 && energies.Count != sunRays.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You need to supply the same number of exposure values and rays");
                energies.Clear();
            }

            if (energies.Count == 0)
            {
                for (int j = 0; j <= sunRays.Count - 1; j++)
                {
                    energies.Add(1.0);
                }
            }

            // Rays arrive as the direction light travels. They are reversed to point from a vertex
            // toward the source and unitized so the Lambert dot product is a cosine. Invalid
            // vectors are set to zero and skipped in the vertex loop.
            for (int j = 0; j <= sunRays.Count - 1; j++)
            {
                Vector3d v = sunRays[j];
                if (!v.IsValid)
                {
                    v = Vector3d.Zero;
                }
                else
                {
                    v.Reverse();
                    v.Unitize();
                }
                sunRays[j] = v;
            }

            List<double> exposures = new List<double>();
            double minE = double.MaxValue;
            double maxE = double.MinValue;
            double tol = GH_Component.DocumentTolerance();
            // Only the shape's own vertices are sampled, and shape.Normals is indexed in step with
            // them. The combined mesh is used solely for the hit tests.
            for (int i = 0; i <= shape.Vertices.Count - 1; i++)
            {
                double e = 0.0;
                Point3d pt = shape.Vertices.Point3dAt(i);
                Vector3d normal = new Vector3d(shape.Normals[i]);
                for (int j = 0; j <= sunRays.Count - 1; j++)
                {
                    Vector3d v = sunRays[j];
                    if (v.IsZero) continue;
                    // The origin is pushed off the surface along the vertex normal by the document
                    // tolerance, so the ray does not register a hit on the face it starts from.
                    Ray3d ray = new Ray3d(pt + normal * tol, v);
                    // A negative result from MeshRay means no hit, so light from this direction
                    // reaches the vertex.
                    if (Intersection.MeshRay(mesh, ray) < 0)
                    {
                        double weight = 1.0;
                        if (lambert)
                        {
                            // The weight is the dot product of the unit ray and the vertex normal.
                            // For example, with normal (0,0,1) and ray (0,0.6,0.8), the weight is
                            // 0.8, and energy 2 adds 1.6. An unblocked ray below the vertex's
                            // tangent plane gives a negative weight.
                            weight = v * normal;
                        }

                        e += weight * energies[j];
                    }
                }
                exposures.Add(e);
                minE = Math.Min(minE, e);
                maxE = Math.Max(maxE, e);
            }
            DA.SetDataList(0, exposures);

            // minE keeps its start value only when the shape has no vertices; the range then falls
            // back to [0,0].
            if (minE == double.MaxValue)
            {
                DA.SetData(1, new Interval(0.0, 0.0));
                return;
            }

            DA.SetData(1, new Interval(minE, maxE));
        }
    }
}
