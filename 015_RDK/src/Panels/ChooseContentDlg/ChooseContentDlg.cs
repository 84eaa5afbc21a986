/*
 * Shows a resizable dialog in which the user picks a render content of the allowed kinds from a
 * thumbnail list. The constructor first creates a thumbnail view model bound to a native browser
 * back end for the document and kind list, then builds the controls and layout, and finally
 * configures and subscribes to the view model. View model property changes drive the thumbnail
 * view, the name and description label, and the instance id exposed when one content is selected.
 * Dragging a thumbnail rotates its quick preview, and releasing the drag saves the preview. The
 * New button asks the native side to create content by user choice and then selects it.
 */
using System;
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;
using RDK.Controls;
using RDK.Controls.Thumbnaillist;
using Rhino;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.Runtime;
using System.ComponentModel;
using static Rhino.UI.Controls.DataSource;
using EventArgs = System.EventArgs;
using RDK.Controls.ThumbnailUI;
using Rhino.UI;

namespace RDK.Panels.ChooseContentDlg
{
    using RenderContent = Rhino.Render.RenderContent;
    internal class ChooseContentDlg : RdkDialog
    {
        #region enums 
        /// <summary>
        /// Bit flags read from the cce_flags constructor argument.
        /// </summary>
        enum CCEFlags : int
        {
            /// <summary>
            /// Bit 0: cce_flags of 1 or 3 show the New button, while 0 or 2 hide it in
            /// InitializeLayout.
            /// </summary>
            rdkcce_NewButton   = (1 << 0),
            rdkcce_EditButton  = (1 << 1),
        };
        #endregion
        #region fields
        public RenderContentKindList KindList { get { return m_kind_list; } }
        public RhinoDoc Doc { get { return m_doc; } }
        public Guid InstanceId { get { return m_instanceId; } }

        RhinoDoc m_doc;
        /// <summary>
        /// Allocated in the constructor but not read anywhere in this class.
        /// </summary>
        DataSources.InstanceIdArray m_selected_array;
        RenderContentKindList m_kind_list;
        /// <summary>
        /// The single kind from the allowed list, which picks the title word and the
        /// environment-specific thumbnail sizing.
        /// </summary>
        RenderContentKind m_kind;

        ThumbnailViewEx m_thumbview;
        RdkThumbnaillistViewModel m_view_model;
        List<Thumbnail> m_thumbs;
        Scrollable m_scrollable;
        RdkBackEnd m_back_end;
        /// <summary>
        /// Holds the chosen content id only while exactly one content is selected, and Guid.Empty
        /// otherwise.
        /// </summary>
        Guid m_instanceId;
        uint m_cce_flags;
        /// <summary>
        /// Set by ViewModelActivated, and required before OnLoadComplete refreshes the view model.
        /// </summary>
        bool m_view_model_activated;
        /// <summary>
        /// Records whether ViewModelChanged is subscribed, so hooking and unhooking each happen at
        /// most once in a row.
        /// </summary>
        bool m_hook;
        /// <summary>
        /// Set at drag start and cleared on the first drag move, so the preview request is reset
        /// once per drag.
        /// </summary>
        bool m_reset_preview_request;

        Button m_help_btn;
        /// <summary>
        /// The last mouse point seen during a drag, used to compute incremental rotation deltas.
        /// </summary>
        PointF m_ptMouse;

        #endregion
        #region controls
        Button m_new_btn;
        Label m_content_description_lb;

