/*
 * Two abstract section bases, DetailsSection and DetailseSection, each hide ViewModel with a cast
 * to RdkDetailsViewModel that yields null when the inherited view model is of another type.
 */
using Eto.Drawing;
using Eto.Forms;

using Rhino.UI.Controls;
using Rhino;

namespace RDK.RenderContent
{
    internal abstract class DetailsSection : Section
    {
        protected DetailsSection()
        { }

        new internal RdkDetailsViewModel ViewModel => base.ViewModel as RdkDetailsViewModel;
    }

    internal abstract class DetailseSection : Section
    {
        protected DetailseSection()
        { }

        new internal RdkDetailsViewModel ViewModel => base.ViewModel as RdkDetailsViewModel;
    }
}
