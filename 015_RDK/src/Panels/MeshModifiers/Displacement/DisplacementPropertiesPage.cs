/*
 * Supplies the Displacement page of the object properties panel, including for selected
 * sub-objects. The panel is a DisplacementSection created on first access to PageControl. Each
 * UpdatePage copies the ids of the current objects into the section's m_list, which its progress
 * timer and material checks read. Refreshes requested through UpdateDisplay are debounced by the
 * inherited timer and then run on the UI thread. Activation toggles the static DisplacementUI hook
 * flag shared with the Curve Piping page and starts or stops the section's timer through
 * PageOpening.
 */
#pragma warning disable 1591


using System;
using System.Collections.Generic;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Render;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;
using Eto.Drawing;
using Eto.Forms;
using Command = Rhino.Commands.Command;
using System.Reflection;
using Rhino.Geometry;
using Rhino.Resources;

namespace RDK.Panels.MeshModifiers.Displacement
{
    ///<summary>Controls the content of the Displacement properties panel.</summary>
    public class DisplacementPropertiesPage : MeshableObjectRdkPropertiesPage
    {
        public override string EnglishPageTitle => "Displacement";
        public override string LocalPageTitle => Localization.LocalizeString("Displacement", m_assembly, 1340);
        public override int Index => base.Index;
        public override string PageIconEmbeddedResourceString => Rhino.Resources.Assets.Rhino.RuntimeResourceId(ResourceIds.Svg_ApplyDisplacementSvgSvg_ApplyDisplacementSvg);

        public override System.Drawing.Icon PageIcon(System.Drawing.Size sizeInPixels) => Rhino.Resources.Assets.Rhino.SystemDrawing.Icons.TryGet(PageIconEmbeddedResourceString, sizeInPixels);
        public override PropertyPageType PageType => PropertyPageType.Object;
        /// <summary>
        /// The panel is created once and cached. Until then, DisplacementSection is null and
        /// UpdatePage and OnActivate return early.
        /// </summary>
        public sealed override object PageControl => DisplacementSection ?? (DisplacementSection = NewPanel());
        public override bool SupportsSubObjects => true;

        private RdkPropertiesPanel m_page;
        private bool m_active;
        private RhinoObject[] m_objects;
        private RdkPropertiesPanel DisplacementSection
        {
            get { return m_page; }
            set { m_page = value; }
        }

        protected override RdkPropertiesPanel NewPanel()
        {
            return new DisplacementSection(this);
        }
        uint[] m_selected_serial_numbers = new uint[0];
        readonly System.Reflection.Assembly m_assembly = typeof(DisplacementPropertiesPage).Assembly;

        public DisplacementPropertiesPage()
        {
            m_timer.Elapsed += OnTimer;
        }

        private void OnUpdateDisplay()
        {
            if (m_doc != null && m_page is not null && !m_page.IsDisposed)
            {
                m_page.DisplayData(m_doc);
            }
        }

        public override void UpdateDisplay()
        {
            base.UpdateDisplay();
            // Restarting the timer merges repeated requests into one refresh after the last one.
            m_timer.Stop();
            m_timer.Start();
        }

        private void OnTimer(object sender, EventArgs e)
        {
            m_timer.Stop();
            // The refresh is queued on the UI thread. OnUpdateDisplay checks again that the panel
            // has not been disposed in the meantime.
            Application.Instance.AsyncInvoke(() => { OnUpdateDisplay(); });
        }

        public override void UpdatePage(ObjectPropertiesPageEventArgs e)
        {
            if (!RDK_EtoUI.RdkEtoUiEnableCommand.Instance.Use)
            {
                return;
            }

            if (DisplacementSection is null)
            {
                return;
            }


            m_doc = e.Document;
            if (m_doc == null)
            {
                return;
            }

            // The flag is set before SetCppHooks and cleared if that throws, so the install is
            // retried on the next update.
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

            // The list is rebuilt on every update, so ids from an earlier selection are dropped.
            // For example, two selected objects give two guids. Outside macOS, the section's
            // progress query is limited to those objects.
            var objs = e.GetObjects(ObjectType.AnyObject);
            m_objects = objs;
            List<Guid> guids = new List<Guid>();
            foreach (var obj in objs)
            {
                guids.Add(obj.Id);
            }
            // NewPanel always builds a DisplacementSection, so this cast succeeds for any panel
            // created through PageControl.
            DisplacementSection dsp = m_page as DisplacementSection;
            dsp.m_list = guids;
            m_page.DisplayData(m_doc);
        }

        public override bool OnActivate(bool active)
        {
            if (!RDK_EtoUI.RdkEtoUiEnableCommand.Instance.Use)
            {
                return false;
            }

            if (DisplacementSection is null)
            {
                return false;
            }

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
                }

                // Unlike the hook install, this refresh happens on every activation.
                m_page.DisplayData(m_doc);
            }
            else
            {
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

            // Opening hooks the basic section's view model and starts the section's progress
            // timer. Closing unhooks it and stops the timer.
            m_page.PageOpening(m_active);

            return true;
        }

        public override Rhino.Commands.Result RunScript(ObjectPropertiesPageEventArgs e)
        {
            // The command runs in scripted mode for the document identified by its runtime serial
            // number.
            return LookUpAndRunCommand("ApplyDisplacement", e.DocRuntimeSerialNumber, RunMode.Scripted);
        }
        protected override void Dispose(bool bDisposing)
        {
            // CleanUp disposes the section's holder. Setting m_page to null makes later UpdatePage
            // and OnActivate calls return early, and the next read of PageControl builds a fresh
            // panel.
            if (bDisposing && (m_page is not null))
            {
                m_page.CleanUp();
                m_page = null;
                this.Dispose();
            }
        }
    }
}
