/*
 * A Grasshopper parameter that holds one date, normalized by GH_Convert.CreatePureDate, and
 * outputs it as a single GH_Time on path {0}. The date starts as the current date and can be
 * replaced by an init-code string, by the LocalDate property or when a file is read; each of these
 * routes normalizes it. Custom attributes handle the drawing, and Write and Read store the date
 * under the "LocalDate" key before handing off to the base class.
 */
using System;
using System.Windows.Forms;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;

using GH_IO.Serialization;
using System.Drawing;
using MathComponents.My.Resources;

namespace MathComponents.TimeComponents
{
    public class CalendarObject : GH_Param<GH_Time>, IGH_InitCodeAware
    {
        private DateTime m_date;
        public CalendarObject() : base(new GH_InstanceDescription("Calendar", "", "Represents a calendar", "Params", "Input")) 
        {
            m_date = GH_Convert.CreatePureDate(DateTime.Now);
        }

        /// <summary>
        /// If the code cannot be parsed, or parsing throws, the previous date is kept.
        /// </summary>
        public void SetInitCode(string code)
        {
            DateTime res = default(DateTime);

            try
            {
                if (GH_Convert.StringToDate(code, ref res))
                {
                    m_date = GH_Convert.CreatePureDate(res);
                }
            }
            catch (Exception)
            {
            }
        }

        public override void CreateAttributes() => m_attributes = new CalendarObjectAttributes(this);

        protected override Bitmap Icon => Resources.Calendar_24x24;

        public override GH_Exposure Exposure => GH_Exposure.tertiary | GH_Exposure.hidden;

        public override Guid ComponentGuid => new Guid("{AB898D46-B8B3-4ED5-B28F-4F8047920262}");

        public DateTime LocalDate
        {
            get { return m_date; }
            set { m_date = GH_Convert.CreatePureDate(value); }
        }

        /// <summary>
        /// Clears earlier output and emits exactly one item, built from the stored date.
        /// </summary>
        protected override void CollectVolatileData_Custom()
        {
            m_data.Clear();
            m_data.Append(new GH_Time(LocalDate), new GH_Path(0));
        }

        public override bool AppendMenuItems(ToolStripDropDown menu) => false;

        public override bool Write(GH_IWriter writer)
        {
            writer.SetDate("LocalDate", m_date);
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            // Assigns through the LocalDate setter, so a loaded date is normalized like any other
            // assigned date.
            LocalDate = reader.GetDate("LocalDate");
            return base.Read(reader);
        }
    }
}
