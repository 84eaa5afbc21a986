/*
 * Gives the glass material editor a single section. The section is bound to a view model filled
 * from the native UI's data sources, and is then activated.
 */
using Rhino.Render;
using Rhino.UI.Controls;
using System;

namespace RDK.ContentUIAgent
{

    #region Glass Material
    class GlassMaterialUIAgent : ContentUIAgentBase
    {
        public override void AddUISections(IntPtr pUI)
        {
            ExpandableContentUI ui = new(pUI);

            RenderContent.RdkGlassMaterialSection sec = new();                 //Main material settings section.
            RenderContent.RdkGlassMaterialViewModel vm = new();

            // Done before AddSection so the section binds to an already populated model.
            UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(ui.CppPointer, vm.CppPointer);

            ui.AddSection(sec, vm);

            sec.OnViewModelActivated(this, new EventArgs());
        }

        public override Guid ContentTypeId()
        {
            return ContentUuids.GlassMaterialType;
        }

    }
    #endregion
}
