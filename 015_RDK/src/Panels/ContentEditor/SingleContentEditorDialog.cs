/*
 * Provides a resizable content editor dialog for one render content, with a preview on one side of
 * a splitter, collapsible sections and OK/Cancel buttons on the other, plus a modal variant built
 * from an edit bucket. The modal constructor reads the bucket's contents, takes the first as the
 * edited content, derives its kind, then calls InitializeComponents followed by InitializeLayout,
 * which dereferences the preview, breadcrumb, menu, help and section holder fields, so those must
 * be assigned by then. LoadComplete and OnShown hook those controls to their view models; UnLoad
 * and OnClosing unhook them, and OnClosing also disposes the view models and the back end. The
 * splitter position is read from and written back to the editor setting chosen by the current
 * layout orientation, and the dialog disables itself when the current renderer cannot handle the
 * content kind.
 */
using System;
using Eto.Forms;
using Eto.Drawing;
using Rhino.Render.DataSources;

namespace RDK.Panels.ContentEditor
{
  /// <summary>
  /// The base constructor runs before this one's body, so the RendererChanged, LoadComplete and
  /// UnLoad subscriptions already exist when the content fields are filled here.
  /// </summary>
  class ModalSingleContentEditor : SingleContentEditorDialog 
  {
    /// <summary>
    /// Source of the contents; everything ContentsIn returns is appended to m_collection at
    /// construction.
    /// </summary>
    protected RDK.DataSources.ModalEditContentBucket m_bucket;
    
    /// <summary>
    /// default constructor
    /// </summary>
    /// <param name="bucket"></param>
    public ModalSingleContentEditor(RDK.DataSources.ModalEditContentBucket bucket)
    {
      // Stays null when the bucket returns no contents, in which case the kind becomes None and
      // m_collection stays empty.
      Rhino.Render.RenderContent content = null;
      RDK.DataSources.SimpleContentArray array = bucket.ContentsIn();
      m_bucket = bucket;
      if (array.Count() > 0)
        content = array.At(0);

      m_content = content;
      m_kind = GetKindFromContent(m_content);

      // All items are appended, not just the first, so m_collection holds every content from the
      // bucket while m_content is only item 0.
      m_collection = new Rhino.Render.RenderContentCollection();
      for (int i=0; i<array.Count(); i++)
        m_collection.Append(array.At(i));


      // Order matters: the controls must exist before InitializeLayout places them, and m_kind
      // must already be set because InitializeLayout picks the preview container from it.
      InitializeComponents();
      InitializeLayout();
    }
    /// <summary>
    /// Does nothing in this class; the controls InitializeLayout uses must be assigned by an
    /// override, because its first step, GetLayout, dereferences m_floating_content_view and would
    /// throw on null.
    /// </summary>
    protected virtual void InitializeComponents() { }

    private Rhino.Render.RenderContentKind GetKindFromContent(Rhino.Render.RenderContent content)
    {
      // Texture is tested first, then material, then environment; a null content or any other type
      // fails every is check and yields None.
      if (content is Rhino.Render.RenderTexture)
        return Rhino.Render.RenderContentKind.Texture;
      else if (content is Rhino.Render.RenderMaterial)
        return Rhino.Render.RenderContentKind.Material;
      else if (content is Rhino.Render.RenderEnvironment)
        return Rhino.Render.RenderContentKind.Environment;
      return Rhino.Render.RenderContentKind.None;
    }
  }

  /// <summary>
  /// Protected control fields must be filled by a derived class before InitializeLayout is called.
  /// </summary>
  class SingleContentEditorDialog : RdkDialog
  {
    private TableLayout m_parent_layout;
    private TableLayout m_top_bar_layout;
    protected Splitter m_splitter_layout;
    private StackLayout m_preview_table;

    #region Properties
    /// <summary>
    /// Chooses the preview container in InitializeLayout and which renderer feature
    /// CheckSupportForCurrentRenderer tests.
    /// </summary>
    protected Rhino.Render.RenderContentKind m_kind;
    protected Rhino.Render.RenderContentCollection m_collection;
    protected Rhino.Render.RenderContent m_content;

    /// <summary>
    /// Disposed and cleared in OnClosing when set; nothing in this class assigns it.
    /// </summary>
    protected RdkBackEnd m_back_end;


    protected Rhino.UI.Controls.ImageButton m_help_button;
    protected ParentCollapsibleSectionHolder m_parent_collapsible_section_holder;
    protected MenuButton m_menu_button;
    protected RDK.Controls.BreadCrumb.BreadCrumb m_breadcrumb;
    protected SingleContentEditorUI m_floating_content_view;
  
    protected Label m_support_render_lb;

    #endregion

