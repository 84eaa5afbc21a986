/*
 * Abstract section base exposing the inherited view model as RdkfBmTextureViewModel, null for
 * another type.
 */
using Eto.Drawing;
using Eto.Forms;

using Rhino.UI.Controls;

namespace RDK.RenderContent
{
    internal abstract class fBmTextureSection : Section
    {
        protected fBmTextureSection()
        { }
        new internal RdkfBmTextureViewModel ViewModel => base.ViewModel as RdkfBmTextureViewModel;
    }
}
