/*
 * Shows the current render-content selection as a one-row strip inside a bordered panel, or swaps
 * it for a search text box while search mode is on. CreateUI rebuilds the whole content each time
 * it is called. It reads ViewModel.Collection and shows a "No Selection" label, an "N items
 * selected" label, or, for a single item, its icon, an optional back button and clickable items
 * for its parent and itself. Rebuilds happen on construction, on DisplayData, on collection
 * changes, on mode switches and on resizes, but the collection and resize paths skip them while
 * searching. Clicks and keys from the child controls are raised again as this view's four
 * PropertyChanged-style events, whose PropertyName carries the originating action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Render;
using Eto.Forms;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using RDK.Utilities;
using Rhino.UI;
using Eto.Drawing;
using Rhino.UI.Controls;
using Rhino.Runtime;
using RDK.Controls.BreadCrumbUI;

namespace RDK.Controls.BreadCrumb
{
    using RenderContent = Rhino.Render.RenderContent;
    class BreadCrumbView : Panel
    {
        BackButton m_back_button;
        /// <summary>
        /// Items built by the last normal rebuild: empty, the selected content alone, or its parent
        /// followed by it. The list is cleared and refilled on every rebuild.
        /// </summary>
        List<ItemUI> m_list;

        /// <summary>
        /// Content of the item last clicked, sent as the sender of ItemClicked; it is not reset by
        /// rebuilds.
        /// </summary>
        RenderContent m_clicked_content;
        /// <summary>
        /// Collection count at the last rebuild, 0 when the collection is null.
        /// </summary>
        int m_number_of_selected;
        Label m_no_item_selected_lb;
        /// <summary>
        /// True when the single selected content has a grandparent, which is also when the back
        /// button is placed in the row.
        /// </summary>
        bool bBackButton;

        public event PropertyChangedEventHandler SearchESC;
        public event PropertyChangedEventHandler BeginSearch;
        public event PropertyChangedEventHandler ItemClicked;
        public event PropertyChangedEventHandler SearchPatternChanged;

        int number_of_arrows;

        // Search Mode
        bool m_search_mode;
        /// <summary>
        /// Recreated each time the search UI is built, and null until search mode is first turned
        /// on.
        /// </summary>
        MyTextBox m_search_tb;
        /// <summary>
        /// Kept so that the next search box built starts with this text.
        /// </summary>
        string m_search_pattern;

        public string SearchPattern
        {
            // When a search box exists, it is focused and filled, and the caret is moved to the
            // end of the text.
            set
            {
                m_search_pattern = value;
                if (m_search_tb != null)
                {
                    m_search_tb.Focus();
                    m_search_tb.Text = m_search_pattern;
                    m_search_tb.Selection = new Range<int>(0, -1);
                    m_search_tb.CaretIndex = m_search_tb.Text.Length;
                }
            }
        }

        TableLayout m_breadcrumb_content;

        /// <summary>
        /// Must be set before CreateUI can show anything; while it is null, the normal rebuild
        /// returns before assigning Content.
        /// </summary>
        public BreadCrumbUI.RdkBreadCrumbViewModel ViewModel;

        /// <summary>
        /// Only a real change does anything. Turning it off clears the search box, which exists
        /// because it was built when the mode was turned on. The content is then rebuilt for the
        /// new mode, and when entering search the new box is focused.
        /// </summary>
        public bool SearchMode
        {
            set
            {
                if (m_search_mode != value)
                {
                    m_search_mode = value;
                    if (!m_search_mode)
                    {
                        m_search_tb.Text = "";
                    }
                    CreateUI();
                    if (m_search_mode && !m_search_tb.HasFocus)
                    {
                        m_search_tb.Focus();
                        // Selection and caret are queued with AsyncInvoke, so they run after this
                        // handler returns rather than during the focus change.
                        Eto.Forms.Application.Instance.AsyncInvoke(() =>
                        {
                            m_search_tb.Selection = new Range<int>(0, -1);
                            m_search_tb.CaretIndex = m_search_tb.Text.Length;
                        });
                    }
                }
            }
            get
            {
                return m_search_mode;
            }
        }

        /// <summary>
        /// In search mode the box stays as it is; the strip catches up when the mode is turned off,
        /// since that triggers a rebuild.
        /// </summary>
        public void CollectionChanged()
        {
            if (!this.SearchMode)
            {
                this.CreateUI();
            }
        }

        private Size? _lastSize;
        /// <summary>
        /// Rebuilds so that items are re-sized to the new width. A change of less than 2 pixels in
        /// both directions is ignored, and _lastSize is not updated then, so small steps add up: at
        /// 300 wide, 301 is skipped but 302 rebuilds.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            if (_lastSize != null)
            {
                int dx = Math.Abs(this.Width - _lastSize.Value.Width);
                int dy = Math.Abs(this.Height - _lastSize.Value.Height);
                if (dx < 2 && dy < 2)
                {
                    return;
                }
            }
            _lastSize = this.Size;
            if (!this.SearchMode)
            {
                CreateUI();
            }
        }

        /// <summary>
        /// Setting SearchMode to false changes nothing, because the field already starts false.
        /// m_list must exist before CreateUI, which walks it, and with ViewModel still null this
        /// first build leaves Content unset.
        /// </summary>
        public BreadCrumbView()
        {
            SearchMode = false;
            m_list = new List<ItemUI>();
            CreateUI();
        }

        public void DisplayData()
        {
            this.CreateUI();
        }

        public void CreateUI()
        {
            if (this.SearchMode)
            {
                CreateSearchModeUI();
            }
            else
            {
                CreateNormalBreadCrumbUI();
            }
        }

        /// <summary>
        /// Replaces the whole content with a new text box filled with the stored pattern. The box's
        /// text and key events drive SearchPatternChanged and SearchESC.
        /// </summary>
        void CreateSearchModeUI()
        {
            m_search_tb = new MyTextBox();
            m_search_tb.Text = m_search_pattern;
            m_search_tb.TextChanged += SearchTextChanged;
            m_search_tb.KeyDown += SearchKeyDown;
            PanelWithBorder panel = new PanelWithBorder();

            // Default border thickness too thick.
            panel.BorderThickness = 1;
            panel.Content = m_search_tb;
            this.Content = panel;
        }

        /// <summary>
        /// Builds the strip from the first item of ViewModel.Collection and from its count. Old
        /// handlers are detached before the old controls are dropped, so only the new back button
        /// and items report clicks.
        /// </summary>
        void CreateNormalBreadCrumbUI()
        {
            
            if (m_back_button != null)
            {
                m_back_button.BackButtonClicked -= BackButtonClicked;

                m_back_button = null;
            }

            bBackButton = false;
            number_of_arrows = 0;

            // A new back button sized 20 is made on every rebuild, though it is only placed in the
            // row when the content has a grandparent.
            m_back_button = new BackButton(20)
            {
                BackgroundColor = ThemeSettings.Content.List.Enabled.Background
            };
            m_back_button.BackButtonClicked += BackButtonClicked;

            RenderContent rc=null;

            foreach (ItemUI item in m_list)
            {
                item.ItemClicked -= ItemArrowClicked;
            }


            m_list.Clear();


            m_breadcrumb_content = new TableLayout()
            {
                Spacing = new Size(2, 0),
                BackgroundColor = ThemeSettings.Content.List.Enabled.Background
            };

            m_no_item_selected_lb = new Label() { Text = "" ,TextAlignment = TextAlignment.Center,VerticalAlignment = VerticalAlignment.Center , Wrap = WrapMode.None };

            if (ViewModel == null)
            {
                return;
            }

            var collection = ViewModel.Collection;
            m_number_of_selected = collection == null ? 0 : collection.Count();
            if (collection != null)
            {
                // Only the first item is read, and the iterator is disposed right after.
                var iterator = collection.Iterator();
                rc = iterator.First();
                iterator?.Dispose();
            }

            string no_selection_txt = Rhino.UI.Localization.LocalizeString("No Selection", 25);
            string selected_item_txt = String.Format(Rhino.UI.Localization.LocalizeString("{0} items selected", 1029), m_number_of_selected);

            
            // No first item gives "No Selection", and more than one item gives the count label.
            // Exactly one item gives entries for its parent, if any, and for the item itself.
            if (rc == null)
            {
                m_no_item_selected_lb.Text = no_selection_txt;
                m_breadcrumb_content.Rows.Add(new TableRow(new TableCell(m_no_item_selected_lb, true)));

            }
            else if (m_number_of_selected > 1)
            {
                m_no_item_selected_lb.Text = selected_item_txt;
                m_breadcrumb_content.Rows.Add(new TableRow(new TableCell(m_no_item_selected_lb, true)));

            }
            else if (rc != null)
            {

                if (rc.Parent != null)
                {
                    m_list.Add(CreateBreadCrumbContentItem(rc.Parent));
                    m_list.Add(CreateBreadCrumbContentItem(rc));
                }
                else
                {
                    m_list.Add(CreateBreadCrumbContentItem(rc));
                }
            }

            foreach (ItemUI item in m_list)
            {
                item.ItemClicked += ItemArrowClicked;
            }

            if (rc != null && rc.Parent != null && rc.Parent.Parent != null)
            {
                bBackButton = true;
            }

            int item_size = 0;
            if (m_number_of_selected == 1)
            {
                item_size = 1;
                if (rc != null && rc.Parent != null)
                {
                    item_size = 2;
                    number_of_arrows++;
                    if (rc.FirstChild != null)
                    {
                        number_of_arrows++;
                    }
                }
                if (item_size != 0)
                {
                    int offset = 0;
                    if (bBackButton)
                    {
                        offset = 20;
                    }
                    // Item width is what remains after 16 and 4 pixels, matching the icon size and
                    // its 2+2 padding, and after 20 for the back button when it is shown. Each
                    // item takes its full text width while that fits; otherwise it gets all that
                    // is left, which is not reduced, so later items get it too. Example: a width
                    // of 200 with a back button leaves 160; a 100-wide parent takes 100, leaving
                    // 60, and an 80-wide child is cut to 60.
                    int space_left = this.Width - 16 - 4 - offset;
                    if (space_left > 0)
                    {
                        foreach (ItemUI item in m_list)
                        {
                            if (space_left > item.GetMaxLength())
                            {
                                item.Width = item.GetMaxLength();
                                space_left = space_left - item.Width;
                            }
                            else
                            {
                                item.Width = space_left;
                            }
                        }
                    }
                }
            }

            // The single-item row replaces the table made earlier. It holds the icon, centred
            // vertically by null rows, then the back button when there is a grandparent, then the
            // items in a cell that takes the spare width.
            if (rc != null && m_number_of_selected == 1)
            {
                ImageView image = new ImageView();
                image.Image = RdkUtilities.ContentIcon(rc, 16);

                TableLayout image_to_top = new TableLayout()
                {
                    Padding = new Eto.Drawing.Padding(2, 0,2,0),
                    Rows =
                    {
                        null,
                        new TableRow(image),
                        null
                    }
                };



                TableRow content = new TableRow();
                // Items are laid out in list order, parent first, and the trailing null leaves an
                // empty cell after them.
                if (m_list.Count == 2)
                {
                    content.Cells.Add(new TableCell(m_list[0]));
                    content.Cells.Add(new TableCell(m_list[1]));
                    content.Cells.Add(null);
                }
                if (m_list.Count == 1)
                {
                    content.Cells.Add(new TableCell(m_list[0]));
                    content.Cells.Add(null);
                }

                m_breadcrumb_content = new TableLayout()
                {
                   BackgroundColor = ThemeSettings.Content.List.Enabled.Background
                };

                // A press on the strip raises BeginSearch.
                m_breadcrumb_content.MouseDown += (object sender, Eto.Forms.MouseEventArgs e) => { OnBeginSearch("BeginSearch"); };

                if (rc.Parent != null && rc.Parent.Parent != null)
                {
                    m_breadcrumb_content.Rows.Add(new TableRow(new TableCell(image_to_top), new TableCell(m_back_button), new TableCell(content, true)));
                    bBackButton = true;
                }
                else
                {
                    m_breadcrumb_content.Rows.Add(new TableRow(new TableCell(image_to_top), new TableCell(content, true) ));
                }
            }

            PanelWithBorder panel = new PanelWithBorder()
            {
                BorderThickness = 1,
                Content = m_breadcrumb_content,
                BackgroundColor = ThemeSettings.Content.List.Enabled.Background
            };

            // The minimum height fits the taller of the two label texts plus the top and bottom
            // border, so the strip keeps one height in every case. For example, a text height of
            // 15.2 gives 16 + 2 = 18.
            float h = Math.Max(RdkUtilities.MeasureString(no_selection_txt, m_no_item_selected_lb.Font).Height, RdkUtilities.MeasureString(selected_item_txt, m_no_item_selected_lb.Font).Height);
            panel.MinimumSize = new Size(0, (int)Math.Ceiling(h) + (2 * panel.BorderThickness));

            // The border colour is set only on Windows; other platforms keep the panel's default.
            if (HostUtils.RunningOnWindows)
            {
                panel.BorderColor = RdkUtilities.BorderColor();
            }
           
            this.Content = panel;

        }

        /// <summary>
        /// Applies the colour only to the view and its current children. Controls made by a later
        /// rebuild start with the theme list background instead.
        /// </summary>
        public void SetColors(Color col)
        {
            this.BackgroundColor = col;
            if (m_breadcrumb_content != null)
            {
                m_breadcrumb_content.BackgroundColor = col;
            }
            if (m_back_button != null)
            {
                m_back_button.BackgroundColor = col;
            }
            if (m_list != null)
            {
                foreach (ItemUI item in m_list)
                {
                    item.SetItemColor(col);
                }
            }
        }

        /// <summary>
        /// Opens the menu at the view's bottom-left corner in screen coordinates, just under the
        /// strip, and listens for its result.
        /// </summary>
        public void DisplaySearchModeContextMenu()
        {
            
            MyContextMenu form = new MyContextMenu();
            Eto.Drawing.Point position = (Eto.Drawing.Point)this.PointToScreen(new PointF(0, 0));
            position.Y += Height;
            form.Location = position;
            form.Topmost = true;
            form.Show();

            form.OnContextMenuEvent += OnContextMenuClosed;
        }

        /// <summary>
        /// Each filter setter replaces the whole search text with a localized prefix; the name
        /// filter also appends the given text.
        /// </summary>
        void SetNameFilter(string input = "")
        {
            m_search_tb.Text = Rhino.UI.Localization.LocalizeString("name: ", 90) + input;
        }

        void SetNotesFilter()
        {
            m_search_tb.Text = Rhino.UI.Localization.LocalizeString("notes: ", 94);
        }

        void SetTagsFilter()
        {
            m_search_tb.Text = Rhino.UI.Localization.LocalizeString("tags: ", 96);
        }

        void DisplayInfo()
        {
            string caption = Rhino.UI.Localization.LocalizeString("Search tips", 98);
            string description = Rhino.UI.Localization.LocalizeString("Optionally prefix with 'name:', 'note:' or 'tag:'",113);
            string wildcard = Rhino.UI.Localization.LocalizeString("? = match any character", 142);
            string number = Rhino.UI.Localization.LocalizeString("# = match any digit", 162);
            string invert = Rhino.UI.Localization.LocalizeString("Prefix with ^ to invert the result", 176);
            string text = description + System.Environment.NewLine + System.Environment.NewLine + wildcard + System.Environment.NewLine + number + System.Environment.NewLine +invert;
            MessageBox.Show(this, text, caption, MessageBoxType.Information);
        }

        /// <summary>
        /// Maps the menu's choice either to a prefix in the search box or to the tips dialog; any
        /// other type does nothing.
        /// </summary>
        public void OnContextMenuClosed(object sender, ContextMenuEvent e)
        {
            

            if (e.Type == ContextMenuEventType.name)
            {
                this.SetNameFilter(e.Key);
            }
            else if (e.Type == ContextMenuEventType.tags)
            {
                this.SetTagsFilter();
            }
            else if (e.Type == ContextMenuEventType.notes)
            {
                this.SetNotesFilter();
            }
            else if (e.Type == ContextMenuEventType.info)
            {
                this.DisplayInfo();
            }
        }

        ItemUI CreateBreadCrumbContentItem(RenderContent content)
        {
            return new ItemUI(content);
        }
       

       

        bool ShowBackButton(RenderContent content)
        {
            if (content.Parent != null)
            {
                return true;
            }
            return false;
        }

        void SearchKeyDown(object sender, Eto.Forms.KeyEventArgs e)
        {
            if (e.Key == Eto.Forms.Keys.Escape)
            {
                OnSearchESC("SearchESC");
            }
        }
        /// <summary>
        /// Every caller passes the name explicitly, so PropertyName carries that string rather than
        /// the calling member's name.
        /// </summary>
        void OnBeginSearch([CallerMemberName] string memberName = null)
        {
            if (this.BeginSearch != null)
            {
                BeginSearch(this, new PropertyChangedEventArgs(memberName));
            }
        }
        void OnSearchESC([CallerMemberName] string memberName = null)
        {
            if (this.SearchESC != null)
            {
                SearchESC(this, new PropertyChangedEventArgs(memberName));
            }
        }

        void SearchTextChanged(object sender, EventArgs e)
        {
            OnSearchPatternChanged("SearchPattern");
        }

        /// <summary>
        /// Records which item's content was clicked before forwarding, because ItemClicked sends
        /// that content as its sender. PropertyName tells a select, arrow or context-menu click
        /// apart.
        /// </summary>
        void ItemArrowClicked(object sender, PropertyChangedEventArgs e)
        {
            ItemUI item = (ItemUI)sender;
            m_clicked_content = item.RenderContent;

            OnItemClicked(e.PropertyName);
        }

        void OnSearchPatternChanged([CallerMemberName] string memberName = null)
        {
            if (this.SearchPatternChanged != null)
            {
                // The search box is the sender, so handlers can read its current text.
                SearchPatternChanged(m_search_tb, new PropertyChangedEventArgs(memberName));
            }
        }

        /// <summary>
        /// Back clicks reuse ItemClicked with the name OnBackButtonClicked. The sender stays the
        /// content last recorded by an item click, or null if there was none.
        /// </summary>
        void BackButtonClicked(object sender, PropertyChangedEventArgs e)
        {
            OnItemClicked(e.PropertyName);
        }

        void OnItemClicked([CallerMemberName] string memberName = null)
        {
            if (this.ItemClicked != null)
            {
                ItemClicked(m_clicked_content, new PropertyChangedEventArgs(memberName));
            }
        }

    }
}