        #endregion
        #region ctor(s)
        public ChooseContentDlg(RhinoDoc doc, RenderContentKindList allowedKinds, uint cce_flags)
        {
            // The order below matters: the back end needs the kind list, the controls need the
            // view model from the back end, and activation needs the thumbnail view.
            m_doc = doc;
            m_kind_list = allowedKinds;
            m_kind = m_kind_list.SingleKind();
            m_cce_flags = cce_flags;
            m_selected_array = new DataSources.InstanceIdArray();
            m_instanceId = Guid.Empty;

            MinimumSize = new Size(300, 300);

            string s = "";
            // When the single kind is none of these four, s stays empty and the title reads just
            // the localized "Select ".
            if (m_kind == RenderContentKind.Environment)
                s = Localization.LocalizeString("Environment", 845);
            if (m_kind == RenderContentKind.Material)
                s = Localization.LocalizeString("Material", 847);
            if (m_kind == RenderContentKind.Texture)
                s = Localization.LocalizeString("Texture", 851);
            if (m_kind == RenderContentKind.Other)
                s = Localization.LocalizeString("Content", 949);

            this.Title = Localization.LocalizeString("Select ", 950) + s;
            WindowState = WindowState.Normal;
            Resizable = true;
           
            // Defaults to false, so the dialog reports false unless the OK/Apply button closes it
            // with true.
            Result = false;

            InitializeBackEnd();
            InitializeControls();
            InitializeLayout();

            ViewModelActivated();
        }
        #endregion
        #region public interface
        /// <summary>
        /// Selects a certain instance
        /// </summary>
        /// <param name="instance">The instance id to select</param>
        public void SelectInstance(Guid instance)
        {
            // Stored even when it is Guid.Empty, but the view selection is only changed for a
            // non-empty id.
            m_instanceId = instance;

            if (m_instanceId != Guid.Empty)
            {
                RenderContentCollection collection = new RenderContentCollection();

                // If the id is not in the current collection, an empty collection is passed, which
                // selects nothing.
                InternalThumbData id = GetContent(m_instanceId);
                if (id != null)
                {
                    collection.Append(id.Content);
                }

                m_view_model.SelectContents(collection);
            }
        }
        #endregion
        #region private functions
        void InitializeBackEnd()
        {
            // The view model is created for the content selection provider, and the native back
            // end is given the document serial number, the kind list and the view model pointer.
            Guid id = ProviderIds.ContentSelection;
            m_view_model = new RdkThumbnaillistViewModel(id);
            IntPtr pBackEnd = UnsafeNativeMethods.RdkInitializeContentTypeBrowserSerialBackEnd_Eto(m_doc.RuntimeSerialNumber, m_kind_list.CppPointer, m_view_model.CppPointer);
            // Released only by DisposeBackEnd.
            m_back_end = new RdkBackEnd(pBackEnd);
        }
        void InitializeControls()
        {
            // Standard buttons.

            DefaultButton = new Button { Text = HostUtils.RunningOnWindows ? Localization.LocalizeString("OK", 834) : Localization.LocalizeString("Apply", 835) };
            // Labelled OK on Windows and Apply elsewhere, but it closes the dialog with true on
            // both.
            DefaultButton.Click += (sender, e) => { Close(true); };

            AbortButton = new Button { Text = Localization.LocalizeString("Cancel", 836) };
            AbortButton.Click += (sender, e) => { Close(false); };

            m_help_btn = new Button { Text = Localization.LocalizeString("Help", 951) };
            m_help_btn.Click += (sender, e) => { DisplayHelp(); };

            m_new_btn = new Button { Text = Localization.LocalizeString("New", 952) };
            m_new_btn.Click += (sender, e) => { OnNewClick(); };

            // Labels
            m_content_description_lb = new Label();

            // Thumbnaillist
            m_thumbs = new List<Thumbnail>();

            var sl = new StackLayout { Orientation = Orientation.Vertical, HorizontalContentAlignment = HorizontalAlignment.Stretch, VerticalContentAlignment = VerticalAlignment.Top, Width = 1 };
            m_scrollable = new Scrollable();
            // The thumbnail view draws into m_scrollable, which must already exist here; its own
            // add button is hidden because the New button is used instead.
            m_thumbview = new ThumbnailViewEx(m_view_model, m_scrollable) { Kind = m_kind, HideAddButton = true };
            m_thumbview.OnNewItemImageDrag += ItemImageDrag;
            m_thumbview.SizeChanged += ThumbViewSizeChanged;
            m_thumbview.OnItemSelection += OnItemSelection;
            m_scrollable.Border = BorderType.Bezel;

            sl.Items.Add(new StackLayoutItem(m_thumbview, true));

            m_scrollable.Content = sl;
           m_scrollable.Padding = 2;

        }
        void InitializeLayout()
        {
            var buttons_control = new TableLayout
            {
                Spacing = new Size(10, 10),
                Rows =
                {
                    new TableRow(
                        new TableCell(m_new_btn, false),
                        new TableCell(null, true),
                        new TableCell(DefaultButton, false),
                        new TableCell(AbortButton, false),
                        new TableCell(m_help_btn, false)
                        ) // end of row
                } // end of rows collection
            };
            // ScaleHeight false keeps the buttons and description at their natural height, so only
            // the thumbnail row grows when the dialog is resized.
            var buttons_row = new TableRow(buttons_control) { ScaleHeight = false };


            var thumbview_row = new TableRow(m_scrollable) { ScaleHeight = true };
            var description_row = new TableRow(m_content_description_lb) { ScaleHeight = false };

            var cce_flags = (CCEFlags)m_cce_flags;
            // Only the New button bit is consulted here.
            if (!cce_flags.HasFlag(CCEFlags.rdkcce_NewButton))
                m_new_btn.Visible = false;

            var total_controls = new TableLayout
            {
                Padding = 10,
                Spacing = new Size(10, 10),
                Rows =
                {
                    thumbview_row,
                    description_row,
                    buttons_row
                } // end of rows collection
            };

            Content = total_controls;
        }
        /// <summary>
        /// With zero items or more than one item the id is cleared.
        /// </summary>
        void SetInstanceId(RenderContentCollection collection)
        {
            // For example, a selection of 2 contents, or of none, clears the id.
            if (collection.Count() != 1)
            {
                m_instanceId = Guid.Empty;
                return;
            }

            // Takes the single element and stops.
            foreach (RenderContent rc in collection)
            {
                m_instanceId = rc.Id;
                break;
            }
           
        }
        void SetDescription(RenderContentCollection collection)
        {
            // More than one selection shows a count; for example, 3 selected gives a text starting
            // with "3".
            if (collection.Count() > 1)
            {
                m_content_description_lb.Text = Localization.LocalizeString(collection.Count().ToString() + " contents selected.", 830);
                return;
            }

            // With exactly one content, this shows its name and type description; with none, the
            // loop body never runs and the label keeps its previous text.
            foreach (RenderContent rc in collection)
            {
                string s = "";
                s += Localization.LocalizeString("Name: ", 953) + rc.DisplayName + Environment.NewLine;
                s += Localization.LocalizeString("Description: ", 954) + rc.TypeDescription;
                m_content_description_lb.Text = s;
                break;
            }
        }
        void ThumbViewSizeChanged(object sender, EventArgs e)
        {
            // Adjust the thumbnail size to the screen width different by 2.
            // This does the effect automatically adjust the thumbnail width to the window size
            if (m_thumbview.Mode == Modes.CoarseGrid && m_kind == RenderContentKind.Environment)
            {
                // Ignores sizes before the scrollable has a usable width.
                if (m_scrollable.Width < 1)
                    return;

                if (m_view_model == null)
                    return;

                // Returns early when the width is unchanged, so a resize that keeps the same width
                // does no redraw work.
                if (m_view_model.ThumbWidthEnvironmentGrid == m_scrollable.Width - 2)
                    return;

                // For example, a scrollable 400 wide gives a grid thumbnail width of 398 and
                // per-item thumbnails 392 wide.
                m_view_model.ThumbWidthEnvironmentGrid = m_scrollable.Width - 2;
                m_thumbview.DisplayUI();

                foreach (NewItemEx i in m_thumbview.Items)
                {
                    i.ThumbSize = new Size(m_scrollable.Width - 8, m_thumbview.ThumbnailSize.Height);
                    i.SizeMode = Sizes.Automatic;
                }
                // Redraws again after the per-item sizes change, since the first DisplayUI ran
                // before them.
                m_thumbview.DisplayUI();
            }
        }

