/*
 * Tree-grid item holding a name, empty at first, and a 20 by 20 icon from the embedded resource
 * RDK.Resources.ellipsis.ico.
 */
using Eto.Drawing;
using Eto.Forms;

namespace RDK.Panels.Libraries
{
  internal class FolderElement : TreeGridItem
  {
    public string Name { get; set; }
    public Image BrowseImage { get; set; }

    public FolderElement()
    {
      Name = "";
      BrowseImage = Icon.FromResource("RDK.Resources.ellipsis.ico").WithSize(20, 20);
    }
  }
}
