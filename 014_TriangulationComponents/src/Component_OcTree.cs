/*
 * Builds a three-dimensional tree over a list of points and outputs one box per leaf plus the
 * points held by each leaf. SolveInstance reads the inputs and turns the points into a Node3List
 * through TwoDUtil.MapPointsToPlane. It then asks that list for a tree, using the Square and Group
 * inputs. The tree's leaves are walked twice: LeafAction_Box collects a box for every leaf, and
 * LeafAction_Points groups point coordinates into one branch per leaf that holds nodes.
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
  public class Component_OcTree : GH_Component
  {
    public Component_OcTree()
      : base("OcTree", "OcT", "A three-dimensional oc-tree structure", "Mesh", "Triangulation")
    {
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Points", "P", "Input points", GH_ParamAccess.list);
      pManager.AddBooleanParameter("Square", "S", "Square leafs", GH_ParamAccess.item, false);
      pManager.AddIntegerParameter("Group", "G", "Permitted content per leaf", GH_ParamAccess.item, 5);
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddBoxParameter("Boxes", "B", "Oc-tree leave boxes", GH_ParamAccess.tree);
      pManager.AddPointParameter("Points", "P", "Points per box", GH_ParamAccess.tree);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      List<GH_Point> points = new List<GH_Point>();
      bool square = false;
      int permitted = 0;

      if (DA.GetDataList<GH_Point>(0, points) && DA.GetData<bool>(1, ref square) && DA.GetData<int>(2, ref permitted))
      {
        // Stops with an error unless at least one point is non-null, so an empty or all-null list
        // never reaches the mapping step.
        if (DA.Util_CountNonNullRefs<GH_Point>(points) < 1)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Insufficient points for quadtree. You need at least 1.");
          return;
        }
        Transform localXform = Transform.Unset;
        Transform localInverse = Transform.Unset;
        Node3List treeNodeList = null;
        Plane plane = Plane.WorldXY;

        // The mapping fills treeNodeList by ref. When it returns false, the message comes from
        // TwoDUtil.LastError and no outputs are set.
        if (!TwoDUtil.MapPointsToPlane(points, ref plane, ref localXform, ref localInverse, ref treeNodeList))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, TwoDUtil.LastError);
          return;
        }

        Node3Tree tree = treeNodeList.CreateTree(0.0, square, permitted);
        // When no tree comes back, neither output is set.
        if (tree != null)
        {
          DataTree<GH_Box> leafs = new DataTree<GH_Box>();
          LeafAction_Box boxes = new LeafAction_Box(leafs);
          // Boxes are added without a path, so they all land in one branch in the order the leaves
          // are visited.
          tree.PerformAction(boxes, false);
          DA.SetDataTree(0, leafs);

          DataTree<GH_Point> points_dt = new DataTree<GH_Point>();
          // The action looks up treeNodeList with the node indices stored in each leaf, so it must
          // receive the same list the tree was built from.
          LeafAction_Points contents = new LeafAction_Points(treeNodeList, points_dt);
          tree.PerformAction(contents, false);
          DA.SetDataTree(1, points_dt);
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
        return new Guid("{A59A68AD-FDD6-41dd-88F0-D7A6FB8D2E16}");
      }
    }

    protected override Bitmap Icon
    {
      get
      {
        return My.Resources.Resources.OcTree_24x24;
      }
    }

    /// <summary>
    /// Turns each leaf's bounds into a world-aligned box centred on the leaf's midpoint.
    /// </summary>
    public class LeafAction_Box : Node3Leaf.ILeafAction
    {
      private DataTree<GH_Box> boxes;

      public LeafAction_Box(DataTree<GH_Box> box_list)
      {
        boxes = box_list;
      }

      public Node3Leaf.VorLeafRecursionResult LeafAction(Node3Leaf Leaf)
      {
        Plane plane = new Plane(new Point3d(Leaf.x_mid, Leaf.y_mid, Leaf.z_mid), Vector3d.XAxis, Vector3d.YAxis);
        // These are half extents per axis. For example, x_min 2 and x_max 6 give xs 2, so the box
        // spans x_mid-2 to x_mid+2 along X.
        double xs = 0.5 * (Leaf.x_max - Leaf.x_min);
        double ys = 0.5 * (Leaf.y_max - Leaf.y_min);
        double zs = 0.5 * (Leaf.z_max - Leaf.z_min);
        Box box = new Box(plane, new Interval(-xs, xs), new Interval(-ys, ys), new Interval(-zs, zs));
        boxes.Add(new GH_Box(box));
        // Continue is returned for every leaf, so the walk covers the whole tree.
        return Node3Leaf.VorLeafRecursionResult.Continue;
      }
    }

    /// <summary>
    /// Collects the coordinates of the nodes held by each leaf, with one branch per non-empty leaf.
    /// </summary>
    public class LeafAction_Points : Node3Leaf.ILeafAction
    {
      private DataTree<GH_Point> points;
      private Node3List nodes;
      /// <summary>
      /// Starts at {-1} so that the first non-empty leaf is written to branch {0}, the next to {1},
      /// and so on.
      /// </summary>
      private GH_Path m_path = new GH_Path(-1);

      public LeafAction_Points(Node3List nodelist, DataTree<GH_Point> point_list)
      {
        nodes = nodelist;
        points = point_list;
      }

      public Node3Leaf.VorLeafRecursionResult LeafAction(Node3Leaf Leaf)
      {
        // Leaves with no node array are skipped and use up no branch number, so branch k here need
        // not match box k in the other output.
        if (Leaf.Nodes != null)
        {
          // checked makes the increment throw on integer overflow instead of wrapping.
          m_path = new GH_Path(checked(m_path[0] + 1));
          foreach (int i in Leaf.Nodes)
          {
            Node3 n = nodes[i];
            Point3d p = new Point3d(n.x, n.y, n.z);
            points.Add(new GH_Point(p), m_path);
          }
        }
        return Node3Leaf.VorLeafRecursionResult.Continue;
      }
    }
  }
}
