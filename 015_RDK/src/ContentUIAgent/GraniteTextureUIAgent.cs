/*
 * Supplies the granite texture editor with one section. The section's view model is loaded from
 * the native UI's data sources before the section is attached and activated.
 */
using Rhino.Render;
using Rhino.UI.Controls;
using System;

namespace RDK.ContentUIAgent
{

    #region Granite Texture
    class GraniteTextureUIAgent : ContentUIAgentBase
    {
        /// <summary>
        /// The native UI pointer is wrapped here, and its CppPointer is what feeds the copy below.
        /// </summary>
        public override void AddUISections(IntPtr pUI)
        {
            ExpandableContentUI ui = new(pUI);

            RenderContent.RdkGraniteTextureSection sec = new();                 //Main texture settings section.
            RenderContent.RdkGraniteTextureViewModel vm = new();

            // Placed before AddSection so the section sees a populated model.
            UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(ui.CppPointer, vm.CppPointer);

            ui.AddSection(sec, vm);

            sec.OnViewModelActivated(this, new EventArgs());
        }

        public override Guid ContentTypeId()
        {
            return ContentUuids.GraniteTextureType;
        }

    }
    #endregion
}
