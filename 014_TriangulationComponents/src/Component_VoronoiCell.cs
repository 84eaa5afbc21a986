/*
 * Computes one 3D Voronoi cell as a Brep: the seed point's region inside a box, cut by each
 * neighbour through Cell3.Slice. Neighbours are cleaned of invalid points and exact copies of the
 * seed. The box comes from the optional input or from the neighbours' bounding box. An open result
 * is capped where possible.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Geometry;

using Rhino.Geometry;
using Rhino.Collections;
using Grasshopper.Kernel.Types;

namespace TriangulationComponents
{
  public class Component_VoronoiCell : GH_Component
  {
    public Component_VoronoiCell()
      : base("Voronoi Cell", "VCell", "Compute a single 3D Voronoi cell", "Mesh", "Triangulation")
    {
    }

    protected override Bitmap Icon
    {
      get
      {
        return My.Resources.Resources.Voronoi3DCell_24x24;
      }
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
        return new Guid("{7B181BE1-30E7-4a97-915A-1B461741AEF8}");
      }
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Point", "P", "Seed point for voronoi cell", GH_ParamAccess.item);
      pManager.AddPointParameter("Neighbours", "N", "Neighbour points", GH_ParamAccess.list);
      pManager.AddBoxParameter("Box", "B", "Optional cell boundary", GH_ParamAccess.item);

      pManager[2].Optional = true;
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddBrepParameter("Cell", "C", "Voronoi 3D cell", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Point3d center = Point3d.Unset;
      List<Point3d> neighbours = new List<Point3d>();
      // Both the seed and the neighbour list must be read; the box is read afterwards and may stay
      // null.
      if (DA.GetData(0, ref center) && DA.GetDataList(1, neighbours))
      {
        GH_Box b = null;
        DA.GetData(2, ref b);

        if (center.IsValid)
        {
          // Remove invalid stuff
          for (int index = (neighbours.Count - 1); index >= 0; index--)
          {
            // Walking backwards lets RemoveAt run without shifting unvisited items, so the warning
            // index is the position in the original list. For [A, seed, B], the warning names
            // index 1.
            Point3d pt = neighbours[index];
            if (!(pt.IsValid))
            {
              neighbours.RemoveAt(index);
              continue;
            }

            // Only exact equality with the seed counts as coincident; a point a tiny distance away
            // is kept as a neighbour.
            if (neighbours[index] == center)
            {
              AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, string.Format("Coincident point was found at index {0}.", index));
              neighbours.RemoveAt(index);
              continue;
            }
          }

          if (neighbours.Count == 0)
          {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "At least a single valid neighbour must be supplied");
            return;
          }

          Box box;
          if (b != null)
          {
            box = b.Value;
          }
          else
          {
            // The default box bounds the neighbours only; the seed is not included in it.
            Point3dList pl = new Point3dList(neighbours);
            box = new Box(pl.BoundingBox);

            // Fatten up box if it's flat
            if (box.Volume == 0.0)
            {
              // A flat or collinear set of neighbours gives zero volume, and the 0.01 inflation in
              // each direction gives the box thickness.
              box.Inflate(0.01, 0.01, 0.01);
            }
          }

          Grasshopper.Kernel.Geometry.Voronoi.Cell3 cell3 = new Grasshopper.Kernel.Geometry.Voronoi.Cell3(center, box);
          cell3.Slice(neighbours);

          // If slicing leaves no facets, the cell is reported empty and nothing is output.
          if (cell3.Facets.Count == 0)
          {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Voronoi cell is empty");
            return;
          }

          Brep brep = cell3.ToBrep();
          // Capping is tried only on a non-null open Brep. A null result from ToBrep goes to the
          // output unchanged.
          if (brep != null && brep.IsSolid == false)
          {
            // Will not actually cap planar holes if they are too small. Let it fallback to uncapped geometry in such cases.
            brep = brep.CapPlanarHoles(GH_Component.DocumentTolerance());
            if (brep == null)
            {
              // Could not cap hole, just revert to original open geometry
              brep = cell3.ToBrep();
            }
          }
          DA.SetData(0, brep);
        }
      }
    }
  }
}
