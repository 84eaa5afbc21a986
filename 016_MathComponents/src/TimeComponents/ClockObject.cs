/*
 * Holds one time of day as a Grasshopper parameter and offers it as a single GH_Time when data is
 * collected. Values written through LocalTime are reduced to hour, minute and second on day one.
 * The attributes class created here both draws the clock and writes dragged times back through
 * that setter. A menu toggle shows or hides the second hand, and hiding it zeroes the seconds. The
 * time and the toggle are saved and restored under the keys LocalTime and SecondHand.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace MathComponents.TimeComponents
{
    public class ClockObject : GH_Param<GH_Time>, IGH_InitCodeAware
    {
        #region constructor / acess

        public ClockObject() : base(new GH_InstanceDescription("Clock", "", "Represents a 24 hour clock", "Params", "Input"))
        {
            var time = DateTime.Now;
            LocalTime = GH_Convert.CreatePureTime(new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second));

            ShowSecondHand = true;
        }

        public void SetInitCode(string code)
        {
            // If parsing fails or throws, the time stays unchanged; a parsed value is stored
            // directly, bypassing the day reduction of the LocalTime setter.
            DateTime time = default(DateTime);
            try
            {
                if (GH_Convert.StringToTime(code, ref time))
                {
                    m_time = time;
                }
            }
            catch (Exception)
            {
            }
        }

        public override void CreateAttributes()
        {
            m_attributes = new ClockObjectAttributes(this);
        }

        #endregion

        #region member variables

        private DateTime m_time;
        
        #endregion

        #region props & overrides

        protected override Bitmap Icon => MathComponents.My.Resources.Resources.Clock_24x24;

        public override GH_Exposure Exposure => GH_Exposure.tertiary | GH_Exposure.obscure;

        public override Guid ComponentGuid => new Guid("{F8A94819-1E2B-4D67-9100-9E983AC493CC}");

        public DateTime LocalTime
        {
            get
            {
                return m_time;
            }
            set
            {
                // Strips whole days by taking off 1000, 100, 10 and then 1 day while more remain:
                // 1234 days and 5 hours loses 1000 once, 100 twice, 10 three times and 1 four
                // times, leaving 5 hours. An exact day is left in place, but its Hour is 0, so the
                // result is still midnight.
                var ticks = value.Ticks;

                while (ticks > 1000 * TimeSpan.TicksPerDay)
                {
                    ticks -= 1000 * TimeSpan.TicksPerDay;
                }

                while (ticks > 100 * TimeSpan.TicksPerDay)
                {
                    ticks -= 100 * TimeSpan.TicksPerDay;
                }

                while (ticks > 10 * TimeSpan.TicksPerDay)
                {
                    ticks -= 10 * TimeSpan.TicksPerDay;
                }

                while (ticks > 1 * TimeSpan.TicksPerDay)
                {
                    ticks -= 1 * TimeSpan.TicksPerDay;
                }

                value = new DateTime(ticks);

                // Rebuilding from parts on day one also drops milliseconds, so Ticks equals the
                // time of day, which is what LocalSpan returns.
                m_time = new DateTime(1,1,1,value.Hour,value.Minute,value.Second);
            }
        }

        public TimeSpan LocalSpan => new TimeSpan(m_time.Ticks);

        private bool _ShowSecondHand;

        public bool ShowSecondHand
        {
            get { return _ShowSecondHand; }
            set { _ShowSecondHand = value; }
        }

        protected override void CollectVolatileData_Custom()
        {
            m_data.Clear();
            m_data.Append(new GH_Time(GH_Convert.CreatePureTime(LocalTime)));
        }
        
        #endregion

        #region menu

        public override bool AppendMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendObjectName(menu);
            GH_DocumentObject.Menu_AppendSeparator(menu);


            GH_DocumentObject.Menu_AppendItem(menu, "Include Second Hand", Menu_ShowSecondHandClicked, true, ShowSecondHand);

            return true;
        }

        private void Menu_ShowSecondHandClicked(object sender, EventArgs e)
        {
            // Hiding zeroes the seconds, which changes the output, so the solution is expired;
            // showing leaves the time alone and only needs a redraw.
            if (ShowSecondHand)
            {
                RecordUndoEvent("Hide Second Hand");

                ShowSecondHand = false;
                LocalTime = new DateTime(1, 1, 1, LocalTime.Hour, LocalTime.Minute, 0);

                ExpireSolution(true);
            }
            else
            {
                RecordUndoEvent("Show Second Hand");


                ShowSecondHand = true;

                Instances.InvalidateCanvas();
            }
        }

        #endregion

        #region serialization

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            writer.SetDate("LocalTime", LocalTime);
            writer.SetBoolean("SecondHand", ShowSecondHand);

            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Read passes through the setter, so a stored date part is dropped.
            LocalTime = reader.GetDate("LocalTime");
            ShowSecondHand = reader.GetBoolean("SecondHand");

            return base.Read(reader);
        }

        #endregion
    }
}
