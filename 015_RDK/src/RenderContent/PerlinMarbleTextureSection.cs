/*
 * Abstract section base whose hiding ViewModel property returns the inherited view model as
 * RdkPerlinMarbleTextureViewModel, or null when it is another type.
 */
using Eto.Drawing;
using Eto.Forms;

using Rhino.UI.Controls;

namespace RDK.RenderContent
{
    // Section has RdkPerlinMarbleTextureViewModel
    internal abstract class PerlinMarbleTextureSection : Section
    {
        protected PerlinMarbleTextureSection()
        { }

        new internal RdkPerlinMarbleTextureViewModel ViewModel => base.ViewModel as RdkPerlinMarbleTextureViewModel;
    }
}
