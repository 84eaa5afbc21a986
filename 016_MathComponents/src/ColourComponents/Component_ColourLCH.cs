/*
 * Builds a single colour from four CIE LCH channels given as doubles. Rhino's ColorLCH type does
 * the colour-space conversion to a System.Drawing.Color, which becomes the only output.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Display;

namespace MathComponents.ColourComponents
{
  public class Component_ColourLCH : GH_Component
  {
    public Component_ColourLCH() : base("Colour LCH", "LCH", "Create a colour from floating point {CIE LCH} channels.", "Display", "Colour")
    {
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      // Every input has a default, so an unconnected component still produces a colour. The
      // defaults give an opaque colour with zero luminance, full chroma and mid hue.
      pManager.AddNumberParameter("Alpha", "A", "Alpha channel (alpha is defined in the range {0.0 to 1.0})", GH_ParamAccess.item, 1.0);
      pManager.AddNumberParameter("Luminance", "L", "Luminance channel (luminance is defined in the range {0.0 to 1.0})", GH_ParamAccess.item, 0.0);
      pManager.AddNumberParameter("Chroma", "C", "Chromaticity channel (chroma is defined in the range {0.0 to 1.0})", GH_ParamAccess.item, 1.0);
      pManager.AddNumberParameter("Hue", "H", "Hue channel (hue is defined in the range {0.0 to 1.0})", GH_ParamAccess.item, 0.5);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddColourParameter("Colour", "C", "Resulting colour", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      double alpha, luminance, chroma, hue;
      // Each channel starts as NaN, so a value that was never filled would fail the validity
      // checks below.
      alpha = luminance = chroma = hue = double.NaN;

      // All four reads must succeed, and every value must pass RhinoMath.IsValidDouble, which
      // rejects NaN, infinities and RhinoMath.UnsetValue. Otherwise no output is set. Values
      // outside the described 0..1 ranges are not rejected here.
      if(DA.GetData(0, ref alpha) && 
         DA.GetData(1, ref luminance) &&
         DA.GetData(2, ref chroma) &&
         DA.GetData(3, ref hue) &&
         RhinoMath.IsValidDouble(alpha) &&
         RhinoMath.IsValidDouble(luminance) &&
         RhinoMath.IsValidDouble(chroma) &&
         RhinoMath.IsValidDouble(hue))
      {
        ColorLCH lch = new ColorLCH(alpha, luminance, chroma, hue);
        Color col = (Color)lch; // Conversion, refer to ColorLCH source for implementation.
        DA.SetData(0, col);
      }
    }

    public override GH_Exposure Exposure
    {
      get
      {
        return GH_Exposure.primary | GH_Exposure.obscure;
      }
    }

    public override Guid ComponentGuid
    {
      get
      {
        return new Guid("{75A07554-8A2C-4d87-81B9-D854F498509D}");
      }
    }

    protected override Bitmap Icon
    {
      get
      {
        return My.Resources.Resources.CieLCH_24x24;
      }
    }
  }
}
