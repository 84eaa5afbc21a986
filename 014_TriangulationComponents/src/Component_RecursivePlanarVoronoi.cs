/*
 * Builds nested planar Voronoi diagrams inside a rectangle. Generation 1 points split the
 * rectangle into cells; each later generation's points are grouped by the previous cell that
 * contains them and solved again inside that cell. All work is done in 2D after mapping through
 * TwoDUtil.MapPointsToPlane onto the rectangle's plane, and results are mapped back with the
 * boundary's undo transform. Input 0 is the boundary and each further input i is a generation
 * whose diagram goes to output i-1. The variable-parameter members keep that pairing when
 * generations are added or removed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Geometry;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

using Rhino.Geometry;
using Rhino.Collections;

namespace TriangulationComponents
{
  public class Component_RecursivePlanarVoronoi : GH_Component, IGH_VariableParameterComponent
  {
    public Component_RecursivePlanarVoronoi()
      : base("Voronoi Groups", "VorGroup", "Compute a custom set of nested voronoi diagrams.", "Mesh", "Triangulation")
    {
    }

    public override GH_Exposure Exposure
    {
      get
      {
        return GH_Exposure.secondary | GH_Exposure.obscure;
      }
    }

    public override System.Guid ComponentGuid
    {
      get
      {
        return new Guid("{9D4854FE-70DB-4863-967B-4120D0B6D2E4}");
      }
    }

    protected override Bitmap Icon
    {
      get
      {
        return My.Resources.Resources.VoronoiRecursive_24x24;
      }
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Rectangle3d boundary = Rectangle3d.Unset;
      if (DA.GetData(0, ref boundary))
      {
        // A width or height of exactly zero leaves no area to subdivide, so it is rejected.
        if (boundary.Width == 0.0 || boundary.Height == 0.0)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Boundary must have a positive area");
          return;
        }

        Plane bPlane = boundary.Plane;

        Transform map = Transform.Unset;
        Transform undo = Transform.Unset;
        Node2List boundary2 = null;
        // bPlane is passed by ref and the same variable is reused for every generation, so all
        // point sets share the boundary's 2D frame. The undo from this call is what AddCells uses
        // to return to 3D.
        TwoDUtil.MapPointsToPlane(new List<Point3d> { boundary.Corner(0), boundary.Corner(1), boundary.Corner(2), boundary.Corner(3) }, ref bPlane, ref map, ref undo, ref boundary2);

        List<Grasshopper.Kernel.Geometry.Voronoi.Cell2> current = new List<Grasshopper.Kernel.Geometry.Voronoi.Cell2>();
        // The starting set is a single cell covering the whole boundary, so generation 1 is solved
        // against the full rectangle.
        current.Add(new Grasshopper.Kernel.Geometry.Voronoi.Cell2(new Node2(), boundary2));

        // We count the number of inputs in the parameter collection.
        // We do NOT count the inputs in the Menu.
        int inputCount = (Params.Input.Count - 1);
        // level is also the input index (1 is the first generation), because input 0 is the
        // boundary.
        for (int level = 1; level <= inputCount; level++)
        {
          // For each input, solve a voronoi for the points relative to the current group of cells
          List<Point3d> points = new List<Point3d>();
          // If the list can't be read or is empty, the level is skipped: its output stays unset
          // and current is kept, so the next generation subdivides the previous cells.
          if (DA.GetDataList<Point3d>(level, points))
          {
            if (points.Count == 0)
            {
              continue;
            }

            // Map solution 2D 
            Node2List pt2 = null;
            Transform pointMap = default(Transform);
            Transform pointUndo = default(Transform);
            TwoDUtil.MapPointsToPlane(points, ref bPlane, ref pointMap, ref pointUndo, ref pt2);

            List<Grasshopper.Kernel.Geometry.Voronoi.Cell2> newCells = new List<Grasshopper.Kernel.Geometry.Voronoi.Cell2>();
            for (int index = 0; index < current.Count; index++)
            {
              // The Region2 built from this cell's contour decides which points belong to the
              // cell.
              Region2 r2 = new Region2(current[index].C);
              Node2List l2 = new Node2List();

              for (int i = 0; i < pt2.Count; i++)
              {
                if (pt2[i] != null && r2.Contains(pt2[i]) == true)
                {
                  l2.Append(pt2[i]);
                  // Clearing the slot assigns a point that lies in several cells, such as one on a
                  // shared edge, only to the first cell checked. Points outside every cell are
                  // never used.
                  pt2[i] = null;
                }
              }

              // Calculate voronoi diagram for this group
              List<Grasshopper.Kernel.Geometry.Voronoi.Cell2> ss;
              // Fewer than 20 points use the brute-force solver. From 20 up, a Delaunay
              // connectivity is built first with tolerance 0.1 × document tolerance, and the
              // Voronoi diagram is derived from it; both paths are bounded by this cell's contour.
              if (l2.Count < 20)
              {
                ss = Grasshopper.Kernel.Geometry.Voronoi.Solver.Solve_BruteForce(l2, current[index].C);
              }
              else
              {
                Grasshopper.Kernel.Geometry.Delaunay.Connectivity conn = Grasshopper.Kernel.Geometry.Delaunay.Solver.Solve_Connectivity(l2, 0.1 * GH_Component.DocumentTolerance(), true);
                ss = Grasshopper.Kernel.Geometry.Voronoi.Solver.Solve_Connectivity(l2, conn, current[index].C);
              }

              if (ss == null)
              {
                // A failure only warns, and the parent cell gets no children, so its area is
                // missing from this diagram and from every later one.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, string.Format("Local diagram for {0} could not be solved", level));
              }
              else
              {
                newCells.AddRange(ss);
              }
            }

            // Add results
            AddCells(DA, newCells, undo, (level - 1));
            // The children replace their parents, so the next level nests inside these cells.
            current = newCells;
          }
        }
      }
    }

    /// <summary>
    /// Converts cells to polylines, moves them through the given transform and writes them to one
    /// output. A null cell or null polyline becomes a null entry, so the list stays aligned with
    /// the cells.
    /// </summary>
    private void AddCells(IGH_DataAccess DA, List<Grasshopper.Kernel.Geometry.Voronoi.Cell2> cells, Transform map, int parameterIndex)
    {
      List<GH_Curve> curves = new List<GH_Curve>();

      for (int index = 0; index < cells.Count; index++)
      {
        if (cells[index] == null)
        {
          curves.Add(null);
          continue;
        }

        Polyline poly = cells[index].ToPolyline();
        if (poly == null)
        {
          curves.Add(null);
          continue;
        }

        // Remap polyline points into 3D space
        poly.Transform(map);
        // And turn into curve
        PolylineCurve crv = new PolylineCurve(poly);

        curves.Add(new GH_Curve(crv));
      }

      DA.SetDataList(parameterIndex, curves);
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      // The default boundary is a 20 × 20 square centred on the world origin in WorldXY, used when
      // nothing is connected.
      pManager.AddRectangleParameter("Boundary", "B", "Diagram boundary", GH_ParamAccess.item, new Rectangle3d(Plane.WorldXY, new Interval(-10.0, 10.0), new Interval(-10.0, 10.0)));

      pManager.AddPointParameter("Generation 1", "G1", "Points in generation 1", GH_ParamAccess.list);
      pManager.AddPointParameter("Generation 2", "G2", "Points in generation 2", GH_ParamAccess.list);
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Diagram 1", "D1", "Voronoi diagram for generation 1", GH_ParamAccess.list);
      pManager.AddCurveParameter("Diagram 2", "D2", "Voronoi diagram for generation 2", GH_ParamAccess.list);

      this.VariableParameterMaintenance();
    }

    #region " IGH_VariableParameterComponent Implementations "

    public bool CanInsertParameter(GH_ParameterSide side, int index)
    {
      if (side == GH_ParameterSide.Output) return false;
      // Index 0 is the boundary, so new generations are inserted only after it.
      if (index == 0) return false;                           // Never insert before (ie. rename) the first parameter

      return true;
    }

    public bool CanRemoveParameter(GH_ParameterSide side, int index)
    {
      if (side == GH_ParameterSide.Output) return false;      // The generator only has input parameters
      if (index == 0) return false;                           // Never remove the first parameter
      // Two inputs mean the boundary plus one generation, which is the minimum.
      if (Params.Input.Count <= 2) return false;              // We always need at least one generation

      return true;
    }

    /// <summary>
    /// Called only for inputs, since CanInsertParameter refuses outputs. It registers a matching
    /// curve output at index - 1, keeping input i paired with output i-1; names are assigned later
    /// by VariableParameterMaintenance.
    /// </summary>
    public IGH_Param CreateParameter(GH_ParameterSide side, int index)
    {
      Param_Curve curve = new Param_Curve();
      Params.RegisterOutputParam(curve, (index - 1));

      return new Param_Point();
    }

    public bool DestroyParameter(GH_ParameterSide side, int index)
    {
      if (side == GH_ParameterSide.Output) return false;      // The generator only has input parameters
      if (index == 0) return false;                           // Never remove the first parameter

      // Removes the output paired with the removed input, using the same index - 1 offset as
      // CreateParameter.
      Params.UnregisterOutputParameter(Params.Output[(index - 1)]);
      return true;
    }

    /// <summary>
    /// Renumbers generation inputs from 1 and outputs as index + 1, so Gn and Dn still line up
    /// after an insert or a delete. Generation inputs are made optional lists, so an unconnected
    /// one does not block solving.
    /// </summary>
    public void VariableParameterMaintenance()
    {
      for (int index = 1; index < Params.Input.Count; index++)
      {
        Params.Input[index].Name = string.Format("Generation {0}", index);
        Params.Input[index].NickName = string.Format("G{0}", index);
        Params.Input[index].Description = string.Format("Points in generation {0}", index);

        Params.Input[index].MutableNickName = false;

        Params.Input[index].Optional = true;
        Params.Input[index].Access = GH_ParamAccess.list;
      }

      for (int index = 0; index < Params.Output.Count; index++)
      {
        Params.Output[index].Name = string.Format("Diagram {0}", index + 1);
        Params.Output[index].NickName = string.Format("D{0}", index + 1);
        Params.Output[index].Description = string.Format("Voronoi diagram for generation {0}", index + 1);

        Params.Output[index].MutableNickName = false;

        Params.Output[index].Access = GH_ParamAccess.list;
      }
    }

    #endregion
  }
}
