/*
 * Turns a set of points into a faceted dome. A sphere is fitted to the points, and each point is
 * projected onto it to get a tangent plane. Each facet outline is a 2D cell, cut from a boundary
 * by the lines where the other tangent planes cross that plane. SolveInstance checks the input,
 * builds the sphere, the trim box and the plane list, then calls SolvePattern once per input
 * index. The plane list stays index-aligned with the input points, with placeholder planes for
 * nulls or failed projections, so the pattern output has one entry per input point; an entry may
 * be null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Geometry;
using Grasshopper.Kernel.Types;

using Rhino.Geometry;
using Rhino.Collections;

namespace TriangulationComponents
{
  public class Component_FacetDome : GH_Component
  {
    public Component_FacetDome()
      : base("Facet Dome", "Facet", "Create a facetted dome", "Mesh", "Triangulation")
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
        return new Guid("{190C0070-8CBF-4347-94C2-D84BBB488D55}");
      }
    }

    protected override Bitmap Icon
    {
      get
      {
        return My.Resources.Resources.FacetDome_24x24;
      }
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Points", "P", "Points on dome that describe the facet centers", GH_ParamAccess.list);
      pManager.AddBoxParameter("Box", "B", "Optional bounding box for facet boundary", GH_ParamAccess.item);
      pManager.AddNumberParameter("Radius", "R", "Optional radius for facets", GH_ParamAccess.item);

      pManager[1].Optional = true;
      pManager[2].Optional = true;
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Pattern", "P", "Complete facet pattern", GH_ParamAccess.list);
      pManager.AddSurfaceParameter("Dome", "D", "dome surface", GH_ParamAccess.item);
      pManager.HideParameter(1);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      List<GH_Point> points = new List<GH_Point>();
      if (DA.GetDataList(0, points))
      {
        // At least four non-null points are required. Nulls are filtered only for this count, so
        // later loops still walk the original list and skip nulls themselves.
        if (DA.Util_RemoveNullRefs(points).Count < 4)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Insufficient points for pattern. You need at least four.");
          return;
        }

        Point3dList input = new Point3dList(points.Count);
        foreach (GH_Point pt in points)
        {
          if (pt != null)
          {
            input.Add(pt.Value);
          }
        }

        Sphere fit = Sphere.FitSphereToPoints(input);
        if (fit.IsValid == false)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Dome could not be fitted");
          return;
        }
        // A fit that is valid but has a near-zero radius is rejected too; only radii of at least
        // SqrtEpsilon go on to become the dome.
        if (fit.Radius < Rhino.RhinoMath.SqrtEpsilon)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Dome fit has invalid radius");
          return;
        }

        NurbsSurface dome = fit.ToNurbsSurface();
        // The dome is output before any facet work, so it is set even when every pattern later
        // comes out null.
        DA.SetData(1, dome);

        // With no box supplied, the default box stays in place; any box that fails IsValid takes
        // the fallback built from the points below.
        Rhino.Geometry.Box box = new Box();
        DA.GetData(1, ref box);

        if (box.IsValid == false)
        {
          // Build bounding box from points
          Point3dList pts = new Point3dList(points.Count);
          for (int index = 0; index < points.Count; index++)
          {
            if (points[index] != null)
            {
              pts.Add(points[index].Value);
            }
          }
          box = new Box(pts.BoundingBox);

          // Need a box that is a bit bigger so that facets near the distal end are valid
          double diag = box.PointAt(0, 0, 0).DistanceTo(box.PointAt(1, 1, 1));
          box.Inflate(diag);

          // Each undersized axis inflates the whole box by 10 in every direction. One short axis
          // therefore enlarges all three, and a box short on two axes is inflated twice.
          if (box.X.Length < 10.0)
          {
            box.Inflate(10.0);
          }
          if (box.Y.Length < 10.0)
          {
            box.Inflate(10.0);
          }
          if (box.Z.Length < 10.0)
          {
            box.Inflate(10.0);
          }
        }

        // MinValue means no radius: if the optional input is empty, the value stays negative and
        // SolvePattern draws straight-edged polylines.
        double radius = double.MinValue;
        DA.GetData(2, ref radius);

        List<Plane> planes = new List<Plane>(points.Count);
        for (int index = 0; index < points.Count; index++)
        {
          // A default Plane stands in for a null point so indices stay aligned. SolvePattern skips
          // any plane that fails IsValid, both as its own facet and as a cutting neighbour.
          if (points[index] == null)
          {
            planes.Add(new Plane());
            continue;
          }

          double u, v;
          // A failed projection reports an error but does not stop the loop; that point gets a
          // placeholder plane and yields a null pattern.
          if (dome.ClosestPoint(points[index].Value, out u, out v) == false)
          {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Facet projection onto dome failed");
            planes.Add(new Plane());
            continue;
          }

          // The tangent plane at the projected point becomes the facet plane, and its origin
          // becomes the seed of the 2D cell in SolvePattern.
          Point3d pt = dome.PointAt(u, v);
          Vector3d normal = dome.NormalAt(u, v);
          planes.Add(new Plane(pt, normal));
        }

        List<GH_Curve> pat = new List<GH_Curve>();
        for (int index = 0; index < points.Count; index++)
        {
          Curve crv = SolvePattern(planes, index, box, radius);
          if (crv == null)
          {
            // Nulls are kept so that pattern item i always belongs to input point i.
            pat.Add(null);
          }
          else
          {
            pat.Add(new GH_Curve(crv));
          }
        }

        DA.SetDataList(0, pat);
      }
    }

    /// <summary>
    /// Builds one facet outline in the local frame of planes[index] and returns it in world space.
    /// map is applied to world planes to bring them into this frame, where the facet plane is local
    /// XY with its origin at (0,0). Each other valid plane then meets local XY in a line, and
    /// slicing with every such line trims the cell. The method returns null when the plane is
    /// invalid or no boundary can be built.
    /// </summary>
    protected Curve SolvePattern(List<Plane> planes, int index, Box box, double radius)
    {
      Plane plane = planes[index];
      if (plane.IsValid == false)
      {
        return null;
      }

      // Map 2D solver world to current plane geometry
      Transform map = Rhino.Geometry.Transform.ChangeBasis(Plane.WorldXY, planes[index]);

      // Compute voronoi cell of this point
      Node2List bounds = Component_PlanarVoronoi_OBSOLETE.BoxPlaneBoundary(box, plane);
      if (bounds == null)
      {
        return null;
      }
      // The cell is seeded at the local origin, which is the projected facet point, and starts as
      // the boundary derived from the box and this plane.
      Grasshopper.Kernel.Geometry.Voronoi.Cell2 cell = new Grasshopper.Kernel.Geometry.Voronoi.Cell2(new Node2(0.0, 0.0), bounds.InternalList);

      for (int boundaryIndex = 0; boundaryIndex < planes.Count; boundaryIndex++)
      {
        if (boundaryIndex == index)
        {
          continue;
        }

        Plane pl = planes[boundaryIndex];
        if (pl.IsValid == false)
        {
          continue;
        }

        // Map plane into 2D local solvers space
        pl.Transform(map);

        Line line;
        // The other plane, now in local coordinates, crosses local XY along a line, and only its X
        // and Y are kept for the 2D slice. A plane parallel to this one gives no intersection and
        // is skipped, so it does not cut this facet.
        if (Rhino.Geometry.Intersect.Intersection.PlanePlane(Plane.WorldXY, pl, out line) == true)
        {
          Line2 l2 = new Line2(line.From.X, line.From.Y, line.To.X, line.To.Y);
          cell.Slice(l2);
        }
      }

      Curve pattern = null;
      // A negative radius, including the MinValue default, or MaxValue gives a straight-sided
      // polyline. Any other value, zero included, goes through ToPolyCurve with that radius.
      if (radius < 0.0 || radius == double.MaxValue)
      {
        pattern = new PolylineCurve(cell.ToPolyline());
      }
      else
      {
        pattern = cell.ToPolyCurve(radius);
      }
      // ChangeBasis with the arguments swapped reverses map, so the 2D outline is placed back on
      // the facet plane in world space.
      Transform undo = Rhino.Geometry.Transform.ChangeBasis(plane, Plane.WorldXY);
      pattern.Transform(undo);

      return pattern;
    }
  }
}
