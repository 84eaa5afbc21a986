/*
 * Base class for two-input number components. It registers number inputs A and B and a number
 * output R. Each solve reads both inputs and passes their values to the subclass's
 * PerformOperation, then wraps the returned double as the result. Subclasses supply only the icon,
 * the component GUID and the operation itself.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace MathComponents.OperatorComponents
{
    public abstract class Component_AbstractOperator : GH_Component, IGH_InitCodeAware
    {
        public Component_AbstractOperator(string iName, string iAbbreviation, string iDescription,
                                             string sCategory, string sSubCategory) : base(iName, iAbbreviation,
            iDescription, sCategory, sSubCategory)
        {
        }

         public void SetInitCode(string code)
        {
            // Index 1 is the second registered input, B.
            AssignInitCodeToInputParameter(1, code);
        }

        protected abstract override System.Drawing.Bitmap Icon { get; }

        public abstract override Guid ComponentGuid { get; }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("First number", "A", "First number", GH_ParamAccess.item);
            pManager.AddNumberParameter("Second number", "B", "Second number", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Result", "R", "Result", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Number A = null;
            GH_Number B = null;
            // If either input has no item, GetData returns false and no result is written for this
            // iteration. Because of the short-circuit, B is not read when A fails.
            if (DA.GetData(0, ref A) && DA.GetData(1, ref B))
            {
                // An invalid number on either side also leaves the output unset rather than
                // producing a value.
                if (A.IsValid && B.IsValid)
                {
                    double R = PerformOperation(A.Value, B.Value);
                    DA.SetData(0, new GH_Number(R));
                }
            }
        }

        protected abstract double PerformOperation(double A, double B);
    }
}
