using System;
using System.ComponentModel;
using Rhino;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.Render;
using Rhino.FileIO;
using Eto.Forms;
using Eto.Drawing;
using Rhino.Render.DataSources;
using RDK.Controls.Thumbnaillist;
using RDK.Controls.ThumbnailUI;
using RDK.Controls.Definitions;
using RDK.DataSources;

namespace RDK.Panels.ContentEditor
{
  using Thumbnaillist = RDK.Controls.Thumbnaillist;
  using RenderContent = Rhino.Render.RenderContent;
  /// <summary>
  /// Floating window to display content data
  /// </summary>
  class FloatingContentEditorUI : Panel
  {
    #region members

    /// <summary>
    /// ViewModel object
    /// </summary>
    private FloatingContentEditorUIViewModel m_view_model;

    /// <summary>
    /// Content being edited
    /// </summary>
    private RenderContent m_content;

    /// <summary>
    /// Contents being edited in collection (multiple contents selected)
    /// </summary>
    private RenderContentCollection m_collection;

    /// <summary>
    /// Item for display
    /// </summary>  
    private Thumbnaillist.Item m_item;

    /// <summary>
    /// Content Settings
    /// </summary>    
    private ContentSettings m_cs;

    /// <summary>
    /// Content kind
    /// </summary>  
    private RenderContentKind m_kind;

    /// <summary>
    /// Item Internal Thumbnail Data
    /// </summary>  
    private InternalThumbData m_thumb_data;

    /// <summary>
    /// Current mouse point
    /// </summary>  
    private PointF m_ptMouse;

    /// <summary>
    /// Controls how preview is reset
    /// </summary>
    private bool m_reset_preview_request;

    /// <summary>
    /// Gets preview settings
    /// </summary>
    private PreviewSettings PreviewSettingsReader
    {
      get { return m_view_model.GetData(DataSource.ProviderIds.PreviewSettings, false, true) as PreviewSettings; }
    }

    /// <summary>
    /// Gets writable preview settings
    /// </summary>
    private PreviewSettings PreviewSettingsWriter
    {
      get { return m_view_model.GetData(DataSource.ProviderIds.PreviewSettings, true, true) as PreviewSettings; }
    }

    /// <summary>
    /// Gets rendered content preview reader
    /// </summary>
    private ContentPreviewRendered ContentPreviewRenderedReader
    {
      get { return m_view_model.GetData(DataSource.ProviderIds.ContentPreviewRendered, false, true) as ContentPreviewRendered; }
    }

    /// <summary>
    /// Render Content Linear Workflow Reader
    /// </summary>
    public LinearWorkflow RenderContentLinearWorkflowReader
    {
      get { return m_view_model.GetData(DataSource.ProviderIds.LinearWorkflow, false, true) as LinearWorkflow; }
    }

    /// <summary>
    /// RenderContentCollection to share with Preview item
    /// </summary>
    public RenderContentCollection RenderContentCollectionSelectionWriter
    {
      get { return m_view_model.GetData(DataSource.ProviderIds.ContentSelection, true, true) as RenderContentCollection; }
    }

