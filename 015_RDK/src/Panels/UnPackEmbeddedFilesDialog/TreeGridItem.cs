/*
 * Extends the Eto tree grid item with a settable Name string, adding no other behavior.
 */
using Rhino;
using Rhino.UI;
using Rhino.PlugIns;

using Eto.Forms;
using Eto.Drawing;

using Rhino.UI.Controls;

namespace RDK.Panels.UnPackEmbeddedFilesDialog
{
  public class TreeGridItem : Eto.Forms.TreeGridItem
  {
    public string Name { get; set; }
  }
}
