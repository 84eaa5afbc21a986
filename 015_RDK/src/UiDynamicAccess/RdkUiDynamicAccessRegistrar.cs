/*
 * Passes the native pointers of UI access objects and content UI agents to native registration,
 * and manages plug-in supplied sections inside an Eto section holder. A CustomSectionAwareUI joins
 * the shared UIDynamicAccess.m_aware_uis list when constructed and leaves it on Dispose. When a
 * render plug-in is loaded, it drops every holder section whose type GUID is not on a fixed
 * keep-list. It then asks the virtual AddCustomSectionsForPlugIn for new sections and sets them up
 * natively. The Sun and render settings subclasses choose which plug-in method supplies the
 * sections.
 */
using Rhino.UI.Controls;
using RDK.UiDynamicAccess;
using Rhino.Render.Controls.Definitions;
using Rhino.PlugIns;
using Rhino.Render;
using System;
using System.Collections.Generic;
using RDK.RenderContent;
using Rhino.Render.Controls.Definitions;

namespace RDK.UiDynamicAccess
{
    using Utilities = Rhino.Render.Utilities;
    class RdkUiDynamicAccessRegistrar
    {
        public static void RdkUiDynamicAccessRegister(UiDynamicAccessBase ui)
        {
            // Only the native pointer crosses over; no managed reference is kept here.
            UnsafeNativeMethods.RegisterDynamicUiAccess(ui.CppPointer);
        }

        public static void RdkContentUIAgentRegister(ContentUIAgent.ContentUIAgentBase agent)
        {
            UnsafeNativeMethods.RegisterContentUIAgent(agent.CppPointer);
        }
    }

    #region Custom Section Aware UI
    class CustomSectionAwareUI : IDisposable
    {
        /// <summary>
        /// Sections this object created. RemoveCustomSections leaves them in this list so that
        /// AddCustomSections can put them back.
        /// </summary>
        public List<ICollapsibleSection> CustomSections = new List<ICollapsibleSection>();
        protected EtoCollapsibleSectionHolder m_holder;
        protected IntPtr m_con_ptr;
        /// <summary>
        /// Read by SunCustomSectionAwareUI to apply Rhino styling only in the General modality.
        /// </summary>
        protected RhRdkUiModalities m_modality;
        InternalRdkViewModel m_vm;
        public CustomSectionAwareUI(EtoCollapsibleSectionHolder holder, IntPtr con, RhRdkUiModalities modality, InternalRdkViewModel vm)
        {
            m_modality = modality;
            m_holder = holder;
            m_con_ptr = con;
            m_vm = vm;
            // Only Dispose removes this object from the shared list again.
            UiDynamicAccess.UIDynamicAccess.m_aware_uis.Add(this);

            var id = Rhino.Render.Utilities.DefaultRenderPlugInId;
            // The pattern test fails both when no plug-in with the default id is loaded and when
            // that plug-in is not a RenderPlugIn. In either case no sections are created until
            // OnPlugInLoaded is called.
            if (PlugIn.GetLoadedPlugIn(id) is RenderPlugIn plugIn)
                OnPlugInLoaded(plugIn);
        }

        public void OnPlugInLoaded(RenderPlugIn plugIn)
        {
            // Old sections are removed first. If a subclass's AddCustomSectionsForPlugIn throws
            // afterwards, the holder is left with only the keep-list sections.
            RemoveAnyOldUISections();
            var sections = new List<ICollapsibleSection>();
            AddCustomSectionsForPlugIn(plugIn, sections);
            CreateCustomSections(sections);
        }

        public void AddCustomSections()
        {
            // Re-adds stored sections that are missing from the holder, comparing with Equals, so
            // a second call adds nothing. Each re-added EtoCollapsibleSection2 is also made
            // visible.
            foreach (ICollapsibleSection sec in CustomSections)
            {
                bool bListed = false;
                foreach (ICollapsibleSection sec2 in m_holder.Sections)
                {
                    if (sec2.Equals(sec))
                    {
                        bListed = true;
                        break;
                    }
                }

                if (!bListed)
                {
                    m_holder.Add(sec);
                    if (sec is EtoCollapsibleSection2 sec2)
                    {
                        sec2.HolderVisible(true);
                    }
                }
            }
        }
        public void HolderVisible(bool visible)
        {
            // Only EtoCollapsibleSection2 instances are affected; other section types are skipped.
            foreach (ICollapsibleSection sec in CustomSections)
            {
                if (sec is EtoCollapsibleSection2 x)
                    x.HolderVisible(visible);
            }
        }
        public void RemoveCustomSections()
        {
            foreach (ICollapsibleSection sec in CustomSections)
            {
                m_holder.Remove(sec);
            }
        }

        /// <summary>
        /// The base version adds no sections of its own. Subclasses fill the list first and then
        /// call this to mark each section that has a native pointer as renderer dependent. Sections
        /// with a zero pointer are left alone.
        /// </summary>
        public virtual void AddCustomSectionsForPlugIn(RenderPlugIn plugIn, List<ICollapsibleSection> sections)
        {
            foreach (ICollapsibleSection sec in sections)
            {
                if (sec.CppPointer != IntPtr.Zero)
                    UnsafeNativeMethods.RdkSectionSetCurrentRendererDependent(sec.CppPointer);
            }
        }

