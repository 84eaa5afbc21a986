/*
 * Abstract section base whose hiding ViewModel property returns the inherited view model as
 * RdkPerturbingTextureViewModel, or null when it is another type.
 */
using Eto.Drawing;
using Eto.Forms;

using Rhino.UI.Controls;

namespace RDK.RenderContent
{
    // Section has RdkPerturbingTextureViewModel
    internal abstract class PerturbingTextureSection : Section
    {
        protected PerturbingTextureSection()
        { }

        new internal RdkPerturbingTextureViewModel ViewModel => base.ViewModel as RdkPerturbingTextureViewModel;
    }
}
