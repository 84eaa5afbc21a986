/*
 * Abstract section base whose ViewModel casts the inherited view model to
 * RdkPlasticMaterialViewModel, null on mismatch.
 */
using Eto.Drawing;
using Eto.Forms;

using Rhino.UI.Controls;

namespace RDK.RenderContent
{
    internal abstract class PlasticMaterialSection : Section
    {
        protected PlasticMaterialSection()
        { }

        new internal RdkPlasticMaterialViewModel ViewModel => base.ViewModel as RdkPlasticMaterialViewModel;
    }
}