    /// <summary>
    /// RenderContentCollection to share with Preview item
    /// </summary>
    public RenderContentCollection RenderContentCollectionSelectionReader
    {
      get { return m_view_model.GetData(DataSource.ProviderIds.ContentSelection, false, true) as RenderContentCollection; }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is hooked to the data source.
    /// </summary>
    /// <value>
    /// 	<c>true</c> if this instance is hooked; otherwise, <c>false</c>.
    /// </value>
    private bool m_hook;

    /// <summary>
    /// Check if multiple contents were passed
    /// </summary>
    private bool m_varies;

    #endregion

    #region properties

    /// <summary>
    /// Gets the view model.
    /// </summary>
    /// <value>The view model.</value>
    public FloatingContentEditorUIViewModel ViewModel
    {
      get { return m_view_model; }
    }

    public int ThumbHeight
    {
      get { return m_thumbHeigth; }
      set { m_thumbHeigth = value; }
    }

    public int ThumbWidth
    {
      get { return m_thumbWidth; }
      set { m_thumbWidth = value; }
    }

    private int m_thumbWidth;
    private int m_thumbHeigth;

    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="FloatingContentEditorUI"/> class.
    /// </summary>
    public FloatingContentEditorUI(RenderContentCollection collection)
    {
      RenderContent content = null;      
      m_collection = collection;

      // An empty collection leaves m_content null, so DisplayData shows nothing and the kind
      // becomes None.
      if (m_collection.Count() > 0)
      {
        content = m_collection.ContentAt(0);
      }
            
      // request to load the data if we don't have it now
      if (m_collection.Count() > 1)
      {
        m_varies = true;
      }    

      m_content = content;
      InitializeWindow();
    }

    /// <summary>
    /// Initializes an instance of the <see cref="FloatingContentEditorUI"/> window.
    /// </summary>
    protected void InitializeWindow()
    {
      // Runs before the view model exists, so it must rely only on m_content and static thumb
      // sizes.
      m_kind = GetKindFromContent(m_content);

      Shapes shape = Shapes.All;
      Sizes size = Sizes.Large;      

      // texture environment need a smaller thumb nail'
      if (m_kind == RenderContentKind.Environment)
      {
        shape = Shapes.Shapeless;
        size = Sizes.Medium;
      }
      m_thumbWidth = InternalThumbData.GetPreviewWidth(size, shape);
      m_thumbHeigth = InternalThumbData.GetPreviewHeigth(size, shape);

      // The 4-pixel margin is undone in OnSizeChanged, so a 100x100 thumb gives a 104x104 panel
      // and back again.
      Width = m_thumbWidth + 4;
      Height = m_thumbHeigth + 4;

      // setup the view model
      m_view_model = new FloatingContentEditorUIViewModel();
    }    

    /// <summary>
    /// Initializes instance when viewmodel is activated..
    /// </summary>
    public void ViewModelActivated()
    {
      if (m_view_model == null)
      {
        return;
      }

      // Settings are read first so m_cs is set before DisplayData, which returns early while m_cs
      // is null.
      GetPreviewSettings();

      // write the content selection
      RenderContentCollection content_selection_collection = RenderContentCollectionSelectionWriter;
      content_selection_collection.Clear();
      content_selection_collection.Add(m_collection);
      m_view_model.Commit(DataSource.ProviderIds.ContentSelection);
    }

    /// <summary>
    /// Displays the data.
    /// </summary>
    public void DisplayData()
    {
      // Both guards must pass before thumb data exists; OnSizeChanged also returns while thumb
      // data is still null.
      if (m_cs == null)
      {
        return;
      }

      if (m_content == null)
      {
        return;
      }

      // Thumb data is built once and reused, so its cached hash and appearance survive redisplays
      // and resizes.
      if (m_thumb_data == null)
      {
        m_thumb_data = new InternalThumbData();
        m_thumb_data.Name = m_content.Name;
        m_thumb_data.Id = m_content.Id;
        m_thumb_data.Selected = false;
        m_thumb_data.Content = m_content;
      }
      
      if (m_varies)
      {
        Label label = new Label
        {
          Text = Localization.LocalizeString("Varies", 578),
          TextAlignment = TextAlignment.Center,
          VerticalAlignment = VerticalAlignment.Top
        };

        Content = label;
      }
      else
      {
        // The old item is unhooked before replacement so a discarded item cannot still call
        // OnItemClick.
        if (m_item != null)
        {
          m_item.ItemClicked -= OnItemClick;          
        }
        m_item = new Item
        {
          Mode = IRhRdkThumbnailList_Modes.eSimulationTexture,
          PreviewSize = new Size(m_thumbWidth, m_thumbHeigth),
          SizeMode = Sizes.Tiny,
          InternalThumbData = m_thumb_data,
          Text = m_thumb_data.Name,
          ShowLabel = false,
          ShowUnit = m_cs.ShowUnits,
          InUse = false,
          Selected = false,
          Previewimage = null,
          ItemType = ItemType.Content,
          Kind = m_kind
        };

        m_item.ItemClicked += OnItemClick;
        m_item.InitializeLayout();
        Content = m_item;
      }
    }

    /// <summary>
    /// Gets the preview settings for current thumblist mode
    /// </summary>
    private void GetPreviewSettings()
    {
      PreviewSettings preview_settings = PreviewSettingsReader;
      Modes mode = preview_settings.Mode();

      m_cs = new ContentSettings
      {
        Mode = mode,
        ShowLabels = preview_settings.ShowLabels(),
        ShowUnits = preview_settings.ShowUnits()
      };
    }

    /// <summary>
    /// Requires m_item, so it only works after DisplayData has built an item for a single content.
    /// </summary>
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

    /// <summary>
    /// Called when a viewmodel sends an action.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The RhRdkEventArgs instance containing the event data.</param>
    private void OnDataChanged(object sender, DataSource.EventInfoArgs args)
    {
      if (args.DataType == DataSource.ProviderIds.PreviewSettings)
      {
        GetPreviewSettings();
        DisplayPreviewSettings();
      }
      if (args.DataType == DataSource.ProviderIds.ContentUpdatePreview) // content was modified externally. need to update image
      {
        ContentUpdatePreviewEventInfo content_we = new ContentUpdatePreviewEventInfo(args.EventInfoPtr);
        RenderContent content = content_we.Content();
        // Only updates for the displayed content; other contents changing in the document are
        // ignored.
        if (content.Id == m_content.Id)
        {        
          CreatePreviewImage(m_thumb_data);
        }
      }
      if (args.DataType == DataSource.ProviderIds.ContentPreviewRendered) // companion renderer was rendered. need to update image
      {
        HandleContentPreviewRender();
      }
    }

    /// <summary>
    /// Gets the kind of a RenderContent
    /// </summary>
    private RenderContentKind GetKindFromContent(RenderContent content)
    {
      if (content is RenderTexture)
      {
        return RenderContentKind.Texture;
      }
      if (content is RenderMaterial)
      {
        return RenderContentKind.Material;
      }
      if (content is RenderEnvironment)
      {
        return RenderContentKind.Environment;
      }
      return RenderContentKind.None;
    }

    /// <summary>
    /// Hooks the view model.
    /// </summary>
    public void HookViewModel()
    {
      // The handler is hooked only for a single content, so a "Varies" panel never receives data
      // changes and UnHookViewModel has nothing to undo.
      if (!m_hook)
      {
        if (!m_varies)
        {
          // hook up view model to this selection list
          m_view_model.DataChanged += OnDataChanged;
          m_hook = true;
        }        

        DisplayData();
        if (!m_varies && m_thumb_data != null)
        {
          CreatePreviewImage(m_thumb_data);
        }
      }
    }

    /// <summary>
    /// Releases model view from events.
    /// </summary>
    public void UnHookViewModel()
    {
      if (m_hook)
      {
        m_view_model.DataChanged -= OnDataChanged;
        m_hook = false;
      }
    }

    /// <summary>
    /// Called when [size changed].
    /// </summary>
    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);