    /// <summary>
    /// default constructor
    /// </summary>
    public SingleContentEditorDialog()
    {
      this.WindowState = WindowState.Normal;
      this.Title = "Content Editor";
      this.Resizable = true;
      // Result starts as false; only OnOkClick closes with true.
      this.Result = false;
     
      this.MinimumSize = new Eto.Drawing.Size(200, 300);
      this.DefaultSize = new Eto.Drawing.Size(400,800);

      this.LoadComplete += new EventHandler<EventArgs>(OnLoadComplete);
      this.UnLoad += new EventHandler<EventArgs>(OnUnLoad);
      // Application-wide static event; the matching removal is in OnClosing, which must run to
      // release this handler.
      Rhino.RhinoApp.RendererChanged += new EventHandler(RenderChanged);
    }
    #region Layout
    /// <summary>
    /// Initialize the layout of the existing controls
    /// </summary>
    protected void InitializeLayout()
    {
      // Orientation comes from the preview view's saved layout setting, so m_floating_content_view
      // must already exist.
      var e_layout = GetLayout();

      // Windows labels the accept button OK and other platforms label it Apply; the button order
      // below is swapped per platform to match.
      var button_ok = new Eto.Forms.Button { Text = Rhino.Runtime.HostUtils.RunningOnWindows
        ? Rhino.UI.Localization.LocalizeString("OK", 222)
        : Rhino.UI.Localization.LocalizeString("Apply", 223) };
      this.DefaultButton = button_ok;

      var button_cancel = new Eto.Forms.Button { Text = Rhino.UI.Localization.LocalizeString("Cancel", 224) };
      this.AbortButton = button_cancel;

      //add buttons ok and cancel to ui
      var b_layout = new TableLayout();
      b_layout.Spacing = new Size(5, 5);
      if (Rhino.Runtime.HostUtils.RunningOnWindows)
      {
        // The empty scaling cell pushes the buttons to the right; Windows places OK before Cancel,
        // other platforms Cancel before OK.
        b_layout.Rows.Add(new TableRow(
    new TableCell(null, true), this.DefaultButton, this.AbortButton
    ));
      }
      else
      {
        b_layout.Rows.Add(new TableRow(
    new TableCell(null, true), this.AbortButton, this.DefaultButton
    ));
      }
      b_layout.Padding = 10;
    
      //add event functions
      this.AbortButton.Click += new EventHandler<EventArgs>(OnCancelClick);
      
      this.DefaultButton.Click += new EventHandler<EventArgs>(OnOkClick);

      m_breadcrumb.Padding = new Padding(2, 0, 2, 0);

      m_top_bar_layout = new TableLayout
      {
        Padding = new Padding(0, 0, 0, 2),
        Rows =
        {
          new TableRow(
          new TableCell(m_breadcrumb, true), 
          new TableCell(m_menu_button, false), 
          new TableCell(m_help_button, false))
        }
        };

      // The section holder row takes all spare height while the button row keeps its natural size.
      var whole_content = new TableLayout{
        Rows ={
          new TableRow{
            Cells={m_parent_collapsible_section_holder},
            ScaleHeight=true,
          },
          new TableRow{
            Cells={b_layout},
            ScaleHeight=false,
          }
        }
      };

      m_splitter_layout = new Splitter
      {
        Orientation = e_layout,
        SplitterWidth = 5,
        Panel2 = whole_content,
      };
      // This saved position is replaced a few lines below by the thumbnail-based value and
      // restored from settings in OnLoadComplete.
      m_splitter_layout.Position = SplitterPos();
      // Materials and textures go into a centered, non-expanding stack so OnSplitterOneSizeChanged
      // can square the preview; environments fill a table cell and leave m_preview_table null.
      if (m_kind != Rhino.Render.RenderContentKind.Environment) 
      {
        m_preview_table = new StackLayout
        {
          Orientation = Orientation.Vertical,
          Items =
          {
            new StackLayoutItem
            {
              Control = m_floating_content_view,
              Expand = false,
              HorizontalAlignment = HorizontalAlignment.Center,
            }
          }
        };
        m_splitter_layout.Panel1 = m_preview_table;
      }
      else 
      {
        var env_table = new TableLayout { Rows = { new TableRow { Cells = { m_floating_content_view } } } };
        m_splitter_layout.Panel1 = env_table;
      }

      // For example ThumbHeight 100 gives a splitter position of 104.
      m_splitter_layout.Position = m_floating_content_view.ThumbHeight +4; //initial preview size


      // Only the splitter row scales; the renderer-support label and the breadcrumb bar keep their
      // natural height above it.
      m_parent_layout = new TableLayout()
      {
        Padding = 2,
        Rows = {
                 new TableRow{Cells={m_support_render_lb},ScaleHeight=false,},
                 new TableRow() {Cells = {m_top_bar_layout}, ScaleHeight = false},
                 new TableRow() {Cells = {m_splitter_layout}, ScaleHeight = true}
                }
      };

      // Each resize of the preview panel re-squares the preview and writes the splitter position
      // back to settings.
      m_splitter_layout.Panel1.SizeChanged += new EventHandler<EventArgs>(OnSplitterOneSizeChanged);
      
      
      this.Content = m_parent_layout;
    }

