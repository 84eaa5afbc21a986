/*
 * Extends the Eto tree grid item to carry a name, full path and image for each row.
 */
using Eto.Drawing;
using Eto.Forms;
using RDK.DataSources;
using RDK.Utilities;

namespace RDK.Panels.Libraries
{
    public class TreeGridItem : Eto.Forms.TreeGridItem
    {
        public string Name { get; set; }
        public string FullPath { get; set; }
        public Image Image { get; set; }

    }
}