      if (m_thumb_data == null)
      {
        return;
      }

      // A zero size would make the thumb dimensions negative, so such layout passes are skipped.
      if ((Width == 0) || (Height == 0))
      {
        return;
      }

      // The thumb follows the panel size minus the margin added in InitializeWindow.
      m_thumbWidth = this.Width - 4;
      m_thumbHeigth = this.Height - 4;

      DisplayData();
      if (!m_varies)
      {
        // Forced because the hash is unchanged by a resize, yet the image must be rendered at the
        // new size.
        CreatePreviewImage(m_thumb_data, true);
      }
    }

    /// <summary>
    /// Called when an item is clicked.
    /// </summary>
    private void OnItemClick(object sender, PropertyChangedEventArgs e)
    {
      // track mousedown
      if (e.PropertyName.CompareTo("OnImageAlternateButtonDown") == 0)
      {
        Item item = sender as Item;
        if (item == null)
        {
          return;
        }

        PointF pt = Mouse.Position; // position of current mouse on screen
        PointF pt1 = item.PointFromScreen(pt);

        m_ptMouse = pt1; // location on item
        // The first drag after a press clears the cached job signature, so the next full preview
        // is a new request.
        m_reset_preview_request = true;
      }
      if (e.PropertyName.CompareTo("OnImageAlternateButtonDrag") == 0)
      {
        Item item = sender as Item;
        if (item == null)
        {
          return;
        }

        PointF pt = Mouse.Position;
        PointF pt1 = item.PointFromScreen(pt);

        RenderContent content = m_thumb_data.Content;
        PreviewAppearance pa = m_thumb_data.PreviewAppearance;

        if (m_reset_preview_request)
        {
          m_reset_preview_request = false; // clear the flag
          ResetPreviewRequest(m_thumb_data);
        }

        // Each pixel of drag turns the preview by 0.05 radians; a 20-pixel move adds 1 radian.
        double d = pa.RotationX() + ((pt1.X - m_ptMouse.X) * 0.05);
        pa.SetRotationX(ClampAngle(d));

        d = pa.RotationY() + ((pt1.Y - m_ptMouse.Y) * 0.05);
        pa.SetRotationY(ClampAngle(d));

        uint rValue = 0;
        Bitmap bitmap = (GenerateQuickContentPreview(content, true, pa, SceneServerDataUsage.Preview, (int)PreviewJobSignature.Reason.AlternateButtonDrag, ref rValue, width: m_thumbWidth, heigth: m_thumbHeigth)).ToEto();
        // The bitmap is used only if the preview call reports back the drag reason; any other
        // result is ignored.
        if (rValue == (uint)PreviewJobSignature.Reason.AlternateButtonDrag)
        {
          m_item.IconImage.Image = bitmap;
          m_item.Invalidate();
        }
        // Deltas are taken from the last drag point, so rotation builds up step by step instead of
        // jumping from the press point.
        m_ptMouse = pt1; // we should save coordinates related to the object. Or better to say, to render content preview
      }
      // save changes
      if (e.PropertyName.CompareTo("OnImageAlternateButtonUp") == 0)
      {
        Item item = sender as Item;
        if (item == null)
        {
          return;
        }

        RenderContent content = m_thumb_data.Content;
        PreviewAppearance pa = m_thumb_data.PreviewAppearance;
        if (pa == null)
        {
          return;
        }        

        // The rotation is saved to the preview settings before the full preview is rendered again,
        // so the new render uses it.
        SaveMetaData(pa);

        CreatePreviewImage(m_thumb_data, true);
      }
      // pop a context menu
      if (e.PropertyName.CompareTo("OnItemAlternateButtonUp") == 0)
      {
        SetContextMenu(true);
        ContextMenu.Show(m_item);
      }
    }

