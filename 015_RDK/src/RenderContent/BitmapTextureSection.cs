/*
 * Abstract section base exposing the inherited view model as RdkBitmapTextureViewModel, or null
 * when it is another type.
 */
using Eto.Drawing;
using Eto.Forms;

using Rhino.UI.Controls;

namespace RDK.RenderContent
{
    internal abstract class BitmapTextureSection : Section
    {
        protected BitmapTextureSection()
        { }

        new internal RdkBitmapTextureViewModel ViewModel => base.ViewModel as RdkBitmapTextureViewModel;
    }
}
