using System;
using DimensionComponents;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Collections;
using Rhino.Geometry;

namespace DimensionComponents
{
  /// <summary>
  /// Measures the angle between two points as seen along a guide circle.
  /// </summary>
  public class Component_AngularCircleDimension : Component_AbstractDimension
  {
    public Component_AngularCircleDimension() :
      base("Circular Dimension", "CircleDim", "Create an angle annotation projected to a circle.")
    { }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddCircleParameter("Circle", "C", "Dimension guide circle", GH_ParamAccess.item);
      pManager.AddPointParameter("Point A", "A", "First angle point", GH_ParamAccess.item);
      pManager.AddPointParameter("Point B", "B", "Second angle point", GH_ParamAccess.item);
      pManager.AddTextParameter("Text", "T", "Dimension text", GH_ParamAccess.item, "{0:0.0}°");
      pManager.AddNumberParameter("Size", "S", "Dimension size", GH_ParamAccess.item, 1.0);
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid { get { return new Guid("{7E9489E0-122D-401A-ABA8-F1DAE0217C40}"); } }

    /// <summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    /// </summary>
    protected override System.Drawing.Bitmap Icon { get { return CurveComponents.Properties.Resources.DimensionAngleCircle_24x24; } }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.tertiary | GH_Exposure.obscure; }
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Circle circle = Circle.Unset;
      Point3d A = Point3d.Unset;
      Point3d B = Point3d.Unset;
      string text = null;
      double size = double.NaN;

      // An unset circle or missing point stops the solve before anything is added.
      if(!DA.GetData(0, ref circle)) return;
      if(!DA.GetData(1, ref A)) return;
      if(!DA.GetData(2, ref B)) return;
      if(!DA.GetData(3, ref text)) return;
      if(!DA.GetData(4, ref size)) return;

      // Uses the circle overload of the constructor, which takes no reflex flag and no offset.
      var dim = new AngleDimension(circle, A, B, text, size);
      _dims.Add(dim);
    }
  }
}
