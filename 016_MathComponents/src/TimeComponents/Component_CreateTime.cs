/*
 * Builds a pure time from integer hour, minute and second inputs after checking that their
 * combined tick total is not negative. A context-menu entry copies the current clock time into the
 * three inputs' persistent data when none of them is wired. It then records an undo step and
 * expires the component so it recomputes.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

namespace MathComponents.TimeComponents
{
    /// <summary>
    /// Represents a Grasshopper component to construct a time. 
    /// </summary>
    public class Component_CreateTime : GH_Component
    {
        // 0 - Constructors
        public Component_CreateTime()
            : base("Construct Time", "Time", "Construct a time instance", "Math", "Time")
        {
        }

        // 1 - Properties
        protected override Bitmap Icon => MathComponents.My.Resources.Resources.ComposeTime_24x24;
        public override GH_Exposure Exposure => GH_Exposure.primary;
        public override Guid ComponentGuid => new("{595ADED2-8916-402D-87A3-A825244BBE3D}");

        protected override void RegisterInputParams(GH_InputParamManager pManager)

        {
            // The DateTime.Now defaults are read once, when the inputs are registered, so they
            // hold the clock time at component creation rather than at solve time.
            pManager.AddIntegerParameter("Hour", "H", "Number of hours", GH_ParamAccess.item, DateTime.Now.Hour);
            pManager.AddIntegerParameter("Minute", "M", "Number of minutes", GH_ParamAccess.item, DateTime.Now.Minute);
            pManager.AddIntegerParameter("Second", "S", "Number of seconds", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)

        {
            pManager.AddTimeParameter("Time", "T", "Time construct", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int hour = -1, minute = -1, second = -1;
            if (DA.GetData(0, ref hour) && DA.GetData(1, ref minute) && DA.GetData(2, ref second))
            {
                checked
                {
                    // The long constants are the ticks per hour, minute and second, and
                    // multiplying by them widens the ints; checked throws on overflow. A single
                    // input may be negative if the sum is not: hour 1 with minute -30 totals
                    // 1.8e10 and passes, while hour -1 with minute 30 totals -1.8e10 and is
                    // rejected.
                    if (36000000000L * hour + 600000000L * minute + 10000000L * second < 0L)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                            "The total number of hours, minutes and seconds must add up to a positive time");
                        return;
                    }
                }

                // The error above returns, so a negative total never reaches
                // CreatePureTime.
                DateTime time = GH_Convert.CreatePureTime(hour, minute, second);
                DA.SetData(0, time);
            }
        }

        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);
            // if none of the inputs have been connected to anything
            // then the feature works
            bool inputs_connected = true;
            // One input with any source is enough to clear the flag and disable the menu item.
            foreach (IGH_Param item in Params.Input)
            {
                if (item.SourceCount > 0)
                {
                    inputs_connected = false;
                    break;
                }
            }

            // The item is enabled only while the flag is true, so its click handler runs only when
            // all three inputs are unwired.
            var item1 = GH_DocumentObject.Menu_AppendItem(menu, "Set Current Time",
                Menu_NowClicked, inputs_connected);
            if (inputs_connected)
                item1.ToolTipText = "Set the input values to reflect the current time";
            else
                item1.ToolTipText =
                    "This feature only works if the inputs are not connected to anything else";
        }

        private void Menu_NowClicked(object sender, EventArgs e)
        {
            // The undo event is recorded before the persistent data changes, so undo restores the
            // previous hour, minute and second values.
            RecordUndoEvent("Set Current Time");
            // The casts below rely on inputs 0 to 2 being the integer parameters registered above,
            // in that order. Each one is cleared before appending so it ends up with exactly one
            // value.
            DateTime now = DateTime.Now;

            ((Param_Integer)Params.Input[0])
                .PersistentData.Clear();
            ((Param_Integer)Params.Input[1])
                .PersistentData.Clear();
            ((Param_Integer)Params.Input[2])
                .PersistentData.Clear();
            ((Param_Integer)Params.Input[0])
                .PersistentData.Append(new GH_Integer(now.Hour));
            ((Param_Integer)Params.Input[1])
                .PersistentData.Append(new GH_Integer(now.Minute));
            ((Param_Integer)Params.Input[2])
                .PersistentData.Append(new GH_Integer(now.Second));
            // The inputs are expired without recomputing; the final ExpireSolution(true) on the
            // component then triggers a single new solution.
            Params.Input[0]
                .ExpireSolution(false);
            Params.Input[1]
                .ExpireSolution(false);
            Params.Input[2]
                .ExpireSolution(false);
            ExpireSolution(true);
        }
    }
}
