/*
 * Hosts a breadcrumb strip for render contents inside an Eto panel and connects it to a view model
 * and to native code through BreadCrumbImpl. The constructor places a BreadCrumbView in a one-row
 * table layout and subscribes to its click and search events. Click events either select a content
 * in the view model or open a context menu listing the clicked item's children. Search events are
 * forwarded to the view model or raised again as this control's own events. After HookViewModel,
 * view-model property changes are pushed back into the view, and the theme subscription lasts from
 * load-complete until unload.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.Render.UICommands;
using System.ComponentModel;
using RDK.Controls.BreadCrumbUI;
using RDK.DataSources;
using RDK.Utilities;
using System;
using Rhino.UI;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using EtoColor = Eto.Drawing.Color;
using Color = System.Drawing.Color;

namespace RDK.Controls.BreadCrumb
{
    using RenderContent = Rhino.Render.RenderContent;
    internal class BreadCrumb : Eto.Forms.Panel, IBreadCrumb, IRhRdkBreadcrumbCtrl, Rhino.UI.Controls.IWindow, Rhino.UI.Controls.IHasCppImplementation, IDisposable
    {
        /// <summary>
        /// Created in the constructor; it supplies CppPointer and the view model seen through
        /// IBreadCrumb, and is set to null by Dispose.
        /// </summary>
        private BreadCrumbImpl m_impl;
        /// <summary>
        /// Passed to menu tasks for their text and icons; ViewModelActivated resets it to None.
        /// </summary>
        private RenderContentKind m_kind;
        private Guid m_uuid;
        private BreadCrumbView m_breadcrumb;
        private TableLayout m_layout;
        private RdkBreadCrumbViewModel m_view_model;
        /// <summary>
        /// True while ViewModelChanged is subscribed, so that repeated HookViewModel calls do not
        /// add the handler twice.
        /// </summary>
        private bool m_hook;
        /// <summary>
        /// Tracks the ThemeChanged subscription so that load-complete and unload pair up even if
        /// either runs more than once.
        /// </summary>
        private bool m_appsettings_hook;

        public event PropertyChangedEventHandler SearchESC;

        public event PropertyChangedEventHandler BeginSearch;

        /// <summary>
        /// GetTaskOriginFactory reads this list's view model pointer, so it must be assigned before
        /// any menu task origin is built.
        /// </summary>
        public RDK.Controls.Thumbnaillist.ThumbnailList ThumbList;

        // Cache last known size to filter out tiny/negligible resize events
        private Size? _lastSize;

        /// <summary>
        /// m_impl is cleared before it is disposed, so a second Dispose call does not dispose it again.
        /// base.Dispose is then called.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (m_impl != null)
            {
                var impl = m_impl;
                m_impl = null;
                impl.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Does nothing here; the explicit IWindow.Move forwards to this virtual method so that a
        /// subclass can supply the behaviour.
        /// </summary>
        public virtual void Move(System.Drawing.Rectangle rect, bool bRepaint, bool bRepaintNC) { }

        /// <summary>
        /// Always returns zero and ignores assignments, so IWindow.Parent and IWindow.Window both
        /// report zero unless this is overridden.
        /// </summary>
        public virtual IntPtr HolderParent { get { return IntPtr.Zero; } set { } }

        public virtual bool Shown { get { return Visible; } set { Visible = value; } }

        public virtual bool Enabled { get { return base.Enabled; } set { base.Enabled = value; } }

        public virtual bool Created { get { return true; } }

        /// <summary>
        /// Hidden returns the opposite of Visible, the opposite of Shown.
        /// </summary>
        public virtual bool Hidden { get { return !Visible; } set { Visible = !value; } }

        void Rhino.UI.Controls.IWindow.Move(System.Drawing.Rectangle rect, bool bRepaint, bool bRepaintNC)
        {
            Move(rect, bRepaint, bRepaintNC);
        }

        LocalizeStringPair Rhino.UI.Controls.IWindow.Caption => new LocalizeStringPair("BreadCrumb", "BreadCrumb");

        IntPtr Rhino.UI.Controls.IWindow.Parent { get => HolderParent; set => HolderParent = value; }

        IntPtr Rhino.UI.Controls.IWindow.Window => HolderParent;

        bool Rhino.UI.Controls.IWindow.Shown { get => Shown; set => Shown = value; }

        bool Rhino.UI.Controls.IWindow.Enabled { get => Enabled; set => Enabled = value; }

        bool Rhino.UI.Controls.IWindow.Created => Created;

        public RdkBreadCrumbViewModel ViewModel { get => m_view_model; set => m_view_model = value; }
        /// <summary>
        /// Reads and writes the view directly, not the view model; ViewModelChanged copies the view
        /// model's value in here.
        /// </summary>
        public bool SearchMode { get => m_breadcrumb.SearchMode; set => m_breadcrumb.SearchMode = value; }

        public virtual void SetSettingsPath(String w) { }
        public virtual void SetSearchPattern(String w) { }
        public virtual void SaveMetaDataToDocument() { }

        public IntPtr CppPointer => m_impl.CppPointer;

        IntPtr Rhino.UI.Controls.IHasCppImplementation.CppPointer => m_impl.CppPointer;

        Color IBreadCrumb.BackgroundColor { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        RdkBreadCrumbViewModel IBreadCrumb.ViewModel => m_impl.ViewModel;

        /// <summary>
        /// Event handlers are attached only after the view exists, and the layout's background
        /// takes the system control colour until the theme handler recolours the view.
        /// </summary>
        public BreadCrumb() : base()
        {
            m_impl = new BreadCrumbImpl(this);
            m_uuid  = Guid.NewGuid();
            m_breadcrumb = new BreadCrumbView();

            m_layout = new TableLayout { Rows = { new TableRow(m_breadcrumb) } };
            m_layout.BackgroundColor = SystemColors.ControlBackground;
            this.Content = m_layout;

            m_breadcrumb.ItemClicked += ItemArrowClicked;
            m_breadcrumb.SearchPatternChanged += SearchPatternChanged;
            m_breadcrumb.SearchESC += SearchESCChanged;
            m_breadcrumb.BeginSearch += BeginSearchChanged;

        }

        public void DisplayData()
        {
            m_breadcrumb.DisplayData();
        }
        
        /// <summary>
        /// ViewModel must already be set, because the subscription dereferences it; the view is
        /// redrawn only on the first hook.
        /// </summary>
        public void HookViewModel()
        {
            if (!m_hook)
            {
                ViewModel.PropertyChanged += ViewModelChanged;
                m_breadcrumb.DisplayData();
                m_hook = true;
            }
        }

        /// <summary>
        /// Does nothing if not hooked, so it is safe to pair with HookViewModel in any order.
        /// </summary>
        public void UnHookViewModel()
        {
            if (m_hook)
            {
                ViewModel.PropertyChanged -= ViewModelChanged;
                m_hook = false;
            }
        }

        public void DisplaySearchModeContextMenu()
        {
            m_breadcrumb.DisplaySearchModeContextMenu();
        }

        public void SelectContents(RenderContentCollection collection)
        {
            ViewModel.SelectContents(collection);
        }

        /// <summary>
        /// The sender must be a TextBox, because the pattern is read from its Text; other property
        /// names are ignored.
        /// </summary>
        private void SearchPatternChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("SearchPattern"))
            {
                var tb = (TextBox)sender;
                ViewModel.SetSearchPattern(tb.Text);
            }
        }

        private void BeginSearchChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("BeginSearch"))
            {
                OnBeginSearch("BeginSearch");
            }
        }

        /// <summary>
        /// Both callers pass the name explicitly, so the raised property name is the literal string
        /// and not the caller's name.
        /// </summary>
        private void OnBeginSearch([CallerMemberName] string memberName = null)
        {
            if (BeginSearch is not null)
                this.BeginSearch(this, new PropertyChangedEventArgs(memberName));
        }

        /// <summary>
        /// Turns the view's escape notification into this control's SearchESC event, with this
        /// control as sender.
        /// </summary>
        private void SearchESCChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("SearchESC"))
            {
                OnSearchESC("SearchESC");
            }
        }

        private void OnSearchESC([CallerMemberName] string memberName = null)
        {
            if (SearchESC is not null)
                this.SearchESC(this, new PropertyChangedEventArgs(memberName));
        }

        /// <summary>
        /// Removes the theme subscription so a control that has been unloaded stops receiving theme
        /// changes.
        /// </summary>
        protected override void OnUnLoad(EventArgs e)
        {
            base.OnUnLoad(e);
            if (m_appsettings_hook)
            {
                ThemeSettings.ThemeChanged -= OnAppSettingsChanged;
                m_appsettings_hook = false;
            }
        }

        protected override void OnLoadComplete(EventArgs e)
        {
            base.OnLoadComplete(e);

            if (!m_appsettings_hook)
            {
                ThemeSettings.ThemeChanged += OnAppSettingsChanged;
                m_appsettings_hook = true;
            }
            // Applies the current theme straight away instead of waiting for the first change.
            OnAppSettingsChanged(this, EventArgs.Empty);
        }

        void OnAppSettingsChanged(object sender, EventArgs e)
        {
            var bg = ThemeSettings.Content.List.Enabled.Background;
            // The view is recoloured only when the list background actually differs, which avoids
            // needless redraws on unrelated theme changes.
            if (m_breadcrumb.BackgroundColor != bg)
                {
                m_breadcrumb.SetColors(bg);
            }
        }

        /// <summary>
        /// The sender is the RenderContent that was clicked; the property name selects the action,
        /// and each name is tested independently.
        /// </summary>
        private void ItemArrowClicked(object sender, PropertyChangedEventArgs e)
        {
            var render_content = (RenderContent)sender;
            if (e.PropertyName.CompareTo("OnItemArrowClick") == 0)
            {
                // The new menu becomes the panel's ContextMenu so that OnContextMenuClosed can
                // find it and unhook it.
                var cm = new ContextMenu();
                ContextMenu = cm;

                // One entry is added for each child, walking FirstChild then NextSibling; a
                // content with no children gives an empty menu.
                for (var rc = render_content.FirstChild; null != rc; rc = rc.NextSibling)
                {
                    cm.Items.Add(new BreadCrumbArrowContextMenuCommand(rc, this), 0);
                }

                cm.Show(this);

                // Attached after Show; the close handler detaches itself and clears ContextMenu.
                ContextMenu.Closed += OnContextMenuClosed;
            }
            if (e.PropertyName.CompareTo("OnItemClickSelect") == 0)
            {
                var rcc = new RenderContentCollection();
                rcc.Append(render_content);
                ViewModel.SelectContents(rcc);
            }

            if (e.PropertyName.CompareTo("OnBackButtonClicked") == 0)
            {
                // Back moves to the grandparent of the first item in the collection, the level
                // above the parent the strip shows. Nothing happens when that item has none.
                using (var iter = ViewModel.Collection.Iterator())
                {
                    var rc = iter.First();
                    // The null-conditional steps give null both for an empty collection and for an
                    // item with fewer than two ancestors.
                    var parent = rc?.Parent?.Parent;
                    if (null != parent)
                    {
                        var rcc = new RenderContentCollection();
                        rcc.Append(parent);
                        ViewModel.SelectContents(rcc);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the strip only when the size changes by 2 pixels or more in either direction.
        /// From a last size of 200x30, a resize to 201x31 gives dw=1 and dh=1 and is skipped;
        /// 203x30 gives dw=3 and rebuilds.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {

            if (m_breadcrumb != null)
            {
                if (_lastSize.HasValue)
                {
                    var dw = Math.Abs(Width - _lastSize.Value.Width);
                    var dh = Math.Abs(Height - _lastSize.Value.Height);
                    if (dw < 2 && dh < 2)
                        return;

                }
                // Skipped events do not update the cache, so small steps add up: 200 to 201 is
                // skipped, then 202 gives dw=2 and triggers a rebuild.
                _lastSize = Size;
                // In search mode the strip shows the search box, so the breadcrumb items are not
                // rebuilt.
                if (!m_breadcrumb.SearchMode)
                {
                    m_breadcrumb.CreateUI();
                }
            }
        }

        /// <summary>
        /// Does nothing without a view model; otherwise it hooks, refreshes the view model's data,
        /// then gives the view the same view model.
        /// </summary>
        public void ViewModelActivated()
        {
            if (ViewModel == null)
                return;
            HookViewModel();
            ViewModel.DisplayData();
            m_breadcrumb.ViewModel = ViewModel;
            m_kind = RenderContentKind.None;
        }

        /// <summary>
        /// Maps view-model property names onto the view: Collection redraws the items, and
        /// SearchMode and SearchPattern are copied across.
        /// </summary>
        private void ViewModelChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.CompareTo("Collection") == 0)
            {
                m_breadcrumb.CollectionChanged();
            }
            if (e.PropertyName.CompareTo("SearchMode") == 0)
            {
                m_breadcrumb.SearchMode = ViewModel.SearchMode;
            }
            if (e.PropertyName.CompareTo("SearchPattern") == 0)
            {
                m_breadcrumb.SearchPattern = ViewModel.SearchPattern;
            }
        }
        
        private RenderUICommandContext GetUserControl()
        {
            return RenderUICommandContext.BreadCrumb;
        }

        /// <summary>
        /// The caller owns the returned factory and must dispose it; BreadCrumbContextMenuCommand
        /// does so with a using block.
        /// </summary>
        public MenuTaskOriginFactory GetTaskOriginFactory(bool bOnItem)
        {
            var factory = new MenuTaskOriginFactory();
            factory.UserControl = GetUserControl();
            factory.OnItem = bOnItem;
            factory.SetController(ThumbList.ViewModel.CppPointer);
            return factory;
        }

        /// <summary>
        /// Builds the task list for the current origin and adds one command for each task, with
        /// separators where the task asks for them before, after or both.
        /// </summary>
        private void SetContextMenu(bool bOnItem)
        {
            if (ViewModel == null)
                return;

            var cm = new ContextMenu();
            ButtonMenuItem settingsButton = null;

            ContextMenu = cm;

            var origin_factory = GetTaskOriginFactory(bOnItem);
            var tasks = new MenuTaskCollection();
            var origin = origin_factory.Origin();
            tasks.Build(origin, bOnItem);
            for (int i = 0; i < tasks.Count(); i++)
            {
                var task = tasks.Task(i);
                var which_separator = task.MenuSeparators();
                if ((which_separator == UICommandSeparator.Before) || (which_separator == UICommandSeparator.BeforeAfter))
                { 
                    cm.Items.AddSeparator(0);
                }
                cm.Items.Add(new BreadCrumbContextMenuCommand(task.Id(), bOnItem, task.MenuString(origin, m_kind), m_kind, task.IconOut(m_kind, 32, 32), task.IconIn(m_kind, 32, 32), task.IsEnabled(origin), this), 0);
                if ((which_separator == UICommandSeparator.After) || (which_separator == UICommandSeparator.BeforeAfter))
                {
                    cm.Items.AddSeparator(0);
                }
            }

            if (settingsButton != null)
            {
                cm.Items.Add(settingsButton);
            }

            // Keeps origin reachable until the loop that reads from it has finished and the
            // factory is about to be disposed.
            GC.KeepAlive(origin);
            origin_factory.Dispose();        

            ContextMenu.Closed += OnContextMenuClosed;
        }

        /// <summary>
        /// Unsubscribes and clears ContextMenu so that a later menu starts fresh and the closed
        /// menu's handler is not left attached.
        /// </summary>
        private void OnContextMenuClosed(object sender, EventArgs e)
        {
            if (ContextMenu != null)
            {
                ContextMenu.Closed -= OnContextMenuClosed;
                ContextMenu = null;
            }
        }

        #region IRhRdkBreadCrumbCtrl

        public void Rebuild()
        {
            throw new NotImplementedException();
        }

        public Color TextColor()
        {
            throw new NotImplementedException();
        }

        public void SetTextColor(Color c)
        {
            throw new NotImplementedException();
        }

        public Color GrayTextColor()
        {
            throw new NotImplementedException();
        }

        public void SetGrayTextColor(Color c)
        {
            throw new NotImplementedException();
        }

        public Color TopHotColor()
        {
            throw new NotImplementedException();
        }

        public void SetTopHotColor(Color c)
        {
            throw new NotImplementedException();
        }

        public Color BottomHotColor()
        {
            throw new NotImplementedException();
        }

        public void SetBottomHotColor(Color c)
        {
            throw new NotImplementedException();
        }

        public Color BorderColor()
        {
            throw new NotImplementedException();
        }

        public void SetBorderColor(Color c)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region Search Box

        /// <summary>
        /// Has an empty body, so the base Panel mouse-down handling does not run.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Nothing
        }

        #endregion
    }

    /// <summary>
    /// Stores only the task id; OnExecuted builds a fresh origin and task list and looks the task
    /// up again, returning without action if the id is no longer present.
    /// </summary>
    internal class BreadCrumbContextMenuCommand : Command
    {
        private Guid m_task_uuid;
        private RenderContentKind m_kind;
        private bool m_bOnItem;
        private BreadCrumb m_breadcrumb;
        private System.Drawing.Bitmap m_ImgOut;
        private System.Drawing.Bitmap m_ImgIn;
        public BreadCrumbContextMenuCommand(Guid task_uuid, bool bOnItem, string menu_string, RenderContentKind kind, System.Drawing.Bitmap img_out, System.Drawing.Bitmap img_in, bool bEnabled, BreadCrumb breadcrumb)
        {
            m_task_uuid = task_uuid;
            m_kind = kind;
            m_bOnItem = bOnItem;
            m_breadcrumb = breadcrumb;
            MenuText = menu_string;
            Enabled = bEnabled;
            if (img_in != null)
                m_ImgIn = img_in;
            if (img_out != null)
            {
                m_ImgOut = img_out;
                // Image comes from img_out converted to an Eto image; without it the command has
                // no image.
                Image = m_ImgOut.ToEto();
            }
            if (m_ImgOut != null)
                Image = m_ImgOut.ToEto();
        }

        protected override void OnExecuted(EventArgs e)
        {
            base.OnExecuted(e);
            // The using blocks dispose origin, tasks and factory in reverse order once the task
            // has run.
            using (var factory = m_breadcrumb.GetTaskOriginFactory(m_bOnItem))
            using (var tasks = new MenuTaskCollection())
            using (var origin = factory.Origin())
            {
                tasks.Build(origin, m_bOnItem);
                using (var task = tasks.Find(m_task_uuid))
                {
                    if (null == task)
                        return;
                    task.UserExecute(origin);
                }
            }
        }
    }

    /// <summary>
    /// Menu entry for one child listed under a breadcrumb arrow; executing it selects that child.
    /// </summary>
    internal class BreadCrumbArrowContextMenuCommand : Command
    {
        private BreadCrumb m_breadcrumb;
        private RenderContent m_content;
        public BreadCrumbArrowContextMenuCommand(RenderContent content, BreadCrumb breadcrumb)
        {
            m_breadcrumb = breadcrumb;
            m_content = content;
            // A null content leaves the text and image empty, but the null is still appended when
            // the command runs.
            if (content != null)
            {
                MenuText = content.DisplayName;
                Image = RdkUtilities.ContentIcon(content, 16);
            }
        }

        protected override void OnExecuted(EventArgs e)
        {
            base.OnExecuted(e);
            // The one-item collection is disposed once SelectContents returns.
            using (var m_collection = new RenderContentCollection())
            {
                m_collection.Append(m_content);
                m_breadcrumb.SelectContents(m_collection);
            }
        }
    }

    /// <summary>
    /// Only forwards focus loss to the base TextBox.
    /// </summary>
    class MyTextBox : Eto.Forms.TextBox
    {
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
        }
    }
}
