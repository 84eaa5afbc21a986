/*
 * Splits one colour into alpha, hue, saturation and value doubles. Hue, saturation and value come
 * from Rhino's ColorHSV; alpha is computed directly from the colour's byte.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Display;

namespace MathComponents.ColourComponents
{
  public class Component_ColourSplitAHSV : GH_Component
  {
    public Component_ColourSplitAHSV()
      : base("Split AHSV", "AHSV", "Split a colour into floating point {AHSV} channels", "Display", "Colour")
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
      pManager.AddNumberParameter("Value", "V", "Value (Brightness)", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      GH_Colour col = null;
      // An unreadable input leaves all four outputs unset.
      if (!DA.GetData<GH_Colour>(0, ref col))
        return;

      ColorHSV hsv = new ColorHSV(col.Value);
      // Alpha does not come from ColorHSV. The byte is divided by 255 as a double, so alpha 64
      // gives about 0.251 and 255 gives 1.0.
      DA.SetData(0, ((double)col.Value.A / 255));
      // Output indices 0..3 follow the registration order A, H, S, V, so reordering the outputs
      // means changing these indices too.
      DA.SetData(1, hsv.H);
      DA.SetData(2, hsv.S);
      DA.SetData(3, hsv.V);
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
        return new Guid("{D84D2C2A-2813-4667-AFB4-46642581E5F9}");
      }
    }

    protected override Bitmap Icon
    {
      get
      {
        return My.Resources.Resources.SplitAHSV_24x24;
      }
    }

  }
}