    /// <summary>
    /// queries current splitter pos to ui
    /// </summary>
    /// <returns></returns>
    private int SplitterPos()
    {
      var layout = GetLayout();
      // Vertical reads the VerticalPreview setting and Horizontal reads HorizontalPreview; any
      // other orientation keeps the VerticalPreview default.
      var type = ContentEditorSettings.Splitters.VerticalPreview;

      if (layout == Orientation.Vertical)
        type = ContentEditorSettings.Splitters.VerticalPreview;
      if (layout == Orientation.Horizontal)
        type = ContentEditorSettings.Splitters.HorizontalPreview;

      var pos = m_floating_content_view.SplitterPos(type);
      return pos;
    }

    /// <summary>
    /// sets current splitter pos to ui
    /// </summary>
    /// <param name="pos"></param>
    private void SetSplitterPos(int pos)
    {
      var layout = GetLayout();
      var type = ContentEditorSettings.Splitters.VerticalPreview;

      if (layout == Orientation.Vertical)
        type = ContentEditorSettings.Splitters.VerticalPreview;
      if (layout == Orientation.Horizontal)
        type = ContentEditorSettings.Splitters.HorizontalPreview;

      // Uses the same orientation-to-setting mapping as SplitterPos, so a position saved in one
      // layout is not applied to the other.
      m_floating_content_view.SetSplitterPos(type, pos);
    }

    /// <summary>
    /// Get the current layout Orientation
    /// </summary>
    /// <returns></returns>
    protected Orientation GetLayout()
    {
      var layout = m_floating_content_view.Layout();
      var o_layout = Orientation.Vertical;
      // Any Layouts value other than Vertical or Horizontal falls back to Vertical.
      if (layout == Rhino.Render.DataSources.ContentEditorSettings.Layouts.Vertical)
        o_layout = Orientation.Vertical;
      if (layout == Rhino.Render.DataSources.ContentEditorSettings.Layouts.Horizontal)
        o_layout = Orientation.Horizontal;
      return o_layout;
    }
    #endregion

    /// <summary>
    /// Render has been changed or material has not support on current renderer
    /// </summary>
    protected void CheckSupportForCurrentRenderer()
    {
      // Resets to enabled with the label hidden before testing, so a renderer change that restores
      // support re-enables the dialog.
      m_support_render_lb.Visible = false;
      this.Enabled = true;
      bool support_local = UnsafeNativeMethods.RdkCurrentRendererSupportsFeature(UnsafeNativeMethods.CRhinoRenderPlugInFeatures.eLocalMaterial);
      // Only materials and environments can be blocked; textures and None always leave the dialog
      // enabled.
      if (!support_local && m_kind == Rhino.Render.RenderContentKind.Material)
      {
        this.Enabled = false;
        m_support_render_lb.Visible = true;
      }
      bool support_env = UnsafeNativeMethods.RdkCurrentRendererSupportsFeature(UnsafeNativeMethods.CRhinoRenderPlugInFeatures.eLocalEnvironment);
      if (!support_env && m_kind == Rhino.Render.RenderContentKind.Environment)
      {
        this.Enabled = false;
        m_support_render_lb.Visible = true;
      }
    }

    /// <summary>
    /// If the current renderer changes then check support
    /// </summary>
    private void RenderChanged(object sender, EventArgs e)
    {
      CheckSupportForCurrentRenderer();
    }

    private void OnSplitterOneSizeChanged(object sender, EventArgs e)
    {
      // Returns early while either dimension is 0, leaving the preview size and saved position
      // unchanged.
      if (m_splitter_layout.Panel1.Width == 0 || m_splitter_layout.Panel1.Height == 0)
        return;
      int width = 0;
      if (m_kind != Rhino.Render.RenderContentKind.Environment) 
      {//set widget size on thumb presenter
        // A panel wider than tall uses the table's height, otherwise its width; for example a 300
        // by 150 panel takes the table's height for both sides of the square. Environments skip
        // this branch, so the null m_preview_table is never touched.
        if (m_splitter_layout.Panel1.Width > m_splitter_layout.Panel1.Height)
          width = m_preview_table.Height;
        else 
          width = m_preview_table.Width;
        // The splitter position is saved after this for environments as well.
        m_floating_content_view.Size = new Size(width, width);
      }
      //set new splitter position
      SetSplitterPos(m_splitter_layout.Position);
    }

