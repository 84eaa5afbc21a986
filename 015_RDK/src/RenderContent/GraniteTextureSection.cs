/*
 * Abstract section base whose ViewModel casts the inherited view model to
 * RdkGraniteTextureViewModel, null on mismatch.
 */
using Eto.Drawing;
using Eto.Forms;

using Rhino.UI.Controls;

namespace RDK.RenderContent
{
    internal abstract class GraniteTextureSection : Section
    {
        protected GraniteTextureSection()
        { }

        new internal RdkGraniteTextureViewModel ViewModel => base.ViewModel as RdkGraniteTextureViewModel;
    }
}
