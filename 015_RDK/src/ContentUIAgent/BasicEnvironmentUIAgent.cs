/*
 * Builds the editor UI for one environment content type. It wraps the native expandable UI and
 * creates four sections that share one view model. The model is filled from the UI's native data
 * sources, every section is attached, and then each is activated. ContentTypeId reports which
 * content type this agent serves.
 */
using Rhino.Render;
using Rhino.UI.Controls;
using System;

namespace RDK.ContentUIAgent
{

    #region Basic Environment
    class BasicEnvironmentUIAgent : ContentUIAgentBase
    {
        public override void AddUISections(IntPtr pUI)
        {
            ExpandableContentUI ui = new(pUI);

            RenderContent.RdkBasicEnvironmentSettingsSection settingSection = new();                    // Main environment settings section.
            RenderContent.RdkBasicEnvironmentTextureSection textureSection = new();
            RenderContent.RdkBasicEnvironmentRotationSection rotationSection = new();
            RenderContent.RdkBasicEnvironmentIntensitySection intensitySection = new();

            RenderContent.RdkBasicEnvironmentViewModel vm = new();                    // Create a view model if necessary.
            // This runs before any AddSection call, so every section is attached to a model that
            // already carries the UI's data sources.
            UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(ui.CppPointer, vm.CppPointer);

            ui.AddSection(settingSection, vm);
            ui.AddSection(textureSection, vm);
            ui.AddSection(rotationSection, vm);
            ui.AddSection(intensitySection, vm);

            // Activation starts only after all four sections are attached, and follows the same
            // order in which they were added.
            settingSection.OnViewModelActivated(this, new EventArgs());
            textureSection.OnViewModelActivated(this, new EventArgs());
            rotationSection.OnViewModelActivated(this, new EventArgs());
            intensitySection.OnViewModelActivated(this, new EventArgs());
        }

        public override Guid ContentTypeId()
        {
            return ContentUuids.BasicEnvironmentType;
        }

    }
    #endregion
}
