/*
 * Base class for one-input complex-number components. It registers input x and output y, reads and
 * validates x, and delegates the calculation to PerformOperation. Each subclass supplies that
 * operation along with its icon and component ID.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;


namespace MathComponents.ComplexComponents
{
  public abstract class AbstractComplexFunction : GH_Component
  {
    protected abstract override System.Drawing.Bitmap Icon { get; }

    public abstract override System.Guid ComponentGuid { get; }

    public AbstractComplexFunction(string iName, string iAbbreviation, string iDescription, string sCategory, string sSubCategory) : base(iName, iAbbreviation, iDescription, sCategory, sSubCategory) { }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddComplexNumberParameter("Input", "x", "Input value", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddComplexNumberParameter("Output", "y", "Output value", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Grasshopper.Kernel.Types.Complex x = new Complex();
      // Unreadable or invalid input skips PerformOperation and leaves y unset.
      if (DA.GetData(0, ref x) && x.IsValid)
      {
        Grasshopper.Kernel.Types.Complex y = PerformOperation(x);
        DA.SetData(0, y);
      }
    }

    /// <summary>
    /// Called once per solve with a valid x. Its return value is written to y unchanged.
    /// </summary>
    protected abstract Grasshopper.Kernel.Types.Complex PerformOperation(Grasshopper.Kernel.Types.Complex x);
  }
}
