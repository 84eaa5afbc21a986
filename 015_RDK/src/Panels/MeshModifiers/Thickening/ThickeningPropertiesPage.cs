/*
 * Thickening tab of the object properties panel, built the same way as the Edge Softening page. A
 * ThickeningSection is created on the first read of PageControl and kept in m_page. A restartable
 * timer merges UpdateDisplay calls into one UI-thread refresh. Activation code turns native event
 * hooks on or off through a DisplacementUI flag that both pages share. UpdatePage and OnActivate
 * do nothing until the panel exists.
 */
using System;
using System.Reflection;

namespace RDK.Panels.MeshModifiers.Thickening
{
    public class ThickeningPropertiesPage : MeshableObjectRdkPropertiesPage
    {
        uint[] m_selected_serial_numbers = new uint[0];

        readonly Assembly m_assembly = typeof(ThickeningPropertiesPage).Assembly;

        public override string EnglishPageTitle => "Thickening";

        public override string LocalPageTitle => Rhino.UI.Localization.LocalizeString("Thickening", m_assembly, 1343);

        public override int Index => base.Index;

        public override string PageIconEmbeddedResourceString => Rhino.Resources.Assets.Rhino.RuntimeResourceId(Rhino.Resources.ResourceIds.RenderToolsNewInV6ApplyThicknessSvg);

        public override System.Drawing.Icon PageIcon(System.Drawing.Size sizeInPixels)
        {
            return Rhino.Resources.Assets.Rhino.SystemDrawing.Icons.TryGet(PageIconEmbeddedResourceString, sizeInPixels);
        }

        public override Rhino.UI.PropertyPageType PageType => Rhino.UI.PropertyPageType.Advanced;

        /// <summary>
        /// Panel creation happens on the first read, and the result is kept through the
        /// ThickeningSection property, which only wraps m_page.
        /// </summary>
        public sealed override object PageControl => ThickeningSection ?? (ThickeningSection = NewPanel() as ThickeningSection);

        RdkPropertiesPanel m_page;

        RdkPropertiesPanel ThickeningSection
        {
            get { return m_page; }
            set { m_page = value; }
        }

        protected override RdkPropertiesPanel NewPanel()
        {
            return new ThickeningSection(this);
        }

        public ThickeningPropertiesPage() 
          : base()
        {
            m_timer.Elapsed += OnTimer;
        }

        void OnUpdateDisplay()
        {
            // Guards the queued refresh against a document not yet seen and against a panel
            // disposed after the timer was started.
            if (null != m_doc && null != m_page && !m_page.IsDisposed)
            {
                m_page.DisplayData(m_doc);
            }
        }

        public override void UpdateDisplay()
        {
            base.UpdateDisplay();

            // Restarting the timer defers the refresh until the calls stop for one interval.
            m_timer.Stop();
            m_timer.Start();
        }

        void OnTimer(object sender, EventArgs e)
        {
            m_timer.Stop();

            // The elapse is handled only once per restart, and AsyncInvoke hands the redraw to the
            // UI thread.
            Eto.Forms.Application.Instance.AsyncInvoke(() => OnUpdateDisplay());
        }

        bool m_active;

        public override void UpdatePage(Rhino.UI.ObjectPropertiesPageEventArgs e)
        {
            if (!RDK_EtoUI.RdkEtoUiEnableCommand.Instance.Use)
                return;

            // This is null until PageControl has been read, so updates arriving earlier are
            // dropped together with their document.
            if (null == this.ThickeningSection)
                return;

            m_doc = e.Document;

            if (null == m_doc)
                return;

            // Enable event processing in the C++ code.
            if (!DisplacementUI.rdk_displacement_page_hook)
            {
                // If SetCppHooks throws, the flag is cleared so the next update attempts the hooks
                // again.
                try
                {
                    DisplacementUI.rdk_displacement_page_hook = true;
                    DisplacementUI.SetCppHooks(true);
                }
                catch
                {
                    DisplacementUI.rdk_displacement_page_hook = false;
                }
            }

            m_page.DisplayData(m_doc);
        }

        public override bool OnActivate(bool active)
        {
            if (!RDK_EtoUI.RdkEtoUiEnableCommand.Instance.Use)
                return false;

            if (null == this.ThickeningSection)
                return false;

            // m_active only records the state passed in.
            m_active = active;

            if (m_active)
            {
                // Enable event processing in the C++ code.
                if (!DisplacementUI.rdk_displacement_page_hook)
                {
                    try
                    {
                        DisplacementUI.rdk_displacement_page_hook = true;
                        DisplacementUI.SetCppHooks(true);
                    }
                    catch
                    {
                        DisplacementUI.rdk_displacement_page_hook = false;
                    }

                    m_page.DisplayData(m_doc);
                }
            }
            else
            {
                // Disable event processing in the C++ code. If this page is inactive, it can't ever be changed.
                if (DisplacementUI.rdk_displacement_page_hook)
                {
                    // Deactivation clears the shared flag, so the Edge Softening page turns hooks
                    // on again the next time it updates or activates.
                    try
                    {
                        DisplacementUI.rdk_displacement_page_hook = false;
                        DisplacementUI.SetCppHooks(false);
                    }
                    catch
                    {
                        DisplacementUI.rdk_displacement_page_hook = true;
                    }
                }
            }

            return true;
        }

        public override Rhino.Commands.Result RunScript(Rhino.UI.ObjectPropertiesPageEventArgs e)
        {
            // Runs ApplyThickness in scripted mode against the document identified by
            // DocRuntimeSerialNumber.
            return LookUpAndRunCommand("ApplyThickness", e.DocRuntimeSerialNumber, Rhino.Commands.RunMode.Scripted);
        }
    }
}
