/*
 * Three hidden Grasshopper components combine two colours channel by channel. Each reads colour
 * inputs A and B, computes new alpha, red, green and blue values, and passes them to
 * ColourUtil.ColourFromARGB for its single output. Addition and subtraction work on the integer
 * byte channels. Multiplication first scales every channel into the 0..1 range. Each component
 * returns early with no output if either input can't be read, and each reports GH_Exposure.hidden
 * so it does not appear on the toolbar.
 */
using System;
using Grasshopper.Kernel;

namespace MathComponents.ColourComponents
{
  public class Component_ColourAddition_OBSOLETE : GH_Component
  {
    public Component_ColourAddition_OBSOLETE()
      : base("Addition", "Add", "Perform colour addition.", "Display", "Colour")
    {
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddColourParameter("Colour A", "A", "First colour", GH_ParamAccess.item);
      pManager.AddColourParameter("Colour B", "B", "Second colour", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddColourParameter("Colour", "C", "Resulting colour", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Grasshopper.Kernel.Types.GH_Colour a = null;
      Grasshopper.Kernel.Types.GH_Colour b = null;

      // The check short-circuits: when input A can't be read, B is never read, and the solve ends
      // with the output left empty.
      if (!DA.GetData(0, ref a) ||
        !DA.GetData(1, ref b)) return;

      // Channels are widened from byte to int so results above 255 or below 0 are kept rather than
      // wrapped. Names with a leading underscore hold colour A; names with a trailing underscore
      // hold colour B.
      int _a = a.Value.A;
      int _r = a.Value.R;
      int _g = a.Value.G;
      int _b = a.Value.B;
      int a_ = b.Value.A;
      int r_ = b.Value.R;
      int g_ = b.Value.G;
      int b_ = b.Value.B;


      // Each sum lies in 0..510 and is passed on as is. For example, red 200 + 100 = 300. How
      // values above 255 are treated is left to ColourFromARGB.
      int A = checked(_a + a_);
      int R = checked(_r + r_);
      int G = checked(_g + g_);
      int B = checked(_b + b_);

      DA.SetData(0, ColourUtil.ColourFromARGB(A, R, G, B));
    }

    public override GH_Exposure Exposure
    {
      get
      {
        return GH_Exposure.hidden;
      }
    }

    public override Guid ComponentGuid
    {
      get
      {
        return new Guid("{60327CA4-C548-40e6-A11F-3C6759582F13}");
      }
    }
  }






  public class Component_SubtractColours_OBSOLETE : GH_Component
  {
    public Component_SubtractColours_OBSOLETE()
      : base("Subtraction", "Sub", "Perform colour subtraction.", "Vector", "Colour")
    {
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddColourParameter("Colour A", "A", "First colour", GH_ParamAccess.item);
      pManager.AddColourParameter("Colour B", "B", "Second colour", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddColourParameter("Colour", "C", "Resulting colour", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Grasshopper.Kernel.Types.GH_Colour a = null;
      Grasshopper.Kernel.Types.GH_Colour b = null;

      if (!DA.GetData(0, ref a) ||
        !DA.GetData(1, ref b)) return;

      // Same channel layout as the addition component: leading underscore is colour A, trailing
      // underscore is colour B.
      int _a = a.Value.A;
      int _r = a.Value.R;
      int _g = a.Value.G;
      int _b = a.Value.B;
      int a_ = b.Value.A;
      int r_ = b.Value.R;
      int g_ = b.Value.G;
      int b_ = b.Value.B;

      // Differences lie in -255..255 and reach ColourFromARGB without clamping. For example, red
      // 100 - 200 = -100. Order matters: A minus B.
      int A = checked(_a - a_);
      int R = checked(_r - r_);
      int G = checked(_g - g_);
      int B = checked(_b - b_);

      DA.SetData(0, ColourUtil.ColourFromARGB(A, R, G, B));
    }

    public override GH_Exposure Exposure
    {
      get
      {
        return GH_Exposure.hidden;
      }
    }

    public override Guid ComponentGuid
    {
      get
      {
        return new Guid("{0C80D9C0-D8B3-4817-B8E1-6214D443704B}");
      }
    }
  }





  public class Component_MultiplyColours_OBSOLETE : GH_Component
  {
    public Component_MultiplyColours_OBSOLETE()
      : base("Multiplication", "Mul", "Perform colour multiplication.", "Vector", "Colour")
    {
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddColourParameter("Colour A", "A", "First colour", GH_ParamAccess.item);
      pManager.AddColourParameter("Colour B", "B", "Second colour", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddColourParameter("Colour", "C", "Resulting colour", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Grasshopper.Kernel.Types.GH_Colour a = null;
      Grasshopper.Kernel.Types.GH_Colour b = null;

      if (!DA.GetData(0, ref a) ||
        !DA.GetData(1, ref b)) return;


      // Multiplying by 1/255 maps each byte to 0..1, and the product of two such values also stays
      // in 0..1. For example, red 255 and 128 give 1.0 * 0.502 = 0.502.
      double div = 1 / 255D;
      double A = (div * a.Value.A) * (div * b.Value.A);
      double R = (div * a.Value.R) * (div * b.Value.R);
      double G = (div * a.Value.G) * (div * b.Value.G);
      double B = (div * a.Value.B) * (div * b.Value.B);

      // Here the double overload of ColourFromARGB receives unit-range channels, not byte values.
      DA.SetData(0, ColourUtil.ColourFromARGB(A, R, G, B));
    }

    public override GH_Exposure Exposure
    {
      get
      {
        return GH_Exposure.hidden;
      }
    }

    public override Guid ComponentGuid
    {
      get
      {
        return new Guid("{035BF8A7-B9E0-4e37-B031-4567BC60D047}");
      }
    }
  }
}
