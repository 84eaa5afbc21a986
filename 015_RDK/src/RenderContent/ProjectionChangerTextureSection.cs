/*
 * Abstract section base whose hiding ViewModel property returns the inherited view model as
 * RdkProjectionChangerTextureViewModel, or null when the inherited one is another type.
 */
using Eto.Drawing;
using Eto.Forms;

using Rhino.UI.Controls;

namespace RDK.RenderContent
{
    // Section has RdkProjectionChangerTextureViewModel
    internal abstract class ProjectionChangerTextureSection : Section
    {
        protected ProjectionChangerTextureSection()
        { }

        new internal RdkProjectionChangerTextureViewModel ViewModel => base.ViewModel as RdkProjectionChangerTextureViewModel;
    }
}
