/*
 * Merges two time inputs into one DateTime value: the calendar day comes from the first input and
 * the clock time from the second, and the result goes to the single output.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;

namespace MathComponents.TimeComponents
{
    /// <summary>
    /// Represents a Grasshopper component to combine a date and a time. 
    /// </summary>
    public class Component_CombineDateTime : GH_Component
    {
        // 0 - Constructors
        public Component_CombineDateTime()
            : base("Combine Date & Time", "CDate", "Combine a pure date and a pure time into a single date", "Math", "Time")
        {
        }

        // 1 - Properties
        protected override Bitmap Icon => MathComponents.My.Resources.Resources.CombineDateTime_24x24;
        public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;
        /// <summary>
        /// Grasshopper stores this GUID with saved documents to identify the component, so changing
        /// it detaches existing instances from this class.
        /// </summary>
        public override Guid ComponentGuid => new("{31534405-6573-4BE6-8BF8-262E55847A3A}");

        protected override void RegisterInputParams(GH_InputParamManager pManager)

        {
            pManager.AddTimeParameter("Date", "D", "Date portion", GH_ParamAccess.item);
            pManager.AddTimeParameter("Time", "T", "Time portion", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)

        {
            pManager.AddTimeParameter("Result", "R", "Resulting combination of date and time.", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            DateTime left = default;
            DateTime right = default;
            // Both inputs must deliver data; if either read fails nothing is set, and the output
            // stays empty for this iteration.
            if ((DA.GetData(0, ref left) && DA.GetData(1, ref right)))
            {
                // The clock time of the left value is discarded entirely, as are any ticks below
                // one millisecond in the right value.
                DateTime datetime = new(left.Year, left.Month, left.Day, right.Hour, right.Minute, right.Second,
                    right.Millisecond);
                DA.SetData(0, datetime);
            }
        }
    }
}
