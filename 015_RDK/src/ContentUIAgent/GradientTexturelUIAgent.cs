/*
 * Creates a settings section and a custom curve section over one shared view model. It fills the
 * model from the native UI's data sources, attaches both sections, and then activates them in the
 * same order.
 */
using Rhino.Render;
using Rhino.UI.Controls;
using System;

namespace RDK.ContentUIAgent
{

    #region Gradient Texture
    class GradientTexturelUIAgent : ContentUIAgentBase
    {
        public override void AddUISections(IntPtr pUI)
        {
            ExpandableContentUI ui = new(pUI);

            RenderContent.RdkGradientTextureSettingSection sec = new();
            RenderContent.RdkGradientTextureCustomCurveSection curveSection = new();
            RenderContent.RdkGradientTextureViewModel vm = new();

            // This must run before either section is attached to the model.
            UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(ui.CppPointer, vm.CppPointer);

            ui.AddSection(sec, vm);
            ui.AddSection(curveSection, vm);

            sec.OnViewModelActivated(this, new EventArgs());
            curveSection.OnViewModelActivated(this, new EventArgs());
        }

        /// <summary>
        /// Reports GradientTextureType for this agent.
        /// </summary>
        public override Guid ContentTypeId()
        {
            return ContentUuids.GradientTextureType;
        }

    }
    #endregion
}
