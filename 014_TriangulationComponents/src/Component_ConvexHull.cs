/*
 * Finds the planar convex hull of a point list and outputs it twice, once through the original
 * points and once flattened onto the base plane, along with the hull point indices. Null points
 * are removed and at least two must remain. The points are mapped to the supplied or best-fit
 * plane. Hull indices from the solver are turned back into point-list indices through each node's
 * tag, and these indices select the 3D vertices of a closed polyline.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Geometry.ConvexHull;

namespace TriangulationComponents
{
  public class Component_ConvexHull : GH_Component
  {
    public Component_ConvexHull() : base("Convex Hull", "Hull", "Compute the planar, convex hull for a collection of points", "Mesh", "Triangulation")
    {
    }
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Points", "P", "Points for convex hull solution", GH_ParamAccess.list);
      pManager.AddPlaneParameter("Plane", "Pl", "Optional base plane. If no plane is provided, then the best-fit plane will be used.", GH_ParamAccess.item);
      pManager[1].Optional = true;
    }
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Hull", "H", "Convex hull in base plane space", GH_ParamAccess.item);
      pManager.AddCurveParameter("Hull(z)", "Hz", "Convex hull in world space", GH_ParamAccess.item);
      pManager.AddIntegerParameter("Indices", "I", "Indices of points on convex hull", GH_ParamAccess.list);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // Read data from component
      List<GH_Point> points = new List<GH_Point>();
      if (DA.GetDataList(0, points))
      {

        // Error checking
        if (DA.Util_CountNullRefs(points) > 0)
        {
          points = DA.Util_RemoveNullRefs(points);
        }
        // Two points are the minimum accepted here; with two, the hull is a closed segment that
        // runs out and back.
        if (points.Count < 2)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Insufficient points for convex diagram. You need at least two.");
          return;
        }
        // The plane is read only after the point checks pass; left Unset, it lets MapPointsToPlane
        // pick the best-fit plane.
        var basePlane = Plane.Unset;
        DA.GetData(1, ref basePlane);

        // Project points to input references
        Transform projectionTransform = Transform.Unset;
        Transform flatteningTransform = Transform.Unset;
        Grasshopper.Kernel.Geometry.Node2List flattenedPoints = null;
        if (!TwoDUtil.MapPointsToPlane(points,
                                          ref basePlane, ref projectionTransform,
                                          ref flatteningTransform, ref flattenedPoints))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, TwoDUtil.LastError);
          return;
        }

        // Compute hull
        List<int> nodes = new List<int>();
        // On success, nodes holds indices into flattenedPoints in hull order.
        if (!Solver.Compute(flattenedPoints, nodes))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Convex hull could not be computed");
          return;
        }
        int i = 0;
        int loopTo = nodes.Count - 1;
        for (i = 0; i <= loopTo; i++)
        {
          nodes[i] = flattenedPoints.get_Node(nodes[i]).tag;
        }

        // Build polyline
        var hull = new Polyline();
        hull.Capacity = nodes.Count;
        int j = 0;
        int loopTo1 = nodes.Count - 1;
        for (j = 0; j <= loopTo1; j++)
        {
          hull.Add(points[nodes[j]].Value);
        }
        // The first vertex is repeated to close the hull; a single vertex is left as it is.
        if (hull.Count > 1)
        {
          hull.Add(hull[0]);
        }
        // Segments shorter than one hundredth of the document tolerance are removed; for example,
        // a tolerance of 0.01 gives a limit of 0.0001.
        hull.DeleteShortSegments(0.01 * DocumentTolerance());

        // Report results
        DA.SetData(1, hull);
        // Hull(z) is set while the vertices are still the input points. The same hull is then
        // projected onto basePlane for the Hull output.
        var xform = Transform.PlanarProjection(basePlane);
        hull.Transform(xform);
        DA.SetData(0, hull);
        // The indices refer to the cleaned point list, and the closing vertex is not repeated.
        DA.SetDataList(2, nodes);

      }
    }

    public override GH_Exposure Exposure { get { return GH_Exposure.primary; } }
    public override Guid ComponentGuid { get { return new Guid("{9D0C5284-EA24-4f9f-A183-EF57FC48B5B8}"); } }
    protected override System.Drawing.Bitmap Icon { get { return My.Resources.Resources.ConvexHull_24x24; } }
  }
}
