/*
 * Produces a list of evenly spaced DateTime values from A to B, where the count input is the total
 * number of values including both ends. GH_Convert.GetTimeKind classifies the pair first: a Date
 * result is rejected, and Time and Duration results shift both endpoints down by a fixed tick
 * amount. Time results are also passed through GH_Convert.CreatePureTime after interpolation.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;

namespace MathComponents.TimeComponents
{
    /// <summary>
    /// Represents a Grasshopper component to create a range of successive dates between two time values. 
    /// </summary>
    public class Component_DateRange : GH_Component
    {
        // 0 - Constructors
        public Component_DateRange()
            : base("Date Range", "RDate", "Create a range of successive dates or times", "Math", "Time")
        {
        }

        // 1 - Properties
        protected override Bitmap Icon => MathComponents.My.Resources.Resources.DateRange_24x24;
        public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;
        public override Guid ComponentGuid => new("{38A4E722-AD5A-4229-A170-E27AE1345538}");

        // 2 - Methods
        protected override void RegisterInputParams(GH_InputParamManager pManager)

        {
            pManager.AddTimeParameter("Time A", "A", "First time", GH_ParamAccess.item);
            pManager.AddTimeParameter("Time B", "B", "Second time", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Count", "N", "Number of times to create between A and B", GH_ParamAccess.item,
                10);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)

        {
            pManager.AddTimeParameter("Range", "R", "Range of varying times between A and B.", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DateTime A = default;
            DateTime B = default;
            int count = 0;
            if (DA.GetData(0, ref A) && DA.GetData(1, ref B) && DA.GetData(2, ref count))
            {
                // A count below 2 is reported as an error but is raised to 2, so this solve still
                // outputs the two endpoints.
                if (count < 2)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Count must be at least 2");
                    count = 2;
                }

                checked
                {
                    // After the decrement, count is the number of intervals, and the loop below
                    // emits count + 1 values, which equals the original input. For example, an
                    // input of 10 gives 9 intervals and 10 values.
                    --count;
                }

                var a_ticks = A.Ticks;
                var b_ticks = B.Ticks;
                var asTime = GH_Convert.GetTimeKind(A, B);
                // Kinds not listed in this switch leave both tick values unchanged.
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

                List<DateTime> output = new();
                // The endpoints are written directly, so the first and last values equal the
                // shifted A and B exactly, with no rounding.
                for (var index = 0; index <= count; index = checked(index + 1))
                {
                    if (index == 0)
                    {
                        output.Add(new DateTime(a_ticks));
                    }
                    else if (index == count)
                    {
                        output.Add(new DateTime(b_ticks));
                    }
                    else
                    {
                        // Interior values lie at index / count along the tick span and are rounded
                        // by Convert.ToInt64. For example, with a_ticks 0, b_ticks 900 and count
                        // 9, index 3 gives t = 1/3 and 300 ticks. When B is earlier than A the
                        // span is negative and the list runs backwards.
                        double t = index / (double)count;
                        var ticks = checked(a_ticks + Convert.ToInt64(t * (b_ticks - a_ticks)));
                        var value = new DateTime(ticks);
                        output.Add(value);
                    }
                }

                // Only Time-kind results are post-processed; Duration and all other kinds keep the
                // raw interpolated ticks.
                if (asTime == GH_TimeKind.Time)
                {
                    for (var index = 0; index <= checked(output.Count - 1); index = checked(index + 1))
                    {
                        output[index] = GH_Convert.CreatePureTime(output[index]);
                    }
                }

                DA.SetDataList(0, output);
            }
        }
    }
}
