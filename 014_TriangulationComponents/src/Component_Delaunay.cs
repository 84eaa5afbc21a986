/*
 * Builds a Delaunay triangle mesh from a list of points, optionally relative to a given plane.
 * SolveInstance strips null points and rejects fewer than three. TwoDUtil.MapPointsToPlane turns
 * the points into a 2D node list, and the Grasshopper Delaunay solver returns faces over that
 * list. The faces are then attached to a mesh whose vertices are the original 3D points.
 */
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace TriangulationComponents
{
    public class Component_Delaunay : GH_Component
    {
        public Component_Delaunay()
            : base("Delaunay Mesh", "Del", "Delaunay triangulation", "Mesh", "Triangulation")
        {
        }

        /// <summary>
        /// Primary exposure places the component in the first section of the Mesh &gt;
        /// Triangulation panel.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary;
            }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return My.Resources.Resources.Delaunay_24x24;
            }
        }

        /// <summary>
        /// Grasshopper identifies the component by this GUID in saved definitions, so changing it
        /// would break existing files.
        /// </summary>
        public override System.Guid ComponentGuid
        {
            get
            {
                return new System.Guid("{1EB4F6FF-3547-4184-BEAD-1B01E7CFD668}");
            }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Points for triangulate", GH_ParamAccess.list);
            pManager.AddPlaneParameter("Plane", "Pl", "Optional base plane. If no plane is provided, then the best-fit plane will be used.", GH_ParamAccess.item);
            // Only the plane is optional; when it is left empty the plane variable below stays
            // Plane.Unset when it is handed on.
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Grasshopper.Kernel.Types.GH_Point> points = new List<Grasshopper.Kernel.Types.GH_Point>();
            Plane plane = Plane.Unset;
            if (DA.GetDataList(0, points))
            {
                DA.GetData(1, ref plane);
                // Nulls are removed before the count check, so three entries with one null leave
                // two points and trigger the error below.
                if (DA.Util_CountNullRefs(points) > 0)
                {
                    points = DA.Util_RemoveNullRefs(points);
                }
                // HACK: There is a bug somewhere preventing a true 2-point delaunay...
                if (points.Count < 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Insufficient points for triangulation. You need at least 3.");
                    return;
                }

                // Make sure we are working with a plane that is aligned with the world axes
                Transform wp2local = Transform.Unset;
                Transform local2wp = Transform.Unset;
                Grasshopper.Kernel.Geometry.Node2List node_list = null;
                // The plane is passed by ref, and the two transforms and node list are filled by
                // the call; a false result is reported with TwoDUtil.LastError.
                if (!TwoDUtil.MapPointsToPlane(points, ref plane, ref wp2local, ref local2wp, ref node_list))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, TwoDUtil.LastError);
                    return;
                }
                // The solver tolerance is a tenth of the document tolerance, for example 0.001
                // becomes 0.0001.
                List<Grasshopper.Kernel.Geometry.Delaunay.Face> faces = Grasshopper.Kernel.Geometry.Delaunay.Solver.Solve_Faces(node_list, 0.1 * DocumentTolerance());
                if (faces == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Triangulation could not be solved");
                    return;
                }
                if (faces.Count == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Triangulation resulted in an empty mesh");
                    return;
                }

                Mesh faceMesh = new Mesh();
                // Face indices from the solver are used directly as vertex indices, so vertices
                // must be written in the same order as the points list; each SetVertex index
                // equals the current count, which appends.
                for (int i = 0; i <= points.Count - 1; i++)
                {
                    faceMesh.Vertices.SetVertex(i, points[i].Value);
                }
                for (int i = 0; i <= faces.Count - 1; i++)
                {
                    faceMesh.Faces.SetFace(i, faces[i].A, faces[i].B, faces[i].C);
                }
                // Normals are computed once, after every face has been set.
                faceMesh.Normals.ComputeNormals();
                DA.SetData(0, faceMesh);
            }
        }
    }
}
