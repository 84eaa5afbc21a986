/*
 * Abstract section base exposing the inherited view model as RdkGemMaterialViewModel, null for
 * another type.
 */
using Eto.Drawing;
using Eto.Forms;

using Rhino.UI.Controls;

namespace RDK.RenderContent
{
    internal abstract class GemMaterialSection : Section
    {
        protected GemMaterialSection()
        { }

        new internal RdkGemMaterialViewModel ViewModel => base.ViewModel as RdkGemMaterialViewModel;
    }
}
