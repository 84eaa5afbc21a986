/*
 * Abstract section base whose hiding ViewModel property returns the inherited view model as
 * RdkNoiseTextureViewModel, or null otherwise.
 */
using Eto.Drawing;
using Eto.Forms;

using Rhino.UI.Controls;

namespace RDK.RenderContent
{
    // Section has RdkNoiseTextureViewModel
    internal abstract class NoiseTextureSection : Section
    {
        protected NoiseTextureSection()
        { }

        new internal RdkNoiseTextureViewModel ViewModel => base.ViewModel as RdkNoiseTextureViewModel;
    }
}
