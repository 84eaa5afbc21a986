/*
 * Shows a dialog that lets the user pick one render content, such as a material, texture or
 * environment, from a document as a thumbnail grid. A native back end is created on the document
 * and the allowed kinds, and it feeds an RdkThumbnaillistViewModel. The view model reports changes
 * through PropertyChanged, and ViewModelChanged forwards them to a ThumbnailViewEx and to a
 * description label. Selections made in the grid go back to the view model. When it reports a new
 * selection, the dialog updates the label and InstanceId, which is empty unless exactly one
 * content is selected. Dragging a thumbnail rotates its preview. An optional New button asks the
 * user to create content and then selects it.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;
using RDK.Controls.Thumbnaillist;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using RDK.Controls.ThumbnailUI;

namespace RDK.Panels.ContentInstanceBrowser
{
    using RenderContent = Rhino.Render.RenderContent;
    /// <summary>
    /// The constructor must run InitializeBackEnd before InitializeControls, because the thumbnail
    /// view is built around m_view_model. ViewModelActivated comes last, because hooking the view
    /// model routes its changes to controls that must already exist.
    /// </summary>
    internal class ContentInstanceBrowser : RdkDialog
    {
        readonly RhinoDoc m_doc;

        readonly DataSources.InstanceIdArray m_selected_array;
        readonly RenderContentKindList m_kind_list;
        readonly RenderContentKind m_kind;
        ThumbnailViewEx m_thumbview;
        RdkThumbnaillistViewModel m_view_model;
        List<Thumbnail> m_thumbs;
        Scrollable m_scrollable;
        RdkBackEnd m_back_end;
        /// <summary>
        /// Holds the single selected content's id, or Guid.Empty. Callers read it through
        /// InstanceId once the dialog closes.
        /// </summary>
        Guid m_instanceId;
        readonly uint m_cce_flags;
        /// <summary>
        /// Set by ViewModelActivated; OnLoadComplete refreshes the data only when it is true.
        /// </summary>
        private bool m_view_model_activated;
        private bool m_hook;
        /// <summary>
        /// Set true on mouse down and cleared by the first drag move. If it is still true on mouse
        /// up, no drag happened and nothing is saved.
        /// </summary>
        private bool m_reset_preview_request;

        public RenderContentKindList KindList
        {
            get
            {
                return m_kind_list;
            }
        }

        public RhinoDoc Doc
        {
            get
            {
                return m_doc;
            }
        }

        public Guid InstanceId
        {
            get { return m_instanceId; }
        }

        public ContentInstanceBrowser(RhinoDoc doc, RenderContentKindList allowedKinds, uint cce_flags)
        {
            m_doc = doc;
            m_kind_list = allowedKinds;
            // SingleKind supplies the one kind that sets the title, thumbnail layout and
            // environment sizing. The title word falls to "Content" when that kind is None.
            m_kind = m_kind_list.SingleKind();
            m_cce_flags = cce_flags;
            m_selected_array = new DataSources.InstanceIdArray();      
            m_instanceId = Guid.Empty;

            MinimumSize = new Eto.Drawing.Size(300, 300);

            string name = "";
            if (m_kind == RenderContentKind.Environment)
            {
                name = Localization.LocalizeString("Environment", 845);
            }
            if (m_kind == RenderContentKind.Material)
            {
                name = Localization.LocalizeString("Material", 847);
            }
            if (m_kind == RenderContentKind.Texture)
            {
                name = Localization.LocalizeString("Texture", 851);
            }
            if (m_kind == RenderContentKind.None)
            {
                name = Localization.LocalizeString("Content", 949);
            }

            Title = Localization.LocalizeString("Select ", 950) + name;
            WindowState = Eto.Forms.WindowState.Normal;
            Resizable = true;
            Result = false;

            InitializeBackEnd();

            InitializeControls();

            InitializeLayout();

            ViewModelActivated();
        }

        /// <summary>
        /// Guid.Empty only clears the stored id and leaves the view's selection alone. An id not
        /// found in the view model's collection sends an empty collection to SelectContents.
        /// </summary>
        public void SelectInstance(Guid instance)
        {
            m_instanceId = instance;
            if (m_instanceId != Guid.Empty)
            {
                RenderContentCollection collection = new RenderContentCollection();

                InternalThumbData data = GetContent(m_instanceId);
                if (data != null)
                {
                    collection.Append(data.Content);
                }

                m_view_model.SelectContents(collection);
            }
        }

        void InitializeBackEnd()
        {
            Guid provider = Rhino.UI.Controls.DataSource.ProviderIds.ContentSelection;
            m_view_model =
                new RdkThumbnaillistViewModel(provider);


            // The back end is created natively on the document's runtime serial number and the
            // native pointers of the kind list and view model, so both must exist first.
            m_back_end =
                new RdkBackEnd(UnsafeNativeMethods.RdkInitializeContentInstanceBrowserBackEnd_Eto(
                    m_doc.RuntimeSerialNumber, m_kind_list.CppPointer, m_view_model.CppPointer));
        }

        void InitializeControls()
        {
            DefaultButton = new Button() { Text = HostUtils.RunningOnWindows ? Localization.LocalizeString("OK", 834) : Localization.LocalizeString("Apply", 835) };
            DefaultButton.Click += (sender, e) => Close(true);

            AbortButton = new Button() { Text = Localization.LocalizeString("Cancel", 836) };
            AbortButton.Click += (sender, e) => Close(false);

            m_help_btn = new Button() { Text = Localization.LocalizeString("Help", 951) };
            m_help_btn.Click += (sender, e) => DisplayHelp();

            m_new_btn = new Button() { Text = Localization.LocalizeString("New", 952) };
            m_new_btn.Click += (sender, e) => OnNewClick();

            m_content_description_lb = new Label();

            m_thumbs = new List<Thumbnail>();

            // The width of 1 lets the stretching stack size the thumbnail view to the scrollable
            // rather than to a width of its own.
            StackLayout sl = new StackLayout { Orientation = Orientation.Vertical, HorizontalContentAlignment = HorizontalAlignment.Stretch, VerticalContentAlignment = VerticalAlignment.Top, Width = 1};
            m_scrollable = new Scrollable();

            m_thumbview = new ThumbnailViewEx(m_view_model, m_scrollable);
            m_thumbview.Kind = m_kind;
            m_thumbview.HideAddButton = true;
            m_thumbview.OnNewItemImageDrag += ItemImageDrag;
            m_thumbview.SizeChanged += ThumbViewSizeChanged;
            m_thumbview.OnItemSelection += OnItemSelection;

            m_scrollable.Border = BorderType.None;
            sl.Items.Add(new Eto.Forms.StackLayoutItem(m_thumbview, true));
            m_scrollable.Content = sl;
            m_scrollable.Padding = 2;
        }

        void InitializeLayout()
        {
            var customLayout = new TableLayout
            {
                Spacing = new Eto.Drawing.Size(10, 10),
                Rows =
                    {
                        new TableRow(
                            new TableCell(m_new_btn, false),
                            new TableCell(null, true),
                            new TableCell(DefaultButton, false),
                            new TableCell(AbortButton, false),
                            new TableCell(m_help_btn, false)
                        )

                    }

            };

        var tableRow1 = new TableRow(customLayout) { ScaleHeight = false };
            var tableRow2 = new TableRow(m_scrollable) { ScaleHeight = true };
            var tableRow3 = new TableRow(m_content_description_lb) { ScaleHeight = false };

            
            // cce_flags is a bit set. Without the 0x1 bit the New button stays in the layout but
            // is hidden.
            if (!((CCEFlags)m_cce_flags).HasFlag(CCEFlags.rdkcce_NewButton))
            {
                m_new_btn.Visible = false;
            }
           
            // Rows run top to bottom: thumbnails, which take all extra height, then the
            // description label, then the button bar.
            TableLayout layout = new TableLayout {
                Padding = 10,
                Spacing = new Eto.Drawing.Size(10, 10),
                Rows = { tableRow2, tableRow3, tableRow1 }
            };

            Content = layout;
        }

        /// <summary>
        /// With more than one selected content the id becomes Guid.Empty. With exactly one it
        /// becomes that content's Id. An empty collection leaves the previous id unchanged.
        /// </summary>
        void SetInstanceId(RenderContentCollection collection)
        {
            if (collection.Count() > 1)
            {
                m_instanceId = Guid.Empty;
                return;
            }
            foreach (RenderContent content in collection)
            {
                m_instanceId = content.Id; return;
            }
        }

        /// <summary>
        /// Several selected contents show a count such as "3 contents selected.". One shows its
        /// name and type description on two lines. An empty collection leaves the label's text as
        /// it was.
        /// </summary>
        void SetDescription(RenderContentCollection collection)
        {
            if (collection.Count() > 1)
            {
                m_content_description_lb.Text = Localization.LocalizeString(collection.Count().ToString() + " contents selected.", 830);
                return;
            }
            foreach (RenderContent content in collection)
            {
                string info = "";
                info += Localization.LocalizeString("Name: ", 953);
                info += content.DisplayName;
                info += Environment.NewLine;
                info += Localization.LocalizeString("Description: ", 954);
                info += content.TypeDescription;
                m_content_description_lb.Text = info;
                return;
            }
            return;
        }

        /// <summary>
        /// Only environments in automatic-width mode follow the scrollable's width. For a width of
        /// 402, the grid width becomes 400 and each item becomes 394 wide at the view's current
        /// thumbnail height. The early return when the grid width already matches stops repeated
        /// size events from rerunning the layout at the same width.
        /// </summary>
        void ThumbViewSizeChanged(object sender, System.EventArgs e)
        {
            if (m_thumbview.Mode == Modes.AutomaticWidthFixHeight && m_kind == RenderContentKind.Environment)
            {
                if (m_scrollable.Width < 1)
                {
                    return;
                }
                if (m_view_model == null)
                {
                    return;
                }

                if (m_view_model.ThumbWidthEnvironmentGrid == m_scrollable.Width - 2)    
                {
                    return;
                }

                m_view_model.ThumbWidthEnvironmentGrid = m_scrollable.Width - 2;            

                m_thumbview.DisplayUI();

                // The first DisplayUI uses the new grid width. The items are then resized and
                // marked small, and the second DisplayUI lays them out again.
                foreach (NewItemEx item in m_thumbview.Items)
                {
                    item.ThumbSize = new Eto.Drawing.Size(m_scrollable.Width - 8, m_thumbview.ThumbnailSize.Height);
                    item.SizeMode = Sizes.Small;
                }

                m_thumbview.DisplayUI();
            }
        }

        /// <summary>
        /// Does a linear search of the view model's current collection, returning null when the id
        /// isn't there.
        /// </summary>
        InternalThumbData GetContent(Guid uuid)
        {
            foreach (var data in m_view_model.Collection)
            {
                if (data.Id == uuid)
                {
                    return data;
                }
            }
            return null;
        }

        /// <summary>
        /// Clears the field after disposing, so further calls do nothing.
        /// </summary>
        public void DisposeBackEnd()
        {
            if (m_back_end != null)
            {
                m_back_end.Dispose();
                m_back_end = null;
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        /// <summary>
        /// The view model is refreshed here, after the view exists, in this order: preview
        /// settings, data, then selection.
        /// </summary>
        protected override void OnLoadComplete(EventArgs e)
        {
            base.OnLoadComplete(e);

            if (m_view_model != null)
            {
                if (m_view_model_activated)
                {
                    m_view_model.GetPreviewSettings();

                    m_view_model.DisplayData();
                    m_view_model.SelectData();
                }
            }
        }

        void OnItemSelection(object sender, SelectionEventArgs e)
        {
            m_view_model.SelectContents(e.Collection);
        }

        /// <summary>
        /// Besides subscribing, this asks the view model to display its data. With the guard,
        /// repeat calls neither double-subscribe nor reload.
        /// </summary>
        public void HookViewModel()
        {
            if (!m_hook)
            {
                m_view_model.PropertyChanged += ViewModelChanged;
                m_view_model.DisplayData();
                m_hook = true;
            }
        }

        public void UnHookViewModel()
        {
            if (m_hook)
            {
                m_view_model.PropertyChanged -= ViewModelChanged;
                m_hook = false;
            }
        }

        /// <summary>
        /// Sets large thumbnails in automatic-width mode and seeds the environment grid width from
        /// the dialog's current Width. If the view model reports a thumbnail size of 0 by 0, stored
        /// settings are read back. A grid width of 0 or less then falls back to ThumbWidth, and the
        /// settings are pushed to the view.
        /// </summary>
        public void ViewModelActivated()
        {
            m_view_model_activated = true;

            if (m_view_model == null)
            {
                return;
            }
            m_view_model.Size = Sizes.Large;
            m_view_model.Mode = Modes.AutomaticWidthFixHeight;
            m_view_model.SetPreviewSettings();

            m_view_model.HasEditor = false;
            m_view_model.Kind = m_kind;

            m_view_model.ThumbWidthEnvironmentGrid = Width;

            if (m_view_model.ThumbWidth == 0 && m_view_model.ThumbHeigth == 0)
            {
                m_view_model.GetPreviewSettings();

                if (m_view_model.ThumbWidthEnvironmentGrid <= 0)
                {
                    m_view_model.ThumbWidthEnvironmentGrid = m_view_model.ThumbWidth;
                }
                SetPreviewSettings();
            }

            HookViewModel();
        }

        /// <summary>
        /// Maps each view-model property name to its view update. A Selection change also rewrites
        /// the description and InstanceId. Names not listed here are ignored.
        /// </summary>
        void ViewModelChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Collection"))
            {
                SetCollection();
            }
            if (e.PropertyName.Equals("UpdateContent"))
            {
                m_thumbview.UpdateThumbnail(m_view_model.UpdateContent);
            }
            if (e.PropertyName.Equals("Selection"))
            {
                UpdateSelection();
                SetDescription(m_view_model.SelectedCollection);
                SetInstanceId(m_view_model.SelectedCollection);
            }
            if (e.PropertyName.Equals("GetPreviewSettings"))
            {
                SetPreviewSettings();
            }
            if (e.PropertyName.Equals("Kind"))
            {
                m_thumbview.Kind = m_view_model.Kind;
            }
            if (e.PropertyName.Equals("InUseMarkerStateContent"))
            {
                m_thumbview.UpdateInUseMarkers(m_view_model.InUseMarkerStateContent);
            }
            if (e.PropertyName.Equals("PreviewInternalThumbData"))
            {
                m_thumbview.UpdatePreview(m_view_model.PreviewInternalThumbData);
            }
        }

        /// <summary>
        /// Environments in automatic-width mode use the grid width instead of ThumbWidth, so their
        /// thumbnails span the scrollable.
        /// </summary>
        void SetPreviewSettings()
        {
            var size = new Eto.Drawing.Size(m_view_model.ThumbWidth, m_view_model.ThumbHeigth);
            if(m_view_model.Mode == Modes.AutomaticWidthFixHeight && m_kind == RenderContentKind.Environment)
            {
                size = new Eto.Drawing.Size(m_view_model.ThumbWidthEnvironmentGrid, m_view_model.ThumbHeigth);
            }

            ContentSettings settings = new ContentSettings {Mode = m_view_model.Mode, Size = m_view_model.Size, ThumbSize = size, ShowLabels = m_view_model.ShowLabels, ShowUnits = m_view_model.ShowUnits };

            m_thumbview.SetPreviewSettings(settings, true);            
        }

        void SetCollection()
        {
            m_thumbview.SetCollection();
        }

        void UpdateSelection()
        {
            m_thumbview.UpdateSelection();
        }

        /// <summary>
        /// Mouse down records the point, and the first drag move resets the item's pending preview
        /// request. Each move then adds 0.05 radians per pixel, horizontal movement to the X
        /// rotation and vertical movement to the Y rotation; 20 pixels to the right add 1.0 radian
        /// to X. The item image is replaced only when preview generation reports success, and
        /// m_ptMouse advances on every move so deltas stay incremental.
        /// </summary>
        void ItemImageDrag(object sender, NewItemDragEventArgs e)
        {
            if(e.Type == ItemDragType.Down)
            {
                m_ptMouse = e.Point;
                m_reset_preview_request = true;
            }         
            if (e.Type == ItemDragType.Drag)
            {
                RenderContent content = e.Item.InternalThumbData.Content;
                PreviewAppearance appearance = e.Item.InternalThumbData.PreviewAppearance;

                if (m_reset_preview_request)
                {
                    m_reset_preview_request = false;
                    m_view_model.ResetPreviewRequest(e.Item.InternalThumbData);
                }

                double rotation_x = appearance.RotationX() + (e.Point.X - m_ptMouse.X) * 0.05;
                appearance.SetRotationX(ClampAngle(rotation_x));

                double rotation_y = appearance.RotationY() + (e.Point.Y - m_ptMouse.Y) * 0.05;
                appearance.SetRotationY(ClampAngle(rotation_y));

                Rhino.Commands.Result rc = Rhino.Commands.Result.Nothing;
                Bitmap bitmap = m_view_model.GenerateQuickContentPreview(content, true, appearance, SceneServerDataUsage.Default, 1, ref rc, 0, 0).ToEto();

                if (rc == Rhino.Commands.Result.Success)
                {
                    e.Item.Image = bitmap;
                    m_thumbview.Invalidate();
                }

                m_ptMouse = e.Point;
            }
            // Metadata is saved and a full preview image is requested only if at least one drag
            // move happened since mouse down.
            if(e.Type == ItemDragType.Up)
            {
                if (!m_reset_preview_request)
                {
                    m_view_model.SaveMetaData();
                    m_view_model.CreatePreviewImage(e.Item.InternalThumbData, true, false);
                }
            }
        }

        /// <summary>
        /// Wraps an angle into 0 to 2π by whole turns, so -0.5 becomes about 5.78. Exactly 2π is
        /// returned unchanged.
        /// </summary>
        double ClampAngle(double dAngle)
        {
            double d = 2.0 * System.Math.PI;
            while (dAngle < 0.0)
                dAngle += d;
            while (dAngle > d)
                dAngle -= d;
            return dAngle;
        }

        /// <summary>
        /// The window is shrunk to at most 80% of the display bounds; for 1920 by 1080 the cap is
        /// 1536 by 864. Any zero dimension of MinimumSize is then replaced by the current size.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            if (Screen != null)
            {
                Size = Size.Min(Size, Size.Round(Eto.Forms.Screen.DisplayBounds.Size * 0.8f));
            }

            var size = MinimumSize;
            if (size.Height == 0)
                size.Height = Size.Height;

            if (size.Width == 0)
                size.Width = Size.Width;

            MinimumSize = size;
        }

        void DisplayHelp()
        {

        }

        /// <summary>
        /// The first selected content, if any, gives both the type to suggest and the content to
        /// copy from; otherwise both are Guid.Empty. The filter lists the allowed kinds, so
        /// materials and textures give "material;texture;". DisplayData runs before SelectInstance,
        /// which searches the view model's collection for the new content's id.
        /// </summary>
        void OnNewClick()
        {
            RenderContentCollection selected_collection = m_view_model.SelectedCollection;
            if (null == selected_collection)
                return;
            ContentCollectionIterator iter = selected_collection.Iterator();
            if (null == iter)
                return;
            RenderContent selected_content = iter.First();
            if (iter != null)
                iter.Dispose();

            string filter = "";
            if (m_kind_list.Contains(RenderContentKind.Environment))
                filter += "environment;";
            if (m_kind_list.Contains(RenderContentKind.Material))
                filter += "material;";
            if (m_kind_list.Contains(RenderContentKind.Texture))
                filter += "texture;";

            Guid selected_type = null == selected_content ? Guid.Empty : selected_content.TypeId;
            Guid copyFrom = null == selected_content ? Guid.Empty : selected_content.Id;
            const int level = 4;
            IntPtr pNewContent = UnsafeNativeMethods.Rdk_Globals_CreateContentByUser(m_doc.RuntimeSerialNumber, selected_type, copyFrom, filter, level);
            m_view_model.DisplayData();
            if (pNewContent != IntPtr.Zero)
            {
                RenderContent newContent = RenderContent.FromPointer(pNewContent);
                if(newContent != null)
                {
                    SelectInstance(newContent.Id);
                }
            }
        }

        #region EtoEvents

        void OnOkClick(object sender, EventArgs e)
        {
            Close(true);
        }

        void OnCancelClick(object sender, EventArgs e)
        {
            Close(false);
        }

        void OnHelpClick(object sender, EventArgs e)
        {
            DisplayHelp();
        }

        void OnNewButtonClick(object sender, EventArgs e)
        {
            OnNewClick();
        }
        #endregion

        Button m_help_btn;
        PointF m_ptMouse;
        Button m_new_btn;
        Label m_content_description_lb;

        /// <summary>
        /// Bit values for the cce_flags passed to the constructor. InitializeLayout checks
        /// rdkcce_NewButton.
        /// </summary>
        enum CCEFlags : int
        {
            rdkcce_NewButton = 0x1,
            rdkcce_EditButton = 0x2
        }
    }
}
