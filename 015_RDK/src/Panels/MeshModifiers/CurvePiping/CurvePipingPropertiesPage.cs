/*
 * Supplies the Curve Piping page of the object properties panel, offered only for curves and only
 * while the Eto RDK UI switch is on. The panel is built on first access to PageControl and cached
 * in m_page. UpdatePage and OnActivate do nothing until that happens. Refreshes requested through
 * UpdateDisplay are debounced by the inherited timer and then run on the UI thread. Activating and
 * deactivating the page turns the native displacement hooks on and off through a static flag in
 * DisplacementUI, which the Displacement page also uses.
 */
#pragma warning disable 1591


using System;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Render;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;
using Eto.Drawing;
using Eto.Forms;
using Command = Rhino.Commands.Command;
using Rhino;
using System.Reflection;

namespace RDK.Panels.MeshModifiers.CurvePiping
{
  ///<summary>
  /// Controls the content of the Curve Piping properties panel.</summary>
  public class CurvePipingPropertiesPage : RdkPropertiesPage
  {
        private RdkPropertiesPanel m_page;
        public override string EnglishPageTitle => "Curve Piping";
        public override string LocalPageTitle => Localization.LocalizeString("Curve Piping", m_assembly, 1339);
        public override int Index => base.Index;
        public override string PageIconEmbeddedResourceString => Rhino.Resources.Assets.Rhino.RuntimeResourceId(Rhino.Resources.ResourceIds.Svg_ApplyCurvePipingSvg);
        public override System.Drawing.Icon PageIcon(System.Drawing.Size sizeInPixels) => Rhino.UI.DrawingUtilities.LoadIconWithScaleDown(PageIconEmbeddedResourceString, sizeInPixels.Width, GetType().Assembly);
        public override PropertyPageType PageType => PropertyPageType.Object;
        /// <summary>
        /// The panel is created once and then reused. Until this is read, m_page is null, so
        /// UpdatePage and OnActivate return early.
        /// </summary>
        public sealed override object PageControl => CurvePipingSection ?? (CurvePipingSection = NewPanel());
        public override ObjectType SupportedTypes => ObjectType.Curve;

        private RdkPropertiesPanel CurvePipingSection
        {
            get { return m_page; }
            set { m_page = value; }
        }

    protected override RdkPropertiesPanel NewPanel()
      {
        return new CurvePipingSection(this);
      }

    public CurvePipingPropertiesPage()
      : base(RdkPageType.MeshModifierPage)
    {
      // The timer's elapse is the only path by which an UpdateDisplay request reaches the panel.
      m_timer.Elapsed += OnTimer;
    }

        uint[] m_selected_serial_numbers = new uint[0];
        readonly System.Reflection.Assembly m_assembly = typeof(CurvePipingPropertiesPage).Assembly;

        private Rhino.RhinoDoc m_doc;
        private bool m_active;

        private void OnUpdateDisplay()
          {
              // m_doc is null when ShouldDisplay rejected the page. The panel may also have been
              // disposed between the timer firing and this queued call running.
              if (m_doc != null && m_page is not null && !m_page.IsDisposed)
              {
                  m_page.DisplayData(m_doc);
              }
          }

          public override void UpdateDisplay()
          {
              base.UpdateDisplay();
              // Stopping and then starting restarts the interval, so a burst of UpdateDisplay
              // calls gives a single refresh after the last one.
              m_timer.Stop();
              m_timer.Start();
          }

          private void OnTimer(object sender, EventArgs e)
          {
              // Stopping first makes each elapse give exactly one refresh. AsyncInvoke queues the
              // refresh on the UI thread instead of running it inside the timer callback.
              m_timer.Stop();
              Application.Instance.AsyncInvoke(() => { OnUpdateDisplay(); });
          }


           public override bool ShouldDisplay(ObjectPropertiesPageEventArgs e)
            {
                // The document is kept only when both checks pass. Otherwise m_doc becomes null,
                // which both hides the page and makes OnUpdateDisplay skip its work.
                m_doc = RDK_EtoUI.RdkEtoUiEnableCommand.Instance.Use
                         && base.ShouldDisplay(e)
                         ? e.Document
                         : null;
                return m_doc is not null;
            }

            public override void UpdatePage(ObjectPropertiesPageEventArgs e)
            {
                if (!RDK_EtoUI.RdkEtoUiEnableCommand.Instance.Use)
                {
                    return;
                }

                if (m_page is null)
                {
                    return;
                }

                m_doc = e.Document;
                if (m_doc == null)
                {
                    return;
                }

                // The flag is set before SetCppHooks and set back to false if that throws, so a
                // failed install is tried again on the next call.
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

            public override bool OnActivate(bool active)
            {
                if (!RDK_EtoUI.RdkEtoUiEnableCommand.Instance.Use)
                {
                    return false;
                }

                if (m_page is null)
                {
                    return false;
                }


                // Returning false above means the activation was ignored and m_active was left
                // unchanged.
                m_active = active;

                if (m_active)
                {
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

                        // The panel is refreshed here only when this activation installs the
                        // hooks. If they were already on, no refresh happens.
                        m_page.DisplayData(m_doc);
                    }
                }
                else
                {
                    // If removing the hooks throws, the flag goes back to true because the hooks
                    // are still in place.
                    if (DisplacementUI.rdk_displacement_page_hook)
                    {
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

          public override Rhino.Commands.Result RunScript(ObjectPropertiesPageEventArgs e)
            {
             // The command runs in scripted mode against the document identified by its runtime
             // serial number.
             return LookUpAndRunCommand("ApplyCurvePiping", e.DocRuntimeSerialNumber, RunMode.Scripted);
            }
        }
}
#pragma warning restore 1591
