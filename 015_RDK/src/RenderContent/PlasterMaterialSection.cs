/*
 * Abstract section base whose ViewModel casts the inherited view model to
 * RdkPlasterMaterialViewModel, null on mismatch.
 */
using Eto.Drawing;
using Eto.Forms;

using Rhino.UI.Controls;

namespace RDK.RenderContent
{
    internal abstract class PlasterMaterialSection : Section
    {
        protected PlasterMaterialSection()
        { }

        new internal RdkPlasterMaterialViewModel ViewModel => base.ViewModel as RdkPlasterMaterialViewModel;
    }
}
