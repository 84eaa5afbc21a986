/*
 * Builds a date from year, month and day numbers read in a calendar the user chooses, and outputs
 * the result as a DateTime value. The chosen calendar is kept as an enum value in _LocalCalendar.
 * The context menu changes it, UpdateMessage shows its name under the component,
 * LocalCalendarInstance turns it into a System.Globalization calendar object for SolveInstance,
 * and Write and Read save it as an integer. The LocalCalendar setter only stores the value, so
 * every place that changes it also calls UpdateMessage, and the menu handler also starts a
 * recomputation.
 */
using System;

using System.Drawing;
using System.Windows.Forms;

using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Microsoft.VisualBasic.CompilerServices;

namespace MathComponents.TimeComponents
{
    /// <summary>
    /// Grasshopper component that interprets date numbers in one of fourteen selectable calendars.
    /// </summary>
    public class Component_CreateDateExotic : GH_Component
    {
        /// <summary>
        /// Backing field for LocalCalendar. It can hold any integer cast to Calendar, including
        /// values the enum does not name.
        /// </summary>
        private Calendar _LocalCalendar;

        public Component_CreateDateExotic() : base("Construct Exotic Date", "DateEx", "Construct a date using a specific calendar", "Math", "Time")
        {
            // Gregorian is the starting calendar for a new component; Read replaces it when a
            // saved document is loaded.
            LocalCalendar = Calendar.Gregorian;
            UpdateMessage();
        }

