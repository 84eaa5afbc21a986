using System;
using DimensionComponents;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Collections;
using Rhino.Geometry;

namespace DimensionComponents
{
  /// <summary>
  /// Annotates the sweep angle of an existing arc, drawn at an offset from it.
  /// </summary>
  public class Component_AngularArcDimension : Component_AbstractDimension
  {
    public Component_AngularArcDimension() :
      base("Arc Dimension", "ArcDim", "Create an angle annotation based on an arc.")
    { }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddArcParameter("Arc", "A", "Arc guide", GH_ParamAccess.item);
      // The default offset of 2.0 places the dimension clear of the arc when the size is 1.0.
      pManager.AddNumberParameter("Offset", "O", "Dimension offset", GH_ParamAccess.item, 2.0);
      pManager.AddTextParameter("Text", "T", "Dimension text", GH_ParamAccess.item, "{0:0.0}°");
      pManager.AddNumberParameter("Size", "S", "Dimension size", GH_ParamAccess.item, 1.0);
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid { get { return new Guid("{1BD97813-4FEC-4453-9645-4AC920844F9D}"); } }

    /// <summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    /// </summary>
    protected override System.Drawing.Bitmap Icon { get { return CurveComponents.Properties.Resources.DimensionAngleArc_24x24; } }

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
      Arc arc = Arc.Unset;
      double offset = double.NaN;
      string text = null;
      double size = double.NaN;

      if(!DA.GetData(0, ref arc)) return;
      if(!DA.GetData(1, ref offset)) return;
      if(!DA.GetData(2, ref text)) return;
      if(!DA.GetData(3, ref size)) return;

      // The arc overload uses the arc's own angle; only the offset and the text settings come from
      // the inputs.
      var dim = new AngleDimension(arc, offset, text, size);
      _dims.Add(dim);
    }
  }
}
