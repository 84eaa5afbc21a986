/*
 * Splits one DateTime input into year, month, day, hour, minute and second integers on six
 * outputs. DateTime.MaxValue serves as a sentinel: when the input equals it, no output is set for
 * that iteration.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace MathComponents.TimeComponents
{
    /// <summary>
    /// Represents a Grasshopper component to deconstruct a date. 
    /// </summary>
    public class Component_DeconstructDate : GH_Component
    {
        // 0 - Constructors
        public Component_DeconstructDate()
            : base("Deconstruct Date", "DDate", "Deconstruct a date into years, months, days, hours, minutes and seconds",
                "Math", "Time")
        {
        }

        // 1 - Properties
        protected override Bitmap Icon => MathComponents.My.Resources.Resources.DecomposeDate_24x24;
        public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;
        public override Guid ComponentGuid => new("{D5E28DF8-495B-4892-BCA8-60748743D955}");

        protected override void RegisterInputParams(GH_InputParamManager pManager)

        {
            // The DateTime.Now default is captured when the input is registered, not each time the
            // component solves.
            pManager.AddTimeParameter("Date", "D", "Date and Time data", GH_ParamAccess.item, DateTime.Now);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)

        {
            // SolveInstance sets outputs 0 to 5 by position, so reordering these registrations
            // changes which value each output receives.
            pManager.AddIntegerParameter("Year", "Y", "Year number", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Month", "M", "Month number", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Day", "D", "Day of month", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Hour", "h", "Hour of day", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Minute", "m", "Minute of the hour", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Second", "s", "Second of the minute", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Starting from MaxValue means a failed read and an input that is exactly
            // DateTime.MaxValue are treated alike, leaving all six outputs empty.
            DateTime datetime = DateTime.MaxValue;
            if (DA.GetData(0, ref datetime) && DateTime.Compare(datetime, DateTime.MaxValue) != 0)
            {
                DA.SetData(0, datetime.Year);
                DA.SetData(1, datetime.Month);
                DA.SetData(2, datetime.Day);
                DA.SetData(3, datetime.Hour);
                DA.SetData(4, datetime.Minute);
                // Milliseconds and finer ticks are not output, so rebuilding a value from these
                // six numbers loses any fraction of a second.
                DA.SetData(5, datetime.Second);
            }
        }
    }
}