    /// <summary>
    /// Resets preview request. PJS and SJS are invalidated to make sure content gets a new preview.
    /// </summary>
    /// <param name="thumb_data"></param>
    private void ResetPreviewRequest(InternalThumbData thumb_data)
    {
      // reset PJS here to make that we get Stadard preview first
      if (thumb_data.Hash != null)
      {
        thumb_data.Hash.PJS = null;        
      }
    }

    /// <summary>
    /// Generates a quick content preview.
    /// </summary>
    /// <param name="c">The content used to generate preview.</param>
    /// <param name="bSuppressLocalMapping">bool flag for local mapping.</param>
    /// <param name="pa">Preview appearance needed to generate.</param>
    /// <param name="usage">Usage of the preview appearance.</param>
    /// <param name="reason">Reason why we are generating this preview.</param>
    /// <param name="rValue">Returned value <see cref="PreviewJobSignature.Reason"/></param>
    /// <param name="width"><see cref="InternalUtilities.GenerateQuickContentPreview"/></param>
    /// <param name="heigth"><see cref="InternalUtilities.GenerateQuickContentPreview"/></param>
    /// <returns>The generated preview bitmap.</returns>
    /// <remarks>
    /// Make sure rValue return equals reason, otherwise this preview is no good anymore.
    /// </remarks>
    public System.Drawing.Bitmap GenerateQuickContentPreview(RenderContent c, bool bSuppressLocalMapping, PreviewAppearance pa, SceneServerDataUsage usage, int reason, ref uint rValue, int width = 0, int heigth = 0)
    {
      // Zero means "use the current thumb size", so a 0 width is never passed on.
      if (width == 0)
      {
        width = m_thumbWidth;
      }
      if (heigth == 0)
      {
        heigth = m_thumbHeigth;
      }

      SceneServerData scene_data = new SceneServerData(pa.Geometry(), pa.Background(), pa.Lighting(), usage);
      PreviewSceneServer scene_server = c.NewPreviewSceneServer(scene_data);
      // With no scene server the rotation is skipped and the preview is made without it.
      if (null != scene_server)
      {
        scene_server.ApplyRotation(pa.RotationX(), pa.RotationY(), pa.RotationType());
      }
      return InternalUtilities.GenerateQuickContentPreview(c, width, heigth, scene_server, bSuppressLocalMapping, reason, ref rValue);
    }

