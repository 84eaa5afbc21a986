using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RDK.Panels.ContentEditor
{
  /// <summary>A single content editor</summary>
  internal class SingleContentEditorUI : Eto.Forms.Panel, INotifyPropertyChanged
  {
    /// <summary>The view model instance</summary>
    private SingleContentEditorUIViewModel m_view_model;

    /// <summary>The content used in this UI</summary>
    private Rhino.Render.RenderContent m_content;

    /// <summary>The cintent selection that have been handled by this editor</summary>
    private Rhino.Render.RenderContentCollection m_collection;

    /// <summary>The thumbnail item instance</summary>
    private RDK.Controls.Thumbnaillist.Item m_item;

    /// <summary>The content settings used in current layout</summary>
    private RDK.Controls.Thumbnaillist.ContentSettings m_cs;

    /// <summary>Keep track of the content kind for current content</summary>
    private Rhino.Render.RenderContentKind m_kind;

    /// <summary>Keep track of the thumb data used</summary>
    private RDK.Controls.ThumbnailUI.InternalThumbData m_thumb_data;


    /// <summary>Keep track of mouse point</summary>
    private Eto.Drawing.PointF m_ptMouse;

    /// <summary>Keep track of if we need to do a reset preview on next drag move</summary>
    private bool m_reset_preview_request;

    /// <summary>The current thumbnail width</summary>
    private int m_thumbWidth;

    /// <summary>The current thumbnail height</summary>
    private int m_thumbHeigth;

    /// <summary>Keep track of if the view model is hooked</summary>
    private bool m_hook;

    /// <summary>Keep track of if this content is varying between other contents representing current selection - if true there is not valid item shown</summary>
    private bool m_varies;

    /// <summary>
    /// A public event declaration
    /// </summary>
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    /// <summary>Access to the content contained in this thumbnail item</summary>
    public Rhino.Render.RenderContent RenderContent
    {
      get
      {
        return m_content;
      }
    }

    /// <summary>A private PreviewSettings reader instance</summary>
    private Rhino.Render.DataSources.PreviewSettings PreviewSettingsReader
    {
      get
      {
        if (m_view_model != null)
        {
          Rhino.Render.DataSources.PreviewSettings preview_settings = m_view_model.GetData(Rhino.UI.Controls.DataSource.ProviderIds.PreviewSettings, false, true) as Rhino.Render.DataSources.PreviewSettings;
          return preview_settings;
        }
        return null;
      }
    }

    /// <summary>A private PreviewSettings reader instance</summary>
    private Rhino.Render.DataSources.PreviewSettings PreviewSettingsWriter
    {
      get
      {
        // The second argument asks for writable data. Every write made through this property in
        // this class is followed by a Commit for the same provider.
        if (m_view_model != null)
        {
          Rhino.Render.DataSources.PreviewSettings preview_settings = m_view_model.GetData(Rhino.UI.Controls.DataSource.ProviderIds.PreviewSettings, true, true) as Rhino.Render.DataSources.PreviewSettings;
          return preview_settings;
        }
        return null;
      }
    }

    /// <summary>A private Content Preview rendered instance</summary>
    private Rhino.Render.ContentPreviewRendered ContentPreviewRenderedReader
    {
      get
      {
        if (m_view_model != null)
        {
          Rhino.Render.ContentPreviewRendered content_preview_rendered = m_view_model.GetData(Rhino.UI.Controls.DataSource.ProviderIds.ContentPreviewRendered, false, true) as Rhino.Render.ContentPreviewRendered;
          return content_preview_rendered;
        }
        return null;
      }
    }

    /// <summary>The Linear Workflow</summary>
    public Rhino.Render.LinearWorkflow RenderContentLinearWorkflowReader
    {
      get
      {
        if (m_view_model != null)
        {
          Rhino.Render.LinearWorkflow linear_workflow = m_view_model.GetData(Rhino.UI.Controls.DataSource.ProviderIds.LinearWorkflow, false, true) as Rhino.Render.LinearWorkflow;
          return linear_workflow;
        }
        return null;
      }
    }

    /// <summary>A private content collection instance containing selection of contents</summary>
    public Rhino.Render.RenderContentCollection RenderContentCollectionSelectionWriter
    {
      get
      {
        if (m_view_model != null)
        {
          Rhino.Render.RenderContentCollection writer = m_view_model.GetData(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelection, true, true) as Rhino.Render.RenderContentCollection;
          return writer;
        }
        return null;
      }
    }

    /// <summary>A private content collection instance containing selection of contents</summary>
    public Rhino.Render.RenderContentCollection RenderContentCollectionSelectionReader
    {
      get
      {
        if (m_view_model != null)
        {
          Rhino.Render.RenderContentCollection reader = m_view_model.GetData(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelection, false, true) as Rhino.Render.RenderContentCollection;
          return reader;
        }
        return null;
      }
    }

    /// <summary>Access to the tiny icons</summary>
    public RDK.DataSources.TinyIcons TinyIconsReader
    {
      get
      {
        if (m_view_model != null)
        {
          RDK.DataSources.TinyIcons reader = m_view_model.GetData(Rhino.UI.Controls.DataSource.ProviderIds.TinyIcons, false, true) as RDK.DataSources.TinyIcons;
          return reader;
        }
        return null;
      }
    }

    /// <summary>The view model for this control</summary>
    public SingleContentEditorUIViewModel ViewModel
    {
      get
      {
        return m_view_model;
      }
    }

    /// <summary>The current height</summary>
    public int ThumbHeight
    {
      get
      {
        return m_thumbHeigth;
      }
      set
      {
        m_thumbHeigth = value;
      }
    }

    /// <summary>The current width</summary>
    public int ThumbWidth
    {
      get
      {
        return m_thumbWidth;
      }
      set
      {
        m_thumbWidth = value;
      }
    }

    /// <summary>Keep track of mouse position during certain actions</summary>
    private Eto.Drawing.PointF m_startLocation = new Eto.Drawing.PointF(0, 0);

    /// <summary>Keep track of if previews should be created at all</summary>
    public bool CreatePreviews { get; set; } = true;

    /// <summary>The constructor</summary>
    /// <param name="collection">A valid collection of selected contents to edit</param>
    public SingleContentEditorUI(Rhino.Render.RenderContentCollection collection)
    {
      Rhino.Render.RenderContent mtl = null;

      // deep copy selection for local usage
      m_collection = new Rhino.Render.RenderContentCollection();
      for (int i = 0; i < (int)collection.Count(); i++)
        m_collection.Append(collection.ContentAt(i));

      if (m_collection.Count() > 0)
        mtl = m_collection.ContentAt(0);

      // With more than one content the editor shows "Varies", and no preview is rendered or
      // hooked.
      if (m_collection.Count() > 1)
        m_varies = true;

      m_content = mtl;

      // Editor settings
      InitializeWindow();
    }

    /// <summary>Get percentage</summary>
    public int GetSizePercentage()
    {
      // The method returns 0 when there is no view model or no preview settings.
      if (PreviewSettingsReader != null)
      {
        return PreviewSettingsReader.GetSizePercentage();
      }
      return 0;
    }

    /// <summary>Set size percentage</summary>
    /// <param name="percent">A valid percent</param>
    public bool SetSizePercentage(int percent)
    {
      bool rc = false;

      Rhino.Render.DataSources.PreviewSettings writer = PreviewSettingsWriter;
      if (writer != null)
      {
        rc = writer.SetSizePercentage(percent);
        // The commit pushes the new percentage to the shared preview settings.
        ViewModel.Commit(Rhino.UI.Controls.DataSource.ProviderIds.PreviewSettings);
      }

      return rc;
    }

    /// <summary>Request preview image</summary>
    public void RequestPreview()
    {
      CreatePreviewImage(m_thumb_data, true);
    }

    /// <summary>Access to the current layout</summary>
    public Rhino.Render.DataSources.ContentEditorSettings.Layouts Layout()
    {
      return ViewModel.Layout();
    }

    /// <summary>Access to a given split proportion</summary>
    /// <param name="splitter">A valid splitter value</param>
    public int SplitterPos(Rhino.Render.DataSources.ContentEditorSettings.Splitters splitter)
    {
      return ViewModel.SplitterPos(splitter);
    }

    /// <summary>Set a given split position</summary>
    /// <param name="splitter">A valid splitter value</param>
    /// <param name="pos">The new position</param>
    public void SetSplitterPos(Rhino.Render.DataSources.ContentEditorSettings.Splitters splitter, int pos)
    {
      ViewModel.SetSplitterPos(splitter, pos);
    }

    /// <summary>Set to initial selection</summary>
    public void SetInitialSelection()
    {
      Rhino.Render.RenderContentCollection collection = RenderContentCollectionSelectionWriter;
      if (collection == null)
      {
        return;
      }

      collection.Clear();
      // The stored selection is written back through the writer and committed, and the reader then
      // picks the last content from the committed result.
      collection.Add(m_collection);

      m_view_model.Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelection);

      Rhino.Render.RenderContentCollection reader = RenderContentCollectionSelectionReader;
      if (reader != null)
      {
        Rhino.Render.ContentCollectionIterator iter = reader.Iterator();
        if (iter != null)
        {
          Rhino.Render.RenderContent content = iter.First();
          while (content != null)
          {

            // we always only edit the LAST content
            m_content = content;

            content = iter.Next();
          }

          iter?.Dispose();
        }
      }
    }

    /// <summary>Initialize the window</summary>
    protected void InitializeWindow()
    {
      // keep track of the content kind
      m_kind = GetKindFromContent(m_content);

      m_view_model = new SingleContentEditorUIViewModel();
    }

    /// <summary>Trigger when the view is activated</summary>
    public void ViewModelActivated()
    {
      if (m_view_model == null)
      {
        return;
      }

      // Initialize
      GetPreviewSettings();

      int percentage = GetSizePercentage();

      Rhino.Render.DataSources.Shapes shape = Rhino.Render.DataSources.Shapes.Square;
      Rhino.Render.DataSources.Sizes size = Rhino.Render.DataSources.Sizes.Custom;

      // Environments use a wide, large preview. Other kinds use a square custom size scaled by the
      // stored percentage.
      if (m_kind == Rhino.Render.RenderContentKind.Environment)
      {
        shape = Rhino.Render.DataSources.Shapes.Wide;
        size = Rhino.Render.DataSources.Sizes.Large;
      }

      m_thumbWidth = RDK.Controls.ThumbnailUI.InternalThumbData.GetPreviewWidth(size, shape, percentage);
      m_thumbHeigth = RDK.Controls.ThumbnailUI.InternalThumbData.GetPreviewHeigth(size, shape, percentage);

      // The panel is kept 4 pixels larger than the thumbnail in each direction.
      // GetPreviewOnSizeChanged subtracts these 4 pixels again. For example, a 100×100 thumbnail
      // gives a 104×104 panel.
      this.Width = m_thumbWidth + 4;
      this.Height = m_thumbHeigth + 4;

      Rhino.Render.RenderContentCollection collection = RenderContentCollectionSelectionWriter;
      if (collection == null)
      {
        return;
      }

      // The selection is replaced and not merged, so only the contents given to the constructor
      // remain selected.
      collection.Clear();
      collection.Add(m_collection);

      m_view_model.Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelection);
    }

    /// <summary>Display Data</summary>
    public void DisplayData()
    {
      if (m_cs == null)
      {
        // we need content settings
        GetPreviewSettings();
      }

      // A missing content or missing preview settings both show the "No selection" label in place
      // of a thumbnail.
      if (m_content == null || m_cs == null)
      {
        Eto.Forms.Label label = new Eto.Forms.Label { TextAlignment = Eto.Forms.TextAlignment.Center, Text = Rhino.UI.Localization.LocalizeString("No selection", 1341), };
        this.Content = label;
        return;
      }

      if (m_thumb_data == null)
      {
        m_thumb_data = new RDK.Controls.ThumbnailUI.InternalThumbData();
        m_thumb_data.Name = m_content.Name;
        m_thumb_data.Id = m_content.Id;
        m_thumb_data.Selected = false;
        m_thumb_data.Content = m_content;
        m_thumb_data.TinyIcons = RDK.Utilities.RdkUtilities.GetTinyIcons(m_content, TinyIconsReader);
      }

      if (!m_varies)
      {
        // The handler is detached from the item about to be replaced, so clicks on the old item no
        // longer reach this editor.
        if (m_item != null)
        {
          m_item.ItemClicked -= OnItemClick;
        }

        m_item = new RDK.Controls.Thumbnaillist.Item
        {
          IsHot = true,
          Mode = RDK.Controls.ThumbnailUI.IRhRdkThumbnailList_Modes.Grid,
          PreviewSize = new Eto.Drawing.Size(m_thumbWidth, m_thumbHeigth),
          SizeMode = Rhino.Render.DataSources.Sizes.Tiny,
          InternalThumbData = m_thumb_data,
          Text = m_thumb_data.Name,
          ShowLabel = false,
          ShowUnit = m_cs.ShowUnits,
          InUse = false,
          // Not needed
          Selected = false,
          Previewimage = null,
          ItemType = RDK.Controls.Thumbnaillist.ItemType.SingleContent,
          Kind = m_kind,
        };

        m_item.ItemClicked += OnItemClick;

        // set initial layout
        m_item.InitializeLayout();

        // setup drag/drop
        InitializeDragDrop(m_item);

        this.Content = m_item;
      }
      else
      {
        Eto.Forms.Label label = new Eto.Forms.Label
        {
          Text = Rhino.UI.Localization.LocalizeString("Varies", 578),
          TextAlignment = Eto.Forms.TextAlignment.Center,
          VerticalAlignment = Eto.Forms.VerticalAlignment.Top,
        };

        this.Content = label;
      }
    }

    /// <summary>Handle drag/drop on a given control</summary>
    /// <param name="con">A valid control</param>
    private void InitializeDragDrop(Eto.Forms.Control con)
    {
      // accept drop
      con.AllowDrop = true;

      con.MouseDown += (sender, e) =>
      {
        m_startLocation = e.Location;
      };

      con.MouseMove += (sender, e) =>
      {
        // A drag starts only with the primary button held and the pointer at least DragOffset away
        // from the press point. Smaller movements are treated as clicks.
        if (e.Buttons == Eto.Forms.MouseButtons.Primary && (m_startLocation.Distance(e.Location) >= RDK.Controls.Definitions.Drag.DragOffset))
        {
          if (m_view_model == null)
          {
            return;
          }

          var mp = e.Location;
          var data = DragDataObject();
          if (data == null)
          {
            return;
          }

          DoDragDrop(data, Eto.Forms.DragEffects.All);
          // Marking the event handled keeps the item from treating this move as its own mouse
          // input.
          e.Handled = true;
        }
      };
    }

    /// <summary>Load Preview Settings</summary>
    private void GetPreviewSettings()
    {
      Rhino.Render.DataSources.PreviewSettings reader = PreviewSettingsReader;
      if (reader == null)
      {
        return;
      }

      Rhino.Render.DataSources.Modes mode = reader.Mode();

      // Local instance
      m_cs = new RDK.Controls.Thumbnaillist.ContentSettings
      {
        Mode = mode,
        ShowLabels = false,
        ShowUnits = reader.ShowUnits(),
      };
    }

    /// <summary>Raise a change event</summary>
    /// <param name="memberName">The name of the causing member - managed when called from another method</param>
    private void OnPropertyChanged([CallerMemberName] string memberName = null)
    {
      // raise an event
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(memberName));
      }
    }

    /// <summary>Display Preview Settings</summary>
    private void DisplayPreviewSettings()
    {
      if (m_item == null)
      {
        return;
      }

      m_item.ShowUnit = m_cs.ShowUnits;
      m_item.ShowLabel = m_cs.ShowLabels;

      m_item.Invalidate();
    }

    /// <summary>Handle viewmodel data change</summary>
    /// <param name="sender">The sender</param>
    /// <param name="args"></param>
    private void OnDataChanged(object sender, Rhino.UI.Controls.DataSource.EventInfoArgs args)
    {
      // Preview Settings
      if (args.DataType == Rhino.UI.Controls.DataSource.ProviderIds.PreviewSettings)
      {
        // Refresh view
        DisplayData();

        // Get new preview settings
        GetPreviewSettings();

        // display preview settings
        DisplayPreviewSettings();

        // create new preview image (force recreate)
        CreatePreviewImage(m_thumb_data, true);
      }

      // This is not forced, so the preview is rebuilt only when the content's render hash has
      // changed. Updates for other contents are ignored.
      if (args.DataType == Rhino.UI.Controls.DataSource.ProviderIds.ContentUpdatePreview)
      {
        Rhino.Render.DataSources.ContentUpdatePreviewEventInfo preview_event = new Rhino.Render.DataSources.ContentUpdatePreviewEventInfo(args.EventInfoPtr);
        Rhino.Render.RenderContent content = preview_event.Content();
        if (content != null)
        {
          if (m_content != null)
          {
            if (content.Id == m_content.Id)
            {
              CreatePreviewImage(m_thumb_data);
            }
          }
        }
      }

      if (args.DataType == Rhino.UI.Controls.DataSource.ProviderIds.ContentPreviewRendered)
      {
        HandleContentPreviewRender();
      }

      // Content param
      if (args.DataType == Rhino.UI.Controls.DataSource.ProviderIds.ContentParam)
      {
        Rhino.Render.DataSources.ContentParamEventInfo info = new Rhino.Render.DataSources.ContentParamEventInfo(args.EventInfoPtr);
        Rhino.Render.DataSources.ContentParamEventInfo.Types t = info.Type();
        if (t == Rhino.Render.DataSources.ContentParamEventInfo.Types.Param)
        {
          // content was edited
          OnPropertyChanged("ContentChanged");
        }
      }

      if (args.DataType == Rhino.UI.Controls.DataSource.ProviderIds.ContentEditorSettings)
      {
        OnPropertyChanged("ContentEditorSettings");
      }

      // selection
      if (args.DataType == Rhino.UI.Controls.DataSource.ProviderIds.ContentSelection)
      {
        Rhino.Render.RenderContentCollection reader = RenderContentCollectionSelectionReader;
        if (reader != null)
        {
          Rhino.Render.ContentCollectionIterator iter = reader.Iterator();
          if (iter != null)
          {
            Rhino.Render.RenderContent content = iter.First();
            // Clearing the content first means an empty selection leaves it null, and DisplayData
            // then shows "No selection". When the selection holds several contents, the last one
            // is kept.
            m_content = null;
            while (content != null)
            {
              // we always only edit the LAST content
              m_thumb_data = null;
              m_content = content;

              content = iter.Next();
            }

            iter?.Dispose();

            DisplayData();
            GetPreviewSettings();
            DisplayPreviewSettings();
            CreatePreviewImage(m_thumb_data, true);
            OnPropertyChanged("ContentChanged");
          }
        }
      }

      // content database
      if (args.DataType == Rhino.UI.Controls.DataSource.ProviderIds.ContentDatabase)
      {
        Rhino.Render.DataSources.ContentDatabaseEventInfo info = new Rhino.Render.DataSources.ContentDatabaseEventInfo(args.EventInfoPtr);

        Rhino.Render.RenderContent content = info.Content();
        // Removal only affects the panel when the removed content is the one being shown.
        if (info.Type() == Rhino.Render.DataSources.ContentDatabaseEventInfo.Types.Removed && content != null && m_content != null)
        {
          if (content.Id.Equals(m_content.Id))
          {
            m_thumb_data = null;
            m_content = null;
            DisplayData();
          }
        }

        // An added content is only picked up while nothing is shown. It never replaces a current
        // content.
        if (info.Type() == Rhino.Render.DataSources.ContentDatabaseEventInfo.Types.Added && content != null && m_content == null)
        {
          m_thumb_data = null;
          m_content = content;

          // display data
          DisplayData();
          GetPreviewSettings();
          DisplayPreviewSettings();

          // create new preview image (force recreate)
          CreatePreviewImage(m_thumb_data, true);
        }
      }
    }

    /// <summary>Get the render content kind</summary>
    /// <param name="content">A valid content instance</param>
    private Rhino.Render.RenderContentKind GetKindFromContent(Rhino.Render.RenderContent content)
    {
      // A null content matches none of these checks and gives None.
      if (content is Rhino.Render.RenderTexture)
        return Rhino.Render.RenderContentKind.Texture;
      if (content is Rhino.Render.RenderMaterial)
        return Rhino.Render.RenderContentKind.Material;
      if (content is Rhino.Render.RenderEnvironment)
        return Rhino.Render.RenderContentKind.Environment;

      // Default/unknown
      return Rhino.Render.RenderContentKind.None;
    }

    /// <summary>Initialization when box and parent is known</summary>
    public void GetInitialPreview()
    {
      // Trigger once to ensure screen is rendered
      GetPreviewOnSizeChanged();
    }

    /// <summary>Hook the view model</summary>
    public void HookViewModel()
    {
      if (!m_hook)
      {
        // A "Varies" editor never subscribes to DataChanged, and m_hook stays false. Each further
        // call therefore shows the label again, and the panel does not follow later selection or
        // database changes.
        if (!m_varies)
        {
          m_view_model.DataChanged += OnDataChanged;
          m_hook = true;
        }

        DisplayData();

        if (!m_varies)
        {
          // create new preview image
          CreatePreviewImage(m_thumb_data);
        }
      }
    }

    /// <summary>Unhook the view model</summary>
    public void UnHookViewModel()
    {
      if (m_hook)
      {
        m_view_model.DataChanged -= OnDataChanged;
        m_hook = false;
      }
    }

    /// <summary>Handle size changed events</summary>
    /// <param name="e">The event args</param>
    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);

      // refresh preview on size changed
      GetPreviewOnSizeChanged();
    }

    /// <summary>Get a preview on size changed</summary>
    private void GetPreviewOnSizeChanged()
    {
      // There is nothing to render until DisplayData has built thumb data. A zero size means the
      // control has not been laid out yet.
      if (m_thumb_data == null)
      {
        return;
      }

      if (Width == 0 || Height == 0)
      {
        return;
      }

      // testing control size
      if (m_kind == Rhino.Render.RenderContentKind.Environment)
      {
        m_thumbWidth = Width - 4;
        m_thumbHeigth = Height - 4;
      }
      else
      {
        m_thumbWidth = Height - 4;
        m_thumbHeigth = Height - 4;
      }

      // give information back to the Rhino settings
      SetSizePercentage(RDK.Controls.ThumbnailUI.InternalThumbData.GetPreviewHeigthPercentage(m_thumbHeigth));

      // create new preview image (force recreate)
      if (!m_varies)
      {
        CreatePreviewImage(m_thumb_data, true);
      }
    }

    /// <summary>Trigger when control is loaded</summary>
    /// <param name="e">The event args</param>
    protected override void OnLoadComplete(EventArgs e)
    {
      base.OnLoadComplete(e);
    }

    /// <summary>The item click event handler</summary>
    /// <param name="sender">The sender</param>
    /// <param name="e">The event args</param>
    private void OnItemClick(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName.CompareTo("OnImageAlternateButtonDown") == 0)
      {
        RDK.Controls.Thumbnaillist.Item item = (RDK.Controls.Thumbnaillist.Item)sender;
        if (item == null)
        {
          return;
        }

        // where did the right button go down
        var screen_point = Eto.Forms.Mouse.Position;
        var client_screen_point = item.PointFromScreen(screen_point);
        m_ptMouse = client_screen_point;
        // The flag is set on every right-button press. The first drag move consumes it, so the
        // button-up handler can tell a rotation drag, where the flag is false, from a plain click,
        // where it is still true.
        m_reset_preview_request = true;
      }

      if (e.PropertyName.CompareTo("OnImageAlternateButtonDrag") == 0)
      {
        RDK.Controls.Thumbnaillist.Item item = (RDK.Controls.Thumbnaillist.Item)sender;
        if (item == null)
        {
          return;
        }

        var screen_point = Eto.Forms.Mouse.Position;
        var client_screen_point = item.PointFromScreen(screen_point);

        // Get a new preview
        Rhino.Render.RenderContent content = m_thumb_data.Content;
        Rhino.Render.PreviewAppearance pa = m_thumb_data.PreviewAppearance;
        // Cached preview data is dropped once per drag, on its first move, not on every move.
        if (m_reset_preview_request)
        {
          m_reset_preview_request = false;
          ResetPreviewRequest(m_thumb_data);
        }

        // preview rotation
        double angle_x = pa.RotationX() + ((client_screen_point.X - m_ptMouse.X) * 0.05);
        pa.SetRotationX(ClampAngle(angle_x));

        double angle_y = pa.RotationY() + ((client_screen_point.Y - m_ptMouse.Y) * 0.05);
        pa.SetRotationY(ClampAngle(angle_y));

        Rhino.Commands.Result rc = Rhino.Commands.Result.Nothing;
        var bitmap = Rhino.UI.EtoExtensions.ToEto(GenerateQuickContentPreview(content, true, pa, Rhino.Render.SceneServerDataUsage.Preview, 1, ref rc));
        if (rc == Rhino.Commands.Result.Success)
        {
          m_item.IconImage.Image = bitmap;
          m_item.Invalidate();
        }

        // The reference point moves with each drag event, so each step adds only the travel since
        // the previous event.
        m_ptMouse = client_screen_point;
      }

      if (e.PropertyName.CompareTo("OnImageAlternateButtonUp") == 0)
      {
        // ALT drag in progress - is not the triggering up event
        if (!m_reset_preview_request)
        {
          RDK.Controls.Thumbnaillist.Item item = (RDK.Controls.Thumbnaillist.Item)sender;
          if (item == null)
          {
            return;
          }

          // save metadata
          SaveMetaData();

          // create new preview image (force recreate)
          CreatePreviewImage(m_thumb_data, true);
        }
      }

      if (e.PropertyName.CompareTo("OnItemAlternateButtonUp") == 0)
      {
        // now show context menu
        SetContextMenu(true);

        // show
        ContextMenu.Show(m_item);
      }
    }

    /// <summary>Reset a preview request</summary>
    private void ResetPreviewRequest(RDK.Controls.ThumbnailUI.InternalThumbData thumb_data)
    {
      // clear preview data
      if (thumb_data.Hash != null)
        thumb_data.Hash.DisposePreviewData();
    }

    /// <summary>Generate a quick content preview</summary>
    /// <param name="usage">A valid usage</param>
    /// <param name="reason">A logging reason</param>
    /// <param name="pa">A valid preview appearance</param>
    /// <param name="c">A valid content</param>
    /// <param name="rValue">The return value</param>
    /// <returns>A preview bitmap</returns>
    private System.Drawing.Bitmap GenerateQuickContentPreview(Rhino.Render.RenderContent c, bool bSuppressLocalMapping, Rhino.Render.PreviewAppearance pa, Rhino.Render.SceneServerDataUsage usage, int reason, ref Rhino.Commands.Result rValue, int width = 0, int heigth = 0)
    {
      // Null is returned when GL previews are disabled or no size is known. Callers must test
      // rValue before they use the bitmap.
      if (RDK.Utilities.RdkUtilities.EnableGLPreview())
      {
        // no valid preview
        if (width == 0)
          width = m_thumbWidth;

        // no valid preview
        if (heigth == 0)
          heigth = m_thumbHeigth;

        // no valid preview
        if (width == 0 || heigth == 0)
          return null;

        // create new scene server for each firing
        using (Rhino.Render.PreviewSceneServer scene_server = c.NewPreviewSceneServer(new Rhino.Render.SceneServerData(pa, usage)))
        {
          if (scene_server != null)
          {
            scene_server.ApplyRotation(pa.RotationX(), pa.RotationY(), pa.RotationType());
            scene_server.SetSceneScale(pa.Scale);
          }
          // The requested size is logical, so it is scaled to physical pixels. For example, a
          // width of 100 at a LogicalPixelSize of 2.0 renders 200 pixels. Without a parent window
          // the factor is 1.
          float factor = ParentWindow != null ? ParentWindow.LogicalPixelSize : 1.0f;
          return Rhino.Render.RenderContent.GenerateQuickContentPreview(RenderContentLinearWorkflowReader, c, (int)(factor * width), (int)(factor * heigth), scene_server, bSuppressLocalMapping, reason, ref rValue);
        }
      }
      return null;
    }

    /// <summary>Generate a rendercontent preview</summary>
    /// <param name="width">The width of the preview</param>
    /// <param name="heigth">The height of the preview</param>
    /// <param name="c">A valid content</param>
    /// <param name="bSuppressLocalMapping">If true then local mapping channel is ignored</param>
    /// <param name="pjs">A valid preview jobe signature</param>
    /// <param name="pa">A valid preview appearance</param>
    /// <param name="rValue">The return value</param>
    private System.Drawing.Bitmap GenerateRendercontentPreview(Rhino.Render.RenderContent c, int width, int heigth, bool bSuppressLocalMapping, Rhino.Render.PreviewJobSignature pjs, Rhino.Render.PreviewAppearance pa, ref Rhino.Render.Utilities.PreviewRenderResult rValue)
    {
      // always start with true preview if possible
      if (RDK.Utilities.RdkUtilities.EnablePreview())
      {
        // no valid preview
        if (width == 0 || heigth == 0)
          return null;

        if (CreatePreviews)
        {
          float factor = ParentWindow != null ? ParentWindow.LogicalPixelSize : 1.0f;
          width = (int)(factor * width);
          heigth = (int)(factor * heigth);

          Rhino.Render.LinearWorkflow linear_workflow = RenderContentLinearWorkflowReader;
          if (linear_workflow != null)
          {
            return Rhino.Render.RenderContent.GenerateRenderContentPreview(linear_workflow, c, width, heigth, bSuppressLocalMapping, pjs, pa, ref rValue);
          }
          // Without a linear workflow a 1×1 bitmap is returned in place of a render. Callers only
          // show the bitmap when the result is UsedCache.
          return new System.Drawing.Bitmap(1, 1);
        }
      }
      return null;
    }

    /// <summary>Create a quick preview image</summary>
    /// <param name="td">A thumb data instance</param>
    private void CreateQuickPreviewImage(RDK.Controls.ThumbnailUI.InternalThumbData td)
    {
      Rhino.Render.RenderContent c = td.Content;

      Rhino.Render.DataSources.PreviewSettings reader = PreviewSettingsReader;
      if (reader == null)
      {
        return;
      }

      Rhino.Render.DataSources.MetaData md = reader.MetaDataForContent(c);

      Rhino.Render.PreviewAppearance pa = null;
      if (td.PreviewAppearance != null)
      {
        pa = td.PreviewAppearance;
      }
      else
      {
        // The appearance is created once per thumb data and then reused, so a rotation set by
        // dragging persists between calls.
        pa = new Rhino.Render.PreviewAppearance(c.CppPointer);
        td.PreviewAppearance = pa;
      }
      pa.FromMetaData(md);

      Rhino.Commands.Result rValue = Rhino.Commands.Result.Nothing;
      System.Drawing.Bitmap preview = null;
      preview = GenerateQuickContentPreview(c, true, pa, Rhino.Render.SceneServerDataUsage.Preview, 99, ref rValue);
      if (rValue == Rhino.Commands.Result.Success)
      {
        m_item.IconImage.Image = Rhino.UI.EtoExtensions.ToEto(preview);
      }
    }

    /// <summary>Create a preview image</summary>
    /// <param name="td">A valid thumb data instance</param>
    /// <param name="force">True to just do it</param>
    private void CreatePreviewImage(RDK.Controls.ThumbnailUI.InternalThumbData td, bool force = false)
    {
      if (td == null)
        return;

      // get necessary fields
      Rhino.Render.RenderContent content;

      // hash used
      RDK.Controls.ThumbnailUI.ContentHash hash = td.Hash;
      System.Drawing.Bitmap preview = null;
      bool bNewlyCreated = false;
      if (hash == null)
      {
        hash = new RDK.Controls.ThumbnailUI.ContentHash();

        content = td.Content;
        hash.Hash = content.RenderHash;
        hash.Id = td.Id;
        bNewlyCreated = true;
        td.Hash = hash;   // keep track
      }

      content = td.Content;

      // if the id does not match the hash has also changed - its the same in spite of id - so bot is needed
      if (force || bNewlyCreated || (hash.Hash != content.RenderHash))
      {
        // update hash
        hash.Hash = content.RenderHash;

        Rhino.Render.PreviewJobSignature pjs = null;

        Rhino.Render.DataSources.PreviewSettings reader = PreviewSettingsReader;
        if (reader != null)
        {
          Rhino.Render.DataSources.MetaData md = reader.MetaDataForContent(content);

          Rhino.Render.PreviewAppearance pa = null;
          if (td.PreviewAppearance != null)
          {
            pa = td.PreviewAppearance;
          }
          else
          {
            pa = new Rhino.Render.PreviewAppearance(content.CppPointer);
            td.PreviewAppearance = pa;
          }
          // Reloading from metadata replaces the rotation held in the reused appearance with the
          // saved one. This is how the result of a drag survives a rebuild.
          pa.FromMetaData(md);

          if (hash.PJS == null)
          {
            // create new
            pjs = new Rhino.Render.PreviewJobSignature();
          }
          else
          {
            // use currently signature to cancel an ongoing job
            pjs = hash.PJS;
          }

          // also supress local mapping
          Rhino.Render.Utilities.PreviewRenderResult result = Rhino.Render.Utilities.PreviewRenderResult.CreatedPreview;
          preview = GenerateRendercontentPreview(content, m_thumbWidth, m_thumbHeigth, true, pjs, pa, ref result);

          // was the preview generated right away
          Eto.Drawing.Bitmap bitmap = null;
          // Only a cached result is shown at once. Any other result shows a quick preview until a
          // ContentPreviewRendered event carries a job signature equal to hash.PJS, and
          // HandleContentPreviewRender then puts the finished image in its place.
          if (result == Rhino.Render.Utilities.PreviewRenderResult.UsedCache)
          {
            bitmap = Rhino.UI.EtoExtensions.ToEto(preview);
            m_item.IconImage.Image = bitmap;
            m_item.Invalidate();
          }
          else // first an empty preview are now used
          {
            // generate new empty content preview (ON DISPLAY THREAD)
            Rhino.Commands.Result rValue = Rhino.Commands.Result.Nothing;
            preview = GenerateQuickContentPreview(content, true, pa, Rhino.Render.SceneServerDataUsage.Preview, 99, ref rValue);
            if (rValue == Rhino.Commands.Result.Success)
            {
              bitmap = Rhino.UI.EtoExtensions.ToEto(preview);
              m_item.IconImage.Image = bitmap;
              m_item.Invalidate();
            }
          }

          // The signature is stored after the request so that HandleContentPreviewRender can match
          // the later render event against it. Events carrying any other signature are ignored.
          hash.PJS = pjs;
          hash.Bitmap = bitmap;
        }
      }
    }

    /// <summary>Handle content preview render events - modifies an already emitted preview</summary>
    private void HandleContentPreviewRender()
    {
      Rhino.Render.ContentPreviewRendered preview_rendered = ContentPreviewRenderedReader;
      if (preview_rendered != null)
      {
        // get the jobe signature for the preview
        Rhino.Render.PreviewJobSignature pjs = preview_rendered.JobSignature();

        // we are not in the right mode
        if (m_thumb_data == null)
        {
          return;
        }

        RDK.Controls.ThumbnailUI.ContentHash hash = m_thumb_data.Hash;
        if (hash == null)
          return;

        if (hash.PJS != null)
        {
          // does it match the jobe we expect so and are we ready
          if (pjs.Compare(hash.PJS))
          {
            // render it on the thumblist
            System.Drawing.Bitmap preview = preview_rendered.Dib();
            if (preview != null)
            {
              m_item.IconImage.Image = Rhino.UI.EtoExtensions.ToEto(preview);
              m_item.Invalidate();
            }
          }
        }
      }
    }

    /// <summary>Save the current preview settings to meta data</summary>
    public void SaveMetaData()
    {
      Rhino.Render.DataSources.PreviewSettings writer = PreviewSettingsWriter;
      if (writer != null)
      {
        // clear previous metadata
        writer.ClearMetaData();

        Rhino.Render.MetaDataProxy md = new Rhino.Render.MetaDataProxy();
        // The metadata is keyed by the instance id of the content currently shown.
        md.SetContentInstanceId(m_thumb_data.Id);
        m_thumb_data.PreviewAppearance.ToMetaData(md);
        PreviewSettingsWriter.AddMetaData(md);

        m_view_model.Commit(Rhino.UI.Controls.DataSource.ProviderIds.PreviewSettings);
      }
    }

    /// <summary>Clamp an angle to a valid range</summary>
    /// <param name="dAngle">An angle to clamp</param>
    /// <returns>A valid angle</returns>
    private double ClampAngle(double dAngle)
    {
      double TWICE_PI = 2.0 * System.Math.PI;

      // negative angles
      while (dAngle < 0.0)
      {
        dAngle += TWICE_PI;
      }

      // positive angles
      while (dAngle > TWICE_PI)
      {
        dAngle -= TWICE_PI;
      }

      return dAngle;
    }

    /// <summary>Get the user control scope</summary>
    /// <returns>An instance of the context of this user control</returns>
    private Rhino.Render.UICommands.RenderUICommandContext GetUserControl()
    {
      return Rhino.Render.UICommands.RenderUICommandContext.Panel;
    }

    /// <summary>Get a menu task origin factory instance</summary>
    /// <param name="bOnItem">If true then the origin factory is performed on item object - othewise on panel</param>
    /// <returns></returns>
    public RDK.DataSources.MenuTaskOriginFactory GetTaskOriginFactory(bool bOnItem)
    {
      RDK.DataSources.MenuTaskOriginFactory factory = new RDK.DataSources.MenuTaskOriginFactory();
      factory.UserControl = GetUserControl();
      factory.OnItem = bOnItem;

      // get selected content from m_collection (previes typed selection)
      RDK.DataSources.InstanceIdArray ids = new RDK.DataSources.InstanceIdArray();
      ids.Append(m_item.InternalThumbData.Content.Id);
      factory.SetInstanceIdArray(ids);

      // controller
      factory.SetController(m_view_model.CppPointer);

      return factory;
    }

    /// <summary>
    /// Initialize context menu. This function must be called to create the context menu for the control.
    /// The context menu is created based on all available commands from numerous context entries combined.
    /// </summary>
    /// <param name="bOnItem">Specify true if a menu it to be applied to an item - otherwise panel</param>
    private void SetContextMenu(bool bOnItem)
    {
      FloatingContentEditorContextMenuCommand sub_close = null;
      if (m_view_model == null)
      {
        return;
      }

      Eto.Forms.ContextMenu new_context_menu = new Eto.Forms.ContextMenu();
      Eto.Forms.ButtonMenuItem thumblist = null;
      ContextMenu = new_context_menu;

      RDK.DataSources.MenuTaskOriginFactory factory = GetTaskOriginFactory(bOnItem);

      RDK.DataSources.MenuTaskCollection tasks = new RDK.DataSources.MenuTaskCollection();
      Rhino.Render.UICommands.UICommandOrigin origin = factory.Origin();
      tasks.Build(origin, bOnItem);

      // Generate thumblist sub menu
      if (thumblist == null)
      {
        thumblist = new Eto.Forms.ButtonMenuItem();
        thumblist.Text = Rhino.UI.Localization.LocalizeString("Thumbnails", 1188);
      }

      for (int ct = 0; ct < tasks.Count(); ct++)
      {
        Rhino.Render.UICommands.UICommand task = tasks.Task(ct);
        if (task.Query(origin, bOnItem))
        {
          Rhino.Render.UICommands.UICommandSeparator separator = task.MenuSeparators();

          // Treating submenus - called from addinsection
          Rhino.Render.UICommands.UICommandSubMenus sub_menu = task.SubMenu();

          // Add more subs - only single level submenus so far  - and only for context menu subs
          if (sub_menu == Rhino.Render.UICommands.UICommandSubMenus.Panel_Thumbnails || sub_menu == Rhino.Render.UICommands.UICommandSubMenus.Thumb_Element)
          {
            // Generate close menu for  content editor floating panel
            if (task.Id() == RdkUUIDs.uuidTaskClose)
            {
              sub_close = new FloatingContentEditorContextMenuCommand(task, origin, m_kind, bOnItem, this);
              continue;
            }

            // Control sub menus
            if (sub_menu == Rhino.Render.UICommands.UICommandSubMenus.Panel_Thumbnails)
            {
              // Show separator above task
              if (separator == Rhino.Render.UICommands.UICommandSeparator.above || separator == Rhino.Render.UICommands.UICommandSeparator.abovebelow)
              {
                thumblist.Items.AddSeparator();
              }

              // add it - in the beginning
              thumblist.Items.Add(new FloatingContentEditorContextMenuCommand(task, origin, m_kind, bOnItem, this), 0);

              // Show separator below task
              if (separator == Rhino.Render.UICommands.UICommandSeparator.below || separator == Rhino.Render.UICommands.UICommandSeparator.abovebelow)
              {
                thumblist.Items.AddSeparator();
              }
            }

            // Normal item sub menus
            if (sub_menu == Rhino.Render.UICommands.UICommandSubMenus.Thumb_Element)
            {
              // Show separator above task
              if (separator == Rhino.Render.UICommands.UICommandSeparator.above || separator == Rhino.Render.UICommands.UICommandSeparator.abovebelow)
              {
                new_context_menu.Items.AddSeparator();
              }

              // add it
              new_context_menu.Items.Add(new FloatingContentEditorContextMenuCommand(task, origin, m_kind, bOnItem, this), 0);

              // Show separator below task
              if (separator == Rhino.Render.UICommands.UICommandSeparator.below || separator == Rhino.Render.UICommands.UICommandSeparator.abovebelow)
              {
                new_context_menu.Items.AddSeparator();
              }
            }
          }
        }
      }

      // on panel and some kind of menu
      if (thumblist != null)
        new_context_menu.Items.Add(thumblist);

      if (sub_close != null)
      {
        new_context_menu.Items.AddSeparator();
        new_context_menu.Items.Add(sub_close, 0);
      }

      // Release factory
      factory.Dispose();

      // Must have this
      ContextMenu.Closed += OnContextMenuClosed;
    }

    /// <summary>Handle when context menu is closed</summary>
    /// <param name="sender">The sender</param>
    /// <param name="e">The event args</param>
    public void OnContextMenuClosed(object sender, EventArgs e)
    {
      if (ContextMenu != null)
      {
        // The handler is removed before the menu is released, so a later close does not call back
        // into this editor.
        ContextMenu.Closed -= OnContextMenuClosed;

        // Required on Windows but make Rhino unstable on Mac
        if (Rhino.Runtime.HostUtils.RunningOnWindows)
        {
          // On Windows the reference is only dropped and the menu is not disposed. On other
          // platforms it is disposed here.
          ContextMenu = null;
          return; // bug fix and memory leak
        }

        ContextMenu.Dispose();
        ContextMenu = null;
      }
    }

    /// <summary>Get a drag drop data object</summary>
    /// <returns>A drag drop data object containing all necessary information for a drop object</returns>
    private Eto.Forms.DataObject DragDataObject()
    {
      if (m_item == null)
      {
        return null;
      }

      Eto.Forms.DataObject data = new Eto.Forms.DataObject();
      RDK.DragDrop.DragDropDataCollection collection = m_view_model.DragDropDataCollection;
      if (collection == null)
      {
        return null;
      }

      for (int i = 0; i < collection.Count(); i++)
      {
        RDK.DragDrop.DragDropData item_data = collection.At(i);
        data.SetData(item_data.Buffer(), item_data.DataId());
      }

      return data;
    }
  }
}
