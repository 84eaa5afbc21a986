/*
 * Builds a single DateTime from six integer inputs (year, month, day, hour, minute, second) and
 * sends it to the one output. The date inputs default to the local date at the time the inputs are
 * registered, and the time inputs default to 12:00:00. When the DateTime constructor rejects the
 * numbers, SolveInstance works out which input caused it and reports a specific error. Two
 * context-menu items replace the stored date or time inputs with the current clock values, but
 * only while those inputs have no wires connected.
 */
using System;
using System.Linq;

using System.Drawing;
using System.Windows.Forms;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Microsoft.VisualBasic.CompilerServices;

namespace MathComponents.TimeComponents
{
    /// <summary>
    /// Grasshopper component that turns separate calendar and clock numbers into one date-time
    /// value, checking them against Gregorian rules.
    /// </summary>
    public class Component_CreateDate : GH_Component
    {
        public Component_CreateDate() : base("Construct Date", "Date", "Construct a date and time instance.", "Math", "Time")
        {
        }

        protected override Bitmap Icon
        {
            get
            {
                return My.Resources.Resources.ComposeDate_24x24;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                // Grasshopper uses this fixed GUID to identify the component type in saved
                // documents, so changing it would stop existing files from finding this component.
                return new Guid("{0C2F0932-5DDC-4ECE-BD84-A3A059D3DF7A}");
            }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // DateTime.Now is read once, when the parameters are registered, so these defaults
            // show the day the component was created and do not change on later solves.
            pManager.AddIntegerParameter("Year", "Y", "Year number (must be between 1 and 9999)", GH_ParamAccess.item, DateTime.Now.Year);
            pManager.AddIntegerParameter("Month", "M", "Month number (must be between 1 and 12)", GH_ParamAccess.item, DateTime.Now.Month);
            pManager.AddIntegerParameter("Day", "D", "Day of month (must be between 1 and 31)", GH_ParamAccess.item, DateTime.Now.Day);
            pManager.AddIntegerParameter("Hour", "h", "Hour of day (must be between 0 and 23)", GH_ParamAccess.item, 12);
            pManager.AddIntegerParameter("Minute", "m", "Minute of the hour (must be between 0 and 59)", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Second", "s", "Second of the minute (must be between 0 and 59)", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTimeParameter("Date", "D", "Date and Time data", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The -1 values are placeholders only; the && chain below reaches the constructor only
            // after every GetData call has overwritten its variable.
            int year = -1;
            int month = -1;
            int day = -1;
            int hour = -1;
            int minute = -1;
            int second = -1;

            // The && chain stops at the first input that has no value, and in that case no output
            // is set.
            if (DA.GetData(0, ref year)  && DA.GetData(1, ref month) && DA.GetData(2, ref day) && DA.GetData(3, ref hour) && DA.GetData(4, ref minute) && DA.GetData(5, ref second))
            {
                try
                {
                    // The constructor checks all six fields together, including the number of days
                    // in the given month and year, and throws if any field is out of range.
                    DateTime __Date = new DateTime(year, month, day, hour, minute, second);
                    DA.SetData(0, __Date);
                }
                catch (Exception ex)
                {
                    // This records the exception in the Visual Basic runtime's error state; every
                    // exit path below clears it again before leaving.
                    ProjectData.SetProjectError(ex);
                    // The checks go from general field ranges to rules about particular months,
                    // and only the first match is reported. For example, year 0 with month 13
                    // reports only the year error.
                    if (year < 1)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Year number must be equal to or higher than one");
                        ProjectData.ClearProjectError();
                        return;
                    }
                    else if (year > 9999)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Year number must be equal to or less than 9999");
                        ProjectData.ClearProjectError();
                        return;
                    }
                    else if (month < 1 | month > 12)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Month numbers must range from 1 to 12");
                        ProjectData.ClearProjectError();
                        return;
                    }
                    else if (day < 1 | day > 31)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Day numbers must range from 1 to 31");
                        ProjectData.ClearProjectError();
                        return;
                    }
                    else if (hour < 0 | hour > 23)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Hour numbers must range from 0 to 23");
                        ProjectData.ClearProjectError();
                        return;
                    }
                    else if (minute < 0 | minute > 59)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Minute numbers must range from 0 to 59");
                        ProjectData.ClearProjectError();
                        return;
                    }
                    else if (second < 0 | second > 59)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Second numbers must range from 0 to 59");
                        ProjectData.ClearProjectError();
                        return;
                    }
                    else if (day == 31 && ((month == 2 | month == 4 | month == 6 | month == 9 | month == 11)))
                    {
                        switch (month)
                        {
                            case 2:
                                {
                                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "February does not have 31 days");
                                    ProjectData.ClearProjectError();
                                    return;
                                }

                            case 4:
                                {
                                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "April does not have 31 days");
                                    ProjectData.ClearProjectError();
                                    return;
                                }

                            case 6:
                                {
                                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "June does not have 31 days");
                                    ProjectData.ClearProjectError();
                                    return;
                                }

                            case 9:
                                {
                                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "September does not have 31 days");
                                    ProjectData.ClearProjectError();
                                    return;
                                }

                            case 11:
                                {
                                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "November does not have 31 days");
                                    ProjectData.ClearProjectError();
                                    return;
                                }
                        }
                    }
                    else if (month == 2 && day == 30)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "February does not have 30 days");
                        ProjectData.ClearProjectError();
                        return;
                    }
                    else if (month == 2 && day == 29 && DateTime.IsLeapYear(year) == false)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, string.Format("{0} is not a leap year.", year));
                        ProjectData.ClearProjectError();
                        return;
                    }

                    // Any failure not matched by the specific checks above is reported with the
                    // exception's own text.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
                    ProjectData.ClearProjectError();
                }
            }
        }

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);

            // Each flag stays true only while none of its three inputs has a wired source; the
            // date flag covers inputs 0 to 2 and the time flag covers inputs 3 to 5.
            bool BToggleDate = true;
            bool BToggleTime = true;

            for (int i = 0; i <= 2; i++)
            {
                if (Params.Input[i].SourceCount > 0)
                {
                    BToggleDate = false;
                    break;
                }
            }
            for (int i = 3; i <= 5; i++)
            {
                if (Params.Input[i].SourceCount > 0)
                {
                    BToggleTime = false;
                    break;
                }
            }
            // The last argument enables or disables the item. A parameter with a connected source
            // ignores its stored value, so setting that value would have no effect.
            var BTDate = Menu_AppendItem(menu, "Set Current Date", Menu_DateClicked, BToggleDate);
            var BTTime = Menu_AppendItem(menu, "Set Current Time", Menu_TimeClicked, BToggleTime);
            if (BToggleTime == true)
            {
                BTTime.ToolTipText = "Set the input values to reflect the current time (hours, minutes, seconds)";
            }
            else
            {
                BTTime.ToolTipText = "This feature only works if the inputs are not connected to anything else";
            }
            if ((BToggleDate == true))
            {
                BTDate.ToolTipText = "Set the input values to reflect the current date (years, months, days)";
                return;
            }
            else
            {
                BTDate.ToolTipText = "This feature only works if the inputs are not connected to anything else";
            }
        }

        private void Menu_TimeClicked(object sender, EventArgs e)
        {
            // The undo event is recorded before the stored values change, so an undo brings back
            // the previous hour, minute and second.
            RecordUndoEvent("Set Current Time");
            // All three values are taken from one snapshot so they belong to the same moment, even
            // if a minute or hour ends while the inputs are being written.
            DateTime Current = DateTime.Now;
            (Params.Input[3] as Param_Integer).PersistentData.Clear();
            (Params.Input[4] as Param_Integer).PersistentData.Clear();
            (Params.Input[5] as Param_Integer).PersistentData.Clear();
            (Params.Input[3] as Param_Integer).PersistentData.Append(new GH_Integer(Current.Hour));
            (Params.Input[4] as Param_Integer).PersistentData.Append(new GH_Integer(Current.Minute));
            (Params.Input[5] as Param_Integer).PersistentData.Append(new GH_Integer(Current.Second));
            // The inputs are marked stale without starting a solution each time; the single
            // ExpireSolution(true) that follows then runs one recomputation.
            Params.Input[3].ExpireSolution(false);
            Params.Input[4].ExpireSolution(false);
            Params.Input[5].ExpireSolution(false);
            ExpireSolution(true);
        }

        private void Menu_DateClicked(object sender, EventArgs e)
        {
            // This mirrors Menu_TimeClicked, but writes the year, month and day from one snapshot
            // into inputs 0 to 2.
            RecordUndoEvent("Set Current Date");
            DateTime Current = DateTime.Now;
            (Params.Input[0] as Param_Integer).PersistentData.Clear();
            (Params.Input[1] as Param_Integer).PersistentData.Clear();
            (Params.Input[2] as Param_Integer).PersistentData.Clear();
            (Params.Input[0] as Param_Integer).PersistentData.Append(new GH_Integer(Current.Year));
            (Params.Input[1] as Param_Integer).PersistentData.Append(new GH_Integer(Current.Month));
            (Params.Input[2] as Param_Integer).PersistentData.Append(new GH_Integer(Current.Day));
            Params.Input[0].ExpireSolution(false);
            Params.Input[1].ExpireSolution(false);
            Params.Input[2].ExpireSolution(false);
            ExpireSolution(true);
        }
    }
}
