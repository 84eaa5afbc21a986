/*
 * Builds the mask texture editor from one section. A fresh view model copies the native UI's data
 * sources, and then the section is attached and activated.
 */
using Rhino.Render;
using Rhino.UI.Controls;
using System;


namespace RDK.ContentUIAgent
{

    #region Mask Texture
    class MaskTextureUIAgent : ContentUIAgentBase
    {
        public override void AddUISections(IntPtr pUI)
        {
            ExpandableContentUI ui = new(pUI);

            RenderContent.RdkMaskTextureSection sec = new();                 //Main texture settings section.
            RenderContent.RdkMaskTextureViewModel vm = new();

            // The copy precedes AddSection so the section gets a populated model.
            UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(ui.CppPointer, vm.CppPointer);

            ui.AddSection(sec, vm);

            sec.OnViewModelActivated(this, new EventArgs());
        }

        public override Guid ContentTypeId()
        {
            return ContentUuids.MaskTextureType;
        }

    }
    #endregion
}