    /// <summary>
    /// Generates a full content preview, using the PreviewJobSignature provided.
    /// </summary>
    /// <param name="c">The content used to generate preview.</param>
    /// <param name="width">The width of the preview.</param>
    /// <param name="height">The width of the preview.</param>
    /// <param name="bSuppressLocalMapping">bool flag for local mapping.</param>
    /// <param name="pjs">PreviewJobSignature used to generate preview.</param>
    /// <param name="pa">Preview appearance needed to generate.</param>
    /// <param name="rValue">Returned value <see cref="PreviewJobSignature.Reason"/></param>
    /// <returns>The generated preview bitmap.</returns>
    /// <remarks>
    /// Make sure rValue return equals reason, otherwise this preview is no good anymore.
    /// </remarks>
    private System.Drawing.Bitmap GenerateRendercontentPreview(RenderContent c, int width, int height, bool bSuppressLocalMapping, PreviewJobSignature pjs, PreviewAppearance pa, ref UInt32 rValue)
    {
      return InternalUtilities.GenerateRendercontentPreview(RenderContentLinearWorkflowReader, c, width, height, bSuppressLocalMapping, pjs, pa, ref rValue);
    }

    /// <summary>
    /// Creates the quick preview image.
    /// </summary>
    /// <param name="thumbData">The thumb data.</param>
    private void CreateQuickPreviewImage(InternalThumbData thumbData)
    {
      RenderContent content = thumbData.Content;
      PreviewSettings preview_settings = PreviewSettingsReader;
      MetaData md = preview_settings.MetaDataForContent(content);

      PreviewAppearance pa;

      if (thumbData.PreviewAppearance != null)
      {
        pa = thumbData.PreviewAppearance;
      }
      else
      {
        pa = new PreviewAppearance(content.CppPointer);
        thumbData.PreviewAppearance = pa;
      }

      pa.FromMetaData(md);

      uint reason = 0;

      System.Drawing.Bitmap bitmap = null;

      // Unlike the Rendered preview handler above, this method will never time out or get skipped.
      // So, we don't have to worry about how to determine if the bitmap exists and is valid or not.
      bitmap = GenerateQuickContentPreview(content, true, pa, SceneServerDataUsage.Preview,
        (int)PreviewJobSignature.Reason.Other, ref reason, width: m_thumbWidth, heigth: m_thumbHeigth);
      // Only the drag reason result sets the image; no Invalidate is called here, so the item
      // redraws later.
      if (reason == (uint)PreviewJobSignature.Reason.AlternateButtonDrag)
      {
        m_item.IconImage.Image = bitmap.ToEto();
      }

    }

