/*
 * Abstract section base whose hiding ViewModel property returns the inherited view model as
 * RdkMarbleTextureViewModel, or null for any other type.
 */
using Eto.Drawing;
using Eto.Forms;

using Rhino.UI.Controls;

namespace RDK.RenderContent
{
    // Section has RdkMarbleTextureViewModel
    internal abstract class MarbleTextureSection : Section
    {
        protected MarbleTextureSection()
        { }

        new internal RdkMarbleTextureViewModel ViewModel => base.ViewModel as RdkMarbleTextureViewModel;
    }
}
