/*
 * Abstract section base exposing the inherited view model as RdkTextureAdjustmentViewModel, null
 * for another type.
 */
using Rhino.UI.Controls;

namespace RDK.RenderContent
{
    internal abstract class TextureAdjustmentSection : Section
    {
        protected TextureAdjustmentSection()
        { }

        new internal RdkTextureAdjustmentViewModel ViewModel => base.ViewModel as RdkTextureAdjustmentViewModel;
    }
}
