/*
 * Sets up three sections for a material editor. All of them are bound to one view model that is
 * first filled from the native UI's data sources. The agent reports BasicMaterialType as the
 * content type it serves.
 */
using Rhino.Render;
using Rhino.UI.Controls;
using System;

namespace RDK.ContentUIAgent
{

    #region Custom Material
    class CustomMaterialUIAgent : ContentUIAgentBase
    {
        public override void AddUISections(IntPtr pUI)
        {
            ExpandableContentUI ui = new(pUI);

            // Main material settings section.
            RenderContent.RdkCustomMaterialSettingsSection sec = new();

            // Custom texture section.
            RenderContent.RdkCustomMaterialTextureSection textureSection = new(ContentUuids.BasicMaterialType);

            // Advanced material section.
            RenderContent.RdkCustomMaterialAdvancedSection advancedSection = new();

            RenderContent.RdkCustomMaterialViewModel vm = new();
            // The copy must come before the AddSection calls so that each section receives a
            // populated model.
            UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(ui.CppPointer, vm.CppPointer);

            ui.AddSection(sec, vm);
            ui.AddSection(textureSection, vm);
            ui.AddSection(advancedSection, vm);

            // Sections are activated only once all three are attached, in the order they were
            // added.
            sec.OnViewModelActivated(this, new EventArgs());
            textureSection.OnViewModelActivated(this, new EventArgs());
            advancedSection.OnViewModelActivated(this, new EventArgs());
        }

        /// <summary>
        /// Returns the same id that was passed to the texture section's constructor above.
        /// </summary>
        public override Guid ContentTypeId()
        {
            return ContentUuids.BasicMaterialType;
        }

    }
    #endregion
}
