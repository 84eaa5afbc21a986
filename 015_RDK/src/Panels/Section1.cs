/*
 * Provides a collapsible section that shows an Add button above an editable, sortable one-column
 * tree grid of named items. The constructor fills a TreeGridItemCollection with four sample items
 * and sets it as the grid's data store. The Add handler appends to that same collection and then
 * reloads the grid, so the grid and the collection stay paired. The section reports its height
 * from the layout table that holds both controls.
 */
using System;

using Rhino;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.DocObjects;
using Eto.Forms;
using Eto.Drawing;

using RDK.Controls.Thumbnaillist;



namespace RDK.Panels
{
    class Section1 : Rhino.UI.Controls.EtoCollapsibleSection
    {
        public override LocalizeStringPair Caption => new LocalizeStringPair("Section1", "Section1");

        /// <summary>
        /// Reads the table's Height each time it is asked, so the value follows the layout rather
        /// than being fixed.
        /// </summary>
        public override int SectionHeight => table.Height;

        TreeGridView grid;
        TreeGridItemCollection collection;
        TableLayout table;

        public Section1() : base()
        {
            Button btn = new Button();
            btn.Text = "Add";
            btn.Click += Add_btn_Click;
            this.grid = new TreeGridView()
            {
                Columns =
            {
                new GridColumn
                {
                    HeaderText = Localization.LocalizeString("Name", 70),
                    DataCell = new TextBoxCell
                        {
                            Binding = Binding.Property<CustomTreeGridItem, string>(r => r.Name),

                        },
                    Width = 80,
                    Editable = true,
                    Sortable = true,
                    AutoSize = true
                },
            },
                
            };

            this.collection = new TreeGridItemCollection();

            CustomTreeGridItem item1 = new CustomTreeGridItem();
            item1.Name = "test";

            CustomTreeGridItem item2 = new CustomTreeGridItem();
            item2.Name = "test2";

            CustomTreeGridItem item3 = new CustomTreeGridItem();
            item3.Name = "test3";

            CustomTreeGridItem item4 = new CustomTreeGridItem();
            item4.Name = "test4";

            this.collection.Add(item1);
            this.collection.Add(item2);
            this.collection.Add(item3);
            this.collection.Add(item4);

            this.grid.DataStore = collection;
            this.table = new TableLayout()
            {
                Spacing = new Size(5, 5),
                Rows =
            {
                    new TableRow(btn),
                    new TableRow(grid),
            }

            };

            this.Content = table;

     }

        private void Add_btn_Click(object sender, EventArgs e)
        {
            
            CustomTreeGridItem item = new CustomTreeGridItem();
            item.Name = "Added item";
            this.collection.Add(item);
            // Reloads the grid from the collection so that the newly added item is shown.
            this.grid.ReloadData();
        }
    }
}
