/*
 * Grasshopper parameter that holds Make2D view values and draws them in the Rhino viewport. It is
 * hidden from the toolbar and used as the output of the view components. Meshes are never drawn.
 * Wires are drawn by asking each stored value to draw itself.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace CurveComponents
{
  public class Make2DViewParameter : GH_Param<Make2DViewInfoGoo>, IGH_PreviewObject
  {
    public Make2DViewParameter(IGH_InstanceDescription tag) : base(tag)
    {
    }

    public Make2DViewParameter(IGH_InstanceDescription tag, GH_ParamAccess access) : base(tag, access)
    {
    }

    public Make2DViewParameter(string name, string nickname, string description, string category, string subcategory, GH_ParamAccess access) : base(name, nickname, description, category, subcategory, access)
    {
    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.hidden; }
    }

    protected override Bitmap Internal_Icon_24x24
    {
      get { return Properties.Resources.Param_Make2DView_24x24; }
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{7069208C-C471-4B82-BAE6-E938F16DACB0}"); }
    }

    #region By-Pass
    public bool Hidden { get; set; }
    public bool IsPreviewCapable
    {
      get { return true; }
    }

    /// <summary>
    /// The preview bounds come from the stored data through the base class helper.
    /// </summary>
    public BoundingBox ClippingBox
    {
      get { return Preview_ComputeClippingBox(); }
    }

    public void DrawViewportMeshes(IGH_PreviewArgs args)
    {
    }

    /// <summary>
    /// Drawing is skipped when no data is stored, or when the parameter is locked or hidden.
    /// </summary>
    public void DrawViewportWires(IGH_PreviewArgs args)
    {
      if (m_data.IsEmpty)
        return;

      if (Locked | Hidden)
        return;

      GH_PreviewWireArgs wire;
      // A selected parameter uses the viewport's selection colour and default thickness. Otherwise
      // the wires are drawn in SeaGreen at width 2.
      if (Attributes.GetTopLevel.Selected)
        wire = new GH_PreviewWireArgs(args.Viewport, args.Display, args.WireColour_Selected, args.DefaultCurveThickness);
      else
        wire = new GH_PreviewWireArgs(args.Viewport, args.Display, Color.SeaGreen, 2);

      // AllData(true) skips null items, so each value drawn is non-null.
      foreach (Make2DViewInfoGoo goo in m_data.AllData(true))
      {
        goo.DrawViewportWires(wire);
      }
    }
    #endregion
  }
}
