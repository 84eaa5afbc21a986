/*
 * Abstract section base whose hiding ViewModel property returns the inherited view model as
 * RdkGridTextureViewModel, or null otherwise.
 */
using Eto.Drawing;
using Eto.Forms;

using Rhino.UI.Controls;

namespace RDK.RenderContent
{
    // Section has RdkGridTextureViewModel
    internal abstract class GridTextureSection : Section
    {
        protected GridTextureSection()
        { }

        new internal RdkGridTextureViewModel ViewModel => base.ViewModel as RdkGridTextureViewModel;
    }
}
