/*
 * Sections a mesh with one plane and outputs the resulting polylines as a list. When running with
 * tasks, the pre-solve pass starts one Compute task per iteration, and the solve pass collects
 * each result through GetSolveResults. Otherwise Compute runs directly in the solve pass.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using SurfaceComponents.My.Resources;
using System;
using System.Drawing;
using System.Threading.Tasks;

namespace SurfaceComponents.SolidComponents
{
    public class Component_MeshSection : GH_TaskCapableComponent<Polyline[]>
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="Component_MeshSection" /> class.
        /// </summary>
        public Component_MeshSection()
          : base("Mesh | Plane", "Sec", "Solve intersection events for a Mesh and a Plane (otherwise known as section).", "Intersect", "Mathematical")
        {
        }

        
        #region Input and output

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Base Mesh", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "P", "Section plane", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Section polylines", GH_ParamAccess.list);
        }

        #endregion

        #region Main method
        /// <summary>
        /// Returns null for an invalid plane; otherwise it returns the polylines from
        /// Intersection.MeshPlane, which may also be null.
        /// </summary>
        public Polyline[] Compute(Mesh mesh, Plane section)
        {
            if (!section.IsValid) { return null; }

            return Intersection.MeshPlane(mesh, section);
        }
        #endregion

        #region Solving logic
        protected override void SolveInstance(IGH_DataAccess DA)
        {
          
            if (InPreSolve)//Execute task code path
            {
                Mesh mesh = null;
                var plane = Plane.Unset;
                Task<Polyline[]> task = null;
                
                if (DA.GetData(0, ref mesh) && DA.GetData(1, ref plane))
                {
                    // mesh and plane are locals of this call, so the lambda holds this iteration's
                    // inputs.
                    task = Task.Run(() => Compute(mesh, plane), CancelToken);
                }

                // Added even when null, so the task list keeps one entry per iteration.
                TaskList.Add(task);
            }
            else
            {
                Polyline[] output = null;
                // Falls back to a direct Compute when no task result is available for this
                // iteration, reading the inputs again and checking the plane first.
                if (!GetSolveResults(DA, out output))
                {
                    Mesh mesh = null;
                    var plane = Plane.Unset;

                
                    if (DA.GetData(0, ref mesh))
                        if (DA.GetData(1, ref plane))
                            if (plane.IsValid)
                            {
                                output = Compute(mesh, plane);
                            }


                }
                // A null result, from missing inputs, an invalid plane or no intersection, leaves
                // the output empty.
                if (output != null)
                    DA.SetDataList(0, output);
                }
                
            }

        #endregion
        #region Component Properties

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("{3B1AE469-0E9B-461d-8C30-FA5A7DE8B7A9}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.MeshSection_24x24;
            }
        }

        #endregion

    }
}
