/*
 * Abstract section base whose hiding ViewModel property returns the inherited view model as
 * RdkTypeViewModel, or null otherwise.
 */
using Eto.Drawing;
using Eto.Forms;

using Rhino.UI.Controls;
using Rhino;

namespace RDK.RenderContent
{
    // Section has RdkTypeViewModel
    internal abstract class TypeSection : Section
    {
        protected TypeSection()
        { }

        new internal RdkTypeViewModel ViewModel => base.ViewModel as RdkTypeViewModel;
    }
}