        /// <summary>
        /// A linear search of the view model collection by id that returns null when nothing
        /// matches.
        /// </summary>
        InternalThumbData GetContent(Guid uuid)
        {
            foreach (InternalThumbData id in m_view_model.Collection)
            {
                if (id.Id == uuid)
                    return id;
            }
            return null;
        }

        public void DisposeBackEnd()
        {
            // Nulling the field makes a second call a no-op.
            if (m_back_end != null)
            {
                m_back_end.Dispose();
                m_back_end = null;
            }
        }

        protected override void OnClosing (CancelEventArgs e)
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

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // Caps the window at 80% of the screen; for example, a 1920x1080 display limits it to
            // 1536x864.
            if (Screen != null)
                Size = Size.Min(Size, Size.Round(Screen.DisplayBounds.Size * 0.8f));

            var min_size = this.MinimumSize;
            // A zero minimum dimension is replaced by the current shown size.
            if (min_size.Height == 0)
                min_size.Height = this.Size.Height;
            if (min_size.Width == 0)
                min_size.Width = this.Size.Width;
            this.MinimumSize = min_size;
        }

        protected override void OnLoadComplete(EventArgs e)
        {
            base.OnLoadComplete(e);

            // Refreshes preview settings, thumbnails and selection only after ViewModelActivated
            // has run.
            if (m_view_model != null && m_view_model_activated == true)
            {

                m_view_model.GetPreviewSettings();
                m_view_model.DisplayData(false);
                m_view_model.SelectData();
            }
        }
        void OnItemSelection(object sender, SelectionEventArgs e)
        {
            m_view_model.SelectContents(e.Collection);
        }
        public void HookViewModel()
        {
            if (m_hook == false)
            {
                // Subscribing and then loading the data means the resulting Collection change
                // already reaches ViewModelChanged.
                m_view_model.PropertyChanged += ViewModelChanged;
                m_view_model.DisplayData(false);
                m_hook = true;
            }
        }
        public void UnHookViewModel()
        {
            if (m_hook == true)
            {
                // Unsubscribes only if subscribed, keeping m_hook consistent with the event list.
                m_view_model.PropertyChanged -= ViewModelChanged;
                m_hook = false;
            }
        }

