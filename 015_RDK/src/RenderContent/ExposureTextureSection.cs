/*
 * Abstract section base whose hiding ViewModel property returns the inherited view model as
 * RdkExposureTextureViewModel, or null for any other type.
 */
using Eto.Drawing;
using Eto.Forms;

using Rhino.UI.Controls;

namespace RDK.RenderContent
{
    // Section has RdkExposureTextureViewModel
    internal abstract class ExposureTextureSection : Section
    {
        protected ExposureTextureSection()
        { }

        new internal RdkExposureTextureViewModel ViewModel => base.ViewModel as RdkExposureTextureViewModel;
    }
}
