/*
 * Edge Softening tab of the object properties panel, shown as an advanced page for meshable
 * objects. The panel is built on the first read of PageControl and cached in m_page, and
 * UpdatePage and OnActivate do nothing until that has happened. UpdateDisplay restarts the
 * inherited timer so that a burst of calls produces one refresh, which OnTimer posts to the UI
 * thread. Page updates and activation switch native event hooks on through a DisplacementUI flag
 * that the Thickening page also reads and writes, and deactivation switches them off again.
 */
using System.Reflection;

namespace RDK.Panels.MeshModifiers.EdgeSoftening
{
    public class EdgeSofteningPropertiesPage : MeshableObjectRdkPropertiesPage
    {
        uint[] m_selected_serial_numbers = new uint[0];

        readonly Assembly m_assembly = typeof(EdgeSofteningPropertiesPage).Assembly;

        public override string EnglishPageTitle => "Edge Softening";

        public override string LocalPageTitle => Rhino.UI.Localization.LocalizeString("Edge Softening", m_assembly, 1341);

        public override int Index => base.Index;

        public override string PageIconEmbeddedResourceString => Rhino.Resources.Assets.Rhino.RuntimeResourceId(Rhino.Resources.ResourceIds.Svg_ApplyEdgeSofteningSvgSvg_ApplyEdgeSofteningSvg);

        public override System.Drawing.Icon PageIcon(System.Drawing.Size sizeInPixels)
        {
            return Rhino.Resources.Assets.Rhino.SystemDrawing.Icons.TryGet(PageIconEmbeddedResourceString, sizeInPixels);
        }

        public override Rhino.UI.PropertyPageType PageType => Rhino.UI.PropertyPageType.Advanced;

        /// <summary>
        /// The panel is created once and kept in m_page through the EdgeSofteningSection property,
        /// and later reads return that same instance.
        /// </summary>
        public sealed override object PageControl => EdgeSofteningSection ?? (EdgeSofteningSection = NewPanel() as EdgeSofteningSection);

        RdkPropertiesPanel m_page;

        RdkPropertiesPanel EdgeSofteningSection
        {
            get { return m_page; }
            set { m_page = value; }
        }

        protected override RdkPropertiesPanel NewPanel()
        {
            return new EdgeSofteningSection(this);
        }

        public EdgeSofteningPropertiesPage()
          : base()
        {
            // Elapses of the inherited timer go to OnTimer, which performs the delayed refresh.
            m_timer.Elapsed += OnTimer;
        }

        void OnUpdateDisplay()
        {
            // No document may have been seen yet, or the panel may have been disposed between the
            // timer start and this queued callback, so both are checked before drawing.
            if (null != m_doc && null != m_page && !m_page.IsDisposed)
            {
                m_page.DisplayData(m_doc);
            }
        }

        public override void UpdateDisplay()
        {
            base.UpdateDisplay();

            // Stop followed by Start restarts the delay: three calls in quick succession leave a
            // single pending elapse, timed from the last call.
            m_timer.Stop();
            m_timer.Start();
        }

        void OnTimer(object sender, System.EventArgs e)
        {
            // Stopping first makes each restart fire only once, and AsyncInvoke queues the refresh
            // on the Eto UI thread instead of drawing from the timer callback.
            m_timer.Stop();

            Eto.Forms.Application.Instance.AsyncInvoke(() => OnUpdateDisplay());
        }

        bool m_active;

        public override void UpdatePage(Rhino.UI.ObjectPropertiesPageEventArgs e)
        {
            // With the Eto UI switched off, or before PageControl has built the panel, the call
            // returns without recording the document.
            if (!RDK_EtoUI.RdkEtoUiEnableCommand.Instance.Use)
                return;

            if (null == m_page)
                return;

            m_doc = e.Document;

            if (null == m_doc)
                return;

            // Enable event processing in the C++ code.
            if (!DisplacementUI.rdk_displacement_page_hook)
            {
                // The flag is raised before SetCppHooks so later updates skip this block, and if
                // the native call throws it is lowered again so the next update retries.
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

            if (null == m_page)
                return false;

            // m_active keeps the last state passed in, and only true redisplays the panel, using
            // the stored document.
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

                }

                m_page.DisplayData(m_doc);
            }
            else
            {
                // Disable event processing in the C++ code. If this page is inactive, it can't ever be changed.
                if (DisplacementUI.rdk_displacement_page_hook)
                {
                    // Turning hooks off mirrors turning them on: if SetCppHooks throws, the flag
                    // goes back to true so a later deactivation tries again.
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

        /// <summary>
        /// Runs the ApplyEdgeSoftening command by name, in scripted mode, for the document given by
        /// DocRuntimeSerialNumber.
        /// </summary>
        public override Rhino.Commands.Result RunScript(Rhino.UI.ObjectPropertiesPageEventArgs e)
        {
            return LookUpAndRunCommand("ApplyEdgeSoftening", e.DocRuntimeSerialNumber, Rhino.Commands.RunMode.Scripted);
        }
    }
}
