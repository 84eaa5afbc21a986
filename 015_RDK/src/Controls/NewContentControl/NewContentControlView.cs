/*
 * A drawable control that stands for the current content selection as one large preview item and
 * opens a drop-down list of choices when clicked. Setting the collection, the view model or
 * display flags feeds CreateUI, which builds a single NewItemEx from the first collection entry,
 * or an "Add content" or "varies" placeholder, and OnPaint draws it. If no preview image exists
 * yet, painting asks the view model for one asynchronously. Primary clicks open the edit action or
 * a freshly built drop-down list, whose events are re-raised as this control's own events.
 * Alternate clicks start a preview drag or raise a control click, and a short timer on Windows
 * keeps a closing click from reopening the list.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Security.Policy;
using Rhino.Render;
using EG = Eto.Drawing;
using EF = Eto.Forms;
using Rhino;
using Rhino.Render.DataSources;
using Rhino.UI;
using RDK.Controls.ThumbnailUI;
using RDK.DataSources;
using RDK.Controls.Thumbnaillist;
using RDK.Controls.NewContentControlUI;
using Brushes = System.Drawing.Brushes;
using Brush = System.Drawing.Brush;
using SysDrawing = System.Drawing;

namespace RDK.Controls.NewContentControl
{
    internal class NewContentControlView : EF.Drawable, IDisposable
    {

        /// <summary>
        /// Entries the control represents; only entry 0 is drawn, and the whole list is used for
        /// the varies check and for GetSelected.
        /// </summary>
        ObservableCollection<InternalThumbData> m_collection;

        IRhRdkThumbnailList_Modes m_mode;
        /// <summary>
        /// Screen-independent point of the last mouse down, used by OnMouseMove to measure the drag
        /// distance.
        /// </summary>
        EG.PointF m_startLocation = EG.PointF.Empty;

        /// <summary>
        /// The one item that is painted; null until CreateUI has run with a non-empty visible
        /// rectangle.
        /// </summary>
        NewItemEx m_item;
        bool m_show_labels;
        bool m_show_units;

        EG.Size m_thumbnailsize;
        bool m_tree_mode_only;

        RenderContentKind m_kind;
        Sizes m_size_mode;

        NewContentControlDropDownList m_drop_down_list;
        INewContentControlViewModel m_ncc;

        bool m_varies;
        bool m_show_edit_button;
        bool m_include_assignby;
        bool m_style_control = true;

        bool m_allow_drag;
        /// <summary>
        /// Item captured at an alternate-button mouse down and passed to every drag event that
        /// follows it.
        /// </summary>
        NewItemEx m_preview_item;
        bool m_preview_dragging;
        /// <summary>
        /// Set by GetVisibleRect the first time the control has a positive size; until then
        /// OnSizeChanged keeps retrying CreateUI.
        /// </summary>
        bool bCreated;
        /// <summary>
        /// Set when a primary mouse down hits the edit button, so the matching mouse up does not
        /// also open the drop-down list.
        /// </summary>
        bool bEditButtonWasClicked;
        bool m_no_image;
        EF.UITimer m_dropdown_timer;
        /// <summary>
        /// True from drop-down creation until the timer elapses or a Windows primary mouse up
        /// consumes it; while true, that mouse up is swallowed instead of reopening the list.
        /// </summary>
        bool m_drop_down_list_opened;

        public bool NoImage
        {
            get { return m_no_image; }
            set { m_no_image = value; }
        }

        public bool StyleControl
        {
            get { return m_style_control; }
            set { m_style_control = value; }
        }

        /// <summary>
        /// Passes the new state on to the drawn item and repaints, so the item greys out without a
        /// rebuild.
        /// </summary>
        public override bool Enabled
        {
            get { return base.Enabled; }
            set
            {
                base.Enabled = value;
                EnableItem(value);
            }
        }

        public NewContentControlDropDownList DropDownList
        {
            get { return m_drop_down_list; }
        }

        public bool IncludeAssignBy
        {
            get { return m_include_assignby; }
            set { m_include_assignby = value; }
        }

        /// <summary>
        /// Setting this rebuilds the item; for single content the edit button is still hidden when
        /// the content is a default instance.
        /// </summary>
        public bool ShowEditButton
        {
            get { return m_show_edit_button; }
            set
            {
                m_show_edit_button = value;
                CreateUI();
            }
        }

        public bool Varies
        {
            get { return m_varies; }
            set
            {
                m_varies = value;
                CreateUI();
            }
        }

        /// <summary>
        /// Stored only; the built item always uses Sizes.Large regardless of this value.
        /// </summary>
        public Sizes SizeMode
        {
            get
            { 
                return m_size_mode;
            }
            set
            {
                m_size_mode = value;
            }
        }
        public IRhRdkThumbnailList_Modes Mode
        {
            get
            {
                return m_mode;
            }

            // When tree-only mode is on, any different requested value is replaced by Tree, and
            // the UI is rebuilt either way.
            set
            {
                if (value != m_mode)
                {
                    if (m_tree_mode_only)
                    {
                        m_mode = IRhRdkThumbnailList_Modes.Tree;
                    }
                    else
                    {
                        m_mode = value;
                    }
                    CreateUI();
                }
            }
        }
        public RenderContentKind Kind
        {
            get { return m_kind; }
            set
            {
                m_kind = value;
            }

        }

        /// <summary>
        /// Write-only; turning it on forces Tree mode at once but does not rebuild the UI.
        /// </summary>
        public bool TreeModeOnly
        {
            set
            {
                m_tree_mode_only = value;
                if (m_tree_mode_only)
                {
                    m_mode = IRhRdkThumbnailList_Modes.Tree;
                }
            }
        }
       
        public bool ShowUnit
        {
            get { return m_show_units; }
            set
            {
                m_show_units = value;
                CreateUI();
            }
        }

        /// <summary>
        /// Only stores the size; it reaches the drawn item at the next CreateUI call.
        /// </summary>
        public EG.Size ThumbnailSize
        {
            get
            { 
                return m_thumbnailsize;
            }

            set
            {
                if (value != m_thumbnailsize)
                {
                    m_thumbnailsize = value;
                }
            }
        }

        public ObservableCollection<InternalThumbData> Collection 
        {
            get { return m_collection; }
            set
            {
                m_collection = value;
                CreateUI();
            }
        }

        public INewContentControlViewModel ViewModel
        {
            get { return m_ncc; }
            set 
            { 
                m_ncc = value;
            }
        }

        public delegate void ControlClickHandler(object sender, ControlClickEventArgs e);
        public event ControlClickHandler OnControlClick;

        public delegate void AddItemClickHandler(object sender, AddItemEventArgs e);
        public event AddItemClickHandler OnAddItemClick;

        public delegate void AssignByHandler(object sender, AssignByEventArgs e);
        public event AssignByHandler OnAssignByClick;

        public delegate void ItemImageDragHandler(object sender, NewItemDragEventArgs e);
        public event ItemImageDragHandler OnNewItemImageDrag;

        public delegate void ItemSelectionHandler(object sender, SelectionEventArgs e);
        public event ItemSelectionHandler OnItemSelection;

        public delegate void NewItemEditHandler(object sender, NewItemEditArgs e);
        public event NewItemEditHandler OnItemEdit;

        public delegate void DropDownControlClickHandler(object sender, ControlClickEventArgs e);
        public event DropDownControlClickHandler OnDropDownControlClick;


        public delegate void DropDownShownHandler(object sender, DropDownEventArgs e);
        public event DropDownShownHandler OnDropDownShown;


        /// <summary>
        /// Forwards the assign-by event with this control as the sender.
        /// </summary>
        private void AssignByClicked(object sender, AssignByEventArgs e)
        {
            OnAssignByClick(this, e);
        }
        /// <summary>
        /// Does nothing when no handler is attached; otherwise reports whether the click was on the
        /// item and which button was used.
        /// </summary>
        private void ControlClick(bool bOnItem, EF.MouseButtons mousebuttons)
        {
            if (OnControlClick == null)
            {
                return;
            }
            ControlClickEventArgs e = new ControlClickEventArgs();
            e.OnItem = bOnItem;
            e.MouseButton = mousebuttons;
            OnControlClick(this, e);
        }

        /// <summary>
        /// Defaults to List mode with labels and units shown and an empty collection.
        /// </summary>
        public NewContentControlView()
        {
            m_tree_mode_only = false;
            m_mode = IRhRdkThumbnailList_Modes.List;
            m_show_labels = true;
            m_show_units = true;
            m_collection = new ObservableCollection<InternalThumbData>();

            //Timer
            m_dropdown_timer = new EF.UITimer();
            // The 0.3 second interval is how long the control ignores a primary mouse up after the
            // drop-down closes.
            m_dropdown_timer.Interval = 0.3;//just needs a little time to avoid bug to open again on mac and win
            m_dropdown_timer.Elapsed += OnDropDownTimer;
        }

        public NewContentControlView(INewContentControlViewModel ncc) : this()
        {
            m_ncc = ncc;
        }

        /// <summary>
        /// The finalizer releases the drop-down timer as well, in case Dispose was never called.
        /// </summary>
        ~NewContentControlView()
        {
            DisposeTimers();
        }

        /// <summary>
        /// Fires once per close: it stops itself and clears the opened flag, so later clicks can
        /// open the list again.
        /// </summary>
        private void OnDropDownTimer(object sender, EventArgs e)
        {
            m_dropdown_timer.Stop();
            m_drop_down_list_opened = false;
        }
        /// <summary>
        /// Every call forces List mode, and the UI is rebuilt only if size mode, thumbnail size,
        /// mode, labels or units actually changed. For example, calling it twice with the same
        /// settings rebuilds at most once.
        /// </summary>
        public void SetPreviewSettings(ContentSettings cs)
        {
            Sizes new_size_mode = cs.Size;
            Modes new_mode = cs.Mode;
            bool new_show_labels = cs.ShowLabels;
            bool new_show_units = cs.ShowUnits;

            bool changed = false;

            if (m_size_mode != new_size_mode)
            {
                changed = true;
            }
            m_size_mode  = new_size_mode;

            if (ThumbnailSize != cs.ThumbSize)
            {
                changed = true;
            }
            ThumbnailSize = cs.ThumbSize;

            if (m_mode != IRhRdkThumbnailList_Modes.List)
            {
                changed = true;
            }
            m_mode = IRhRdkThumbnailList_Modes.List;

            if (m_show_labels != new_show_labels)
            {
                changed = true;
            }

            m_show_labels = new_show_labels;

            if (m_show_units != new_show_units)
            {
                changed = true;
            }
            m_show_units = new_show_units;

            if (changed)
            {
                CreateUI();
            }
        }

        /// <summary>
        /// Toggles the flag rather than setting it, so two calls restore the original state; each
        /// call rebuilds the UI.
        /// </summary>
        public void ShowUnits()
        {
            m_show_units = !m_show_units;
            CreateUI();
        }

        public void ShowLabels()
        {
            m_show_labels = !m_show_labels;
            CreateUI();
        }

        /// <summary>
        /// Collects the ids of the selected entries in collection order; an empty collection gives
        /// an empty array.
        /// </summary>
        public InstanceIdArray GetSelected()
        {
            InstanceIdArray arr = new InstanceIdArray();
            foreach (InternalThumbData data in m_collection)
            {
                if (data.Selected)
                {
                    arr.Append(data.Id);
                }
            }
            return arr;
        }


        /// <summary>
        /// The IsClosing check keeps Close from being called again on a list that is already
        /// closing.
        /// </summary>
        public void CloseDropDown()
        {
            if (m_drop_down_list != null)
            {
                if (m_drop_down_list.IsClosing == false)
                {
                    m_drop_down_list.Close();
                }
            }
        }

        /// <summary>
        /// Only entry 0 is shown, so changes to other entries, or to data not in the collection
        /// (index -1), are ignored.
        /// </summary>
        public void UpdateThumbnail(InternalThumbData data)
        {
            int i = m_collection.IndexOf(data);
            if (i == 0)
            {
                if (m_item != null)
                {
                    m_item.InternalThumbData = data;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// The list reloads from its own source; the argument is not passed on.
        /// </summary>
        public void SetDropDownCollection(ObservableCollection<InternalThumbData> collection)
        {
            if (m_drop_down_list != null)
            {
                m_drop_down_list.SetCollection();
            }
        }

        public void CalculateAndSetDropDownListSize()
        {
            if (m_drop_down_list != null)
            {
                m_drop_down_list.CalculateAndSetHeight();
            }
        }
        /// <summary>
        /// If the control has no size yet, nothing is built here; OnSizeChanged takes over once a
        /// size arrives.
        /// </summary>
        protected override void OnLoadComplete(EventArgs e)
        {
            base.OnLoadComplete(e);

            // calls below draw wrong size initially if drawable is not loaded
            var visRect = GetVisibleRect();
            if (visRect == EG.Rectangle.Empty)
            {
                return;
            }

            // The view model is asked to display its data before the item is built from the
            // collection.
            ViewModel.DisplayData();
            CreateUI();
        }
        /// <summary>
        /// Returns the full client area, or Empty when either side is zero or the size cannot be
        /// read; a non-empty result also marks the control as created.
        /// </summary>
        public EG.Rectangle GetVisibleRect()
        {
            try
            {
                if (this.Height > 0 && this.Width > 0)
                {
                    bCreated = true;
                    return new EG.Rectangle(0, 0, this.Width, this.Height);
                }
                else
                {
                    return EG.Rectangle.Empty;
                }
            }
            catch
            {
                return EG.Rectangle.Empty;
            }
        }
        /// <summary>
        /// Rebuilds the drawn item from scratch, so any image set earlier by UpdatePreview is
        /// dropped and fetched again on the next paint.
        /// </summary>
        public void CreateUI()
        {
            var visRect = GetVisibleRect();
            if (visRect == EG.Rectangle.Empty)
            {
                return;
            }

            // Clearing first means that a later exception leaves no stale item to draw.
            m_item = null;
            bool varies = IsVaries();

            NewItemEx item;
            if (!varies)
            {
                if (m_collection.Count > 0)
                {
                    item = new NewItemEx(IRhRdkThumbnailList_Modes.List)
                    {
                        ThumbSize = m_thumbnailsize,
                        SizeMode = Sizes.Large,
                        InternalThumbData = m_collection[0],
                        Name = m_collection[0].Name,
                        ShowLabel = false,
                        DrawUnits = false,
                        InUse = m_collection[0].InUse,
                        Selected = m_collection[0].Selected,
                        ShowEditButton = m_show_edit_button,
                        ItemType = ItemType.SingleContent,
                        NoImage = m_no_image,
                    };

                    // Default-instance content never gets an edit button, even when ShowEditButton
                    // is on.
                    if (m_collection[0] != null)
                    {
                        if (m_collection[0].Content != null)
                        {
                            if (m_show_edit_button == true)
                            {
                                if (m_collection[0].Content.IsDefaultInstance == true)
                                {
                                    item.ShowEditButton = false;
                                }
                                else
                                {
                                    item.ShowEditButton = true;
                                }
                            }
                        }
                    }

                    m_item = item;
                    m_item.Rect = visRect;
                }
                else
                {
                    // An empty collection shows an "Add content" placeholder of the current kind,
                    // with no image and no selection.
                    item = new NewItemEx(IRhRdkThumbnailList_Modes.List)
                    {
                        ThumbSize = m_thumbnailsize,
                        SizeMode = Sizes.Large,
                        InternalThumbData = null,
                        Name = Localization.LocalizeString("Add content", 341),
                        ShowLabel = false,
                        DrawUnits = false,
                        InUse = false,
                        Selected = false,
                        Image = null,
                        ItemType = ItemType.NoContentItem,
                        Kind = m_kind,
                    };

                    m_item = item;
                    m_item.Rect = visRect;
                }
            }
            else 
            {
                // Differing contents show a "varies" placeholder instead of the first entry.
                item = new NewItemEx(IRhRdkThumbnailList_Modes.List)
                {
                    ThumbSize = m_thumbnailsize,
                    SizeMode = Sizes.Large,
                    InternalThumbData = null,
                    Name = Localization.LocalizeString("varies", 456),
                    ShowLabel = false,
                    DrawUnits = false,
                    InUse = false,
                    Selected = false,
                    Image = null,
                    ItemType = ItemType.VariesItem,
                    Kind = m_kind,
                };

                m_item = item;
                m_item.Rect = visRect;               
            }

            // The item is always drawn hot, and it takes the control's enabled state at build
            // time.
            m_item.IsHot = true;
            m_item.Enabled = this.Enabled;
            Invalidate();
        }
        protected override void OnPaint(EF.PaintEventArgs e)
        {
            base.OnPaint(e);

            DrawControl(e);
        }
        /// <summary>
        /// If neither the item nor its thumb data has an image, a preview request is queued so
        /// painting is not blocked; each paint while the image is missing queues another. Once the
        /// thumb data carries an image, the next paint copies it onto the item.
        /// </summary>
        private void DrawControl(EF.PaintEventArgs e)
        {
            if (m_item != null)
            {
                if (m_item.InternalThumbData != null)
                {
                    if (m_item.Image == null && m_item.InternalThumbData.Image == null)
                    {
                        EF.Application.Instance.AsyncInvoke(() => 
                        {
                            if(m_ncc == null)
                            {
                                return;
                            }
                            m_ncc.CreatePreviewImage(m_item.InternalThumbData);
                        });
                    }
                    else if (m_item.Image == null && m_item.InternalThumbData.Image != null)
                    {
                        m_item.Image = m_item.InternalThumbData.Image;
                    }
                }
                m_item.DrawControl(e.Graphics);
            }
        }

        private void EnableItem(bool bEnable)
        {
            if (m_item != null)
            {
                m_item.Enabled = bEnable;
                Invalidate();
            }
        }
        /// <summary>
        /// Starts from the view model's Varies flag and compares each content's RenderHash against
        /// the first. For example, with the flag false and hashes 5 and 7, the second entry differs
        /// and the result is true. Any null content makes the result false, and an empty collection
        /// returns the view model's flag unchanged.
        /// </summary>
        private bool IsVaries()
        {
            string name_comp = "";
            uint hash_comp = 0;

            if (m_ncc == null)
            {
                return false;
            }

            bool ret_varies = m_ncc.Varies;
            bool name_varies = ret_varies;
            int i = 0;

            foreach (var data in m_collection)
            {
                Rhino.Render.RenderContent rc = data.Content;

                if (rc == null) 
                {
                    ret_varies = false;
                    break;
                }

                // Once a difference is known, the name or hash is not read again and an empty
                // value or zero stands in for it.
                string name = name_varies ? "" : rc.DisplayName;
                name = name ?? "";
                uint hash = ret_varies ? 0 : rc.RenderHash;

                if (i++ == 0)
                {
                    name_comp = name;
                    hash_comp = hash;
                }
                else
                {
                    if (!name_varies && !name_comp.Equals(name))
                        name_varies = true;

                    if (!ret_varies && hash_comp != hash)
                        ret_varies = true;
                }
            }
            return ret_varies;
        }        
        /// <summary>
        /// Placeholder items (add, varies) never take an image; only a single-content item is
        /// updated.
        /// </summary>
        public void UpdatePreview(InternalThumbData data)
        {
            if (m_item != null)
            {
                if (m_item.ItemType == ItemType.SingleContent)
                {
                    m_item.Image = data.Image;
                    Invalidate();
                }
            }
        }

        public void UpdateDropDownPreview(InternalThumbData thumb_data)
        {
            if (m_drop_down_list != null)
            {
                m_drop_down_list.UpdateDropDownPreview(thumb_data);
            }
        }
        /// <summary>
        /// Raises the shown event before anything is built, then places a new list one pixel below
        /// the control's bottom-left corner in screen coordinates, with the control's width.
        /// </summary>
        private void ShowDropDownList()
        {
            DropDownEventArgs ddea = new DropDownEventArgs();
            ddea.Shown = true;
            DropDownShown(this, ddea);
            EG.PointF btnPoint = PointToScreen(new EG.PointF(0, Height));

            btnPoint.Y += 1;//offset for border

            CreateDropDownList();
            m_drop_down_list.Point = btnPoint;
            m_drop_down_list.Location = new EG.Point(btnPoint);
            m_drop_down_list.Width = this.Width;
            CalculateAndSetDropDownListSize();
            m_drop_down_list.Show();

            // Show() overwrites the Location of the dropdownlist,
            // but we set it above for example to be able to write the preview correctly.
            // So set it again this time after Show().
            m_drop_down_list.Location = new EG.Point(btnPoint);

            m_drop_down_list.DisplayUI();
            // The height is computed again after pending layout has run, so it uses the list's
            // final content.
            EF.Application.Instance.AsyncInvoke(CalculateAndSetDropDownListSize);
        }

        /// <summary>
        /// Deferred to the UI queue, so the rebuild happens after the current event has finished.
        /// </summary>
        public void ReCreateDropDownList()
        {
            EF.Application.Instance.AsyncInvoke(() => {
                CreateDropDownList();
            });
        }
        /// <summary>
        /// A new list is built on every open. Handlers are removed from the previous list first, so
        /// it can no longer raise events through this control.
        /// </summary>
        private void CreateDropDownList()
        {
            if (m_ncc == null)
            {
                return;
            }

            if (m_drop_down_list != null)
            {
                m_drop_down_list.OnAddItem -= AddItemClick;
                m_drop_down_list.OnAssignBy -= AssignByClick;
                m_drop_down_list.OnItemSelection -= OnDropDownItemSelection;
                m_drop_down_list.OnControlClick -= DropDownControlClick;
                m_drop_down_list.OnClose -= OnDropDownClose;
            }

            m_drop_down_list = new NewContentControlDropDownList(this, m_ncc, m_kind, m_include_assignby, m_style_control);

            // On macOS the list is owned by the parent window.
            if (Rhino.Runtime.HostUtils.RunningOnOSX)
                m_drop_down_list.Owner = ParentWindow;
            
            m_drop_down_list.Width = this.Width;
            m_drop_down_list.OnAddItem += AddItemClick;
            m_drop_down_list.OnAssignBy += AssignByClick;
            m_drop_down_list.OnItemSelection += OnDropDownItemSelection;
            m_drop_down_list.OnControlClick += DropDownControlClick;

            // Marks the list as opened so the click that later closes it is not read as a new open
            // request on Windows.
            m_drop_down_list_opened = true;
            m_drop_down_list.OnClose += OnDropDownClose;
        }

        /// <summary>
        /// Moves an existing list so it stays under the control, for example after the window has
        /// moved.
        /// </summary>
        public void SetDropDownLocation()
        {
            if (m_drop_down_list != null)
            {
                EG.PointF btnPoint = PointToScreen(new EG.PointF(0, Height));
                btnPoint.Y += 1;//offset for border
                m_drop_down_list.Point = btnPoint;
                m_drop_down_list.Location = new EG.Point(btnPoint);
            }
        }

        /// <summary>
        /// On Windows the timer is restarted, so the 0.3 second grace period counts from this
        /// close.
        /// </summary>
        private void OnDropDownClose(object sender, EventArgs e)
        {
            if (Rhino.Runtime.HostUtils.RunningOnWindows && m_dropdown_timer != null)
            {
                m_dropdown_timer.Stop();
                m_dropdown_timer.Start();
            }

            DropDownEventArgs ddea = new DropDownEventArgs();
            ddea.Shown = false;
            DropDownShown(this, ddea);
        }
        private void AddItemClick(object sender, AddItemEventArgs e)
        {
            if (OnAddItemClick == null)
            {
                return;
            }
            OnAddItemClick(this, e);
        }
        /// <summary>
        /// The list is closed before the assign-by event is forwarded.
        /// </summary>
        private void AssignByClick(object sender, AssignByEventArgs e)
        {
            CloseDropDown();

            if (OnAssignByClick == null)
            {
                return;
            }
            OnAssignByClick(this, e);
        }
        /// <summary>
        /// Alternate-button selections never close the list; other buttons close it only when the
        /// event asks for it.
        /// </summary>
        private void OnDropDownItemSelection(object sender, SelectionEventArgs e)
        {
            if(m_ncc == null)
            {
                return;
            }

            if (e.MouseButton != EF.MouseButtons.Alternate)
            {
                if (e.CloseDropDown)
                {
                    CloseDropDown();
                }
            }
            OnItemSelection(this, e);
        }

        /// <summary>
        /// Dropped when there is no view model or no subscriber.
        /// </summary>
        private void DropDownControlClick(object sender, ControlClickEventArgs e)
        {
            if(m_ncc == null)
            {
                return;
            }

            if (OnDropDownControlClick == null)
            {
                return;
            }
            OnDropDownControlClick(this, e);
        }


        private void DropDownShown(object sender, DropDownEventArgs e)
        {
            if (m_ncc == null)
            {
                return;
            }

            if (OnDropDownShown == null)
            {
                return;
            }
            OnDropDownShown(this, e);
        }

        // return radians
        private double ClampAngle(double dAngle)
        {
            double dFactor = 2 * Math.PI;

            while (dAngle < 0)
            {

                dAngle += dFactor;

            }

            while (dAngle > dFactor)
            {

                dAngle -= dFactor;

            }
            return dAngle;
        }

        /// <summary>
        /// Keeps the list width equal to the control's and stretches the item to the new width
        /// while keeping its height.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            if (m_drop_down_list != null)
			{
				m_drop_down_list.Width = this.Width;
			}

            if (!bCreated)
            {
                CreateUI();
            }
            if (m_item != null)
            {
                if (m_item.Rect.Width != Width)
                {
                    m_item.Rect = new EG.Rectangle(0, 0, this.Width, m_item.Rect.Height);
                    Invalidate();
                }
            }
            base.OnSizeChanged(e);
        }
        protected override void OnMouseDown(EF.MouseEventArgs e)
        {
            base.OnMouseDown(e);

            m_startLocation = e.Location;

            if (Rhino.Runtime.HostUtils.RunningOnOSX)
            {
                // without the e.Handled bool set to true OnMouseMove won't be called on Mac
                e.Handled = true;
            }

            // An alternate press on the image of real content starts a preview drag, unless Ctrl
            // is held; placeholder and assign-by items are excluded.
            if (e.Buttons == EF.MouseButtons.Alternate)
            {
                EG.Point loc = new EG.Point(e.Location);
                if (m_item.ImageRect.Contains(loc))// not on textbox nor revision bitmap
                {
                    if (
                        m_item.ItemType != ItemType.AddButtonItem  &&
                        m_item.ItemType != ItemType.AssignByLayer &&
                        m_item.ItemType != ItemType.AssignByParent &&
                        m_item.ItemType != ItemType.NoContentItem &&
                        m_item.ItemType != ItemType.VariesItem
                        )
                    {
                        // right mouse on preview
                        // disable if ctrl pressed
                        if (!e.Modifiers.HasFlag(EF.Keys.Control))
                        {
                            m_preview_item = m_item;
                            OnItemPreviewDrag(m_preview_item, ItemDragType.Down);
                            m_allow_drag = true;
                        }
                    }
                }
            }

            // A primary press on the edit button raises the edit event at once, and the flag stops
            // the following mouse up from opening the list.
            if (e.Buttons == EF.MouseButtons.Primary)
            {
                EG.Point loc = new EG.Point(e.Location);
                if (m_item.EditRect.Contains(loc) && Enabled)
                {
                    bEditButtonWasClicked = true;
                    NewItemEditArgs arg = new NewItemEditArgs(m_item);
                    OnItemEdit(this, arg);
                }
            }
        }

        /// <summary>
        /// Does nothing without a subscriber or an item; the event reports the current mouse
        /// position in control coordinates.
        /// </summary>
        private void OnItemPreviewDrag(NewItemEx item, ItemDragType type)
        {
            if (OnNewItemImageDrag == null)
            {
                return;
            }
            if (item == null)
            {
                return;
            }

            EG.PointF mouse_pos_screen = EF.Mouse.Position;
            EG.PointF mouse_pos = PointFromScreen(mouse_pos_screen);

            NewItemDragEventArgs e = new NewItemDragEventArgs(item, type, mouse_pos);
            OnNewItemImageDrag(this, e);
        }
        protected override void OnMouseUp(EF.MouseEventArgs e) 
        {
            base.OnMouseUp(e);

            // A finished drag marks the event handled so the drop is not processed further.
            if (m_preview_dragging)
            {
                e.Handled = true;
            }

            // An alternate mouse up either ends the drag or, when no drag happened, is reported as
            // a click on the item.
            if (e.Buttons == EF.MouseButtons.Alternate)
            {
                //Ends preview image drag and drop
                if (m_preview_dragging)
                {
                    OnItemPreviewDrag(m_preview_item, ItemDragType.Up);
                }
                else
                {
                    ControlClick(true, e.Buttons);
                }
            }

            // Left Mouse Button
            if (e.Buttons == EF.MouseButtons.Primary)
            {
                if(Rhino.Runtime.HostUtils.RunningOnWindows == true)
                {
                    // Reason: When the dropdown opens, it closes the dropdown due to a click on this drawable.
                    if (m_drop_down_list_opened == true)
                    {
                        m_drop_down_list_opened = false;
                        return;
                    }
                }
                // The list opens only when the control is enabled and the press was not on the
                // edit button; the edit flag is cleared afterwards in both cases.
                if (Enabled && !bEditButtonWasClicked)
                {
                    ShowDropDownList();
                }

                bEditButtonWasClicked = false;
            }

            // Clears the dragging state for the next press.
            m_preview_dragging = false;
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Leaving removes the hover look and the selection highlight.
        /// </summary>
        protected override void OnMouseLeave(EF.MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            m_item.HoverBackground = false;
            m_item.Selected = false;
            Invalidate();
        }
        /// <summary>
        /// Hover is shown even when disabled, but the selection highlight only when enabled.
        /// </summary>
        protected override void OnMouseEnter(EF.MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            m_item.HoverBackground = true;
            if (Enabled)
            {
                m_item.Selected = true;
            }
            Invalidate();
        }
        /// <summary>
        /// A drag starts only after the pointer has moved at least DragOffset from the mouse-down
        /// point with the alternate button held, and then each further move raises another drag
        /// event.
        /// </summary>
        protected override void OnMouseMove(EF.MouseEventArgs e) 
        {
            base.OnMouseMove(e);

            if (e.Buttons == EF.MouseButtons.Alternate)
            {
                if (m_allow_drag)
                {
                    bool drag_applies = (m_startLocation.Distance(e.Location) >= Definitions.Drag.DragOffset);
                    if (drag_applies)
                    {
                        m_preview_dragging = true;
                        OnItemPreviewDrag(m_preview_item, ItemDragType.Drag);
                    }
                }
            }
        }
        #region Disposing

        bool disposed = false;
        /// <summary>
        /// Unhooks, disposes and nulls the timer, so calling this from both Dispose and the
        /// finalizer is harmless.
        /// </summary>
        private void DisposeTimers()
        {
            // Test if timer has been disposed.
            if (m_dropdown_timer != null)
            {
                m_dropdown_timer.Stop();
                m_dropdown_timer.Elapsed -= OnDropDownTimer;
                m_dropdown_timer.Dispose();
                m_dropdown_timer = null;
            }
        }
        
        /// <summary>
        /// Runs once; later calls return at once, and the timer is released only on an explicit
        /// dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }
            if (disposing)
            {
                DisposeTimers();
            }
            disposed = true;
            base.Dispose(disposing);
        }
        #endregion
    }
}
