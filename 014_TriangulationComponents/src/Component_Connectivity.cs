/*
 * Computes which input points are joined by Delaunay edges and outputs them both as index lists
 * and as line segments. Null points are dropped and at least three must remain. The points are
 * then projected onto the supplied or best-fit plane and flattened to 2D, and the flattened set is
 * solved for connectivity. The same connectivity result is walked twice: once to fill one tree
 * branch per point with its neighbour indices, and once to build each undirected edge as a single
 * line between the original 3D points.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Geometry.Delaunay;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using Grasshopper;

namespace TriangulationComponents
{
  public class Component_Connectivity : GH_Component
  {
    public Component_Connectivity() : base("Delaunay Edges", "Con", "Delaunay connectivity", "Mesh", "Triangulation")
    {
    }

    /// <summary>
    /// Combining primary with obscure keeps the component in the primary section but hides it
    /// unless obscure components are shown.
    /// </summary>
    public override GH_Exposure Exposure { get { return GH_Exposure.primary | GH_Exposure.obscure; } }
    protected override System.Drawing.Bitmap Icon { get { return My.Resources.Resources.Connectivity_24x24; } }
    public override Guid ComponentGuid { get { return new Guid("{DB2A4D25-23FA-4887-8983-EE5293CC82C0}"); } }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Points", "P", "Points for triangulate", GH_ParamAccess.list);
      pManager.AddPlaneParameter("Plane", "Pl", "Optional base plane. If no plane is provided, then the best-fit plane will be used.", GH_ParamAccess.item);
      pManager[1].Optional = true;
    }
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddIntegerParameter("Connectivity", "C", "Topological Connectivity diagram", GH_ParamAccess.tree);
      pManager.AddLineParameter("Edges", "E", "Edges of the connectivity diagram", GH_ParamAccess.list);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // Read data from component
      List<GH_Point> points = new List<GH_Point>();
      Plane basePlane = Plane.Unset;
      if (DA.GetDataList(0, points))
      {
        // The plane input is optional, so basePlane stays Unset when none is supplied;
        // MapPointsToPlane gets it by ref and then uses the best-fit plane.
        DA.GetData(1, ref basePlane);

        // Error checking
        if (DA.Util_CountNullRefs(points) > 0)
        {
          // After nulls are removed, every later index refers to this cleaned list and not to the
          // raw input, both for the connectivity branches and for the line endpoints.
          points = DA.Util_RemoveNullRefs(points);
        }
        // Fewer than three valid points cannot be triangulated, so the component reports an error
        // and produces no output.
        if (points.Count < 3)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Insufficient points for triangulation. You need at least 3.");
          return;
        }

        // Project points to input references
        Transform projectionTransform = default(Transform);
        Transform flatteningTransform = default(Transform);
        Grasshopper.Kernel.Geometry.Node2List flattenedPoints = null;
        // On failure MapPointsToPlane leaves its reason in TwoDUtil.LastError, which is shown as
        // the error message.
        if (!TwoDUtil.MapPointsToPlane(points,
                                          ref basePlane, ref projectionTransform,
                                          ref flatteningTransform, ref flattenedPoints))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, TwoDUtil.LastError);
          return;
        }

        // Compute triangulation
        Connectivity diagram = Solver.Solve_Connectivity(flattenedPoints, 0.001, false);
        // If the solver returns no diagram, the component stops here, so neither output is set.
        if (diagram is null)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Connectivity could not be solved");
          return;
        }

        // Report topological connectivity
        DataTree<GH_Integer> topoTree = new DataTree<GH_Integer>();
        // Each point i gets the branch {parent;i} under the input's target path; for example, with
        // parent {0} the neighbours of point 3 go to {0;3}.
        GH_Path parentPath = DA.ParameterTargetPath(0);
        int i = 0;
        int loopTo = diagram.Count - 1;
        for (i = 0; i <= loopTo; i++)
        {
          GH_Path path = parentPath.AppendElement(i);
          // EnsurePath creates the branch even when it receives no indices, so branch i always
          // belongs to point i and isolated points show up as empty branches.
          topoTree.EnsurePath(path);
          List<int> inds = diagram.GetConnections(i);
          // A null connection list leaves that point's branch empty.
          if (inds is object)
          {
            int j = 0;
            int loopTo1 = inds.Count - 1;
            for (j = 0; j <= loopTo1; j++)
            {
              topoTree.Add(new GH_Integer(inds[j]), path);
            }
          }
        }
        DA.SetDataTree(0, topoTree);

        // Build line graph
        List<GH_Line> edges = new List<GH_Line>();
        int loopTo2 = diagram.Count - 1;
        for (i = 0; i <= loopTo2; i++)
        {
          List<int> inds = diagram.GetConnections(i);
          if (inds is object)
          {
            if (inds.Count > 0)
            {
              int j = 0;
              int loopTo3 = inds.Count - 1;
              for (j = 0; j <= loopTo3; j++)
              {
                // An edge listed from both ends is kept once, from its lower index; for example,
                // if 2 lists 5 and 5 lists 2, only the pass at i = 2 adds a line.
                if (i < inds[j])
                {
                  // The endpoints are the unprojected input points, so the edges follow the
                  // original 3D positions rather than the flattened ones.
                  edges.Add(new GH_Line(new Line(points[i].Value, points[inds[j]].Value)));
                }
              }
            }
          }
        }
        DA.SetDataList(1, edges);

      }
    }
  }
}
