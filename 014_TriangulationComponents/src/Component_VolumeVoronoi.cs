/*
 * Builds a three-dimensional Voronoi diagram for a Grasshopper component and outputs one Brep cell
 * and one boundary flag per point. SolveInstance reads the points and drops invalid ones. It takes
 * the box input, or builds a box from the points' bounding box if no box is given. For each point
 * it seeds a Cell3 with that point and the box, and slices it against every other point that is
 * not coincident with it. It then converts the result to a Brep and caps planar holes when the
 * Brep is not solid.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Rhino.Collections;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Geometry.Voronoi;

namespace TriangulationComponents
{
  public class Component_VolumeVoronoi : Grasshopper.Kernel.GH_Component
  {
    public Component_VolumeVoronoi()
      : base("Voronoi 3D", "Voronoi³",
        "Volumetric voronoi diagram for a collection of points",
                       "Mesh", "Triangulation")
    {
    }

    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return TriangulationComponents.My.Resources.Resources.Voronoi3D_24x24;
      }
    }

    public override Grasshopper.Kernel.GH_Exposure Exposure
    {
      get
      {
        return GH_Exposure.secondary;
      }
    }

    public override System.Guid ComponentGuid
    {
      get
      {
        return new Guid("{BA9BB57A-61CF-4207-A1C4-994E371BA4F9}");
      }
    }

    protected override void RegisterInputParams(
                           GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Points", "P", "Points for Voronoi diagram",
                          GH_ParamAccess.list);
      pManager.AddBoxParameter("Box", "B",
               "Optional diagram boundary", GH_ParamAccess.item);
      // When the box is omitted, gh_Box stays null and SolveInstance builds the boundary from the
      // points instead.
      pManager[1].Optional = true;
    }

    protected override void RegisterOutputParams(
                            GH_OutputParamManager pManager)
    {
      pManager.AddBrepParameter("Cells", "C", "Cells of the 3D Voronoi diagram",
                         GH_ParamAccess.list);
      pManager.AddBooleanParameter("Boundary", "B",
           "List of boolean values indicating for each cell whether it is part of the original boundary",
                          GH_ParamAccess.list);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      List<Point3d> input = new List<Point3d>();
      GH_Box gh_Box = null;
      Box box;
      List<GH_Brep> cells = new List<GH_Brep>();
      List<GH_Boolean> onBoundary = new List<GH_Boolean>();

      if (DA.GetDataList(0, input))
      {
        DA.GetData(1, ref gh_Box);

        // Walks backwards so that RemoveAt does not shift the indices of items still to be
        // checked.
        for (int i = input.Count - 1; i >= 0; i--)
        {
          if (input[i].IsValid == false)
          {
            input.RemoveAt(i);
          }
        }

        if (input.Count == 0)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "At least a single valid point must be supplied");
          return;
        }

        if (gh_Box != null)
        {
          box = gh_Box.Value;
        }
        else
        {
          Point3dList pointList = new Point3dList(input);
          box = new Box(pointList.BoundingBox);
          // A single point, or points lying on one plane or line, give a bounding box with zero
          // volume, so it is grown slightly to give the cells a solid region to be cut from.
          if (box.Volume == 0)
          {
            box.Inflate(0.01, 0.01, 0.01);
          }
        }

        for (int i = 0; i <= input.Count - 1; i++)
        {

          Cell3 cell = new Cell3(input[i], box);

          try
          {

            // Capacity allows for every point except the current one; coincident points make the
            // list shorter.
            List<Point3d> site = new List<Point3d>(input.Count - 1);
            for (int j = 0; j <= input.Count - 1; j++)
            {
              if (i != j)
              {
                // Points within 0.000001 of the current point are left out of its slicing set, and
                // a remark is raised instead. The check runs from both points of a pair, so each
                // point still gets its own cell.
                if (input[i].DistanceTo(input[j]) < 0.000001)
                {
                  AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Two coincident points were ignored");
                }
                else
                {
                  site.Add(input[j]);
                }
              }
            }

            cell.Slice(site);

            // A cell with no facets yields null in both outputs, which keeps both lists
            // index-aligned with the filtered input points.
            if (cell.Facets.Count == 0)
            {
              cells.Add(null);
              onBoundary.Add(null);
            }
            else
            {
              Brep brep = cell.ToBrep();
              // An open Brep is capped with the document tolerance. If capping fails, the uncapped
              // Brep is output as it is.
              if (brep != null && !brep.IsSolid)
              {
                Brep capped_brep = brep.CapPlanarHoles(Grasshopper.Kernel.GH_Component.DocumentTolerance());
                if (capped_brep != null)
                {
                  brep = capped_brep;
                }
              }
              cells.Add(new GH_Brep(brep));
              // A positive BoundaryCount marks the cell as reaching the box boundary.
              onBoundary.Add(new GH_Boolean(cell.BoundaryCount > 0));
            }

          }
          catch (Exception)
          {
            // An exception for one point only nulls that point's entries, so the remaining cells
            // are still computed and stay index-aligned.
            cells.Add(null);
            onBoundary.Add(null);
          }

        }

        DA.SetDataList(0, cells);
        DA.SetDataList(1, onBoundary);

      }

    }

  }

}
