/*
 * Splits one colour into alpha, hue, saturation and luminance doubles. Hue, saturation and
 * luminance come from Rhino's ColorHSL; alpha is computed directly from the colour's byte.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Display;

namespace MathComponents.ColourComponents
{
  public class Component_ColourSplitAHSL : GH_Component
  {
    public Component_ColourSplitAHSL()
      : base("Split AHSL", "AHSL", "Split a colour into floating point {AHSL} channels", "Display", "Colour")
    {
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddColourParameter("Colour", "C", "Input colour", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddNumberParameter("Alpha", "A", "Alpha channel", GH_ParamAccess.item);
      pManager.AddNumberParameter("Hue", "H", "Hue", GH_ParamAccess.item);
      pManager.AddNumberParameter("Saturation", "S", "Saturation", GH_ParamAccess.item);
      pManager.AddNumberParameter("Luminance", "L", "Luminance", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_Colour col = null;
      // An unreadable input leaves all four outputs unset.
      if (!DA.GetData<GH_Colour>(0, ref col))
        return;

      ColorHSL hsl = new ColorHSL(col.Value);
      // Alpha does not come from ColorHSL. The byte is divided by 255 as a double, so alpha 128
      // gives about 0.502 and 255 gives 1.0.
      DA.SetData(0, ((double)col.Value.A / 255));
      // Output indices 0..3 follow the registration order A, H, S, L, so reordering the outputs
      // means changing these indices too.
      DA.SetData(1, hsl.H);
      DA.SetData(2, hsl.S);
      DA.SetData(3, hsl.L);
    }

    public override GH_Exposure Exposure
    {
      get
      {
        return GH_Exposure.secondary;
      }
    }

    public override Guid ComponentGuid
    {
      get
      {
        return new Guid("{0A1331C8-C58D-4B3F-A886-47051532E35E}");
      }
    }

    protected override Bitmap Icon
    {
      get
      {
        return My.Resources.Resources.SplitAHSL_24x24;
      }
    }

  }
}
