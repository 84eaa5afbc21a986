/*
 * Abstract section base whose ViewModel casts the inherited view model to
 * RdkGlassMaterialViewModel, null on mismatch.
 */
using Eto.Drawing;
using Eto.Forms;

using Rhino.UI.Controls;

namespace RDK.RenderContent
{
    internal abstract class GlassMaterialSection : Section
    {
        protected GlassMaterialSection()
        { }

        new internal RdkGlassMaterialViewModel ViewModel => base.ViewModel as RdkGlassMaterialViewModel;
    }
}
