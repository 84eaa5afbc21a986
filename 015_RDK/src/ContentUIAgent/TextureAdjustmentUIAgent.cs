/*
 * Builds a texture-adjustment section and its view model on the wrapped native UI, copies the UI's
 * data sources into the model, adds both, then activates the view.
 */
using System;
using System.Runtime.InteropServices;

namespace RDK.ContentUIAgent
{
	internal class TextureAdjustmentUIAgent : ContentUIAgentBase
	{
		public override void AddUISections(IntPtr pUI)
		{
			var ui = new Rhino.UI.Controls.ExpandableContentUI(pUI);
			var textureAdjustmentView = new RDK.RenderContent.RdkTextureAdjustmentSection();
			var textureAdjustmentViewModel = new RDK.RenderContent.RdkTextureAdjustmentViewModel();
			// The model receives the data sources before the section is added to the UI.
			ui.CopyDataSourcesTo(textureAdjustmentViewModel);
			ui.AddSection(textureAdjustmentView, textureAdjustmentViewModel);
			textureAdjustmentView.OnViewModelActivated(this, new EventArgs());
		}

		public override Guid ContentTypeId()
		{
			// Ties this agent to the texture-adjustment content type.
			return RDK.UiDynamicAccess.ContentAgentUuids.uuidTextureAdjustmentTextureType;
		}
	}
}
