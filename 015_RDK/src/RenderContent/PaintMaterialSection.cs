/*
 * Abstract section base whose ViewModel casts the inherited view model to
 * RdkPaintMaterialViewModel, null on mismatch.
 */
using Eto.Drawing;
using Eto.Forms;

using Rhino.UI.Controls;

namespace RDK.RenderContent
{
    internal abstract class PaintMaterialSection : Section
    {
        protected PaintMaterialSection()
        { }

        new internal RdkPaintMaterialViewModel ViewModel => base.ViewModel as RdkPaintMaterialViewModel;
    }
}
