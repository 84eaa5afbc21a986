/*
 * Finds, for each input point, nearby points in space and outputs a link line and a neighbour
 * index for each match. The points pass through TwoDUtil.MapPointsToPlane into a Node3List, and a
 * Node3Tree is built from that list. Every node is then queried with a Node3Proximity holding the
 * Group count and the optional radius limits. Unlike the 2D component there is no plane input; the
 * mapping is given WorldXY.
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
  public class Component_Proximity3D : GH_Component
  {
    public Component_Proximity3D()
      : base("Proximity 3D", "Prox", "Search for three-dimensional proximity within a point list", "Mesh", "Triangulation")
    {
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Points", "P", "Input points", GH_ParamAccess.list);
      pManager.AddIntegerParameter("Group", "G", "Maximum number of closest points to find", GH_ParamAccess.item, 5);
      pManager.AddNumberParameter("Min Radius", "R-", "Optional minimum search radius.", GH_ParamAccess.item);
      pManager.AddNumberParameter("Max Radius", "R+", "Optional maximum search radius.", GH_ParamAccess.item);

      pManager[2].Optional = true;
      pManager[3].Optional = true;
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddLineParameter("Links", "L", "Proximity links", GH_ParamAccess.tree);
      pManager.AddIntegerParameter("Topology", "T", "Proximity topology", GH_ParamAccess.tree);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      int maximum = 0;
      if (DA.GetData<int>(1, ref maximum))
      {
        // These initial values serve as the range when the optional radius inputs supply nothing.
        double rad_min = double.MinValue;
        double rad_max = double.MaxValue;
        DA.GetData<double>(2, ref rad_min);
        DA.GetData<double>(3, ref rad_max);

        List<GH_Point> points = new List<GH_Point>();
        if (DA.GetDataList<GH_Point>(0, points))
        {
          Transform xform = default(Transform), inverse = default(Transform);
          Node3List t_nodes = null;
          // Only WorldXY is passed in, and the plane is not read again after the mapping.
          Plane plane = Plane.WorldXY;
          if (!TwoDUtil.MapPointsToPlane(points, ref plane, ref xform, ref inverse, ref t_nodes))
          {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, TwoDUtil.LastError);
            return;
          }

          Node3Tree tree = t_nodes.CreateTree(0.0, false, 10);
          if (tree != null)
          {
            DataTree<GH_Line> links = new DataTree<GH_Line>();
            DataTree<GH_Integer> topology = new DataTree<GH_Integer>();

            GH_Path t_path = DA.ParameterTargetPath(0);
            for (int i = 0; i < t_nodes.Count; i++)
            {
              // Each node gets its own branch below the Points input's target path, for example
              // {0;5} for node 5 under {0}.
              GH_Path path = t_path.AppendElement(i);
              // Both outputs create the branch before the query, so nodes without neighbours still
              // get an empty branch and branch k always belongs to node k.
              links.EnsurePath(path);
              topology.EnsurePath(path);

              Node3Proximity inp = new Node3Proximity(t_nodes[i], i, maximum, rad_min, rad_max);
              tree.SolveProximity(inp);

              // Nothing is added when the query found no neighbours, so the branch stays empty.
              if (inp.CurrentCount != 0)
              {
                foreach (int j in inp.IndexList)
                {
                  // j indexes the node list but is used on the input points, so the two lists must
                  // keep the same order.
                  GH_Line line = new GH_Line(new Line(points[i].Value, points[j].Value));
                  links.Add(line, path);
                  // The index sits at the same position as its line in the matching Links branch.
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
        return new Guid("{E504D619-4467-437a-92FA-C6822D16B066}");
      }
    }

    protected override Bitmap Icon
    {
      get
      {
        return My.Resources.Resources.Proximity3D_24x24;
      }
    }
  }
}
