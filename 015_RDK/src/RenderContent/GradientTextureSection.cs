/*
 * Abstract section base whose hiding ViewModel property returns the inherited view model as
 * RdkGradientTextureViewModel, or null when the inherited one is another type.
 */
using Eto.Drawing;
using Eto.Forms;

using Rhino.UI.Controls;
using Rhino;

namespace RDK.RenderContent
{
    // Section has RdkGradientTextureViewModel
    internal abstract class GradientTextureSection : Section
    {
        protected GradientTextureSection()
        { }

        new internal RdkGradientTextureViewModel ViewModel => base.ViewModel as RdkGradientTextureViewModel;
    }
}
