/*
 * Builds a rectangle with AB as one edge and the opposite edge passing through C, and outputs it
 * with its circumference. C is projected onto the infinite line through A and B. The offset from
 * that projection to C is added to A and B to give the other two corners.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace CurveComponents
{
  public class Component_Rectangle3Pt : GH_Component
  {
    public Component_Rectangle3Pt()
      : base("Rectangle 3Pt",    // Name
            "Rec 3Pt",           // Nickname
            "Create a rectangle from three points",     // Description
            "Curve",            // Category
            "Primitive")        // Subcategory
    {
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Point A", "A", "First corner of rectangle", GH_ParamAccess.item);
      pManager.AddPointParameter("Point B", "B", "Second corner of rectangle", GH_ParamAccess.item);
      pManager.AddPointParameter("Point C", "C", "Point along rectangle edge opposite to AB", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddRectangleParameter("Rectangle", "R", "Rectangle defined by A, B and C.", GH_ParamAccess.item);
      pManager.AddNumberParameter("Length", "L", "Length of rectangle curve", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {

      Point3d a = Point3d.Unset;
      Point3d b = Point3d.Unset;
      Point3d c = Point3d.Unset;
      if (!DA.GetData(0, ref a)) return;
      if (!DA.GetData(1, ref b)) return;
      if (!DA.GetData(2, ref c)) return;

      if (!a.IsValid) return;
      if (!b.IsValid) return;
      if (!c.IsValid) return;

      Polyline pl = new Polyline(5);
      Rectangle3d rec = Rectangle3d.Unset;

      // Exit early but not with error for zero sized rectangles
      if (a.DistanceTo(b) < 1e-64)
      {
        // Coincident A and B give no edge direction, so the points go straight into the rectangle
        // fit without any projection.
        pl.Add(a);
        pl.Add(b);
        pl.Add(c);
        pl.Add(c);
        pl.Add(a);

        rec = Rectangle3d.CreateFromPolyline(pl);
        DA.SetData(0, rec);
        DA.SetData(1, rec.Circumference);
        return;
      }

      Line line = new Line(a, b);
      // Passing false lets the projection fall beyond A or B. Example: A (0,0,0), B (4,0,0) and C
      // (1,3,0) project to (1,0,0), giving offset (0,3,0), corners (4,3,0) and (0,3,0), and
      // circumference 14.
      Point3d pt = line.ClosestPoint(c, false);
      // If C lies on line AB, the offset is zero and the rectangle has zero height.
      Vector3d normal = c - pt;


      pl.Add(a);
      pl.Add(b);
      pl.Add(b + normal);
      pl.Add(a + normal);
      pl.Add(a);

      rec = Rectangle3d.CreateFromPolyline(pl);
      DA.SetData(0, rec);
      DA.SetData(1, rec.Circumference);

    }


    /// <summary>
    /// Gets the exposure level for the component
    /// </summary>
    /// <since>6.3</since>
    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.quarternary | GH_Exposure.obscure; }
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{9BC98A1D-2ECC-407e-948A-09A09ED3E69D}"); }
    }

    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Properties.Resources.Rectangle3pt_24x24;
      }
    }
  }
}
