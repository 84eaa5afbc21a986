/*
 * Abstract section base exposing the inherited view model as RdkHDRTextureViewModel, null for
 * another type.
 */
using Eto.Drawing;
using Eto.Forms;

using Rhino.UI.Controls;

namespace RDK.RenderContent
{
    internal abstract class HDRTextureSection : Section
    {
        protected HDRTextureSection()
        { }

        new internal RdkHDRTextureViewModel ViewModel => base.ViewModel as RdkHDRTextureViewModel;
    }
}
