/*
 * For every input point, finds nearby points in a planar mapping and outputs a line and an index
 * for each neighbour found. The points are mapped into a Node2List, and a Node2Tree is built from
 * that list. Each node is then queried in turn with a Node2Proximity that carries the Group count
 * and the optional radius bounds. Results go into one branch per input point, under the target
 * path of the Points input.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Geometry;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace TriangulationComponents
{
  public class Component_Proximity2D : GH_Component
  {
    public Component_Proximity2D()
      : base("Proximity 2D", "Prox", "Search for two-dimensional proximity within a point list", "Mesh", "Triangulation")
    {
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Points", "P", "Input points", GH_ParamAccess.list);
      pManager.AddPlaneParameter("Plane", "Pl", "Optional base plane. If null, the best fit plane is used", GH_ParamAccess.item, Plane.WorldXY);
      pManager.AddIntegerParameter("Group", "G", "Maximum number of closest points to find", GH_ParamAccess.item, 5);
      pManager.AddNumberParameter("Min Radius", "R-", "Optional minimum search radius.", GH_ParamAccess.item);
      pManager.AddNumberParameter("Max Radius", "R+", "Optional maximum search radius.", GH_ParamAccess.item);

      pManager[3].Optional = true;
      pManager[4].Optional = true;
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddLineParameter("Links", "L", "Proximity links", GH_ParamAccess.tree);
      pManager.AddIntegerParameter("Topology", "T", "Proximity topology", GH_ParamAccess.tree);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      int maximum = 0;
      if (DA.GetData<int>(2, ref maximum))
      {
        // These starting values stay in place when the optional radius inputs are left empty,
        // which gives the widest possible range.
        double rad_min = double.MinValue;
        double rad_max = double.MaxValue;
        DA.GetData<double>(3, ref rad_min);
        DA.GetData<double>(4, ref rad_max);

        List<GH_Point> points = new List<GH_Point>();
        if (DA.GetDataList<GH_Point>(0, points))
        {
          // plane goes to the mapping by ref, so the mapping can replace it. It is not read again
          // in this component.
          Plane plane = Plane.Unset;
          DA.GetData<Plane>(1, ref plane);

          Transform xform = default(Transform), inverse = default(Transform);
          Node2List t_nodes = null;
          if (!TwoDUtil.MapPointsToPlane(points, ref plane, ref xform, ref inverse, ref t_nodes))
          {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, TwoDUtil.LastError);
            return;
          }

          Node2Tree tree = t_nodes.CreateTree(0.0, false, 10);
          if (tree != null)
          {
            DataTree<GH_Line> links = new DataTree<GH_Line>();
            DataTree<GH_Integer> topology = new DataTree<GH_Integer>();

            GH_Path t_path = DA.ParameterTargetPath(0);
            for (int i = 0; i < t_nodes.Count; i++)
            {
              // Each node gets its own branch: under a target path {0}, point 3 gets {0;3}.
              GH_Path path = t_path.AppendElement(i);
              // EnsurePath creates the branch even when no neighbour is found, so both outputs
              // keep one branch per node in input order.
              links.EnsurePath(path);
              topology.EnsurePath(path);

              // A fresh query is made for each node, carrying the Group maximum and the radius
              // bounds. After SolveProximity, its count and index list hold the neighbours.
              Node2Proximity inp = new Node2Proximity(t_nodes[i], i, maximum, rad_min, rad_max);
              tree.SolveProximity(inp);

              if (inp.CurrentCount != 0)
              {
                // Neighbour indices refer to the node list, but the line is drawn to points[j].
                // This relies on node order matching the input point order.
                foreach (int j in inp.IndexList)
                {
                  GH_Line line = new GH_Line(new Line(points[i].Value, points[j].Value));
                  links.Add(line, path);
                  // Topology stores index j at the same position as its line, so item k of both
                  // branches describes the same link.
                  topology.Add(new GH_Integer(j), path);
                }
              }
            }
            DA.SetDataTree(0, links);
            DA.SetDataTree(1, topology);
          }
        }
      }
    }

    public override GH_Exposure Exposure
    {
      get
      {
        return GH_Exposure.tertiary | GH_Exposure.obscure;
      }
    }

    public override Guid ComponentGuid
    {
      get
      {
        return new Guid("{458ED0E0-19A3-419b-8EAD-F524925B8A35}");
      }
    }

    protected override Bitmap Icon
    {
      get
      {
        return My.Resources.Resources.Proximity2D_24x24;
      }
    }
  }
}
