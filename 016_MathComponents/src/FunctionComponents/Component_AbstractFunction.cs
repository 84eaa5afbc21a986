/*
 * Base component for functions of one real number. It registers input x and output y, reads one
 * GH_Number on each solve, hands its value to the subclass's PerformOperation and writes the
 * result back. Subclasses supply only the math, the icon and the Guid.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace MathComponents.FunctionComponents
{
    public abstract class Component_AbstractFunction : GH_Component
    {
        public Component_AbstractFunction(string iName, string iAbbreviation, string iDescription, string sCategory,
            string sSubCategory) : base(iName, iAbbreviation, iDescription, sCategory, sSubCategory)
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Input", "x", "Input value", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Output", "y", "Output value", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Number x = null;
            // A missing or invalid input ends this solve without setting any output.
            if (!DA.GetData(0, ref x) || !x.IsValid)
                return;
            var num = PerformOperation(x.Value);
            // A NaN result, such as Log10 of a negative number, leaves the output empty. Infinite
            // results still pass this check and are written.
            if (double.IsNaN(num))
                return;
            DA.SetData(0, new GH_Number(num));
        }

        protected abstract double PerformOperation(double x);

        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// These abstract overrides make every concrete subclass provide its own icon and component
        /// Guid.
        /// </summary>
        protected abstract override System.Drawing.Bitmap Icon { get; }
        public abstract override Guid ComponentGuid { get; }
    }
}
