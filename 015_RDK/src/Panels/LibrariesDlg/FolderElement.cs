/*
 * A tree grid item with a name that starts empty and the embedded ellipsis.ico resource loaded at
 * 20 by 20.
 */
using Eto.Drawing;
using Eto.Forms;
using RDK;
using Rhino;

namespace RDK.Panels.LibrariesDlg
{
  class FolderElement : TreeGridItem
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
