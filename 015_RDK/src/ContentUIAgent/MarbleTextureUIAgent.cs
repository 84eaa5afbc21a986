/*
 * Supplies the marble texture editor with one section. Its view model is loaded from the native
 * UI's data sources, then the section is attached and activated.
 */
using Rhino.Render;
using Rhino.UI.Controls;
using System;

namespace RDK.ContentUIAgent
{

    #region Marble Texture
    class MarbleTextureUIAgent : ContentUIAgentBase
    {
        public override void AddUISections(IntPtr pUI)
        {
            ExpandableContentUI ui = new(pUI);

            RenderContent.RdkMarbleTextureSection sec = new();                 //Main texture settings section.
            RenderContent.RdkMarbleTextureViewModel vm = new();

            // Runs before AddSection so the section binds to a filled model.
            UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(ui.CppPointer, vm.CppPointer);

            ui.AddSection(sec, vm);

            sec.OnViewModelActivated(this, new EventArgs());
        }

        public override Guid ContentTypeId()
        {
            return ContentUuids.MarbleTextureType;
        }

    }
    #endregion
}
