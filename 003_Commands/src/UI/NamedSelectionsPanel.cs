/*
 * A dockable panel that lists a document's named selections in a two-column tree grid, with
 * buttons to save and delete selections. Its view model comes from the document's runtime data
 * when the serial resolves, and the grid's data store is bound to the view model's collection. The
 * mouse handlers work as a chain: MouseDown arms a drag for top-level rows, MouseMove starts the
 * drag once the pointer travels far enough, and DragOver and DragDrop reorder top-level items in
 * place. A CellClick sets a flag that MouseUp consumes to copy the grid's selection into the view
 * model. Header clicks rebuild the collection sorted by name or count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Commands.ViewModels;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;

namespace Commands.UI
{
    /// <summary>
    /// PanelId reads this Guid through typeof(...).GUID, so the attribute is the panel's identity.
    /// </summary>
    [Guid("679AF970-96D0-4C3A-831D-B4FF878E2884")]
    public class NamedSelectionsPanel : Panel, IPanel
    {
        /// <summary>
        /// Used as both the format key and the value on the drag's DataObject, so DragEnter,
        /// DragOver and DragDrop act only on data that carries this key.
        /// </summary>
        private static readonly string g_drag_type = typeof(NamedSelectionsPanel).FullName;
        /// <summary>
        /// Minimum pointer travel before MouseMove starts a drag: 3 on macOS and 4 elsewhere.
        /// </summary>
        private static readonly int g_drag_offset = HostUtils.RunningOnOSX ? 3 : 4;

        private NamedSelectionsViewModel ViewModel { get; set; }

        /// <summary>
        /// Set by CellClick and cleared by MouseUp, so MouseUp only updates the view model when the
        /// press landed on a cell.
        /// </summary>
        private bool m_cell_clicked;

        /// <summary>
        /// Null means no drag can start; MouseDown sets it only over a top-level row, and a handled
        /// cell click clears it.
        /// </summary>
        private PointF? m_mousedown_point;

        /// <summary>
        /// Stops MouseMove from calling DoDragDrop again during the same press; DragDrop and
        /// MouseUp reset it.
        /// </summary>
        private bool m_is_dragging;

        /// <summary>
        /// ConstructTreeGridView replaces this instance, and all handlers use the replacement.
        /// </summary>
        TreeGridView m_tree_grid_view = new TreeGridView();

        /// <summary>
        /// Direction for the next name sort; it starts false and is toggled after each sort, so the
        /// first click sorts ascending.
        /// </summary>
        bool m_sort_descending = false;

        bool m_sort_count_descending = false;

        /// <summary>
        /// Gets the panel id
        /// </summary>
        public static Guid PanelId => typeof(NamedSelectionsPanel).GUID;

        /// <summary>
        /// Public constructor
        /// </summary>
        /// <param name="documentSerial"></param>
        public NamedSelectionsPanel(uint documentSerial)
        {
            // If the serial matches no document, or the stored value is not a
            // NamedSelectionsViewModel, a new view model is created that is not kept in runtime
            // data.
            ViewModel = RhinoDoc.FromRuntimeSerialNumber(documentSerial)
                ?.RuntimeData.GetValue(typeof(NamedSelectionsViewModel),
                    rhinoDoc => new NamedSelectionsViewModel(documentSerial)) as
                NamedSelectionsViewModel ?? new NamedSelectionsViewModel(documentSerial);
            // Subscribed here; PanelShown resubscribes without adding a second subscription, and
            // PanelClosing removes it.
            RhinoDoc.EndOpenDocument += RhinoDoc_EndOpenDocument;
            // DataContext must be set before ConstructUi builds the bindings; ConstructUi sets it
            // again.
            DataContext = ViewModel;
            ConstructUi();
            // Watching starts only after the grid and its bindings exist.
            ViewModel?.WatchDocumentObjects(true);
        }


        private StackLayout ImageButtonStrip()
        {
            var save_button = new ImageButton
            {
                ToolTip = Localization.LocalizeString("Save Selection", 2067),
                Image = Icon.FromResource("Commands.Resources.export.png")
            };
            // Both buttons forward to the view model through ?., so clicks do nothing when it is
            // null.
            save_button.Click += (sender, e) => { ViewModel?.CreateNamedSectionButtonClick(null, RunMode.Interactive, true, this); };

            var delete_button = new ImageButton
            {
                ToolTip = Localization.LocalizeString("Delete", 1305),
                Image = Icon.FromResource("Commands.Resources.delete.png")
            };
            delete_button.Click += (sender, e) => { ViewModel?.DeleteNamedSelectionButtonClick(); };

            var layout = new StackLayout
            {
                Padding = new Padding(0),
                Spacing = 4,
                Orientation = Orientation.Horizontal,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                Items = { save_button, delete_button }
            };

            return layout;
        }

        private TreeGridView ConstructTreeGridView()
        {
            // AllowDrop is required for the grid to receive the drag events it raises for its own
            // reordering.
            m_tree_grid_view = new TreeGridView
            {
                AllowMultipleSelection = true,
                AllowDrop = true
            };
            // The binding keeps DataStore pointing at TreeGridCollection whenever the view model
            // replaces that collection.
            m_tree_grid_view.Bind(c => c.DataStore, ViewModel, m => m.TreeGridCollection);
            var name = new GridColumn()
            {
                AutoSize = true,
                HeaderText = Localization.LocalizeString("Selection", 2068),
                ID = "name",
                Sortable = true,
                Width = 100,
                DataCell = new ImageTextCell
                {
                    ImageBinding = Binding.Property((NsGridItem i) => i.Bitmap),
                    TextBinding = Binding.Property((NsGridItem r) => r.NamedSelection.Name)
                }
            };
            // The count column shows ItemCount as text and is read-only. Sorting by count uses the
            // numeric value, not this string.
            var count = new GridColumn()
            {
                AutoSize = true,
                Editable = false,
                HeaderText = Localization.LocalizeString("Items", 2069),
                ID = "count",
                Sortable = true,
                Width = 50,
                DataCell = new TextBoxCell
                {
                    Binding = Binding.Property((NsGridItem r) => r.NamedSelection.ItemCount.ToString()),
                    TextAlignment = TextAlignment.Center
                }
            };
            m_tree_grid_view.ColumnHeaderClick += Tree_grid_view_ColumnHeaderClick;
            // Connect event handlers
            m_tree_grid_view.DragEnter += M_tree_grid_view_DragEnter;
            m_tree_grid_view.DragOver += M_tree_grid_view_DragOver;
            m_tree_grid_view.DragDrop += M_tree_grid_view_DragDrop;
            m_tree_grid_view.MouseDown += M_tree_grid_view_MouseDown;
            m_tree_grid_view.MouseUp += M_tree_grid_view_MouseUp;
            m_tree_grid_view.MouseMove += M_tree_grid_view_MouseMove;
            m_tree_grid_view.CellClick += M_tree_grid_view_CellClick;
            m_tree_grid_view.Columns.Add(name);
            m_tree_grid_view.Columns.Add(count);
            // Every double-click is marked handled.
            m_tree_grid_view.MouseDoubleClick += (sender, args) => { args.Handled = true; };
            // Reassigning DataStore after each add, remove or move makes the grid redraw from the
            // collection.
            ViewModel.TreeGridCollection.CollectionChanged += (sender, args) =>
            {
                m_tree_grid_view.DataStore = ViewModel.TreeGridCollection;
            };

            return m_tree_grid_view;
        }

        private void M_tree_grid_view_CellClick(object sender, GridCellMouseEventArgs e)
        {
            m_cell_clicked = true;
        }

        private void M_tree_grid_view_MouseDown(object sender, MouseEventArgs e)
        {
            // Only top-level rows arm a drag. A child row, or no selected NsGridItem, leaves any
            // earlier mousedown point in place.
            base.OnMouseDown(e);
            if (!(m_tree_grid_view.SelectedItem is NsGridItem item)) return;
            // Don't start dragging if we mouse-down over a child item.
            if (item.Parent != null) return;
            m_mousedown_point = e.Location;
            m_is_dragging = false;
        }
        private void M_tree_grid_view_MouseUp(object sender, MouseEventArgs e)
        {
            // Gate cell clicks.
            if (!m_cell_clicked) return;
            m_cell_clicked = false;
            // Handle mouse cell click
            var cell = m_tree_grid_view.GetCellAt(e.Location);
            if (cell?.Item == null) return;
            ViewModel.SelectedItem = cell.Item;
            ViewModel.SelectedItems = m_tree_grid_view.SelectedItems;
            ViewModel.SelectedRows = m_tree_grid_view.SelectedRows;
            m_tree_grid_view.Columns[0].Editable = ViewModel.NameEditable;
            m_mousedown_point = null;
            m_is_dragging = false;
            // Focus main window
            RhinoApp.SetFocusToMainWindow();
        }

        private void M_tree_grid_view_MouseMove(object sender, MouseEventArgs e)
        {
            // Start the drop operation if dragging.
            if (!m_is_dragging && e.Buttons == MouseButtons.Primary && m_mousedown_point.HasValue)
            {
                // For example, pressing at (10,10) and moving to (12,12) is about 2.83 away, so no
                // drag starts on Windows; (13,13) is about 4.24 away and starts one.
                if (m_mousedown_point.Value.Distance(e.Location) < g_drag_offset) return;
                var cell = m_tree_grid_view.GetCellAt(e.Location);
                if (cell.Item == null) return;
                var grid_item = cell.Item as NsGridItem;
                if (grid_item == null) return;

                var dropEffect = DragEffects.Move;
                // Don't start dragging if we mouse over a child item.
                if (grid_item.Parent != null) dropEffect = DragEffects.None;
                var data = new DataObject();
                data.SetString(g_drag_type, g_drag_type);
                m_tree_grid_view.DoDragDrop(data, dropEffect);
                m_is_dragging = true;
                e.Handled = true;
            }
        }

        private void M_tree_grid_view_DragEnter(object sender, DragEventArgs e)
        {
            base.OnDragEnter(e);
            // Only drags that carry this panel's format are offered a Move effect; all others keep
            // their default effects.
            if (e.Data.Contains(g_drag_type))
                e.Effects = DragEffects.Move;
        }
        private void M_tree_grid_view_DragOver(object sender, DragEventArgs e)
        {
            base.OnDragOver(e);
            var drag_info = m_tree_grid_view.GetDragInfo(e);
            if (drag_info == null) return;
            if (!e.Data.Contains(g_drag_type)) return;
            // Only allow inserting between top-level items.
            if (drag_info.Parent != null) return;
            // RestrictToInsert makes the drop land between rows rather than onto a row, so no item
            // becomes a child of another.
            drag_info.RestrictToInsert();
            e.Effects = DragEffects.Move;
        }

        private void M_tree_grid_view_DragDrop(object sender, DragEventArgs e)
        {
            // Any exception during the drop is discarded, so it never propagates out of the event.
            try
            {
                base.OnDragDrop(e);
                var drag_info = m_tree_grid_view.GetDragInfo(e);
                if (drag_info == null) return;
                if (!e.Data.Contains(g_drag_type)) return;
                if (drag_info.Parent != null) return;
                // InsertIndex is clamped to the list size; items moved down from above the target
                // are placed one lower to account for their own removal.
                var index = drag_info.InsertIndex;
                if (index > ViewModel.TreeGridCollection.Count) index = ViewModel.TreeGridCollection.Count;
                if (index < 0) index = 0;
                var selected_items = m_tree_grid_view.SelectedItems;
                // Each item is moved to the same index, so the processing order decides which item
                // ends up first. With an After position, the selection is processed in reverse.
                if (drag_info.Position == GridDragPosition.After)
                    selected_items = selected_items.Reverse();
                foreach (var o in selected_items)
                {
                    if (!(o is NsGridItem order)) continue;
                    if (order.Parent != null) continue;
                    var prev_index = ViewModel.TreeGridCollection.IndexOf(order);
                    // With [A,B,C,D], dropping A at index 3 gives prev 0 < 3, so Move(0,2) yields
                    // [B,C,A,D]. Dropping D at index 1 gives Move(3,1), which yields [A,D,B,C].
                    ViewModel.TreeGridCollection.Move(prev_index, prev_index < index ? index - 1 : index);
                    // The data store is reassigned after each move so the grid shows the new
                    // order.
                    m_tree_grid_view.DataStore = ViewModel.TreeGridCollection;
                }
                m_is_dragging = false;
            }
            catch (Exception)
            {
            }
        }

        private void Tree_grid_view_ColumnHeaderClick(object sender, GridColumnEventArgs e)
        {
            // Only NsGridItem entries at the top level are kept. They are copied into a new
            // collection that replaces the view model's collection, and the sort direction then
            // flips for the next click.
            if (e.Column.ID == "name")
            {
                var sorted_data = m_sort_descending ?
                    ViewModel.TreeGridCollection.OfType<NsGridItem>().ToList().OrderByDescending(c => c.NamedSelection.Name) :
                     ViewModel.TreeGridCollection.OfType<NsGridItem>().ToList().OrderBy(c => c.NamedSelection.Name);
                var new_datastore = new TreeGridItemCollection();
                new_datastore.AddRange(sorted_data);
                ViewModel.TreeGridCollection = new_datastore;
                m_tree_grid_view.DataStore = ViewModel.TreeGridCollection;
                m_sort_descending = !m_sort_descending;
            }
            else if (e.Column.ID == "count")
            {
                var sorted_data = m_sort_count_descending ?
                    ViewModel.TreeGridCollection.OfType<NsGridItem>().ToList().OrderByDescending(c => c.NamedSelection.ItemCount) :
                    ViewModel.TreeGridCollection.OfType<NsGridItem>().ToList().OrderBy(c => c.NamedSelection.ItemCount);
                var new_datastore = new TreeGridItemCollection();
                new_datastore.AddRange(sorted_data);
                ViewModel.TreeGridCollection = new_datastore;
                m_tree_grid_view.DataStore = ViewModel.TreeGridCollection;
                m_sort_count_descending = !m_sort_count_descending;
            }
        }

        private void ConstructUi()
        {
            // Building content on a disposed panel is skipped.
            if (IsDisposed) return;
            DataContext = ViewModel;

            var layout = new RhinoPanelTableLayout();
            layout.Rows.Add(new TableRow(new TableCell(ImageButtonStrip(), false)));
            // Only the grid row scales, so the button strip keeps its natural height and the grid
            // fills the rest.
            layout.Rows.Add(new TableRow(new TableCell(ConstructTreeGridView(), true)) { ScaleHeight = true });
            Content = layout;
        }

        private void RhinoDoc_EndOpenDocument(object sender, DocumentOpenEventArgs e)
        {
            // Watching is re-armed after a document finishes opening.
            ViewModel?.WatchDocumentObjects(true);
        }

        private void NamedSelectionsPanel_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Called by RhinoCommon framework when panel is shown.
        /// </summary>
        /// <param name="documentSerialNumber"></param>
        /// <param name="reason"></param>
        public void PanelShown(uint documentSerialNumber, ShowPanelReason reason)
        {
            // Other show reasons return without touching any subscriptions.
            if (reason != ShowPanelReason.Show) return;
            // PanelShown adds this handler, and PanelHidden and PanelClosing remove it.
            MouseLeave += NamedSelectionsPanel_MouseLeave;
            RhinoDoc.EndOpenDocument -= RhinoDoc_EndOpenDocument;
            RhinoDoc.EndOpenDocument += RhinoDoc_EndOpenDocument;
        }

        /// <summary>
        /// Called by RhinoCommon framework when panel is hidden.
        /// </summary>
        /// <param name="documentSerialNumber"></param>
        /// <param name="reason"></param>
        public void PanelHidden(uint documentSerialNumber, ShowPanelReason reason)
        {
            MouseLeave -= NamedSelectionsPanel_MouseLeave;
        }

        /// <summary>
        /// Called by RhinoCommon framework when the panel is closing.
        /// </summary>
        /// <param name="documentSerialNumber"></param>
        /// <param name="onCloseDocument"></param>
        public void PanelClosing(uint documentSerialNumber, bool onCloseDocument)
        {
            // PanelClosing ends the subscription that the constructor and PanelShown create.
            RhinoDoc.EndOpenDocument -= RhinoDoc_EndOpenDocument;
            MouseLeave -= NamedSelectionsPanel_MouseLeave;
        }
    }
}
