using System;
using System.Drawing;
using DimensionComponents;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Collections;
using Rhino.Display;
using Rhino.Geometry;

namespace DimensionComponents
{
  /// <summary>
  /// Draws the straight distance between two points, laid out in the given plane and pushed off by
  /// the offset.
  /// </summary>
  public class Component_AlignedDimension : Component_AbstractDimension
  {
    public Component_AlignedDimension() :
      base("Aligned Dimension", "AlignDim", "Create a distance annotation between two points")
    { }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddPlaneParameter("Plane", "P", "Plane for dimension", GH_ParamAccess.item, Plane.WorldXY);
      pManager.AddPointParameter("Point A", "A", "First dimension point", GH_ParamAccess.item);
      pManager.AddPointParameter("Point B", "B", "Second dimension point", GH_ParamAccess.item);
      pManager.AddNumberParameter("Offset", "O", "Offset for base line", GH_ParamAccess.item, 1.0);
      pManager.AddTextParameter("Text", "T", "Dimension text", GH_ParamAccess.item, "{0:0.00}" );
      pManager.AddNumberParameter("Size", "S", "Dimension size", GH_ParamAccess.item, 1.0 );

      // The plane input is hidden from the viewport preview because it defaults to WorldXY and its
      // preview would clutter the drawing.
      pManager.HideParameter(0);
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid { get { return new Guid("{3DE3D3A0-1A1B-488C-B3D9-3FBA0FDF07A8}"); } }

    /// <summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    /// </summary>
    protected override System.Drawing.Bitmap Icon { get { return CurveComponents.Properties.Resources.DimensionAligned_24x24; } }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Plane plane = Plane.Unset;
      Point3d A = Point3d.Unset;
      Point3d B = Point3d.Unset;
      double offset = double.NaN;
      string text = null;
      double size = double.NaN;

      // Each read returns early when an input has no usable value, so no dimension is added for
      // that iteration.
      if(!DA.GetData(0, ref plane)) return;
      if(!DA.GetData(1,ref A)) return;
      if(!DA.GetData(2,ref B)) return;
      if(!DA.GetData(3,ref offset)) return;
      if(!DA.GetData(4,ref text)) return;
      if(!DA.GetData(5,ref size)) return;

      // Every input is forwarded unchanged; the text is a format pattern, so "{0:0.00}" turns a
      // distance of 3.14159 into "3.14".
      var dim = new AlignedDimension(plane, A, B, offset, text, size);
      // Dimensions build up in the shared base list instead of being written to an output.
      _dims.Add(dim);
    }
  }
}
