/*
 * Abstract section base whose ViewModel casts the inherited view model to
 * RdkBlendTextureViewModel, giving null for other types.
 */
using Eto.Drawing;
using Eto.Forms;

using Rhino.UI.Controls;
using Rhino;

namespace RDK.RenderContent
{
    internal abstract class BlendTextureSection : Section
    {
        protected BlendTextureSection()
        { }

        new internal RdkBlendTextureViewModel ViewModel => base.ViewModel as RdkBlendTextureViewModel;
    }
}