    /// <summary>
    /// Creates the preview image.
    /// </summary>
    /// <param name="td">The thumb data.</param>
    /// <param name="force">if set to <c>true</c> [force].</param>
    private void CreatePreviewImage(InternalThumbData td, bool force = false)
    {
      RenderContent content;

      // figure out which image to draw
      ContentHash cc = td.Hash;

      System.Drawing.Bitmap bitmap = null;

      bool needToCreate = false;
      if (cc == null)
      {
        cc = new ContentHash();
        content = td.Content;
        cc.Hash = content.RenderHash;
        cc.Id = td.Id;
        needToCreate = true;
        td.Hash = cc; // set this cc
      }

      // look to see if the item/hash combo is already requested
      content = td.Content;
      // New thumb data, a forced call or a changed render hash trigger a new render; otherwise the
      // cached result stands.
      if (force || needToCreate || (cc.Hash != content.RenderHash))
      {
        cc.Hash = content.RenderHash; // rehash for the new look
        PreviewJobSignature pjs = null;

        PreviewSettings preview_settings = PreviewSettingsReader;
        MetaData md = preview_settings.MetaDataForContent(content);
        PreviewAppearance pa;
        if (td.PreviewAppearance != null)
        {
          pa = td.PreviewAppearance;
        }
        else
        {
          pa = new PreviewAppearance(content.CppPointer);
          td.PreviewAppearance = pa;
        }

        pa.FromMetaData(md);

        // Reusing the stored signature lets HandleContentPreviewRender match the renderer's
        // finished job to this request.
        if (cc.PJS == null)
        {
          pjs = new PreviewJobSignature();
        }
        else
        {
          pjs = cc.PJS;
        }

        uint reason = 0;
        // try to get a rendered image first
        bitmap = GenerateRendercontentPreview(content, m_thumbWidth, m_thumbHeigth, true, pjs, pa, ref reason);
        if (reason == (uint)PreviewJobSignature.Reason.AlternateButtonDrag)
        {
          m_item.IconImage.Image = bitmap.ToEto();
        }

        // no rendered version
        else if (m_kind != RenderContentKind.Texture)
        {
          // generate a flat preview
          bitmap = GenerateQuickContentPreview(content, true, pa, SceneServerDataUsage.Preview,
            (int)PreviewJobSignature.Reason.Other, ref reason, width: m_thumbWidth, heigth: m_thumbHeigth);
          if (reason == (uint)PreviewJobSignature.Reason.AlternateButtonDrag)
          {
            m_item.IconImage.Image = bitmap.ToEto();
            m_item.Invalidate();
          }
        }

        // The signature is stored even when no image was produced, so a later rendered result can
        // still be matched.
        cc.PJS = pjs;
        cc.Bitmap = bitmap;
      }
    }

    /// <summary>
    /// Handles the content preview rendered we just got from companion renderer
    /// </summary>
    private void HandleContentPreviewRender()
    {      
      ContentPreviewRendered content_preview_rendered = ContentPreviewRenderedReader;
      PreviewJobSignature pjs = content_preview_rendered.JobSignature();

      ContentHash cc = m_thumb_data.Hash;
      // Without a cached hash no preview was requested, so a rendered result cannot belong to this
      // panel.
      if (cc == null)
      {
        //Something is wrong here, there's no information for this content.
        return;
      }
      
      else if ((cc.PJS != null) && pjs.Comapre(cc.PJS)) // the preview is good
      {
        System.Drawing.Bitmap bitmap = content_preview_rendered.Dib();
        if (bitmap != null)
        {
          m_item.IconImage.Image = bitmap.ToEto();
          m_item.Invalidate();
        }
      }
    }

