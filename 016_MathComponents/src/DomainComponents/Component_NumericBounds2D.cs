/*
 * Finds the bounding ranges of a list of points in their X and Y coordinates and outputs them
 * together as a two-dimensional interval. Each axis is tracked on its own min/max pair. Null or
 * invalid points are skipped, and an empty or unreadable list sets no output.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace MathComponents.DomainComponents
{
  public class Component_NumericBounds2D : GH_Component
  {
    public Component_NumericBounds2D()
      : base
        (
            "Bounds 2D",
            "Bnd",
            "Create a numeric two-dimensional domain which encompasses a list of coordinates.",
            "Maths",
            "Domain"
        )
    {

    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      // Only X and Y are read from each point, so Z values have no effect on the result.
      pManager.AddPointParameter("Coordinates", "C", "Two dimensional coordinates to include in Bounds", GH_ParamAccess.list);
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddInterval2DParameter("Domain", "I", "Numeric two-dimensional domain between the lowest and highest numbers in {N.x ; N.y}", GH_ParamAccess.item);

    }

    #region Component overrides

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      List<GH_Point> values = new List<GH_Point>();

      if (DA.GetDataList(0, values) && values.Count > 0)
      {
        // Each axis starts from the extreme doubles, so the first accepted point replaces all four
        // bounds at once.
        double minx = Double.MaxValue;
        double maxx = Double.MinValue;
        double miny = Double.MaxValue;
        double maxy = Double.MinValue;

        // The loop body is the single if statement below it, so only points that pass the null and
        // validity check change the bounds.
        foreach (GH_Point val in values)

          if (val != null && val.IsValid)
          {
            minx = Math.Min(minx, val.Value.X);
            maxx = Math.Max(maxx, val.Value.X);

            miny = Math.Min(miny, val.Value.Y);
            maxy = Math.Max(maxy, val.Value.Y);
          }

        // The X range becomes the U interval and the Y range the V interval, each running from low
        // to high.
        DA.SetData(0, new UVInterval(new Interval(minx, maxx), new Interval(miny, maxy)));
      }
    }

    public override GH_Exposure Exposure
    {
      get
      {
        return GH_Exposure.quarternary | GH_Exposure.obscure;
      }
    }

    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return My.Resources.Resources.CoordinateBounds_24x24;
      }
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{DD53B24C-003A-4a04-B185-A44D91633CBE}"); }
    }


    #endregion
  }
}
