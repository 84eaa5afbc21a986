using System;
using DimensionComponents;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Collections;
using Rhino.Geometry;

namespace DimensionComponents
{
  /// <summary>
  /// Draws the angle at a center point between the directions toward two other points.
  /// </summary>
  public class Component_AngularSimpleDimension : Component_AbstractDimension
  {
    public Component_AngularSimpleDimension() :
      base("Angular Dimension", "AngleDim", "Create an angle annotation between points.")
    { }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Center", "C", "Angle centre point", GH_ParamAccess.item);
      pManager.AddPointParameter("Point A", "A", "End of first angle direction", GH_ParamAccess.item);
      pManager.AddPointParameter("Point B", "B", "End of second angle direction", GH_ParamAccess.item);
      pManager.AddBooleanParameter("Reflex", "R", "Create dimension for reflex angle", GH_ParamAccess.item, false);
      pManager.AddTextParameter("Text", "T", "Dimension text", GH_ParamAccess.item, "{0:0.0}°");
      pManager.AddNumberParameter("Size", "S", "Dimension size", GH_ParamAccess.item, 1.0);
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid { get { return new Guid("{FC6B519E-DF6D-4CE1-A1F4-083F1C217C14}"); } }

    /// <summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    /// </summary>
    protected override System.Drawing.Bitmap Icon { get { return CurveComponents.Properties.Resources.DimensionAngleSimple_24x24; } }

    /// <summary>
    /// Changing the exposure only moves the component within the toolbar; saved files are
    /// unaffected.
    /// </summary>
    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.tertiary; }
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Point3d A = Point3d.Unset;
      Point3d B = Point3d.Unset;
      Point3d C = Point3d.Unset;
      bool reflex = false;
      string text = null;
      double size = double.NaN;

      // Input 0 is the center but is read into A, and input 2 into C; the constructor receives
      // them in that order, so its parameter order has to match this mapping.
      if (!DA.GetData(0, ref A)) return;
      if (!DA.GetData(1, ref B)) return;
      if (!DA.GetData(2, ref C)) return;
      if (!DA.GetData(3, ref reflex)) return;
      if (!DA.GetData(4, ref text)) return;
      if (!DA.GetData(5, ref size)) return;

      // With reflex set, the annotation covers the angle on the other side, which is 360° minus
      // the inner angle.
      var dim = new AngleDimension(A, B, C, text, size, reflex);
      _dims.Add(dim);
    }
  }
}
