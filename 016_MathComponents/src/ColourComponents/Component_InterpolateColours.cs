/*
 * Blends two colours by linearly interpolating each ARGB channel with a factor F. The results are
 * rounded to integers, and the output colour is built through ColourUtil.ColourFromARGB.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;

namespace MathComponents.ColourComponents
{
  public class Component_InterpolateColours : GH_Component
  {
    public Component_InterpolateColours()
      : base("Blend Colours", "BlendCol", "Interpolate (blend) between two colours.", "Vector", "Colour")
    {
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddColourParameter("Colour A", "A", "First colour", GH_ParamAccess.item);
      pManager.AddColourParameter("Colour B", "B", "Second colour", GH_ParamAccess.item);
      pManager.AddNumberParameter("Factor", "F", "Interpolation factor", GH_ParamAccess.item, 0.5);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddColourParameter("Colour", "C", "Interpolated colour", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Grasshopper.Kernel.Types.GH_Colour a = null;
      Grasshopper.Kernel.Types.GH_Colour b = null;
      Grasshopper.Kernel.Types.GH_Number f = null;

      // Each missing input ends the solve with no output, and so does a factor that is not valid.
      if (!DA.GetData(0, ref a)) return;
      if (!DA.GetData(1, ref b)) return;
      if (!DA.GetData(2, ref f)) return;
      if (!f.IsValid) return;

      // Leading underscore names hold colour A, the start of the blend; trailing underscore names
      // hold colour B, the end.
      int _a = a.Value.A;
      int _r = a.Value.R;
      int _g = a.Value.G;
      int _b = a.Value.B;
      int a_ = b.Value.A;
      int r_ = b.Value.R;
      int g_ = b.Value.G;
      int b_ = b.Value.B;


      // Each channel is start + F * (end - start). For example, red 200 to 100 at F = 0.25 gives
      // 200 - 25 = 175. F is not clamped, so on the same channel F = 2 gives 0 and F = -1 gives
      // 300. Convert.ToInt32 rounds halves to even, so 100.5 becomes 100.
      int A = Convert.ToInt32(_a + (f.Value * (a_ - _a)));
      int R = Convert.ToInt32(_r + (f.Value * (r_ - _r)));
      int G = Convert.ToInt32(_g + (f.Value * (g_ - _g)));
      int B = Convert.ToInt32(_b + (f.Value * (b_ - _b)));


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
        return new Guid("{8B4DA37D-1124-436a-9DE2-952E4224A220}");
      }
    }

    protected override Bitmap Icon
    {
      get
      {
        return My.Resources.Resources.InterpolateColours_24x24;
      }
    }
  }
}
