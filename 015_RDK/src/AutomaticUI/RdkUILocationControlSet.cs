/*
 * Shows a sun location section as one row of an automatic UI and keeps the row's two-component
 * vector in step with it, with X as latitude and Y as longitude. Like the date-and-time control
 * set, it reuses the sun view model and native back end held on the content section and creates
 * them only when absent. DisplayData detaches the listeners, copies the vector into the view
 * model, refreshes the section and then reattaches them. While they are attached, any section
 * property change writes the vector back and raises RowChanged.
 */
using Eto.Forms;
using Rhino.Geometry;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.Runtime;
using Rhino.UI;
using System;
using System.ComponentModel;
using RDK.Sun;

namespace RDK.AutomaticUI
{
    /// <summary>
    /// You use this class when you want to have any control for a location vector.
    /// In RWC that's a latitude and longitude.
    /// It currently only applys to the sun backend.
    /// </summary>
    class RdkUILocationControlSet : RdkUIControlSet, IDisposable
    {
        private readonly SunLocationSection m_location_section;

        /// <summary>
        /// Guards HookListeners and UnHookListeners so repeated calls neither double-attach nor
        /// double-detach LatLongChanged.
        /// </summary>
        private bool m_control_hook;

        public RdkUILocationControlSet(RdkUIAutomaticUIRow row, RdkUIContentAutomaticSection section) 
            : base(row, section)
        {
            if (m_location_section == null)
            {
                m_location_section = new SunLocationSection(true, true);
            }
            if (HostUtils.RunningOnWindows)
            {
                // Temporary measure to make the controls a bit shorter on Windows
                this.Height = m_location_section.SectionHeight;
            }

            // The view model is made here only if no other sun control set in the content section
            // has made it. Its flags match the date-and-time control set's, apart from
            // UseDatasource.
            if (section.SunViewModel == null)
            {
                var view_model = new SunViewModel()
                {
                    // Don't need to register with UndoRecord/Redo as this is not a full SettingsWindow/TabLayout
                    UseUndo = false,
                    // We will not have a datasource as this is a landing pad but we need a SunPropertiesForm.
                    UseDatasource = false, 

                    // We only need to Get AND set the Date and Time and Location Data in this UI
                    GetAndSetOptionsData = false,
                    GetAndSetDateTimeData = true,
                    GetAndSetLocationData = true,
                    GetAndSetPositionData = false
                };

                section.SunViewModel = view_model;
            }
            m_location_section.ViewModel = section.SunViewModel;
            // The native back end is created once per content section from the shared view model's
            // pointer and the owning automatic UI context's pointer.
            if (section.BackEnd == null)
            {
                var o = m_location_section.ViewModel.CppPointer;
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
                    new TableRow(m_location_section),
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
                m_location_section.ViewModel.HookViewModel();
                m_location_section.HookViewModel();
                m_location_section.PropertyChanged += LatLongChanged;
                m_control_hook = true;
            }
        }

        public override void UnHookListeners()
        {
            if (m_control_hook)
            {
                base.UnHookListeners();
                m_location_section.ViewModel?.UnHookViewModel();
                m_location_section.UnHookViewModel();
                m_location_section.PropertyChanged -= LatLongChanged;
                m_control_hook = false;
            }
        }

        public override void DisplayData()
        {
            UnRegisterControl();

            // Listeners come off first so that setting Latitude and Longitude below does not fire
            // LatLongChanged and write the row back into itself.
            UnHookListeners();
            
            base.DisplayData();
            var v = m_row.Value();
            // The vector maps straight onto the view model: a row value of (12.5, 45) gives
            // latitude 12.5 and longitude 45.
            var vec = v.ToVector2d();
            
            m_location_section.ViewModel.Latitude = vec.X;
            m_location_section.ViewModel.Longitude = vec.Y;
            m_location_section.DisplayData();

            HookListeners();
            RegisterControl();
        }

        public override void EnableDisable(bool bEnabled)
        {
            base.EnableDisable(bEnabled);

            m_location_section.Enabled = bEnabled;
        }

        private void RegisterControl()
        {

        }

        private void UnRegisterControl()
        {
           
        }

        /// <summary>
        /// On any property change, rebuilds the vector from the view model, the inverse of
        /// DisplayData's mapping, and commits it to the row.
        /// </summary>
        private void LatLongChanged(object sender, PropertyChangedEventArgs e)
        {
            var lat_long_vec = new Vector2d
            {
                X = m_location_section.ViewModel.Latitude,
                Y = m_location_section.ViewModel.Longitude
            };

            m_row.SetValue(new Variant(lat_long_vec));
            m_row.RowChanged("");
        }
        /// <summary>
        /// Disposal removes the view model hook and LatLongChanged; the null check covers a view
        /// model that is no longer set.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_location_section.ViewModel?.UnHookViewModel();
                m_location_section.PropertyChanged -= LatLongChanged;
            }
            base.Dispose(disposing);
        }
        
    }
}
