/*
 * Returns one DateTime lying a fraction t of the way from A to B, computed on tick counts. Inputs
 * that GH_Convert.GetTimeKind classifies as Date are rejected. Time and Duration inputs have both
 * endpoints shifted down by a fixed tick amount first, and a Time result goes through
 * GH_Convert.CreatePureTime before output.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace MathComponents.TimeComponents
{
    /// <summary>
    /// Represents a Grasshopper component to interpolate between two dates. 
    /// </summary>
    public class Component_InterpolateDate : GH_Component
    {
        // 0 - Constructors
        public Component_InterpolateDate()
            : base("Interpolate Date", "IntDate", "Interpolate between two dates or times.", "Math", "Time")
        {
        }

        // 1 - Properties
        protected override Bitmap Icon => MathComponents.My.Resources.Resources.InterpolateTime_24x24;
        public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;
        public override Guid ComponentGuid => new("{4083802B-3DD9-4B13-9756-BF5441213E70}");

        protected override void RegisterInputParams(GH_InputParamManager pManager)

        {
            pManager.AddTimeParameter("Date A", "A", "First date", GH_ParamAccess.item);
            pManager.AddTimeParameter("Date B", "B", "Second date", GH_ParamAccess.item);
            // t defaults to 0.0, which yields the shifted tick value of A when the input is left
            // unconnected.
            pManager.AddNumberParameter("Interpolation", "t", "Interpolation factor", GH_ParamAccess.item, 0.0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)

        {
            pManager.AddTimeParameter("Date", "D", "Interpolated Date & Time", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DateTime A = default;
            DateTime B = default;
            var t = 0.0;
            if (DA.GetData(0, ref A) && DA.GetData(1, ref B) && DA.GetData(2, ref t))
            {
                var a_ticks = A.Ticks;
                var b_ticks = B.Ticks;
                // The kind is taken from both values together and decides both the tick shift here
                // and the final conversion below.
                var asTime = GH_Convert.GetTimeKind(A, B);
                switch (asTime)
                {
                    case GH_TimeKind.Date:
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                            "Interpolation requires both A and B to represent pure times");
                        return;
                    case GH_TimeKind.Time:
                        checked
                        {
                            a_ticks -= 2L;
                            b_ticks -= 2L;
                        }

                        break;
                    case GH_TimeKind.Duration:
                        checked
                        {
                            --a_ticks;
                            --b_ticks;
                        }

                        break;
                }

                // The interpolation is done in double and rounded by Convert.ToInt64. For example,
                // a_ticks 1000, b_ticks 3000 and t 0.25 give 1500. t is not clamped, so values
                // outside 0 to 1 extrapolate. A result below zero or above DateTime.MaxValue.Ticks
                // makes the DateTime constructor throw ArgumentOutOfRangeException, and a value
                // outside the long range makes Convert.ToInt64 throw OverflowException.
                var convert = Convert.ToInt64(checked(a_ticks + t * (b_ticks - a_ticks)));
                var value = new DateTime(convert);
                if (asTime == GH_TimeKind.Time)
                    DA.SetData(0, GH_Convert.CreatePureTime(value));
                else
                    DA.SetData(0, value);
            }
        }
    }
}