    /// <summary>
    /// si hemos recibido el load completo de la pagina entonces nos hookamos las views
    /// </summary>
    private void OnLoadComplete(object sender, EventArgs e)
    {
      // All four controls must exist; if any is null nothing is hooked and the splitter keeps its
      // thumbnail-based position.
      if (m_floating_content_view != null && m_breadcrumb != null && m_menu_button != null && m_parent_collapsible_section_holder != null)
      {
        // The initial preview is requested right after the preview view is hooked, and each
        // control is hooked before its data is displayed.
        m_floating_content_view.HookViewModel();
        m_floating_content_view.GetInitialPreview();

        m_breadcrumb.HookViewModel();
        m_menu_button.HookViewModel();
        m_parent_collapsible_section_holder.HookViewModel();
        m_parent_collapsible_section_holder.DisplayData();
        m_breadcrumb.ViewModelActivated();
        m_breadcrumb.DisplayData();

        // Runs after hooking, so the label and enabled state match the renderer active at load
        // time.
        CheckSupportForCurrentRenderer();

        m_splitter_layout.Position = SplitterPos();//La position coge el mal valor en la constructora de la ventana y hay que reasignarla aqui en el loadcomplete
      }
    }
    /// <summary>
    /// se esta cerrando el formulario y debemos liberar recursos
    /// </summary>
    private void OnUnLoad(object sender, EventArgs e)
    {
      // Same four-control guard as loading; once OnClosing has set m_breadcrumb to null, this
      // guard fails and unhooking is skipped.
      if (m_floating_content_view != null && m_breadcrumb != null && m_menu_button != null && m_parent_collapsible_section_holder != null)
      {
        m_floating_content_view.UnHookViewModel();
        
        m_breadcrumb.UnHookViewModel();
        m_menu_button.UnHookViewModel();
        m_parent_collapsible_section_holder.UnHookViewModel();
      }
    }
    /// <summary>
    /// Override show
    /// </summary>
    /// <param name="e"></param>
    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
      // Repeats the hooking done at load, but without requesting the initial preview or
      // redisplaying the breadcrumb.
      if (m_floating_content_view != null && m_breadcrumb != null && m_menu_button != null && m_parent_collapsible_section_holder != null)
      {
        m_floating_content_view.HookViewModel();
        m_breadcrumb.HookViewModel();
        m_menu_button.HookViewModel();
        m_parent_collapsible_section_holder.HookViewModel();
        m_parent_collapsible_section_holder.DisplayData();
        m_breadcrumb.ViewModelActivated();
        CheckSupportForCurrentRenderer();
      }
    }

    /// <summary>
    /// Override OnClosing
    /// </summary>
    /// <param name="e"></param>
    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
      // Content is detached first, before the controls are unhooked and disposed.
      this.Content = null;
      // A new delegate for the same instance and method equals the one added in the constructor,
      // so this removes that subscription.
      Rhino.RhinoApp.RendererChanged -= new EventHandler(RenderChanged);
      if (m_floating_content_view != null && m_breadcrumb != null && m_menu_button != null && m_parent_collapsible_section_holder != null)
      {
        m_floating_content_view.UnHookViewModel();
        
        m_breadcrumb.UnHookViewModel();
        m_menu_button.UnHookViewModel();
        m_parent_collapsible_section_holder.UnHookViewModel();
      }

      

      if (m_back_end!=null)
      {
        m_back_end.Dispose();
        m_back_end=null;
      }

      if (m_floating_content_view!=null && m_floating_content_view.ViewModel != null)
      {
        m_floating_content_view.ViewModel.Dispose();
      }

      // Only the breadcrumb itself is disposed and nulled, and only when it has a view model; the
      // other controls keep their references and only their view models are disposed.
      if (m_breadcrumb!=null && m_breadcrumb.ViewModel!=null)
      {
        m_breadcrumb.ViewModel.Dispose();
        m_breadcrumb.Dispose();
        m_breadcrumb = null;
      }
      
      if (m_parent_collapsible_section_holder!=null && m_parent_collapsible_section_holder.ViewModel!=null)
      {
        // CleanResources runs before the holder's view model is disposed.
        m_parent_collapsible_section_holder.CleanResources();
        m_parent_collapsible_section_holder.ViewModel.Dispose();
      }
      if (m_menu_button!=null && m_menu_button.ViewModel!=null)
      {
        m_menu_button.ViewModel.Dispose();
      }

      base.OnClosing(e);
    }

    /// <summary>
    /// Close and Apply the current material
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void OnOkClick(object sender, EventArgs e)
    {
      // Passes true as the dialog result.
      this.Close(true);
    }

    /// <summary>
    /// Close and cancel the material edition
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void OnCancelClick(object sender, EventArgs e)
    {
      this.Close(false);
    }
  }
}
