/*
 * Returns the tangent of one numeric input. Infinite results are replaced by the largest finite
 * doubles, and any exception becomes NaN, so the base SolveInstance writes no output in that case.
 */
using System;
using Grasshopper.Kernel;
using Microsoft.VisualBasic.CompilerServices;

namespace MathComponents.FunctionComponents
{
    public class Component_Tan_OBSOLETE : Component_AbstractFunction
    {
        public Component_Tan_OBSOLETE() : base("Tangent", "Tan", "Compute the tangent of an angle.", "Scalar", "Trig")
        {
        }

        protected override double PerformOperation(double x)
        {
            double result;
            var d = 0.0;
            try
            {
                d = Math.Tan(x);
                // Positive infinity becomes double.MaxValue and negative infinity becomes
                // double.MinValue, so an infinite tangent is output as a finite extreme. An
                // infinite input makes Math.Tan return NaN, which falls through to the last
                // branch.
                if (double.IsPositiveInfinity(d))
                {
                    result = double.MaxValue;
                }
                else if (double.IsNegativeInfinity(d))
                {
                    result = double.MinValue;
                }
                else
                {
                    result = d;
                }
            }
            catch (Exception ex)
            {
                // SetProjectError records the exception in the Visual Basic runtime's error state.
                // ClearProjectError resets that state once NaN has been chosen as the result.
                ProjectData.SetProjectError(ex);
                result = double.NaN;
                ProjectData.ClearProjectError();
            }

            return result;
        }

        public override GH_Exposure Exposure => GH_Exposure.hidden;

        protected override System.Drawing.Bitmap Icon => My.Resources.Resources.Tangent_24x24;

        public override Guid ComponentGuid => new Guid("{002B2FEB-5D1B-41ea-913F-9F203C615792}");
    }
}