        void RemoveAnyOldUISections()
        {
            var uuelist = new List<Guid>();
            uuelist.Add(RdkUUIDs.uuidSunSettingsSection_DateAndTime_Eto);
            uuelist.Add(RdkUUIDs.uuidSunSettingsSection_Location_Eto);
            uuelist.Add(RdkUUIDs.uuidSunSettingsSection_Options_Eto);
            uuelist.Add(RdkUUIDs.uuidSunSettingsSection_Position_Eto);
            uuelist.Add(RdkUUIDs.uuidRenderSettingsSection_Background_Eto);
            uuelist.Add(RdkUUIDs.uuidRenderSettingsSection_ColorAdjustment_Eto);
            uuelist.Add(RdkUUIDs.uuidRenderSettingsSection_CurrentRenderer_Eto);
            uuelist.Add(RdkUUIDs.uuidRenderSettingsSection_Lighting_Eto);
            uuelist.Add(RdkUUIDs.uuidRenderSettingsSection_Resolution_Eto);
            uuelist.Add(RdkUUIDs.uuidRenderSettingsSection_View_Eto);
            uuelist.Add(RdkUUIDs.uuidRenderSettingsSection_Wireframe_Eto);
            uuelist.Add(RdkUUIDs.uuidRenderSettingsSection_RenderChannels_Eto);
            uuelist.Add(RdkUUIDs.uuidRenderSettingsSection_RenderPresets_Eto);
            uuelist.Add(RdkUUIDs.uuidRenderSettingsSection_Studio_Eto);
            uuelist.Add(RdkUUIDs.uuidRenderSettingsSection_Exterior_Eto);
            uuelist.Add(RdkUUIDs.uuidRenderSettingsSection_Interior_Eto);
            uuelist.Add(RdkUUIDs.uuidRenderSettingsSection_GroundPlaneSection_Eto);
            var realList = new List<ICollapsibleSection>();
            // With no holder, nothing is removed, not even from CustomSections.
            if (m_holder != null)
            {
                foreach (ICollapsibleSection sec in m_holder.Sections)
                {
                    // A section is kept when its runtime type's GUID is in the list above. All
                    // others are collected and removed in the second loop, outside the enumeration
                    // of m_holder.Sections.
                    if (uuelist.Contains(sec.GetType().GUID))
                    { }
                    else
                    {
                        realList.Add(sec);
                    }
                }
                foreach (ICollapsibleSection sec in realList)
                {
                    m_holder.Remove(sec);
                    // List.Remove does nothing for sections this object did not create, so those
                    // sections are only taken out of the holder.
                    CustomSections.Remove(sec);
                }
            }
        }

        void CreateCustomSections(List<ICollapsibleSection> sections)
        {
            if (m_holder is null)
                return;

            if (sections.Count == 0)
                return;

            foreach (var sec in sections)
            {
                if (sec is EtoCollapsibleSection esec)
                    esec.CurrentRendererDependent(true);

                // A section without a native pointer skips native setup but is still added to the
                // holder and recorded.
                if (sec.CppPointer != IntPtr.Zero)
                    UnsafeNativeMethods.RdkSetupSectionAndController(sec.CppPointer, m_con_ptr);

                bool bReturn = true;
                if (bReturn)
                {
                    m_holder.Add(sec);
                    if (sec is EtoCollapsibleSection2 esec2)
                    {
                        esec2.HolderVisible(true);
                    }
                }
                // Recorded so the add, remove and visibility helpers can find the section later.
                CustomSections.Add(sec);
            }
        }

        #region standard c# pattern to implement IDisposable
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        void Dispose(bool bDisposing)
        {
            // Only leaves the shared list and ignores the flag. A second call changes nothing,
            // because List.Remove of an absent item returns false.
            UiDynamicAccess.UIDynamicAccess.m_aware_uis.Remove(this);
        }
        #endregion
    }

    class SunCustomSectionAwareUI : CustomSectionAwareUI
    {
        public SunCustomSectionAwareUI(EtoCollapsibleSectionHolder holder, IntPtr con, RhRdkUiModalities modality, InternalRdkViewModel vm)
            : base(holder, con, modality, vm)
        { }

        public override void AddCustomSectionsForPlugIn(RenderPlugIn plugIn, List<ICollapsibleSection> sections)
        {
            // The plug-in appends its sun sections to the list before styling and native marking
            // run.
            plugIn.SunCustomSections(sections);

            // Styling is applied only on Windows, in the General modality, and when the style
            // service is available.
            if (Rhino.Runtime.HostUtils.RunningOnWindows && m_modality == RhRdkUiModalities.General)
            {
                var pService = Rhino.Runtime.HostUtils.GetPlatformService<Rhino.UI.IEtoStylePageService>();
                if (pService != null)
                {
                    foreach (ICollapsibleSection sec in sections)
                    {
                        pService.ApplyRhinoStyle(sec);
                    }
                }
            }
            // Called last so the base marks the plug-in's sections as renderer dependent.
            base.AddCustomSectionsForPlugIn(plugIn, sections);
        }
    }



    class RenderSettingsCustomSectionAwareUI : CustomSectionAwareUI
    {
        public RenderSettingsCustomSectionAwareUI(EtoCollapsibleSectionHolder holder, IntPtr con, RhRdkUiModalities modality, InternalRdkViewModel vm)
            : base(holder, con, modality, vm)
        { }

        public override void AddCustomSectionsForPlugIn(RenderPlugIn plugIn, List<ICollapsibleSection> sections)
        {
            // Any exception from the plug-in or the base is swallowed. Sections the plug-in
            // appended before throwing stay in the list and still reach CreateCustomSections, just
            // without the native renderer-dependent mark.
            try
            {
                plugIn.RenderSettingsCustomSections(sections);
                base.AddCustomSectionsForPlugIn(plugIn, sections);
            }
            catch
            {
            }
        }
    }
    #endregion
}