    /// <summary>
    /// Saves the preview appearance meta data.
    /// </summary>
    public void SaveMetaData(PreviewAppearance pa)
    {
      PreviewSettings preview_settings = PreviewSettingsWriter;
      // The appearance is written to its metadata before that metadata is added and committed.
      pa.ToMetaData();
      PreviewSettingsWriter.AddMetaData(pa.MetaData);
      m_view_model.Commit(DataSource.ProviderIds.PreviewSettings);
    }

    /// <summary>
    /// Clamps the angle.
    /// </summary>
    /// <param name="dAngle">The angle.</param>
    /// <returns>Return value.</returns>
    private double ClampAngle(double dAngle)
    {
      // Wraps into 0..2π; for example -0.5 becomes about 5.78 and 7.0 becomes about 0.72. Exactly
      // 2π stays as it is.
      double dTwoPi = 2 * Math.PI;
      while (dAngle < 0) dAngle += dTwoPi;
      for (; dAngle > dTwoPi; dAngle -= dTwoPi) { ;}
      return dAngle;
    }

    /// <summary>
    /// See if we are in some user control
    /// </summary>
    /// <returns></returns>
    private RhRdkUserControl GetUserControl()
    {
      return RhRdkUserControl.RdkUcFloatingContentEditor;
    }

    /// <summary>
    /// create factory
    /// </summary>
    /// <param name="bOnItem"></param>
    /// <returns></returns>
    public MenuTaskOriginFactory GetTaskOriginFactory(bool bOnItem)
    {
      // Needs thumb data to exist, so the menu is only built after DisplayData has run.
      MenuTaskOriginFactory factory = new MenuTaskOriginFactory
      {
        UserControl = GetUserControl(),
        OnItem = bOnItem,      
        PreviewAppearance = m_thumb_data.PreviewAppearance
      };
      factory.SetController(m_view_model.CppPointer);
      return factory;
    }

    /// <summary>
    /// Sets the context menu.
    /// </summary>
    /// <param name="bOnItem">if set to <c>true</c> [on item].</param>
    private void SetContextMenu(bool bOnItem)
    {
      if (m_view_model == null)
      {
        return;
      }

      ContextMenu context_menu = new ContextMenu();
      ButtonMenuItem mi = null;

      ContextMenu = context_menu;
      
      MenuTaskOriginFactory origin_factory = GetTaskOriginFactory(bOnItem);
      MenuTaskCollection collection = new MenuTaskCollection();
      MenuTaskOrigin origin = origin_factory.Origin();
      collection.Build(origin, bOnItem);
      // Separators are added around each task as its Separator value asks, so two may sit next to
      // each other.
      for (int i = 0; i < collection.Count(); i++)
      {
        MenuTask mt = collection.Task(i);
        Separator separator = mt.MenuSeparators();
        if (separator == Separator.Before || separator == Separator.BeforeAndAfter)
        {
          context_menu.Items.AddSeparator();
        }
        context_menu.Items.Add(new FloatingContentEditorContextMenuCommand(mt.Id(), bOnItem, mt.MenuString(origin, m_kind), m_kind,
            mt.IconOut(m_kind, 32), mt.IconIn(m_kind, 32), mt.IsEnabled(origin), this));

        if (separator == Separator.After || separator == Separator.BeforeAndAfter)
        {
          context_menu.Items.AddSeparator();
        }
      }

      if (mi != null)
      {
        context_menu.Items.Add(mi);
      }
      // The factory is disposed after the menu is built; menu commands keep only this panel and
      // the task ids.
      origin_factory.Dispose();
    }
  }
}
