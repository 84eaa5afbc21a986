/*
 * Holds two agents, one for each checker texture kind. Each one wraps the native UI and fills a
 * fresh view model from its data sources. It then attaches a single section to that model and
 * activates it. Each agent reports its own content type id.
 */
using Rhino.Render;
using Rhino.UI.Controls;
using System;

namespace RDK.ContentUIAgent
{

    #region 2D Checker Texture
    class TwoDCheckerTextureUIAgent : ContentUIAgentBase
    {
        public override void AddUISections(IntPtr pUI)
        {
            ExpandableContentUI ui = new(pUI);
            RenderContent.Rdk2DCheckerTextureSection section = new();                // Main texture settings section.
            RenderContent.Rdk2DCheckerTextureViewModel vm = new();
            // Copying before AddSection lets the section bind to a model that already holds the
            // data sources.
            UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(ui.CppPointer, vm.CppPointer);
            ui.AddSection((ICollapsibleSection)section, (IRdkViewModel)vm);
            // Activation comes last, after the section is attached.
            section.OnViewModelActivated(this, new EventArgs());
        }

        public override Guid ContentTypeId()
        {
            return ContentUuids.Texture2DCheckerTextureType;
        }

    }
    #endregion

    #region 3D Checker Texture
    class ThreedCheckerTextureUIAgent : ContentUIAgentBase
    {
        public override void AddUISections(IntPtr pUI)
        {
            ExpandableContentUI ui = new(pUI);
            RenderContent.Rdk3DCheckerTextureSection section = new();                 //Main texture settings section.
            RenderContent.Rdk3DCheckerTextureViewModel vm = new();                    // Create a view model if necessary.
            // Same order as the 2D agent: data sources first, then attach, then activate.
            UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(ui.CppPointer, vm.CppPointer);
            ui.AddSection((ICollapsibleSection)section, (IRdkViewModel)vm);
            section.OnViewModelActivated(this, new EventArgs());

        }

        public override Guid ContentTypeId()
        {
            // This agent differs from the 2D one only in the section, view model and id it uses.
            return ContentUuids.Texture3DCheckerTextureType;
        }

    }
    #endregion
}
