using Rhino.Render;
using Rhino.UI.Controls;
using System;

namespace RDK.ContentUIAgent
{

    #region Blend Texture
    /// <summary>
    /// Builds the editor for the blend texture from a single section and its view model.
    /// </summary>
    class BlendTextureUIAgent : ContentUIAgentBase
    {
        /// <summary>
        /// AddUISections for Blend texture
        /// </summary>
        /// <param name="pUI"></param>
        public override void AddUISections(IntPtr pUI)
        {
            ExpandableContentUI ui = new(pUI);

            RenderContent.RdkBlendTextureSection section = new();                 //Main texture settings section.

            RenderContent.RdkBlendTextureViewModel vm = new();                    // Create a view model if necessary.
            // Data sources must be copied into the view model before the section that reads it is
            // added.
            UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(ui.CppPointer, vm.CppPointer);

            ui.AddSection((ICollapsibleSection)section, (IRdkViewModel)vm);

            // Activated last, once the section is attached to the UI.
            section.OnViewModelActivated(this, new EventArgs());
        }

        /// <summary>
        /// Return Id of Blend texture
        /// </summary>
        /// <returns></returns>
        public override Guid ContentTypeId()
        {
            return ContentUuids.BlendTextureType;
        }

    }
    #endregion
}
