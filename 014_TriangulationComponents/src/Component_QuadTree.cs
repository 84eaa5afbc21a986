/*
 * Builds a two-dimensional quadtree over points mapped onto a plane and outputs each leaf as a
 * closed rectangle, plus the points held in each leaf. The points are mapped into a Node2List with
 * TwoDUtil.MapPointsToPlane, and the tree is created from the Square and Group inputs. Two leaf
 * actions then walk the tree. Both use the same ChangeBasis transform built from the plane left by
 * the mapping step, so outlines and points end up in the same frame.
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
  public class Component_QuadTree : GH_Component
  {
    public Component_QuadTree()
      : base("QuadTree", "QT", "A two-dimensional quadtree structure", "Mesh", "Triangulation")
    {
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Points", "P", "Input points", GH_ParamAccess.list);
      pManager.AddPlaneParameter("Plane", "Pl", "Optional base plane. If omitted, the best fit plane is used", GH_ParamAccess.item);
      pManager.AddBooleanParameter("Square", "S", "Square leafs", GH_ParamAccess.item, false);
      pManager.AddIntegerParameter("Group", "G", "Permitted content per leaf", GH_ParamAccess.item, 5);
      pManager[1].Optional = true;
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Quads", "Q", "Quad tree leaves", GH_ParamAccess.tree);
      pManager.AddPointParameter("Points", "P", "Points per quad", GH_ParamAccess.tree);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      List<GH_Point> points = new List<GH_Point>();
      // Starts as Unset, which is what the mapping receives when the optional Plane input stays
      // empty.
      Plane plane = Plane.Unset;
      bool square = false;
      int permitted = 0;

      if (DA.GetDataList<GH_Point>(0, points))
      {
        DA.GetData<Plane>(1, ref plane);

        if (DA.GetData<bool>(2, ref square) && DA.GetData<int>(3, ref permitted))
        {
          // At least one non-null point is required before any mapping is tried.
          if (DA.Util_CountNonNullRefs<GH_Point>(points) < 1)
          {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Insufficient points for quadtree. You need at least 1.");
            return;
          }

          Transform localXform = Transform.Unset;
          Transform localInverse = Transform.Unset;
          Node2List treeNodeList = null;

          // plane is passed by ref and may be replaced here. The leaf actions below are built
          // after this call, so they use the resulting plane.
          if (!TwoDUtil.MapPointsToPlane(points, ref plane, ref localXform, ref localInverse, ref treeNodeList))
          {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, TwoDUtil.LastError);
            return;
          }

          // Square and Group pass straight through to tree creation. A null tree leaves both
          // outputs unset.
          Node2Tree tree = treeNodeList.CreateTree(0.0, square, permitted);
          if (tree != null)
          {
            DataTree<GH_Curve> leafs = new DataTree<GH_Curve>();
            LeafAction_Outline outlines = new LeafAction_Outline(leafs, plane);
            tree.PerformAction(outlines, false);
            DA.SetDataTree(0, leafs);

            DataTree<GH_Point> points_dt = new DataTree<GH_Point>();
            LeafAction_Points contents = new LeafAction_Points(treeNodeList, points_dt, plane);
            tree.PerformAction(contents, false);
            DA.SetDataTree(1, points_dt);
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
        return new Guid("{8102032B-9699-4949-AB12-3017A31D1062}");
      }
    }

    protected override Bitmap Icon
    {
      get
      {
        return My.Resources.Resources.QuadTree_24x24;
      }
    }

    /// <summary>
    /// Draws each leaf as a rectangle carried into the frame given by the plane.
    /// </summary>
    public class LeafAction_Outline : Node2Leaf.ILeafAction
    {
      private DataTree<GH_Curve> boxes;
      private Transform x_form;

      public LeafAction_Outline(DataTree<GH_Curve> box_list, Plane plane)
      {
        boxes = box_list;
        // Computed once in the constructor, so every leaf uses the same transform.
        x_form = Transform.ChangeBasis(plane, Plane.WorldXY);
      }

      public Node2Leaf.VorLeafRecursionResult LeafAction(Node2Leaf Leaf)
      {
        // Five corners, with the last repeating the first, make a closed rectangle: min-min,
        // max-min, max-max, min-max, then min-min again. Leaf bounds are flat, so each corner has
        // z 0 before the transform moves it.
        Polyline points = new Polyline();
        points.Add(Leaf.x_min, Leaf.y_min, 0);
        points.Add(Leaf.x_max, Leaf.y_min, 0);
        points.Add(Leaf.x_max, Leaf.y_max, 0);
        points.Add(Leaf.x_min, Leaf.y_max, 0);
        points.Add(Leaf.x_min, Leaf.y_min, 0);
        PolylineCurve outline = new PolylineCurve(points);
        outline.Transform(x_form);
        GH_Curve crv = new GH_Curve(outline);
        // Added without a path, so all outlines share one branch in the order the leaves are
        // visited.
        boxes.Add(crv);
        return Node2Leaf.VorLeafRecursionResult.Continue;
      }
    }

    /// <summary>
    /// Gathers the nodes of each non-empty leaf into their own branch and carries them into the
    /// same frame as the outlines.
    /// </summary>
    public class LeafAction_Points : Node2Leaf.ILeafAction
    {
      private DataTree<GH_Point> points;
      private Node2List nodes;
      /// <summary>
      /// Starts at {-1} so that the first leaf holding nodes writes to {0}.
      /// </summary>
      private GH_Path m_path = new GH_Path(-1);
      private Transform x_form;

      public LeafAction_Points(Node2List nodelist, DataTree<GH_Point> point_list, Plane plane)
      {
        nodes = nodelist;
        points = point_list;
        x_form = Transform.ChangeBasis(plane, Plane.WorldXY);
      }

      public Node2Leaf.VorLeafRecursionResult LeafAction(Node2Leaf Leaf)
      {
        // Leaves whose node array is null are skipped without using up a branch number, so branch
        // k here need not match outline k.
        if (Leaf.Nodes != null)
        {
          // checked throws on overflow rather than wrapping the branch number.
          m_path = new GH_Path(checked(m_path[0] + 1));
          foreach (int i in Leaf.Nodes)
          {
            Node2 n = nodes[i];
            // Nodes carry only x and y, so z is set to 0 and x_form moves the point into the same
            // frame as the outlines.
            Point3d p = new Point3d(n.x, n.y, 0);
            p.Transform(x_form);
            points.Add(new GH_Point(p), m_path);
          }
        }
        return Node2Leaf.VorLeafRecursionResult.Continue;
      }
    }
  }
}
