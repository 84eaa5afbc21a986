/*
 * Builds a three-section editor (appearance, style, sampler) over one shared view model. The model
 * first takes the native UI's data sources. Each section is activated only after all three are
 * attached.
 */
using Rhino.Render;
using Rhino.UI.Controls;
using System;

namespace RDK.ContentUIAgent
{

    #region Dot Texture
    class DotTextureUIAgent : ContentUIAgentBase
    {
        public override void AddUISections(IntPtr pUI)
        {
            ExpandableContentUI ui = new(pUI);

            RenderContent.RdkDotAppearanceSection dotSection = new();               // Main texture settings section.
            RenderContent.RdkDotStyleSection styleSection = new();
            RenderContent.RdkSamplerSection samplerSection = new();

            RenderContent.RdkDotTextureViewModel vm = new();                        // Create a view model if necessary.
            // Fills the model with native data sources before any section attaches to it.
            UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(ui.CppPointer, vm.CppPointer);

            ui.AddSection(dotSection, vm);
            ui.AddSection(styleSection, vm);
            ui.AddSection(samplerSection, vm);

            dotSection.OnViewModelActivated(this, new EventArgs());
            styleSection.OnViewModelActivated(this, new EventArgs());
            samplerSection.OnViewModelActivated(this, new EventArgs());
        }

        public override Guid ContentTypeId()
        {
            // Reports AdvancedDotTextureType as the content type this agent serves.
            return ContentUuids.AdvancedDotTextureType;
        }

    }
    #endregion
}
