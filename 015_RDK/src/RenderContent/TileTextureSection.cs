/*
 * Abstract section base whose ViewModel casts the inherited view model to RdkTileTextureViewModel,
 * null on mismatch.
 */
using Eto.Drawing;
using Eto.Forms;

using Rhino.UI.Controls;

namespace RDK.RenderContent
{
    internal abstract class TileTextureSection : Section
    {
        protected TileTextureSection()
        { }

        new internal RdkTileTextureViewModel ViewModel => base.ViewModel as RdkTileTextureViewModel;
    }
}
