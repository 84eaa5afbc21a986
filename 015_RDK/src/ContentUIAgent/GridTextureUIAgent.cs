/*
 * Supplies one section for the grid texture editor. A fresh view model takes the native UI's data
 * sources, then the section is attached to it and activated.
 */
using Rhino.Render;
using Rhino.UI.Controls;
using System;

namespace RDK.ContentUIAgent
{

    #region Grid Texture
    class GridTextureUIAgent : ContentUIAgentBase
    {
        public override void AddUISections(IntPtr pUI)
        {
            ExpandableContentUI ui = new(pUI);

            RenderContent.RdkGridTextureSection sec = new();                 //Main texture settings section.
            RenderContent.RdkGridTextureViewModel vm = new();

            // The model must hold the data sources before the section is added.
            UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(ui.CppPointer, vm.CppPointer);

            ui.AddSection(sec, vm);

            sec.OnViewModelActivated(this, new EventArgs());
        }

        public override Guid ContentTypeId()
        {
            return ContentUuids.GridTextureType;
        }

    }
    #endregion
}
