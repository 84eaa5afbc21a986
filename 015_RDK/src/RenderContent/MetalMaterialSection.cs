/*
 * Abstract section base whose ViewModel casts the inherited view model to
 * RdkMetalMaterialViewModel, null on mismatch.
 */
using Eto.Drawing;
using Eto.Forms;

using Rhino.UI.Controls;

namespace RDK.RenderContent
{
    internal abstract class MetalMaterialSection : Section
    {
        protected MetalMaterialSection()
        { }

        new internal RdkMetalMaterialViewModel ViewModel => base.ViewModel as RdkMetalMaterialViewModel;
    }
}
