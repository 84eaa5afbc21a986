/*
 * Provides a panel with a scrollable grid of image items and a Browse button under it that adds
 * user-picked image files to the grid. The grid is exposed as the public field Lv, so the owning
 * dialog can fill, read and prune its items directly.
 */
using System.Linq;
using Eto;
using Eto.Drawing;
using Eto.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.UI.Controls;

namespace CurveComponents
{
    public class ListViewDialog: Panel
    {
        /// <summary>
        /// Each cell is laid out at 64 by 100 pixels.
        /// </summary>
        public readonly ControlGridLayout Lv;
        public ListViewDialog()
        {
            var layout = new TableLayout();
            Lv = new ControlGridLayout()
            {
                ItemSize = new Size(64, 100),
            };

            var btn = new Button { Text = "Browse" };
            btn.Click += (sender, args) =>
            {
                var fileBrowser = new OpenFileDialog()
                {
                    MultiSelect = true,
                    Title = "Browse for images",
                };

                // Only one filter exists, so it is selected explicitly and the picker opens
                // showing bmp, gif, png and jpg files.
                fileBrowser.Filters.Add(new FileFilter("Images", "*.bmp", "*.gif", "*.png", "*.jpg", "*.jpeg"));
                fileBrowser.CurrentFilter = fileBrowser.Filters[0];

                // The picker is parented to the Grasshopper editor window. Any result other than
                // Ok leaves the grid unchanged.
                var dialog_result = fileBrowser.ShowDialog(Instances.EtoDocumentEditor);
                if (dialog_result != DialogResult.Ok)
                    return;

                var file_names = fileBrowser.Filenames.ToArray();
                if (!file_names.Any())
                    return;

                foreach (var file_name in file_names)
                {
                    // Each file becomes a path-based item tagged with its 0-based position. With
                    // three items already in the grid, two picks get tags 3 and 4.
                    var c = new ListViewControlItem(file_name)
                    {
                        Tag = Lv.Items.Count
                    };
                    Lv.Items.Add(c);
                }
            };

            var scrollable = new Scrollable()
            {
                Content = Lv
            };

            // The scrollable grid row takes all extra height, and the empty ScaleWidth cell in the
            // row below pushes the Browse button to the right.
            layout.Rows.Add(new TableRow(scrollable) { ScaleHeight = true });
            layout.Rows.Add(new TableLayout(
                new TableRow(
                    new TableCell()
                    {
                        ScaleWidth = true
                    },
                    new TableCell(btn)
                    {
                        ScaleWidth = false
                    }
                )));

            Content = layout;
        }

    }
}
