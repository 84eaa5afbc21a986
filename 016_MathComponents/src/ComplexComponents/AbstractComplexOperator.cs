/*
 * Base class for two-input complex-number components. Inputs A and B are read and checked for
 * validity, then passed to the subclass's PerformOperation, whose result becomes output R.
 * Subclasses must supply the icon, the component ID and the operation itself.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;


namespace MathComponents.ComplexComponents
{
  public abstract class AbstractComplexOperator : GH_Component
  {
    protected abstract override System.Drawing.Bitmap Icon { get; }
    public abstract override System.Guid ComponentGuid { get; }

    public AbstractComplexOperator(string iName, string iAbbreviation, string iDescription, string sCategory, string sSubCategory)
      : base(iName, iAbbreviation, iDescription, sCategory, sSubCategory) { }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddComplexNumberParameter("First number", "A", "First number", GH_ParamAccess.item);
      pManager.AddComplexNumberParameter("Second number", "B", "Second number", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddComplexNumberParameter("Result", "R", "Result", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Grasshopper.Kernel.Types.Complex a = new Complex();
      Grasshopper.Kernel.Types.Complex b = new Complex();
      // Both reads happen before the validity checks. If either read fails or either value is
      // invalid, PerformOperation is not called and R stays empty.
      if (DA.GetData(0, ref a) && DA.GetData(1, ref b) && a.IsValid && b.IsValid)
      {
        Grasshopper.Kernel.Types.Complex result = PerformOperation(a, b);
        DA.SetData(0, result);
      }
    }

    /// <summary>
    /// The argument order follows the inputs, A first. This matters for non-commutative operations
    /// such as subtraction or division, where swapping them changes the result.
    /// </summary>
    protected abstract Grasshopper.Kernel.Types.Complex PerformOperation(Grasshopper.Kernel.Types.Complex A, Grasshopper.Kernel.Types.Complex B);
  }
}
