/*
 * Builds a pure time value from four real-valued inputs. Each input is converted to 100-nanosecond
 * DateTime ticks, the ticks are summed, a negative total is rejected, and the result is passed
 * through GH_Convert.CreatePureTime. Fractional and negative parts are accepted as long as the sum
 * stays non-negative.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;

namespace MathComponents.TimeComponents
{
    /// <summary>
    /// Represents a Grasshopper component to create a DateTime value. 
    /// </summary>
    public class Component_CreateSmoothTime : GH_Component
    {
        // 0 - Constructors
        public Component_CreateSmoothTime()
            : base("Construct Smooth Time", "SmTime", "Construct a time instance from smooth components", "Math", "Time")
        {
        }

        // 1 - Properties
        protected override Bitmap Icon => MathComponents.My.Resources.Resources.CreateTimeSmooth_24x24;
        public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;
        public override Guid ComponentGuid => new("{F151B0B9-CEF8-4809-96FC-9B14F1C3A7B9}");

        protected override void RegisterInputParams(GH_InputParamManager pManager)

        {
            // Every input has a default of 0.0, so any of them can be left unconnected and adds
            // nothing to the total.
            pManager.AddNumberParameter("Days", "D", "Number of days", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("Hours", "H", "Number of hours", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("Minutes", "M", "Number of minutes", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("Seconds", "S", "Number of seconds", GH_ParamAccess.item, 0.0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)

        {
            pManager.AddTimeParameter("Time", "T", "Time construct", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var days = 0.0;
            var hours = 0.0;
            var minutes = 0.0;
            var seconds = 0.0;
            if (DA.GetData(0, ref days) && DA.GetData(1, ref hours) && DA.GetData(2, ref minutes) && DA.GetData(3, ref seconds))
            {
                var ticks = 0L;
                // Each factor is the tick count of one unit: 8.64e11 per day, 3.6e10 per hour,
                // 6.0e8 per minute and 1.0e7 per second. For example, days 1.5 with hours -2 gives
                // 1.296e12 - 7.2e10 = 1.224e12 ticks. The checked sums throw OverflowException if
                // a running total leaves the long range, and Convert.ToInt64 throws for any
                // product outside that range.
                checked
                {
                    var dayTicks = Convert.ToInt64(8.64e11 * days);
                    ticks += dayTicks;
                    var hourTicks = Convert.ToInt64(3.6e10 * hours);
                    ticks += hourTicks;
                    var minuteTicks = Convert.ToInt64(6.0e8 * minutes);
                    ticks += minuteTicks;
                    var secondTicks = Convert.ToInt64(1.0e7 * seconds);
                    ticks += secondTicks;
                }

                // Negative parts may cancel out, so only the total is tested. For example, hours 1
                // with minutes -30 passes with 1.8e10 ticks.
                if (ticks < 0L)

                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "A time may not be negative");
                    return;
                }
                // A total above DateTime.MaxValue.Ticks makes this constructor throw
                // ArgumentOutOfRangeException.
                var value = new DateTime(ticks);
                DA.SetData(0, GH_Convert.CreatePureTime(value));
            }
        }

    }
}