        public void ViewModelActivated()
        {
            // The flag is set before the null check, so OnLoadComplete still checks m_view_model
            // itself.
            m_view_model_activated = true;

            if (m_view_model == null)
                return;

            m_view_model.Size         = Sizes.Fast;
            m_view_model.Mode         = Modes.Grid;

            m_view_model.SetPreviewSettings();
            m_view_model.HasEditor     = false;
            m_view_model.Kind          = m_kind;
            m_view_model.ThumbWidthEnvironmentGrid = this.Width;

            // When no thumbnail size has been set, the stored preview settings are loaded, and the
            // environment grid width falls back to ThumbWidth when it is zero or negative.
            if (m_view_model.ThumbWidth == 0 && m_view_model.ThumbHeigth == 0)
            {
                m_view_model.GetPreviewSettings();

                if (m_view_model.ThumbWidthEnvironmentGrid <= 0)
                    m_view_model.ThumbWidthEnvironmentGrid = m_view_model.ThumbWidth;

                SetPreviewSettings();
            }

            // Subscribes last, after the view model is fully configured.
            HookViewModel();
        }

        void ViewModelChanged(object sender, PropertyChangedEventArgs e)
        {
            // The property names are independent checks, so each matching name is handled.
            if (e.PropertyName.Equals("Collection"))
                SetCollection();
            if (e.PropertyName.Equals("UpdateContent"))
            {
                m_thumbview.UpdateThumbnail(m_view_model.UpdateContent);
            }
            // Updates the thumbnails, then the label, then the instance id from the same selected
            // collection.
            if (e.PropertyName.Equals("Selection"))
            {
                UpdateSelection();
                SetDescription(m_view_model.SelectedCollection);
                SetInstanceId(m_view_model.SelectedCollection);
            }
            if (e.PropertyName.Equals("GetPreviewSettings"))
                SetPreviewSettings();
            if (e.PropertyName.Equals("Kind"))
                m_thumbview.Kind = m_view_model.Kind;
            if (e.PropertyName.Equals("InUseMarkerStateContent"))
                m_thumbview.UpdateInUseMarkers(m_view_model.InUseMarkerStateContent);
            if (e.PropertyName.Equals("PreviewInternalThumbData"))
            {
                m_thumbview.UpdatePreview(m_view_model.PreviewInternalThumbData);
            }
        }