        protected override Bitmap Icon
        {
            get
            {
                return My.Resources.Resources.ComposeDateCalendar_24x24;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary | GH_Exposure.obscure;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{E5FF52C5-40DF-4F43-AC3B-D2418D05AE32}");
            }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Unlike Component_CreateDate, these inputs have no default values, so an unconnected
            // or empty input makes GetData fail and no date is output.
            pManager.AddIntegerParameter("Year", "Y", "Year number (must be between 1 and 9999)", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Month", "M", "Month number (must be between 1 and 12)", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Day", "D", "Day of month (must be between 1 and 31)", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTimeParameter("Time", "T", "Gregorian representation of date.", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int year = -1;
            int month = -1;
            int day = -1;

            if (DA.GetData(0, ref year) && DA.GetData(1, ref month) && DA.GetData(2, ref day))
            {
                try
                {
                    // The calendar object interprets year, month and day in its own system, and
                    // DateTime stores the resulting moment. The same three numbers can therefore
                    // give different moments for different calendars, and values outside a
                    // calendar's supported range throw an exception.
                    DateTime __Date = new DateTime(year, month, day, LocalCalendarInstance);
                    __Date = GH_Convert.CreatePureDate(__Date);
                    DA.SetData(0, __Date);
                }
                catch (Exception ex)
                {
                    ProjectData.SetProjectError(ex);
                    // Unlike Component_CreateDate, there is no check of individual fields here;
                    // the exception text is shown exactly as it is.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
                    ProjectData.ClearProjectError();
                }
            }
        }

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            // Every item is enabled, and the last argument puts a check mark only on the item for
            // the calendar currently selected. All items share one click handler.
            ToolStripMenuItem JGreg = Menu_AppendItem(menu, "Gregorian", new EventHandler(Menu_CalendarClicked), true, LocalCalendar == Calendar.Gregorian);
            ToolStripMenuItem JJulian = Menu_AppendItem(menu, "Julian", new EventHandler(Menu_CalendarClicked), true, LocalCalendar == Calendar.Julian);
            ToolStripMenuItem JHebrew = Menu_AppendItem(menu, "Hebrew", new EventHandler(Menu_CalendarClicked), true, LocalCalendar == Calendar.Hebrew);
            ToolStripMenuItem JPers = Menu_AppendItem(menu, "Persian", new EventHandler(Menu_CalendarClicked), true, LocalCalendar == Calendar.Persian);
            ToolStripMenuItem JUmAl = Menu_AppendItem(menu, "Um Al Qura", new EventHandler(Menu_CalendarClicked), true, LocalCalendar == Calendar.UmAlQura);
            ToolStripMenuItem JHijri = Menu_AppendItem(menu, "Hijri", new EventHandler(Menu_CalendarClicked), true, LocalCalendar == Calendar.Hijri);
            ToolStripMenuItem JThai = Menu_AppendItem(menu, "Buddist (Thai)", new EventHandler(Menu_CalendarClicked), true, LocalCalendar == Calendar.ThaiBuddist);
            ToolStripMenuItem JChina = Menu_AppendItem(menu, "Chinese (LS)", new EventHandler(Menu_CalendarClicked), true, LocalCalendar == Calendar.ChineseLunisolar);
            ToolStripMenuItem JJapSolar = Menu_AppendItem(menu, "Japanese", new EventHandler(Menu_CalendarClicked), true, LocalCalendar == Calendar.Japanese);
            ToolStripMenuItem JJapLuna = Menu_AppendItem(menu, "Japanese (LS)", new EventHandler(Menu_CalendarClicked), true, LocalCalendar == Calendar.JapaneseLunisolar);
            ToolStripMenuItem JKorSolar = Menu_AppendItem(menu, "Korean", new EventHandler(Menu_CalendarClicked), true, LocalCalendar == Calendar.Korean);
            ToolStripMenuItem JKorLuna = Menu_AppendItem(menu, "Korean (LS)", new EventHandler(Menu_CalendarClicked), true, LocalCalendar == Calendar.KoreanLunisolar);
            ToolStripMenuItem JTaiSolar = Menu_AppendItem(menu, "Taiwan", new EventHandler(Menu_CalendarClicked), true, LocalCalendar == Calendar.Taiwan);
            ToolStripMenuItem JTaiLuna = Menu_AppendItem(menu, "Taiwan (LS)", new EventHandler(Menu_CalendarClicked), true, LocalCalendar == Calendar.TaiwanLunisolar);
            // The Tag holds the enum value that Menu_CalendarClicked reads; the displayed text
            // plays no part in choosing the calendar.
            JGreg.Tag = Calendar.Gregorian;
            JJulian.Tag = Calendar.Julian;
            JHebrew.Tag = Calendar.Hebrew;
            JPers.Tag = Calendar.Persian;
            JUmAl.Tag = Calendar.UmAlQura;
            JHijri.Tag = Calendar.Hijri;
            JThai.Tag = Calendar.ThaiBuddist;
            JChina.Tag = Calendar.ChineseLunisolar;
            JJapSolar.Tag = Calendar.Japanese;
            JJapLuna.Tag = Calendar.JapaneseLunisolar;
            JKorSolar.Tag = Calendar.Korean;
            JKorLuna.Tag = Calendar.KoreanLunisolar;
            JTaiSolar.Tag = Calendar.Taiwan;
            JTaiLuna.Tag = Calendar.TaiwanLunisolar;
            JGreg.ToolTipText = ("Standard western Gregorian calendar.");
            JJulian.ToolTipText = "Julian calendar as defined in 45 B.C." + System.Environment.NewLine + ("Julian is similar to Gregorian, but has a less accurate leap-year algorithm.");
            JHebrew.ToolTipText = ("Standard jewish calendar.");
            JPers.ToolTipText = ("Persian adaptation of the Hijri calendar.");
            JUmAl.ToolTipText = ("Saudi adaptation of the Hijri calendar.");
            JHijri.ToolTipText = ("Standard muslim calendar.");
            JThai.ToolTipText = ("Standard Thai (Buddist) calendar. Identical to Gregorian, but with different year numbers.");
            JChina.ToolTipText = ("Standard Chinese calendar where years depend on solar while months and days depend on lunar calculations.");
            JJapSolar.ToolTipText = ("Standard Japanese (Wareki) calendar. Identical to Gregorian, but with different year numbers.");
            JJapLuna.ToolTipText = ("Standard Japanese calendar but with months and days defined by lunar calculations.");
            JKorSolar.ToolTipText = ("Standard Korean calendar. Identical to Gregorian, but with different year numbers.");
            JKorLuna.ToolTipText = ("Standard Korean calendar but with months and days defined by lunar calculations.");
            JTaiSolar.ToolTipText = ("Standard Taiwan calendar. Identical to Gregorian, but with different year numbers.");
            JTaiLuna.ToolTipText = ("Standard Taiwan calendar but with months and days defined by lunar calculations.");
        }

        private void Menu_CalendarClicked(object sender, EventArgs e)
        {
            // The handler does nothing unless the sender is a menu item whose Tag holds a
            // Calendar, so items without such a tag are ignored.
            if (sender is ToolStripMenuItem && (sender as ToolStripMenuItem).Tag != null && (sender as ToolStripMenuItem).Tag is Calendar)
            {
                Calendar aux_calendar = (Calendar)((sender as ToolStripMenuItem).Tag);
                // Choosing the calendar that is already selected does nothing, so it adds no undo
                // entry and causes no recomputation.
                if (LocalCalendar != aux_calendar)
                {
                    // The undo event is recorded before the change, so an undo brings back the
                    // previous calendar.
                    RecordUndoEvent("Calendar change");
                    LocalCalendar = aux_calendar;
                    UpdateMessage();
                    ExpireSolution(true);
                }
            }
        }

        /// <summary>
        /// Sets the label shown on the component to a short name for LocalCalendar. The labels
        /// mostly match the menu text; ThaiBuddist is shown as "Buddist", without "(Thai)".
        /// </summary>
        private void UpdateMessage()
        {
            switch (LocalCalendar)
            {
                case Calendar.ChineseLunisolar:
                    {
                        Message = "Chinese (LS)";
                        break;
                    }

                case Calendar.JapaneseLunisolar:
                    {
                        Message = "Japanese (LS)";
                        break;
                    }

                case Calendar.KoreanLunisolar:
                    {
                        Message = "Korean (LS)";
                        break;
                    }

                case Calendar.TaiwanLunisolar:
                    {
                        Message = "Taiwan (LS)";
                        break;
                    }

                case Calendar.Gregorian:
                    {
                        Message = "Gregorian";
                        break;
                    }

                case Calendar.Julian:
                    {
                        Message = "Julian";
                        break;
                    }

                case Calendar.Hebrew:
                    {
                        Message = "Hebrew";
                        break;
                    }

                case Calendar.Persian:
                    {
                        Message = "Persian";
                        break;
                    }

                case Calendar.UmAlQura:
                    {
                        Message = "Um Al Qura";
                        break;
                    }

                case Calendar.Japanese:
                    {
                        Message = "Japanese";
                        break;
                    }

                case Calendar.Hijri:
                    {
                        Message = "Hijri";
                        break;
                    }

                case Calendar.ThaiBuddist:
                    {
                        Message = "Buddist";
                        break;
                    }

                case Calendar.Korean:
                    {
                        Message = "Korean";
                        break;
                    }

                case Calendar.Taiwan:
                    {
                        Message = "Taiwan";
                        break;
                    }

                // This is reached for integers the enum does not name, such as 7 read from a file.
                // The label is then blank.
                default:
                    {
                        Message = string.Empty;
                        break;
                    }
            }
        }

        /// <summary>
        /// A plain wrapper around the field; setting it does not update the label or start a
        /// recomputation.
        /// </summary>
        public Calendar LocalCalendar
        {
            get
            {
                return _LocalCalendar;
            }

            set
            {
                _LocalCalendar = value;
            }
        }

        /// <summary>
        /// Creates a new System.Globalization calendar object on every read. For an integer not
        /// named in the enum, such as 8, it falls back to Gregorian while UpdateMessage shows a
        /// blank label.
        /// </summary>
        public System.Globalization.Calendar LocalCalendarInstance
        {
            get
            {
                System.Globalization.Calendar instance;
                switch (LocalCalendar)
                {
                    case Calendar.ChineseLunisolar:
                        {
                            instance = new System.Globalization.ChineseLunisolarCalendar();
                            break;
                        }

                    case Calendar.Gregorian:
                        {
                            instance = new System.Globalization.GregorianCalendar();
                            break;
                        }

                    case Calendar.Hebrew:
                        {
                            instance = new System.Globalization.HebrewCalendar();
                            break;
                        }

                    case Calendar.Hijri:
                        {
                            instance = new System.Globalization.HijriCalendar();
                            break;
                        }

                    case Calendar.Japanese:
                        {
                            instance = new System.Globalization.JapaneseCalendar();
                            break;
                        }

                    case Calendar.JapaneseLunisolar:
                        {
                            instance = new System.Globalization.JapaneseLunisolarCalendar();
                            break;
                        }

                    case Calendar.Julian:
                        {
                            instance = new System.Globalization.JulianCalendar();
                            break;
                        }

                    case Calendar.Korean:
                        {
                            instance = new System.Globalization.KoreanCalendar();
                            break;
                        }

                    case Calendar.KoreanLunisolar:
                        {
                            instance = new System.Globalization.KoreanLunisolarCalendar();
                            break;
                        }

                    case Calendar.Persian:
                        {
                            instance = new System.Globalization.PersianCalendar();
                            break;
                        }

                    case Calendar.Taiwan:
                        {
                            instance = new System.Globalization.TaiwanCalendar();
                            break;
                        }

                    case Calendar.TaiwanLunisolar:
                        {
                            instance = new System.Globalization.TaiwanLunisolarCalendar();
                            break;
                        }

                    case Calendar.ThaiBuddist:
                        {
                            instance = new System.Globalization.ThaiBuddhistCalendar();
                            break;
                        }

                    case Calendar.UmAlQura:
                        {
                            instance = new System.Globalization.UmAlQuraCalendar();
                            break;
                        }

                    default:
                        {
                            instance = new System.Globalization.GregorianCalendar();
                            break;
                        }
                }

                return instance;
            }
        }

        /// <summary>
        /// These numbers are what Write saves and Read restores, so changing them would change the
        /// calendar chosen in existing documents. Values 7 to 9 are not assigned.
        /// </summary>
        public enum Calendar
        {
            Gregorian = 0,
            Julian = 1,
            Hebrew = 2,
            Persian = 3,
            UmAlQura = 4,
            ThaiBuddist = 5,
            Hijri = 6,
            ChineseLunisolar = 10,
            Japanese = 11,
            JapaneseLunisolar = 12,
            Korean = 13,
            KoreanLunisolar = 14,
            Taiwan = 15,
            TaiwanLunisolar = 16
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // The calendar is written under the "Calendar" key before base.Write saves the rest of
            // the component's state.
            writer.SetInt32("Calendar", (int)LocalCalendar);
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Gregorian is set first, so if reading the value below throws, the component keeps a
            // valid calendar.
            LocalCalendar = Calendar.Gregorian;
            try
            {
                // The integer is cast without a range check, so a number outside the enum is
                // stored as it is and handled by the default branches.
                LocalCalendar = (Calendar)(reader.GetInt32("Calendar"));
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }

            // The label is refreshed here because setting LocalCalendar during a read does not
            // update it by itself.
            UpdateMessage();
            return base.Read(reader);
        }
    }
}
