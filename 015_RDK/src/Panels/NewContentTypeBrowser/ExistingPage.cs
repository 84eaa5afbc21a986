/*
 * Builds a panel for choosing existing render contents: a splitter holds an optional tree of
 * contents on one side and a scrollable thumbnail view with a size slider on the other, with
 * make-a-copy and share-all-settings radio buttons and a description label below. An externally
 * assigned view model drives it. ViewModelActivated configures that model, subscribes to its
 * PropertyChanged and fills the tree, and property names such as Collection or Selection then
 * refresh the thumbnails, the tree selection and the description. Selections made in the
 * thumbnails or in the tree both go back to the view model through OnItemSelection. Tree icons are
 * rendered one per tick of a UI timer, and the tree-view and copy choices are stored in hidden
 * plug-in settings.
 */
using Eto.Drawing;
using Eto.Forms;
using RDK.Controls;
using RDK.Controls.ThumbnailUI;
using RDK.Controls.Thumbnaillist;
using Rhino;
using Rhino.Render;
using Rhino.Render.UICommands;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace RDK.Panels.NewContentTypeBrowser
{
    using RenderContent = Rhino.Render.RenderContent;
    /// <summary>
    /// ViewModel must be assigned before ViewModelActivated, HookViewModel, Selected or any handler
    /// that reaches the view model runs.
    /// </summary>
    class ExistingPage : Panel
    {
        /// <summary>
        /// Owning browser: InitializeControls reads the content kind from it, and it receives close
        /// and context-menu requests.
        /// </summary>
        NewContentTypeBrowserDlg m_ctb;
        private ThumbnailViewEx m_thumbview;
        private Scrollable m_scrollable;
        private Splitter m_splitter;
        private TreeGridView m_tree_view;
        private CheckBox m_show_tree_view_cb;
        private RadioButton m_make_copy_rb;
        private RadioButton m_share_all_settings_rb;
        private Rhino.UI.Controls.Slider m_thumb_size_slider;
        private Label m_content_description_lb;
        private Label m_from_existing_label;
        private UITimer m_icon_timer;
        /// <summary>
        /// Tree rows currently bound to the tree view; each population replaces it with a new
        /// collection.
        /// </summary>
        private TreeGridItemCollection m_tree_collection;
        /// <summary>
        /// Queue of tree items still waiting for an icon, in depth-first order; each timer tick
        /// removes the front item.
        /// </summary>
        private TreeGridItemCollection m_tree_icons_collection;
        /// <summary>
        /// Pointer position at the previous drag event; each Drag step rotates by the offset from
        /// it and then replaces it.
        /// </summary>
        private PointF m_ptMouse;
        /// <summary>
        /// True while the control event handlers are attached, so repeated RegisterControls or
        /// UnRegisterControls calls do not attach or detach the same handlers again.
        /// </summary>
        bool m_control_hook;
        /// <summary>
        /// Same guard for the view model's PropertyChanged subscription.
        /// </summary>
        bool m_hook;
        /// <summary>
        /// Set by ViewModelActivated; OnLoadComplete refreshes view-model data only after this is
        /// true.
        /// </summary>
        bool m_view_model_activated;
        /// <summary>
        /// Armed on mouse down over a thumbnail and cleared by the first Drag step. If it is still
        /// set on mouse up, the gesture was a click without movement, so nothing is saved.
        /// </summary>
        bool m_reset_preview_request;

        public bool Copy => m_make_copy_rb.Checked;
        public bool Instance => m_share_all_settings_rb.Checked;
        /// <summary>
        /// Set from the browser's single kind during InitializeControls and copied into the view
        /// model on activation.
        /// </summary>
        public RenderContentKind Kind { get; set; }
        public RdkThumbnaillistViewModel ViewModel { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public ExistingPage(NewContentTypeBrowserDlg ctb)
        {
            // Must be stored before InitializeControls, which reads KindList from it.
            m_ctb = ctb;

            // InitializeControls attaches the checkbox and radio handlers, so the stored values
            // applied below run those handlers. The tree-view handler resizes the splitter and
            // saves the value again, and the radio handlers save the copy choice again.
            InitializeControls();

            bool show = false;
            // The local default of false stays in place when the plug-in cannot be found, because
            // the read then returns early.
            ReadShowTreeView(ref show);
            m_show_tree_view_cb.Checked = show;

            bool make_a_copy = false;
            ReadMakeACopy(ref make_a_copy);
            m_make_copy_rb.Checked = make_a_copy;
            // The two radio buttons are set as complements; each change handler also unchecks the
            // other one.
            m_share_all_settings_rb.Checked = !make_a_copy;
        }

        /// <summary>
        /// DisposeTimer runs again inside Dispose(false), and that second call does nothing because
        /// the field was set to null by the first.
        /// </summary>
        ~ExistingPage()
        {
            DisposeTimer();
            Dispose(false);
        }

        protected override void Dispose(bool disposing)
        {
            DisposeTimer();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Detaches the Elapsed handler before disposing the timer and nulls the field, so this can
        /// be called any number of times.
        /// </summary>
        void DisposeTimer()
        {
            if (m_icon_timer != null)
            {
                if (m_icon_timer.Started)
                    m_icon_timer.Stop();
                m_icon_timer.Elapsed -= OnIconTimerElapsed;
                m_icon_timer.Dispose();
                m_icon_timer = null;
            }
        }

        /// <summary>
        /// Returns the ids of the view model's selected collection in its order, or an empty list
        /// when nothing is selected.
        /// </summary>
        public List<Guid> Selected()
        {
            var result = new List<Guid>();

            foreach (var id in ViewModel.SelectedCollection)
                result.Add(id.Id);

            return result;
        }

        /// <summary>
        /// Builds the control tree. A splitter with the tree in Panel1 and the thumbnails plus
        /// slider in Panel2 sits in a bordered panel on the only row that scales. The options row
        /// sits below it. The handlers are attached at the end.
        /// </summary>
        private void InitializeControls()
        {
            var font = SystemFonts.Default();
            if (HostUtils.RunningOnOSX)
                font = new Font(font.Family, font.Size * 0.85f, font.FontStyle, font.FontDecoration);

            m_thumb_size_slider = new Rhino.UI.Controls.Slider(null, true)
            {
                Height = 12
            };
            if (HostUtils.RunningOnOSX)
                m_thumb_size_slider.Height = 10;
            m_thumb_size_slider.NewUIStyle = true;
            m_thumb_size_slider.BallMarker = true;
            m_thumb_size_slider.DrawBarColor = false;

            // The kind is fixed before the thumbnail view is created, because the view receives it
            // in its initializer.
            Kind = m_ctb.KindList.SingleKind();

            m_scrollable = new Scrollable();
            m_thumbview = new ThumbnailViewEx(ViewModel, m_scrollable) { Kind = Kind, HideAddButton = true};

            // The empty-model text is chosen by kind; any other kind keeps the thumbnail view's
            // default text.
            if (Kind == RenderContentKind.Material)
                m_thumbview.NoMaterialText = "There are currently no materials in the model.".LocalizeString();
            if (Kind == RenderContentKind.Texture)
                m_thumbview.NoMaterialText = "There are currently no textures in the model.".LocalizeString();
            if (Kind == RenderContentKind.Environment)
                m_thumbview.NoMaterialText = "There are currently no environments in the model.".LocalizeString();

            m_thumbview.OnControlClick += ControlClick;
            m_thumbview.OnItemDoubleClick += DoubleClick;
            m_thumbview.OnNewItemImageDrag += ItemImageDrag;
            m_thumbview.SizeChanged += ThumbViewSizeChanged;

            m_scrollable.Border = BorderType.None;
            m_scrollable.ExpandContentWidth = true;
            m_scrollable.Content = m_thumbview;
            m_scrollable.Padding = 2;

            m_splitter = new Splitter { SplitterWidth = 4};
            m_splitter.BackgroundColor = SystemColors.Control;

            m_tree_view = new TreeGridView
            {
                Width = Width,
                RowHeight = 20,
                ShowHeader = false,
                AllowMultipleSelection = true
            };
            var treeColumn = new GridColumn() { Editable = false, Sortable = false, AutoSize = true };
            var treeCell = new ImageTextCell
            {
                TextBinding = Binding.Property<CustomTreeGridItem, string>(r => r.Name),
                ImageBinding = Binding.Property<CustomTreeGridItem, Image>(r => r.Image)
            };
            treeColumn.DataCell = treeCell;
            m_tree_view.Columns.Add(treeColumn);

            m_tree_collection = new TreeGridItemCollection();

            m_tree_view.Border = BorderType.None;

            var pb3 = new PanelWithBorder();
            pb3.BorderThickness = 1;
            pb3.Content = m_splitter;
            pb3.BorderColor = SystemColors.Control;

            m_scrollable.BackgroundColor = SystemColors.ControlBackground;

            // Wraps the thumbnail view in a vertical stack that stretches it horizontally and pins
            // it to the top. This stack then replaces the direct content assigned to the
            // scrollable above.
            var layout = new StackLayout()
            {
                Orientation = Orientation.Vertical,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                VerticalContentAlignment = VerticalAlignment.Top,
                Width = 1
            };
            layout.Items.Add(new StackLayoutItem(m_thumbview, true));

            m_scrollable.Content = layout;

            var left_panel = new TableLayout
            {
                Rows =
                {
                    new TableRow(m_scrollable) { ScaleHeight = true },
                    new TableRow(m_thumb_size_slider) { ScaleHeight = false}
                }
            };


            // A splitter position of 0 collapses Panel1, which is how the tree is hidden.
            m_splitter.Panel1 = m_tree_view;
            m_splitter.Panel2 = left_panel;
            // Keeps the show-tree checkbox in step when the user drags the splitter.
            m_splitter.PositionChanged += OnSplitterPosChanged;

            m_from_existing_label = new Label()
            {
                Text = "From the selected material:".LocalizeString()
            };

            m_show_tree_view_cb = new CheckBox
            {
                Text = "Show tree view".LocalizeString()
            };

            m_make_copy_rb = new RadioButton
            {
                Text = "Make a copy".LocalizeString()
            };

            m_share_all_settings_rb = new RadioButton
            {
                Text = "Share all settings".LocalizeString()
            };

            m_content_description_lb = new Label();

            // Null cells and rows in these table layouts are empty spacers that take up leftover
            // space.
            var radios_layout = new TableLayout
            {
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(m_from_existing_label, m_make_copy_rb, null),
                    new TableRow(null, m_share_all_settings_rb, null),
                    null
                }
            };

            var description_layout = new TableLayout
            {
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(m_content_description_lb),
                    null
                }
            };

            var li_layout = new TableLayout
            {
                Spacing = new Size(20, 5),
                Rows =
                {
                    new TableRow(radios_layout, description_layout),
                    new TableRow(m_show_tree_view_cb, null)
                }
            };

            // Only the first row scales, so extra height goes to the splitter and the options row
            // keeps its natural height.
            var row1 = new TableRow() { ScaleHeight = true };
            row1.Cells.Add(pb3);
            var row2 = new TableRow() { ScaleHeight = false };
            row2.Cells.Add(li_layout);

            var layout_tg = new TableLayout()
            {
                Spacing = new Size(5, 5),
                Rows = { row1, row2 }
            };

            Content = layout_tg;

            // The handlers are attached before the two resets below, so any change those resets
            // cause goes through the normal handlers.
            RegisterControls();

            m_show_tree_view_cb.Checked = false;
            m_splitter.Position = 0;

            // A 0.1-second interval lets the tree receive up to ten icons per second. GetImages
            // starts the timer, and it stops itself when the queue is empty.
            m_icon_timer = new UITimer();
            m_icon_timer.Elapsed += OnIconTimerElapsed;
            m_icon_timer.Interval = 0.1;
        }

        /// <summary>
        /// Attaches the handlers that write user changes to the view model or to settings. Pair it
        /// with UnRegisterControls around programmatic control updates so that those updates are
        /// not written back.
        /// </summary>
        public void RegisterControls()
        {
            if (!m_control_hook)
            {
                m_thumbview.OnItemSelection += OnItemSelection;
                m_show_tree_view_cb.CheckedChanged += OnShowTreeViewChanged;
                m_tree_view.SelectionChanged += TreeViewSelectionChanged;
                m_make_copy_rb.CheckedChanged += OnMakeCopyChanged;
                m_share_all_settings_rb.CheckedChanged += OnShareAllSettingsChanged;
                m_thumb_size_slider.PropertyChanged += OnThumbSizeChanged;

                m_control_hook = true;
            }
        }

        public void UnRegisterControls()
        {
            if (m_control_hook)
            {
                m_thumbview.OnItemSelection -= OnItemSelection;
                m_show_tree_view_cb.CheckedChanged -= OnShowTreeViewChanged;
                m_tree_view.SelectionChanged -= TreeViewSelectionChanged;
                m_make_copy_rb.CheckedChanged -= OnMakeCopyChanged;
                m_share_all_settings_rb.CheckedChanged -= OnShareAllSettingsChanged;
                m_thumb_size_slider.PropertyChanged -= OnThumbSizeChanged;

                m_control_hook = false;
            }
        }

        /// <summary>
        /// The slider reports the names OnBeginChange and OnEndChanged. While the user drags,
        /// preview creation is off so only sizes change; at the end previews are re-enabled and
        /// items are marked dirty so they render again. The unconditional call below also runs for
        /// those two names. The cast truncates, so a value of 42.7 sets 42 percent.
        /// </summary>
        private void OnThumbSizeChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("OnBeginChange"))
            {
                ViewModel.CreatePreviews = false;
                ViewModel.SetSizePercentage((int)m_thumb_size_slider.Value1.Value);
            }

            if (e.PropertyName.Equals("OnEndChanged"))
            {
                ViewModel.SetSizePercentage((int)m_thumb_size_slider.Value1.Value);
                ViewModel.CreatePreviews = true;
                m_thumbview.MarkItemsAsDirty();
            }

            ViewModel.SetSizePercentage((int)m_thumb_size_slider.Value1.Value);
        }

        /// <summary>
        /// The handlers are detached while the checkbox is synced. Otherwise OnShowTreeViewChanged
        /// would run and force the splitter back to 200 or 0 and save the setting again.
        /// </summary>
        private void OnSplitterPosChanged(object sender, EventArgs e)
        {
            UnRegisterControls();

            if (m_splitter.Position > 0)
                m_show_tree_view_cb.Checked = true;
            else
                m_show_tree_view_cb.Checked = false;

            RegisterControls();
        }

        /// <summary>
        /// Writes the copy choice under the plug-in settings path NewContentTypeBrowser, then
        /// MakeACopy, then key On, hiding each level from the user interface. It returns false and
        /// stores nothing when no plug-in is found for this assembly.
        /// </summary>
        public static bool SaveMakeACopy(bool show)
        {
            var plugin = Rhino.PlugIns.PlugIn.Find(typeof(RDK_EtoUI.RDK_EtoUIPlugIn).Assembly);
            if (plugin == null)
                return false;

            var settings = PersistentSettings.FromPlugInId(plugin.Id);
            settings.HiddenFromUserInterface = true;
            settings = settings.AddChild("NewContentTypeBrowser");
            settings.HiddenFromUserInterface = true;
            settings = settings.AddChild("MakeACopy");
            settings.HiddenFromUserInterface = true;
            const string key = "On";
            settings.SetBool(key, show);
            settings.HideSettingFromUserInterface(key);

            return true;
        }

        /// <summary>
        /// Reads the key written by SaveMakeACopy; a missing key reads as false. When the method
        /// returns false the ref argument is left untouched.
        /// </summary>
        public static bool ReadMakeACopy(ref bool show)
        {
            var plugin = Rhino.PlugIns.PlugIn.Find(typeof(RDK_EtoUI.RDK_EtoUIPlugIn).Assembly);
            if (plugin == null)
                return false;

            var settings = PersistentSettings.FromPlugInId(plugin.Id);
            settings.HiddenFromUserInterface = true;
            settings = settings.AddChild("NewContentTypeBrowser");
            settings.HiddenFromUserInterface = true;
            settings = settings.AddChild("MakeACopy");
            settings.HiddenFromUserInterface = true;
            const string key = "On";
            show = settings.GetBool(key, false);

            return true;
        }

        /// <summary>
        /// Same pattern as SaveMakeACopy, but under NewContentTypeBrowser, then TreeView, then key
        /// Show.
        /// </summary>
        public static bool SaveShowTreeView(bool show)
        {
            var plugin = Rhino.PlugIns.PlugIn.Find(typeof(RDK_EtoUI.RDK_EtoUIPlugIn).Assembly);
            if (plugin == null)
                return false;

            var settings = PersistentSettings.FromPlugInId(plugin.Id);
            settings.HiddenFromUserInterface = true;
            settings = settings.AddChild("NewContentTypeBrowser");
            settings.HiddenFromUserInterface = true;
            settings = settings.AddChild("TreeView");
            settings.HiddenFromUserInterface = true;
            const string key = "Show";
            settings.SetBool(key, show);
            settings.HideSettingFromUserInterface(key);

            return true;
        }

        /// <summary>
        /// Reads the key written by SaveShowTreeView; a missing key reads as false, and the
        /// argument is unchanged when the method returns false.
        /// </summary>
        public static bool ReadShowTreeView(ref bool show)
        {
            var plugin = Rhino.PlugIns.PlugIn.Find(typeof(RDK_EtoUI.RDK_EtoUIPlugIn).Assembly);
            if (plugin == null)
                return false;

            var settings = PersistentSettings.FromPlugInId(plugin.Id);
            settings.HiddenFromUserInterface = true;
            settings = settings.AddChild("NewContentTypeBrowser");
            settings.HiddenFromUserInterface = true;
            settings = settings.AddChild("TreeView");
            settings.HiddenFromUserInterface = true;
            const string key = "Show";
            show = settings.GetBool(key, false);

            return true;
        }

        /// <summary>
        /// Applies only to environments in grid mode, whose thumbnails stretch to the scrollable's
        /// width. For a scrollable 300 wide, the grid width becomes 298 and each item becomes 294
        /// wide at the current thumbnail height. An unchanged width returns early, so previews are
        /// regenerated only when the width really changes.
        /// </summary>
        private void ThumbViewSizeChanged(object sender, EventArgs e)
        {
            if (ViewModel == null)
                return;

            if (m_thumbview.Mode == Rhino.Render.DataSources.Modes.Grid && Kind == RenderContentKind.Environment)
            {
                var width = m_scrollable.Width - 2;
                if (ViewModel.ThumbWidthEnvironmentGrid == width)
                    return;

                ViewModel.ThumbWidthEnvironmentGrid = width;
                foreach (var item in m_thumbview.Items)
                {
                    item.ThumbSize = new Size(m_scrollable.Width - 2 - 4, m_thumbview.ThumbnailSize.Height);
                    item.SizeMode = Rhino.Render.DataSources.Sizes.Tiny;
                    ViewModel.CreatePreviewImage(item.InternalThumbData, true, false);
                }
            }
        }

        /// <summary>
        /// A new collection is built each time, so rows from earlier builds are dropped. The data
        /// store is assigned before GetImages, so the icon reloads target the rows being shown.
        /// </summary>
        private void PopulateTreeView()
        {
            m_tree_collection = new TreeGridItemCollection();
            CreateTreeCollection();

            m_tree_view.DataStore = m_tree_collection;
            GetImages();
        }

        /// <summary>
        /// Flattens the tree into the icon queue, parents before children, and restarts the timer
        /// so it works through the new queue from the beginning.
        /// </summary>
        public void GetImages()
        {
            m_icon_timer.Stop();

            m_tree_icons_collection = new TreeGridItemCollection();
            foreach (var item in m_tree_collection)
            {
                var parent = item as CustomTreeGridItem;

                m_tree_icons_collection.Add(parent);
                GetChildImages(parent);
            }

            m_icon_timer.Start();
        }

        /// <summary>
        /// Recurses depth-first, so each item is queued before its own descendants and they come
        /// before its next sibling.
        /// </summary>
        private void GetChildImages(CustomTreeGridItem parent)
        {
            if (parent.Children != null)
            {
                foreach (var item in parent.Children)
                {
                    var i = item as CustomTreeGridItem;

                    m_tree_icons_collection.Add(i);
                    GetChildImages(i);
                }
            }
        }

        /// <summary>
        /// Each tick renders a 16 by 16 tree-control icon for the front item on the UI thread and
        /// reloads only that row. A tree with 3 parents of 2 children each queues 9 items and takes
        /// about 0.9 seconds to fill in.
        /// </summary>
        private void OnIconTimerElapsed(object sender, EventArgs e)
        {
            if (m_tree_icons_collection.Count > 0)
            {
                Application.Instance.Invoke(() =>
                {
                    var item = m_tree_icons_collection[0] as CustomTreeGridItem;
                    m_tree_icons_collection.RemoveAt(0);
                    item.Content.DynamicIcon(new System.Drawing.Size(16, 16), out System.Drawing.Bitmap bmp, DynamicIconUsage.TreeControl);
                    item.Image = bmp.ToEto();
                    m_tree_view.ReloadItem(item);
                });
            }
            else
                m_icon_timer.Stop();
        }

        /// <summary>
        /// Wraps the contents of the selected tree rows in a collection and sends it through the
        /// same path as a thumbnail selection. The view model then reports Selection, which updates
        /// both views.
        /// </summary>
        void TreeViewSelectionChanged(object sender, EventArgs e)
        {
            var selectedItems = m_tree_view.SelectedItems;

            var collection = new RenderContentCollection();
            foreach(var item in selectedItems)
            {
                var t = item as CustomTreeGridItem;
                collection.Append(t.Content);
            }

            var ea = new SelectionEventArgs { Collection = collection };
            OnItemSelection(this, ea);
        }

        /// <summary>
        /// Only the button that became checked does anything. Unchecking the other button runs that
        /// button's handler, which returns because it is now unchecked. This saves true.
        /// </summary>
        private void OnMakeCopyChanged(object sender, EventArgs e)
        {
            if (m_make_copy_rb.Checked)
            {
                m_share_all_settings_rb.Checked = false;
                SaveMakeACopy(true);
            }
        }

        /// <summary>
        /// Mirror of OnMakeCopyChanged, which saves false.
        /// </summary>
        private void OnShareAllSettingsChanged(object sender, EventArgs e)
        {
            if (m_share_all_settings_rb.Checked)
            {
                m_make_copy_rb.Checked = false;
                SaveMakeACopy(false);
            }
        }

        /// <summary>
        /// With more than one content selected the label shows the count, such as "3 contents
        /// selected."; with exactly one it shows that content's type description. An empty
        /// collection leaves the previous text.
        /// </summary>
        private void SetDescription(RenderContentCollection collection)
        {
            if (collection.Count() > 1)
                m_content_description_lb.Text = (collection.Count().ToString() + " contents selected.").LocalizeString();

            if (collection.Count() == 1)
            {
                foreach (var item in collection)
                {
                    m_content_description_lb.Text = item.TypeDescription;
                    return;
                }
            }
        }

        /// <summary>
        /// The tree's selection handler is detached so this programmatic selection does not get
        /// sent back to the view model. Contents that have no tree row are skipped, and each found
        /// content is turned into a visible row index, expanding its ancestors as needed.
        /// </summary>
        private void SetTreeViewSelection(RenderContentCollection collection)
        {
            m_tree_view.SelectionChanged -= TreeViewSelectionChanged;
            var selectedRows = new List<int>();
            foreach (var item in collection)
            {
                var child_item = GetCustomTreeGridItem(item.Id);
                if (child_item != null)
                {
                    var index = GetCustomTreeGridItemIndexAndExpandIfNeeded(item.Id);
                    selectedRows.Add(index);
                }
            }

            m_tree_view.SelectedRows = selectedRows.ToArray();
            m_tree_view.SelectionChanged += TreeViewSelectionChanged;
        }

        /// <summary>
        /// An item whose content is a material child-slot proxy matches any of its underlying
        /// instances' ids; any other item matches when its Key parses to the id. Each root is
        /// tested before its subtree, and the first match in depth-first order wins.
        /// </summary>
        private CustomTreeGridItem GetCustomTreeGridItem(Guid uuid)
        {
            foreach (var item in m_tree_collection)
            {
                var parent = item as CustomTreeGridItem;
                if (parent.Content.ProxyType == ProxyTypes.MaterialChildSlotProxy)
                {
                    var contents = new RenderContentCollection();
                    if (parent.Content.GetUnderlyingInstances(ref contents))
                    {
                        foreach (var renderContent in contents)
                        {
                            if (renderContent.Id == uuid)
                                return parent;
                        }
                    }
                }
                else
                {
                    if (new Guid(parent.Key.ToString()) == uuid)
                        return parent;
                }

                var child = Find(parent, uuid);
                if (child != null)
                    return child;
            }

            return null;
        }

        /// <summary>
        /// Counts visible rows. For root A expanded with 2 children, followed by collapsed root B,
        /// the child count for A is 2, so B gets index 3. If the target is B's first child, the
        /// search expands B and returns 3 + 1 = 4, which matches the rows A, a1, a2, B, b1. Returns
        /// 0 when no row matches.
        /// </summary>
        private int GetCustomTreeGridItemIndexAndExpandIfNeeded(Guid uuid)
        {
            int index = 0;
            foreach (var item in m_tree_collection)
            {
                var parent = item as CustomTreeGridItem;

                if (parent.Content.ProxyType == ProxyTypes.MaterialChildSlotProxy)
                {
                    var contents = new RenderContentCollection();
                    if (parent.Content.GetUnderlyingInstances(ref contents))
                    {
                        foreach (var renderContent in contents)
                        {
                            if (renderContent.Id == uuid)
                                return index;
                        }
                    }
                }
                else
                {
                    if (new Guid(parent.Key.ToString()) == uuid)
                        return index;
                }

                var childIndex = 0;
                var itemFound = FindIndexAndExpandIfNeeded(parent, uuid, ref childIndex);
                if (itemFound != -1)
                {
                    // The recursive search has normally expanded this already; this ensures the
                    // root is open before its row offset is used.
                    if (!parent.Expanded)
                        parent.Expanded = true;

                    return index + childIndex;
                }
                else
                {
                    // A collapsed root contributes no child rows, so its net child count (0 after
                    // the recursion's adjustment) is added only when it is expanded.
                    if (parent.Expanded)
                        index += childIndex;
                }

                index++;
            }

            return 0;
        }

        /// <summary>
        /// index is a running row offset below the starting node. Each child adds one row before
        /// the search recurses into it. On a match, every collapsed node on the path is expanded
        /// and reloaded, innermost first. When nothing matches under a collapsed node, the rows
        /// added for its direct children are subtracted again.
        /// </summary>
        private int FindIndexAndExpandIfNeeded(CustomTreeGridItem node, Guid uuid, ref int index)
        {
            if (node.Content.ProxyType == ProxyTypes.MaterialChildSlotProxy)
            {
                var contents = new RenderContentCollection();
                if (node.Content.GetUnderlyingInstances(ref contents))
                {
                    foreach (var renderContent in contents)
                    {
                        if (renderContent.Id == uuid)
                            return index;
                    }
                }
            }
            else
            {
                if (new Guid(node.Key.ToString()) == uuid)
                    return index;
            }

            if (node.Children == null)
                return -1;

            var count = 0;
            foreach (CustomTreeGridItem child in node.Children)
            {
                count++;
                index++;
                var result = FindIndexAndExpandIfNeeded(child, uuid, ref index);
                if (result != -1)
                {
                    if (!node.Expanded)
                    {
                        node.Expanded = true;
                        m_tree_view.ReloadItem(node);
                    }

                    return result;
                }   
            }

            if (!node.Expanded)
                index -= count;

            return -1;
        }

        /// <summary>
        /// Depth-first search from node using the same matching rule as GetCustomTreeGridItem; it
        /// returns the first match in pre-order, or null.
        /// </summary>
        private CustomTreeGridItem Find(CustomTreeGridItem node, Guid uuid)
        {
            if (node.Content.ProxyType == ProxyTypes.MaterialChildSlotProxy)
            {
                var contents = new RenderContentCollection();
                if (node.Content.GetUnderlyingInstances(ref contents))
                {
                    foreach (var renderContent in contents)
                    {
                        if (renderContent.Id == uuid)
                            return node;
                    }
                }
            }
            else
            {
                if (new Guid(node.Key.ToString()) == uuid)
                    return node;
            }

            if (node.Children == null)
                return null;

            foreach (CustomTreeGridItem child in node.Children)
            {
                var result = Find(child, uuid);
                if (result != null)
                    return result;
            }

            return null;
        }

        /// <summary>
        /// Only view-model entries whose content is top level become root rows. Each root's
        /// descendants come from its content's own child chain, not from other entries in the
        /// collection.
        /// </summary>
        private void CreateTreeCollection()
        {
            var collection = ViewModel.Collection;

            for (int i = 0; i < collection.Count; i++)
            {
                var parent = new CustomTreeGridItem
                {
                    Name = collection[i].Name,
                    Key = collection[i].Id.ToString(),
                    Content = collection[i].Content
                };

                if (collection[i].Content.TopLevel)
                    m_tree_collection.Add(parent);

                AddChild(parent, collection[i].Content);
            }
        }

        /// <summary>
        /// Walks the FirstChild and NextSibling chain and recurses, so the tree mirrors the full
        /// content hierarchy below data.
        /// </summary>
        private void AddChild(TreeGridItem parent, RenderContent data)
        {
            var child = data.FirstChild;
            while (child != null)
            {
                var parentChildItem = new CustomTreeGridItem
                {
                    Name = child.Name, 
                    Key = child.Id.ToString(),
                    Content = child
                };

                parent.Children.Add(parentChildItem);
                AddChild(parentChildItem, child);

                child = child.NextSibling;
            }
        }

        /// <summary>
        /// Checking the box opens the tree to 200 pixels, and unchecking it collapses the tree to
        /// 0. On macOS the thumbnail view is also resized by 200, taking its height from
        /// PreferredGridHeight at the new width; a width of 600 becomes 400 when the tree opens.
        /// The setting is saved only when the checkbox has a value.
        /// </summary>
        void OnShowTreeViewChanged(object sender, EventArgs e)
        {
            if (m_show_tree_view_cb.Checked.GetValueOrDefault())
            {
                if (HostUtils.RunningOnWindows)
                    m_splitter.Position = 200;

                if (HostUtils.RunningOnOSX)
                {
                    var size = new Eto.Drawing.Size(m_thumbview.Width - 200, m_thumbview.PreferredGridHeight(m_thumbview.Width - 200));
                    m_splitter.Position = 200;
                    m_thumbview.Size = size;
                }
            }
            else
            {
                if (HostUtils.RunningOnWindows)
                    m_splitter.Position = 0;

                if (HostUtils.RunningOnOSX)
                {
                    var size = new Eto.Drawing.Size(m_thumbview.Width + 200, m_thumbview.PreferredGridHeight(m_thumbview.Width + 200));
                    m_splitter.Position = 0;
                    m_thumbview.Size = size;
                }
            }

            if (m_show_tree_view_cb.Checked != null)
                SaveShowTreeView(m_show_tree_view_cb.Checked.Value);            
        }

        /// <summary>
        /// Refreshes only if ViewModelActivated has already run: it reloads preview settings,
        /// displays the data and reapplies the selection.
        /// </summary>
        protected override void OnLoadComplete(EventArgs e)
        {
            base.OnLoadComplete(e);

            if (ViewModel != null && m_view_model_activated)
            {
                ViewModel.GetPreviewSettings();
                ViewModel.DisplayData(false);
                ViewModel.SelectData();
            }
        }

        /// <summary>
        /// Both the thumbnail view and the tree send selections here, so the view model holds the
        /// one selection that ViewModelChanged pushes back out.
        /// </summary>
        void OnItemSelection(object sender, SelectionEventArgs e)
        {
            ViewModel.SelectContents(e.Collection);
        }

        /// <summary>
        /// Subscribes once and displays the data; later calls do nothing until UnHookViewModel
        /// clears the flag.
        /// </summary>
        public void HookViewModel()
        {
            if (!m_hook)
            {
                ViewModel.PropertyChanged += ViewModelChanged;
                ViewModel.DisplayData(false);

                m_hook = true;
            }
        }

        public void UnHookViewModel()
        {
            if (m_hook)
            {
                ViewModel.PropertyChanged -= ViewModelChanged;

                m_hook = false;
            }
        }

        /// <summary>
        /// The flag is set before the null check. Preview settings load only when the thumbnail
        /// width and height are both 0, which is taken as not yet loaded. The environment grid
        /// width starts as the page width and falls back to the thumbnail width when the page has
        /// no positive width yet. Hooking happens before the tree is filled from the view model's
        /// collection.
        /// </summary>
        public void ViewModelActivated()
        {
            m_view_model_activated = true;

            if (ViewModel == null)
                return;

            if (m_thumbview != null)
                m_thumbview.ViewModel = ViewModel;

            ViewModel.HasEditor = false;
            ViewModel.Kind = Kind;
            ViewModel.ThumbWidthEnvironmentGrid = Width;

            if (ViewModel.ThumbWidth == 0 && ViewModel.ThumbHeigth == 0)
            {
                ViewModel.GetPreviewSettings();

                if (ViewModel.ThumbWidthEnvironmentGrid <= 0)
                    ViewModel.ThumbWidthEnvironmentGrid = ViewModel.ThumbWidth;

                SetPreviewSettings();
            }

            HookViewModel();

            PopulateTreeView();
        }

        /// <summary>
        /// Dispatches on the property name; each branch is checked independently. Collection
        /// rebuilds both the thumbnails and the tree, which queues icons again. Selection syncs the
        /// thumbnails, the tree and the description. For GetPreviewSettings the slider is set with
        /// the handlers detached, so OnThumbSizeChanged does not write the value back.
        /// </summary>
        void ViewModelChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Collection"))
            {
                SetCollection();
                PopulateTreeView();
            }

            if (e.PropertyName.Equals("UpdateContent"))
                m_thumbview.UpdateThumbnail(ViewModel.UpdateContent);

            if (e.PropertyName.Equals("Selection"))
            {
                var collection = ViewModel.GetSelectionDirectlyFromDataSource;

                UpdateSelection();

                SetTreeViewSelection(collection);
                SetDescription(collection);
            }

            if (e.PropertyName.Equals("GetPreviewSettings"))
            {
                SetPreviewSettings();
                UnRegisterControls();
                m_thumb_size_slider.Value1 = ViewModel.GetSizePercentage();
                RegisterControls();
            }

            if (e.PropertyName.Equals("Kind"))
                m_thumbview.Kind = ViewModel.Kind;

            if (e.PropertyName.Equals("InUseMarkerStateContent"))
                m_thumbview.UpdateInUseMarkers(ViewModel.InUseMarkerStateContent);

            if (e.PropertyName.Equals("PreviewInternalThumbData"))
                m_thumbview.UpdatePreview(ViewModel.PreviewInternalThumbData);
        }

        /// <summary>
        /// Copies the view model's display options into a ContentSettings object and pushes it to
        /// the thumbnail view.
        /// </summary>
        private void SetPreviewSettings()
        {
            var size = new Size(ViewModel.ThumbWidth, ViewModel.ThumbHeigth);
            // In grid mode, environments use the stretched grid width instead of the stored thumb
            // width.
            if (ViewModel.Mode == Rhino.Render.DataSources.Modes.Grid && Kind == RenderContentKind.Environment)
                size = new Size(ViewModel.ThumbWidthEnvironmentGrid, ViewModel.ThumbHeigth);

            var settings = new ContentSettings
            {
                Mode = ViewModel.Mode,
                Size = ViewModel.Size,
                ThumbSize = size,
                ShowLabels = ViewModel.ShowLabels,
                ShowUnits = ViewModel.ShowUnits
            };

            m_thumbview.SetPreviewSettings(settings, true);
        }

        private void SetCollection()
        {
            m_thumbview.SetCollection();
        }

        private void UpdateSelection()
        {
            m_thumbview.UpdateSelection();
        }

        /// <summary>
        /// Handles a drag gesture in three phases. Down records the point and arms the reset. Each
        /// Drag step rotates the item's preview appearance by 0.05 per pixel moved, so 20 pixels to
        /// the right adds 1.0 to the X rotation, then renders a synchronous preview. Up saves
        /// metadata and regenerates the preview only if a drag actually happened.
        /// </summary>
        private void ItemImageDrag(object sender, NewItemDragEventArgs e)
        {
            if (e.Type == ItemDragType.Down)
            {
                m_ptMouse = e.Point;
                m_reset_preview_request = true;
            }

            if (e.Type == ItemDragType.Drag)
            {
                var content = e.Item.InternalThumbData.Content;
                var drag_mode_preview_appearance = e.Item.InternalThumbData.PreviewAppearance;

                if (m_reset_preview_request)
                {
                    m_reset_preview_request = false;
                    ViewModel.ResetPreviewRequest(e.Item.InternalThumbData);
                }

                var angleX = drag_mode_preview_appearance.RotationX() + (e.Point.X - m_ptMouse.X) * 0.05;
                drag_mode_preview_appearance.SetRotationX(ClampAngle(angleX));

                var angleY = drag_mode_preview_appearance.RotationY() + (e.Point.Y - m_ptMouse.Y) * 0.05;
                drag_mode_preview_appearance.SetRotationY(ClampAngle(angleY));

                var retval = Rhino.Commands.Result.Nothing;
                var bitmap = ViewModel.GenerateQuickContentPreview(content, true, drag_mode_preview_appearance, SceneServerDataUsage.Synchronous, 1, ref retval).ToEto();

                // The thumbnail image is replaced only when rendering succeeded; otherwise the
                // previous image stays.
                if (Rhino.Commands.Result.Success == retval)
                {
                    e.Item.Image = bitmap;
                    m_thumbview.Invalidate();
                }

                m_ptMouse = e.Point;
            }

            if (e.Type == ItemDragType.Up)
            {
                if (!m_reset_preview_request)
                {
                    ViewModel.SaveMetaData();
                    ViewModel.CreatePreviewImage(e.Item.InternalThumbData, true, false);
                }
            }
        }

        /// <summary>
        /// Wraps an angle into the range 0 to 2π, looping so several turns are handled. For
        /// example, -0.5 becomes about 5.783, 7.0 becomes about 0.717, and exactly 2π is kept.
        /// </summary>
        private double ClampAngle(double dAngle)
        {
            const double two_pi = 6.28318530717958623;
            while (dAngle < 0.0)
            {
                dAngle += two_pi;
            }

            while (dAngle > two_pi)
            {
                dAngle -= two_pi;
            }

            return dAngle;
        }

        /// <summary>
        /// Closes the owning browser, passing true; nothing happens before a view model is
        /// assigned.
        /// </summary>
        void DoubleClick(object sender, EventArgs e)
        {
            if (ViewModel == null)
                return;

            m_ctb.Close(true);
        }

        /// <summary>
        /// Passes whether the click landed on an item to the browser's context menu, using the
        /// content-type-browser tile context.
        /// </summary>
        void ControlClick(object sender, ControlClickEventArgs e)
        {
            if (ViewModel == null)
                return;

            var onItem = e.OnItem;
            m_ctb.SetContextMenu(onItem, RenderUICommandContext.ContentTypeBrowserDialogTile);
        }
    }
}
