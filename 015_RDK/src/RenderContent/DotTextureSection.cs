/*
 * Abstract section base whose hiding ViewModel property returns the inherited view model as
 * RdkDotTextureViewModel, or null otherwise.
 */
using Eto.Drawing;
using Eto.Forms;

using Rhino.UI.Controls;

namespace RDK.RenderContent
{
    // Section has RdkDotTextureViewModel
    internal abstract class DotTextureSection : Section
    {
        protected DotTextureSection()
        { }

        new internal RdkDotTextureViewModel ViewModel => base.ViewModel as RdkDotTextureViewModel;

    }
}
