using System;
using System.Collections.Generic;
using DimensionComponents;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Collections;
using Rhino.Geometry;

namespace DimensionComponents
{
  /// <summary>
  /// Draws a chain of distances along a base line, each measured from the first point in the list.
  /// </summary>
  public class Component_SerialDimension : Component_AbstractDimension
  {
    public Component_SerialDimension() :
      base("Serial Dimension", "SerialDim", "Create a distance annotation between multiple points, projected to a line.")
    { }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddLineParameter("Line", "L", "Dimension base line", GH_ParamAccess.item);
      pManager.AddPointParameter("Points", "P", "Dimension points, the first one marks the zero point", GH_ParamAccess.list);
      pManager.AddTextParameter("Text", "T", "Dimension text", GH_ParamAccess.item, "{0:0.00}" );
      pManager.AddNumberParameter("Size", "S", "Dimension size", GH_ParamAccess.item, 1.0 );

      pManager.HideParameter(0);
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid { get { return new Guid("{7DD42002-75BB-4F41-857F-472A140B3B28}"); } }

    /// <summary>
    /// Listed in the secondary group and marked obscure, so it shows only in the expanded toolbar
    /// panel.
    /// </summary>
    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.secondary | GH_Exposure.obscure; }
    }

    /// <summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    /// </summary>
    protected override System.Drawing.Bitmap Icon { get { return CurveComponents.Properties.Resources.DimensionSerial_24x24; } }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Line line = Line.Unset;
      var points = new List<GH_Point>();
      string text = null;
      double size = double.NaN;

      if(!DA.GetData(0, ref line)) return;
      // An empty or missing list stops the solve, so no dimension is built.
      if(!DA.GetDataList(1,points)) return;
      if(!DA.GetData(2,ref text)) return;
      if(!DA.GetData(3,ref size)) return;

      // Null or invalid items are dropped before the list is forwarded, so later indices can
      // shift; the first valid point becomes the zero point.
      var pts = new List<Point3d>();
      foreach(GH_Point point in points)
        if(point != null && point.IsValid)
          pts.Add(point.Value);

      var dim = new SerialDimension(line, pts, text, size);
      _dims.Add(dim);
    }
  }
}
