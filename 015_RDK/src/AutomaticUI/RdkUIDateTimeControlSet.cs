/*
 * Shows a sun date-and-time section as one row of an automatic UI and writes the chosen date back
 * to that row. The section's sun view model and native back end are stored on the owning content
 * section and created only when missing, so a later sun control set in that section reuses them.
 * DisplayData detaches the listeners, pushes the row state into the section and then reattaches
 * them. While they are attached, any property change on the section copies the view model's date
 * into the row and signals RowChanged.
 */
using Eto.Forms;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.Runtime;
using Rhino.UI;
using System;
using System.ComponentModel;
using RDK.Sun;
using Rhino.Geometry;

namespace RDK.AutomaticUI
{
    /// <summary>
    /// You use this class when you want to have any control for a DateTime pair.
    /// It only applies to the sun backend.
    /// </summary>
    class RdkUIDateTimeControlSet : RdkUIControlSet, IDisposable
    {
        /// <summary>
        /// Sun date-and-time section that makes up all of this control set's content. The
        /// constructor points its ViewModel at the one shared through the content section.
        /// </summary>
        private readonly SunDateAndTimeSection m_datetime_section;

        /// <summary>
        /// True while the view model and section handlers are attached; HookListeners and
        /// UnHookListeners check it so repeated calls neither add nor remove handlers twice.
        /// </summary>
        private bool m_control_hook;

        public RdkUIDateTimeControlSet(RdkUIAutomaticUIRow row, RdkUIContentAutomaticSection section) 
            : base(row, section)
        {
            if (m_datetime_section == null)
            {
                m_datetime_section = new SunDateAndTimeSection();
            }
            if (HostUtils.RunningOnWindows)
            {
                // Temporary measure to make the controls a bit shorter on Windows
                this.Height = m_datetime_section.SectionHeight;
            }

            // Only the first sun control set built for a content section creates the view model.
            // Later ones, such as a location control set in the same section, take the same
            // instance.
            if (section.SunViewModel == null)
            {
                var view_model = new SunViewModel()
                {
                    // Don't need to register with UndoRecord/Redo as this is not a full SettingsWindow/TabLayout
                    UseUndo = false,

                    // We only need to Get AND set the Date and Time and Location Data in this UI
                    GetAndSetOptionsData = false,
                    GetAndSetDateTimeData = true,
                    GetAndSetLocationData = true,
                    GetAndSetPositionData = false
                };

                section.SunViewModel = view_model;
            }
            m_datetime_section.ViewModel = section.SunViewModel;
            // The native back end is likewise made once per content section, from the shared view
            // model's native pointer and the native pointer of the row's automatic UI context.
            if (section.BackEnd == null)
            {
                var o = m_datetime_section.ViewModel.CppPointer;
                var ignore_flag = (uint)0;
                var owning_runtime_context_pointer = m_row.AutoUIContext().CppPointer;
                section.BackEnd = new RdkBackEnd(UnsafeNativeMethods.RdkInitializeDateTimeLocationBackEnd(ignore_flag, o, owning_runtime_context_pointer));
            }

            RegisterControl();

            var layout = new TableLayout
            {
                Spacing = StandardSpacing(),
                Rows =
                {
                    new TableRow(m_datetime_section),
                    null
                }
            };

            Content = layout;
        }

        public override void HookListeners()
        {
            if (m_control_hook == false)
            {
                base.HookListeners();
                m_datetime_section.ViewModel.HookViewModel();
                m_datetime_section.HookViewModel();
                m_datetime_section.PropertyChanged += DateTimeChanged;

                m_datetime_section.RegisterControlEvents();
                m_control_hook = true;
            }
        }

        public override void UnHookListeners()
        {
            if (m_control_hook)
            {
                base.UnHookListeners();
                m_datetime_section.ViewModel?.UnHookViewModel();
                m_datetime_section.UnHookViewModel();
                m_datetime_section.PropertyChanged -= DateTimeChanged;

                m_datetime_section.UnRegisterControlEvents();
                m_control_hook = false;
            }
        }

        public override void DisplayData()
        {
            // Listeners come off before the section is refreshed, so property changes raised while
            // it is filled do not run DateTimeChanged and write the same date straight back into
            // the row.
            UnRegisterControl();

            UnHookListeners();
            
            base.DisplayData();
            m_datetime_section.ViewModel.UseDaylightSaving = false; // We cannot make use of Daylight saving here.
            m_datetime_section.ViewModel.UseTimeZone = false;  // We cannot make use of Time zone offset in this view.
            m_datetime_section.DisplayData();

            HookListeners();
            RegisterControl();
        }

        public override void EnableDisable(bool bEnabled)
        {
            base.EnableDisable(bEnabled);

            m_datetime_section.Enabled = bEnabled;
            m_datetime_section.Redraw();
        }

        private void RegisterControl()
        {

        }

        private void UnRegisterControl()
        {
           
        }

        /// <summary>
        /// Runs for every property change on the section, whichever property it is. It copies the
        /// view model's DateTimeValue into the row as a Variant and raises RowChanged with an empty
        /// string.
        /// </summary>
        private void DateTimeChanged(object sender, PropertyChangedEventArgs e)
        {
            DateTime x = m_datetime_section.ViewModel.DateTimeValue;
            m_row.SetValue(new Rhino.Render.Variant(x));
            m_row.RowChanged("");
        }
        /// <summary>
        /// Disposal removes only the view model hook and the PropertyChanged handler; the
        /// null-conditional call skips a view model that is no longer set.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_datetime_section.ViewModel?.UnHookViewModel();
                m_datetime_section.PropertyChanged -= DateTimeChanged;
            }
            base.Dispose(disposing);
        }

    }
}
