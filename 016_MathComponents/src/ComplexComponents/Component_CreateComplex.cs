/*
 * Composes a complex number from a real and an imaginary double and outputs it as a Grasshopper
 * Complex.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;


namespace MathComponents.ComplexComponents
{
  public class Component_CreateComplex : GH_Component
  {
    public Component_CreateComplex()
      : base("Create Complex", "Complex", "Create a complex number from a Real and an Imaginary component", "Maths", "Util")
    { }

    public override GH_Exposure Exposure
    {
      get
      {
        return GH_Exposure.quarternary | GH_Exposure.obscure;
      }
    }

    protected override Bitmap Icon
    {
      get
      {
        return My.Resources.Resources.ComposeComplex_24x24;
      }
    }

    public override Guid ComponentGuid
    {
      get
      {
        return new Guid("{63D12974-2915-4ccf-AC26-5D566C3BAC92}");
      }
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      // Both inputs default to 0, so leaving one unconnected makes that part zero. For example,
      // setting only R = 3 gives 3 + 0i.
      pManager.AddNumberParameter("Real", "R", "Real component of complex number", GH_ParamAccess.item, 0);
      pManager.AddNumberParameter("Imaginary", "i", "Imaginary component of complex number", GH_ParamAccess.item, 0);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddComplexNumberParameter("Complex", "C", "Complex number", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      double R = 0, i = 0;
      // Both reads must succeed before any output is set. A failed read leaves the output empty.
      if (DA.GetData(0, ref R) && DA.GetData(1, ref i))
      {
        // Values are used as given, so R = 3 and i = -2 give 3 - 2i. Unlike the complex function
        // bases, this component makes no validity check on the result.
        DA.SetData(0, new Complex(R, i));
      }
    }
  }
}