        void SetPreviewSettings()
        {
            Size size = new Size(m_view_model.ThumbWidth, m_view_model.ThumbHeigth);
            // In coarse grid mode for environments, the window-fitted grid width is used; for
            // example, ThumbWidth 100 and grid width 398 give a size 398 wide.
            if (m_view_model.Mode == Modes.CoarseGrid && m_kind == RenderContentKind.Environment)
                size = new Size(m_view_model.ThumbWidthEnvironmentGrid, m_view_model.ThumbHeigth);
            ContentSettings settings = new ContentSettings
            {
                Mode = m_view_model.Mode,
                Size = m_view_model.Size,
                ThumbSize = size,
                ShowLabels = m_view_model.ShowLabels,
                ShowUnits = m_view_model.ShowUnits
            };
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

        private void ItemImageDrag(object sender, NewItemDragEventArgs e)
        {
            if (e.Type == ItemDragType.Start)
            {
                // Records the start point for the first delta and arms a one-time preview reset.
                m_ptMouse = e.Point;
                m_reset_preview_request = true;
            }
            if (e.Type == ItemDragType.Drag)
            {
                Rhino.Render.RenderContent rc = e.Item.InternalThumbData.Content;
                Rhino.Render.PreviewAppearance pa = e.Item.InternalThumbData.PreviewAppearance;

                if (m_reset_preview_request == true)
                {
                    m_reset_preview_request = false;
                    m_view_model.ResetPreviewRequest(e.Item.InternalThumbData);
                }

                // Horizontal movement changes X rotation and vertical movement changes Y rotation,
                // at 0.05 radians per pixel; for example, 20 pixels right adds 1.0.
                double x = pa.RotationX() + (e.Point.X - m_ptMouse.X) * 0.05;
                pa.SetRotationX(ClampAngle(x));

                double y = pa.RotationY() + (e.Point.Y - m_ptMouse.Y) * 0.05;
                pa.SetRotationY(ClampAngle(y));

                Rhino.Commands.Result r = Rhino.Commands.Result.Nothing;
                // The image is applied only when generation reports Success; otherwise the old
                // thumbnail stays.
                var image = m_view_model.GenerateQuickContentPreview(rc, true, pa, SceneServerDataUsage.SaveMaterialData, 1, ref r).ToEto();
                if (r == Rhino.Commands.Result.Success)
                {
                    e.Item.Image = image;
                    m_thumbview.Invalidate();
                }
                // Updating the point makes each delta relative to the previous drag event rather
                // than to the drag start.
                m_ptMouse = e.Point;
            }
            if (e.Type == ItemDragType.Up)
            {
                // The flag is false only if at least one Drag event ran since Start, so a click
                // without movement saves nothing.
                if (m_reset_preview_request == false)
                {
                    m_view_model.SaveMetaData();
                    m_view_model.CreatePreviewImage(e.Item.InternalThumbData, true, false, 0, 0);
                }
            }
        }
        /// <summary>
        /// Wraps an angle into 0 to 2π by whole turns; for example, -1.0 becomes about 5.283 and
        /// 7.0 about 0.717, while exactly 2π is kept.
        /// </summary>
        double ClampAngle(double dAngle)
        {
            double dTwoPi = 2.0 * Math.PI;

            while (dAngle < 0.0)
                dAngle += dTwoPi;
            while (dAngle > dTwoPi)
                dAngle -= dTwoPi;
            return dAngle;
        }

        void DisplayHelp()
        {
        }
        void OnNewClick()
        {
            // The first selected content, if any, serves as the template for the new content.
            RenderContentCollection rcc = m_view_model.SelectedCollection;
            RenderContent rc = null;

            // With no selected collection, nothing is created.
            if (rcc == null)
                return;

            ContentCollectionIterator rcci = rcc.Iterator();
            if (rcci == null)
                return;

            {
                rc = rcci.First();
                rcci.DeleteThis();
            }

            int flags = 4;
            string sKind = "";
            // Lists each allowed kind, for example "material;texture;" when materials and textures
            // are allowed.
            if (m_kind_list.Contains(RenderContentKind.Environment)) sKind += "environment;";
            if (m_kind_list.Contains(RenderContentKind.Material)) sKind += "material;";
            if (m_kind_list.Contains(RenderContentKind.Texture)) sKind += "texture;";

            // With no selected content, both ids are Guid.Empty.
            Guid content_id = rc == null ? Guid.Empty : rc.Id;
            Guid rc_type_id = rc == null ? Guid.Empty :rc.TypeId;

            var pContent = UnsafeNativeMethods.Rdk_Globals_CreateContentByUser(rc_type_id, content_id, sKind, flags, m_doc.RuntimeSerialNumber);

            // Refreshes the thumbnails before selecting, so the new content can be found by
            // SelectInstance.
            m_view_model.DisplayData(false);
            if (pContent != IntPtr.Zero)
            {
                // A null parent is passed, so the new content is treated as top-level.
                RenderContent new_rc = RenderContent.FromPointer(pContent, null);
                if (new_rc != null)
                    SelectInstance(new_rc.Id);
            }
        }

        #endregion
        #region Events

        void OkClick(object sender, EventArgs e) { Close(true); }
        void CancelClick(object sender, EventArgs e) { Close(false); }
        void HelpClick(object sender, EventArgs e) { DisplayHelp(); }
        void NewClick(object sender, EventArgs e) { OnNewClick(); }

        #endregion
    }
}
