using System;
using DimensionComponents;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Collections;
using Rhino.Geometry;

namespace DimensionComponents
{
  /// <summary>
  /// Measures the distance between two points along the direction of a base line rather than the
  /// straight distance between them.
  /// </summary>
  public class Component_LinearDimension : Component_AbstractDimension
  {
    public Component_LinearDimension() :
      base("Linear Dimension", "LinearDim", "Create a distance annotation between points, projected to a line.")
    { }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddLineParameter("Line", "L", "Dimension base line", GH_ParamAccess.item);
      pManager.AddPointParameter("Point A", "A", "First dimension point", GH_ParamAccess.item);
      pManager.AddPointParameter("Point B", "B", "Second dimension point", GH_ParamAccess.item);
      pManager.AddTextParameter("Text", "T", "Dimension text", GH_ParamAccess.item, "{0:0.00}" );
      pManager.AddNumberParameter("Size", "S", "Dimension size", GH_ParamAccess.item, 1.0 );

      // The base line input is hidden so its preview does not overlap the dimension drawn along
      // it.
      pManager.HideParameter(0);
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid { get { return new Guid("{5018BF8D-8566-4917-A6E3-5A623BDA8079}"); } }

    /// <summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    /// </summary>
    protected override System.Drawing.Bitmap Icon { get { return CurveComponents.Properties.Resources.DimensionLinear_24x24; } }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Line line = Line.Unset;
      Point3d A = Point3d.Unset;
      Point3d B = Point3d.Unset;
      string text = null;
      double size = double.NaN;

      // Missing inputs stop the solve here, so a partial set of values never reaches the dimension
      // constructor.
      if(!DA.GetData(0, ref line)) return;
      if(!DA.GetData(1,ref A)) return;
      if(!DA.GetData(2,ref B)) return;
      if(!DA.GetData(3,ref text)) return;
      if(!DA.GetData(4,ref size)) return;

      // The point order here differs from the aligned component: the points come first and the
      // line follows them.
      var dim = new LinearDimension(A, B, line, text, size);
      _dims.Add(dim);
    }
  }
}
