/*
 * Abstract section base whose ViewModel casts the inherited view model to
 * RdkPictureMaterialViewModel, null on mismatch.
 */
using Eto.Drawing;
using Eto.Forms;

using Rhino.UI.Controls;

namespace RDK.RenderContent
{
    internal abstract class PictureMaterialSection : Section
    {
        protected PictureMaterialSection()
        { }

        new internal RdkPictureMaterialViewModel ViewModel => base.ViewModel as RdkPictureMaterialViewModel;
    }
}
