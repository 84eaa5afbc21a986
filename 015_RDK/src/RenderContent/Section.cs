/*
 * Abstract base for the Eto sections of the render-content UI, each bound to an
 * RdkSectionViewModel. On activation it sets the data context, hooks the view model's events and
 * subscribes to its string commands, which it turns into hooking, unhooking, enabling, disabling
 * and DisplayData calls. UpdateView applies the host's refresh flags only when the section has a
 * non-zero size, and Dispose unhooks and disposes the view model. Derived sections supply
 * DisplayData, CanVaries and the registration methods, and may use the dropdown, viewport-update
 * and angle helpers.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI.Controls;
using Rhino.Runtime;
using Rhino.Runtime.InteropWrappers;
using Rhino;

namespace RDK.RenderContent
{
    internal abstract class Section : EtoContentUISection3, IDisposable
    {
        protected Font m_font;
        protected bool m_control_hook;
        /// <summary>
        /// Applied as the section padding on Windows only; other platforms keep the default
        /// padding.
        /// </summary>
        protected Padding m_table_padding = new Padding(0, 2, 2, 2);
        protected static int m_table_padding_int_value = 5;
        protected Utilities.RdkViewportUpdate m_viewportUpdate;
        bool m_viewmodel_hook;

        public Section()
        {
            // OnViewModelActivated does the hooking once the host supplies a view model.
            ViewModelActivated += OnViewModelActivated;
            if (HostUtils.RunningOnWindows)
                m_font = Rhino.Resources.EtoFonts.NormalFont;
            else
                m_font = Rhino.Resources.EtoFonts.SmallFont;
            if (HostUtils.RunningOnWindows)
                Padding = m_table_padding;
        }
        /// <summary>
        /// Reports a copy of the view model's Hidden, refreshed on HookListeners, UnHookListeners
        /// and SectionState notifications.
        /// </summary>
        public override bool Hidden
        {
            get
            {
                return m_hidden;
            }
        }

        /// <summary>
        /// Returns a new font on each call: the system default, scaled to 85% of its size on macOS.
        /// </summary>
        public Font SliderFont
        {
            get
            {
                Font ret = SystemFonts.Default();
                if (HostUtils.RunningOnOSX)
                {
                    ret = new Font(ret.Family, ret.Size * 0.85f, ret.FontStyle, ret.FontDecoration);
                }
                return ret;
            }
        }

        bool m_hidden;
        bool m_can_varies;
        /// <summary>
        /// Setting forwards the value to CanVaries for derived sections to apply.
        /// </summary>
        public bool CanVary
        {
            get { return m_can_varies; }
            set
            {
                m_can_varies = value;
                CanVaries(m_can_varies);
            }
        }

        /// <summary>
        /// Requires the view model to be an RdkSectionViewModel; otherwise the setter throws a
        /// NullReferenceException.
        /// </summary>
        public RDK.Panels.RdkPropertiesPage PropertiesPage
        {
            set { (ViewModel as RdkSectionViewModel).PropertiesPage = value; }
        }

        public abstract void UnRegisterControlEvents();
        public abstract void RegisterControlEvents();
        public abstract void DisplayData();
        public abstract void CanVaries(bool can);
        /// <summary>
        /// Bit flags passed to UpdateView that combine; for example 3 requests both DisplayData and
        /// EnableDisableControls.
        /// </summary>
        enum UpdateViewFlags : int
        {
            updv_DisplayData = 1,
            updv_EnableDisable = 2,
            updv_UpdateLayout = 4,
        };

        public virtual void SetHidden() {}

        /// <summary>
        /// SetHidden runs on every call; data display and enabling run only when both width and
        /// height are positive, so a section that is not yet sized is not refreshed.
        /// </summary>
        public override void UpdateView(uint flags)
        {
            UpdateViewFlags new_flags = (UpdateViewFlags)flags;
            SetHidden();
            if (this.Size.Width > 0)
            {
                if (this.Size.Height > 0)
                {
                    if (new_flags.HasFlag(UpdateViewFlags.updv_DisplayData))
                        DisplayData();
                    if (new_flags.HasFlag(UpdateViewFlags.updv_EnableDisable))
                        EnableDisableControls();
                }
            }
        }
        bool disposed = false;
        /// <summary>
        /// Runs once; when disposing it unhooks the view model, unregisters its events and disposes
        /// it if it implements IDisposable, then lets the base dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                disposed = true;
                if (disposing)
                {
                    UnHookViewModel();
                    (ViewModel as RdkSectionViewModel)?.UnRegisterControlEvents();
                    (ViewModel as IDisposable)?.Dispose();
                }
                base.Dispose(disposing);
            }
        }

        public virtual void CleanResources() { }

        public virtual void HookViewModelToUI() { }

        /// <summary>
        /// Handles the view model's commands. The hook and unhook commands also copy Hidden from
        /// the view model, and DisplayData is tested separately from the other names.
        /// </summary>
        public virtual void HookAndUnHookListenersChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("HookListeners"))
            {
                HookViewModel();
                if (ViewModel != null)
                {
                    m_hidden = (ViewModel as RdkSectionViewModel).Hidden;
                }
            }
            else
            if (e.PropertyName.Equals("UnHookListeners"))
            {
                UnHookViewModel();
                if (ViewModel != null)
                {
                    m_hidden = (ViewModel as RdkSectionViewModel).Hidden;
                }
            }
            else
            if (e.PropertyName.Equals("DisableAllControls"))
            {
                Enabled = false;
            }
            else
            if (e.PropertyName.Equals("EnableAllControls"))
            {
                Enabled = true;
            }
            if (e.PropertyName.Equals("DisplayData"))
            {
                DisplayData();
            }
        }

        /// <summary>
        /// Only the SectionState notification is handled, refreshing the cached Hidden.
        /// </summary>
        public virtual void ViewModelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("SectionState"))
                if (ViewModel != null)
                    m_hidden = (this.ViewModel as RdkSectionViewModel).Hidden;
        }

        public virtual void EnableDisableControls()
        {
        }

        /// <summary>
        /// Repeated calls do nothing until UnHookViewModel runs; the flag is set even when the view
        /// model is not an RdkSectionViewModel.
        /// </summary>
        public virtual void HookViewModel()
        {
            if (!m_viewmodel_hook)
            {
                var vm = ViewModel as RdkSectionViewModel;
                if (vm != null)
                {
                    vm.PropertyChanged += ViewModelChanged;
                    vm.RegisterControlEvents();
                }
                m_viewmodel_hook = true;
            }
        }
        /// <summary>
        /// After unregistering, it also calls the view model's CleanResources.
        /// </summary>
        public virtual void UnHookViewModel()
        {
            if (m_viewmodel_hook)
            {
                var vm = ViewModel as RdkSectionViewModel;
                if (vm != null)
                {
                    vm.PropertyChanged -= ViewModelChanged;
                    vm.UnRegisterControlEvents();
                    vm.CleanResources();
                }
                m_viewmodel_hook = false;
            }
        }

        bool initial_HookUnHookViewModelToUIChanged = false;
        /// <summary>
        /// Subscribes to the view model's commands only on the first activation; the cast throws if
        /// the view model is not an RdkSectionViewModel.
        /// </summary>
        public virtual void OnViewModelActivated(object sender, EventArgs e)
        {
            DataContext = ViewModel;
            HookViewModel();
            if (!initial_HookUnHookViewModelToUIChanged)
            {
                var impl = (RdkSectionViewModel)ViewModel;
                impl.HookAndUnHookListenersChanged += HookAndUnHookListenersChanged;
                initial_HookUnHookViewModelToUIChanged = true;
            }
        }
        /// <summary>
        /// Driven by change notifications: OnBeginChange creates an RdkViewportUpdate, OnChanging
        /// resets the native viewport-update timer, and OnEndChanged disposes and clears it.
        /// </summary>
        protected void ViewPortUpdate(System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("OnBeginChange"))
            {
                m_viewportUpdate = new Utilities.RdkViewportUpdate();
            }
            if (e.PropertyName.Equals("OnChanging"))
            {
                UnsafeNativeMethods.RdkViewportUpdate_ResetTimer(350);
            }

            if (e.PropertyName.Equals("OnEndChanged"))
            {
                if (m_viewportUpdate != null)
                {
                    m_viewportUpdate.Dispose();
                    m_viewportUpdate = null;
                }
            }
        }
        /// <summary>
        /// Fills dd from the native string lists for id; item i shows names[i] with parameters[i]
        /// as its key, so the parameter list must be at least as long as the name list.
        /// </summary>
        internal void PopulateDropDown(DropDown dd, string id)
        {
            using (ClassArrayString names = new ClassArrayString())
            using (ClassArrayString parms = new ClassArrayString())
            {
                UnsafeNativeMethods.Rdk_Globals_GetDropDownStrings(id, names.NonConstPointer(), parms.NonConstPointer());
                var ary = names.ToArray();
                var parameters = parms.ToArray();
                int i = 0;
                foreach (var item in ary)
                {
                    dd.Items.Add(item, parameters[i++]);
                }
            }
        }
        /// <summary>
        /// Example: 180 gives π.
        /// </summary>
        protected static double DegreesToRadians(double deg)
        {
            return deg * System.Math.PI / 180.0;
        }
        /// <summary>
        /// Example: π gives 180.
        /// </summary>
        protected static double RadiansToDegrees(double rad)
        {
            return rad / System.Math.PI * 180.0;
        }
    }
}
