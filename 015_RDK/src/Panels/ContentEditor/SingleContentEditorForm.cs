/*
 * Shows the same single-content editor as a modeless window. It has a top bar with navigation,
 * breadcrumb, menu and help, a splitter with the preview on one side and the collapsible sections
 * on the other, and a label shown when the renderer lacks support. InitializeLayout dereferences
 * the control fields, so a derived class must assign them before calling it. LoadComplete and
 * OnShown both hook the controls to their view models and call RegisterControls, which subscribes
 * once to renderer changes and document closing; UnLoad and OnClosing unhook and unregister. The
 * form closes itself when its document closes, and OnClosing disposes the view models and back end
 * and, on Windows, returns focus to the main window.
 */
using Eto.Forms;
using Eto.Drawing;
using Rhino.Render.DataSources;
using System;
using System.ComponentModel;
using Rhino.Render;
using Rhino;

namespace RDK.Panels.ContentEditor
{
  /// <summary>
  /// Unlike the dialog, it has no OK or Cancel buttons, and the section holder fills the second
  /// splitter panel directly.
  /// </summary>
  class SingleContentEditorForm : RdkForm
  {
    private TableLayout m_parent_layout;
    private TableLayout m_top_bar_layout;
    private StackLayout m_preview_table;
    /// <summary>
    /// True while the static event handlers are attached; it stops RegisterControls and
    /// UnRegisterControls from adding or removing them twice, since both load and show register.
    /// </summary>
    private bool m_hook;

    #region Properties
    protected Splitter m_splitter_layout;
    protected Rhino.Render.RenderContentKind m_kind;
    protected Rhino.Render.RenderContentCollection m_collection;
    protected Rhino.Render.RenderContent m_content;

    protected RdkBackEnd m_back_end;


    protected Rhino.UI.Controls.ImageButton m_help_button;
    protected ParentCollapsibleSectionHolder m_parent_collapsible_section_holder;
    protected NavigationButton m_navigation_button;
    protected MenuButton m_menu_button;
    protected RDK.Controls.BreadCrumb.BreadCrumb m_breadcrumb;
    protected SingleContentEditorUI m_floating_content_view;
    /// <summary>
    /// Runtime serial of the owning document; 0 makes any closing document close the form.
    /// </summary>
    protected uint m_doc_serial;

    protected Label m_support_render_lb;

    #endregion

    /// <summary>
    /// default constructor
    /// </summary>
    public SingleContentEditorForm()
    {
      this.MinimumSize = new Eto.Drawing.Size(200, 200);
      this.DefaultSize = new Eto.Drawing.Size(300,400);

      this.LoadComplete += new EventHandler<EventArgs>(OnLoadComplete);
      this.UnLoad += new EventHandler<EventArgs>(OnUnLoad);
    }
    #region Layout
    /// <summary>
    /// Initialize the layout of the existing controls
    /// </summary>
    protected void InitializeLayout()
    {
      var e_layout = GetLayout();
      
      m_breadcrumb.Padding = new Padding(2, 0, 2, 0);

      // The navigation button keeps its natural width and the breadcrumb cell takes the spare
      // width.
      m_top_bar_layout = new TableLayout
      {
        Padding = 2,
        Rows =
        {
          new TableRow(
          m_navigation_button,
          new TableCell(m_breadcrumb, true), 
          new TableCell(m_menu_button, false), 
          new TableCell(m_help_button, false))
        }
      };

      m_splitter_layout = new Splitter
      {
        Orientation = e_layout,
        SplitterWidth = 5,
        Panel2 = m_parent_collapsible_section_holder
      };
      // Replaced on the following lines by ThumbHeight + 4 and restored from settings in
      // OnLoadComplete.
      m_splitter_layout.Position = SplitterPos();
      // Environments fill a table cell and leave m_preview_table null; other kinds sit in a
      // centered stack that OnSplitterOneSizeChanged squares.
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
      m_splitter_layout.Position = m_floating_content_view.ThumbHeight +4; //initial preview size
      m_parent_layout = new TableLayout()
      {
        Rows = {
                 new TableRow{Cells={m_support_render_lb},ScaleHeight=false,},
                 new TableRow() {Cells = {m_top_bar_layout}, ScaleHeight = false},
                 new TableRow() {Cells = {m_splitter_layout}, ScaleHeight = true}
                }
      };

      // Bound to PositionChanged rather than a size change, so dragging the splitter resizes the
      // preview and stores the new position.
      m_splitter_layout.PositionChanged += new EventHandler<EventArgs>(OnSplitterOneSizeChanged);
      
      this.Content = m_parent_layout;
    }

    /// <summary>
    /// queries current splitter pos to ui
    /// </summary>
    /// <returns></returns>
    private int SplitterPos()
    {
      var layout = GetLayout();
      var type = ContentEditorSettings.Splitters.VerticalPreview;

      // Horizontal reads HorizontalPreview; Vertical and any other value read VerticalPreview.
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

      // Saves under the same setting that SplitterPos reads for this orientation.
      if (layout == Orientation.Vertical)
        type = ContentEditorSettings.Splitters.VerticalPreview;
      if (layout == Orientation.Horizontal)
        type = ContentEditorSettings.Splitters.HorizontalPreview;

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
      // Unknown layout values fall back to Vertical.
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
    private void CheckSupportForCurrentRenderer()
    {
      // Enabled and hidden first, so a later renderer change that adds support undoes an earlier
      // disable.
      m_support_render_lb.Visible = false;
      this.Enabled = true;
      var support_local_material = UnsafeNativeMethods.RdkCurrentRendererSupportsFeature(
        UnsafeNativeMethods.CRhinoRenderPlugInFeatures.eLocalMaterial);
      // Only materials and environments are gated; textures stay enabled whatever the renderer.
      if (!support_local_material && m_kind == Rhino.Render.RenderContentKind.Material)
      {
        this.Enabled = false;
        m_support_render_lb.Visible = true;
      }
      var support_local_env = UnsafeNativeMethods.RdkCurrentRendererSupportsFeature(
        UnsafeNativeMethods.CRhinoRenderPlugInFeatures.eLocalEnvironment);
      if (!support_local_env && m_kind == Rhino.Render.RenderContentKind.Environment)
      {
        this.Enabled = false;
        m_support_render_lb.Visible = true;
      }
    }

    private void OnSplitterOneSizeChanged(object sender, EventArgs e)
    {
      // Nothing is resized or saved while either panel dimension is 0.
      if (m_splitter_layout.Panel1.Width == 0 || m_splitter_layout.Panel1.Height == 0)
        return;
      int width = 0;
      if (m_kind != Rhino.Render.RenderContentKind.Environment) 
      {//set widget size on thumb presenter
        // For example a 300 by 150 panel is wider than tall, so the table's height becomes both
        // sides of the preview.
        if (m_splitter_layout.Panel1.Width > m_splitter_layout.Panel1.Height)
          width = m_preview_table.Height;
        else 
          width = m_preview_table.Width;
        // Keeps the previous preview size when the table has no height or width yet.
        if (width > 0)
        {
          m_floating_content_view.Size = new Size(width, width);
        }
      }
      //set new splitter position
      SetSplitterPos(m_splitter_layout.Position);
    }

    private void RegisterControls()
    {//called on load & show
      if (!m_hook)
      {
        // The document-close handler is attached only if the document is found; the renderer
        // handler is attached either way.
        var doc = Rhino.RhinoDoc.FromRuntimeSerialNumber(m_doc_serial);
        if (doc != null)
        {
          // CloseDocument is static and fires for every document, so the handler filters by
          // serial.
          RhinoDoc.CloseDocument += new EventHandler<DocumentEventArgs>(RhinoDoc_CloseDocument);
        }
        RhinoApp.RendererChanged += new EventHandler(RenderChanged);
        m_hook = true;
      }
    }

    private void UnRegisterControls()
    {
      if (m_hook)
      {
        // Removing the document handler also needs the document to be found, mirroring
        // RegisterControls.
        var doc = Rhino.RhinoDoc.FromRuntimeSerialNumber(m_doc_serial);
        if (doc != null)
        {
          RhinoDoc.CloseDocument -= new EventHandler<DocumentEventArgs>(RhinoDoc_CloseDocument);
        }
        RhinoApp.RendererChanged -= new EventHandler(RenderChanged);
        m_hook = false;
      }
    }

    /// <summary>
    /// If the current renderer changes then check support
    /// </summary>
    private void RenderChanged(object sender, EventArgs e)
    {
      CheckSupportForCurrentRenderer();
    }

    /// <summary>
    /// quan nosaltres tanquem el documento es aqui quan s'ens avisa que hem de
    /// cancelar l'acci√≥ i tancar la nostre dialog
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void RhinoDoc_CloseDocument(object sender, DocumentEventArgs e)
    {
      // m_doc_serial is unsigned, so this means 0: with no known document the form closes on any
      // document close.
      if (m_doc_serial < 1)
      {//si el doc serial es incongruent el ferem el tanquem directament
        this.Close();
      }
      // Otherwise only the closing of the document with this serial closes the form.
      if (e.DocumentSerialNumber.Equals(m_doc_serial))
      {
        this.Close();
      }
    }

    /// <summary>
    /// si hemos recibido el load completo de la pagina entonces nos hookamos las views
    /// </summary>
    private void OnLoadComplete(object sender, EventArgs e)
    {
      // Nothing is hooked or registered unless all four core controls exist; m_navigation_button
      // is outside the check and must also be set.
      if (m_floating_content_view != null && m_breadcrumb != null && m_menu_button != null && m_parent_collapsible_section_holder != null)
      {
        m_floating_content_view.HookViewModel();
        m_floating_content_view.GetInitialPreview();
        m_breadcrumb.HookViewModel();
        m_menu_button.HookViewModel();
        m_parent_collapsible_section_holder.HookViewModel();
        m_parent_collapsible_section_holder.DisplayData();
        m_breadcrumb.ViewModelActivated();
        m_breadcrumb.DisplayData();
        m_navigation_button.HookViewModel();
        // Registers after hooking and before the support check, so renderer changes from here on
        // update the form.
        RegisterControls();
        CheckSupportForCurrentRenderer();

        m_splitter_layout.Position = SplitterPos();//La position coge el mal valor en la constructora de la ventana y hay que reasignarla aqui en el loadcomplete
      }
    }
    /// <summary>
    /// se esta cerrando el formulario y debemos liberar recursos
    /// </summary>
    private void OnUnLoad(object sender, EventArgs e)
    {
      if (m_floating_content_view != null && m_breadcrumb != null && m_menu_button != null && m_parent_collapsible_section_holder != null)
      {
        m_floating_content_view.UnHookViewModel();
        m_breadcrumb.UnHookViewModel();
        m_menu_button.UnHookViewModel();
        m_parent_collapsible_section_holder.UnHookViewModel();
        m_navigation_button.UnHookViewModel();
        // Removes the static handlers so the unloaded form receives no more renderer or document
        // callbacks.
        UnRegisterControls();

      }
    }
    /// <summary>
    /// Override show
    /// </summary>
    /// <param name="e"></param>
    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
      if (m_floating_content_view != null && m_breadcrumb != null && m_menu_button != null && m_parent_collapsible_section_holder != null)
      {
        // Runs the same hooking and registering as OnLoadComplete; m_hook stops the second
        // RegisterControls call from subscribing again.
        m_floating_content_view.HookViewModel();
        m_floating_content_view.GetInitialPreview();
        m_breadcrumb.HookViewModel();
        m_menu_button.HookViewModel();
        m_parent_collapsible_section_holder.HookViewModel();
        m_parent_collapsible_section_holder.DisplayData();
        m_breadcrumb.ViewModelActivated();
        m_breadcrumb.DisplayData();
        m_navigation_button.HookViewModel();
        RegisterControls();
      }
    }

    /// <summary>
    /// Override OnClosing
    /// </summary>
    /// <param name="e"></param>
    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
      // Content is detached and the static handlers removed before anything is unhooked or
      // disposed.
      this.Content = null;
      UnRegisterControls();
      if (m_floating_content_view != null && m_breadcrumb != null && m_menu_button != null && m_parent_collapsible_section_holder != null)
      {
        m_floating_content_view.UnHookViewModel();
        m_breadcrumb.UnHookViewModel();
        m_menu_button.UnHookViewModel();
        m_parent_collapsible_section_holder.UnHookViewModel();
        
      }

      

      if (m_back_end != null)
      {
        m_back_end.Dispose();
        m_back_end = null;
      }

      if (m_floating_content_view != null && m_floating_content_view.ViewModel != null)
      {
        m_floating_content_view.ViewModel.Dispose();
      }

      // Only the breadcrumb is disposed and nulled, which also makes the four-control guard in
      // OnUnLoad fail afterwards.
      if (m_breadcrumb != null && m_breadcrumb.ViewModel != null)
      {
        m_breadcrumb.ViewModel.Dispose();
        m_breadcrumb.Dispose();
        m_breadcrumb = null;
      }
      if (m_parent_collapsible_section_holder != null && m_parent_collapsible_section_holder.ViewModel != null)
      {
        // CleanResources runs before the holder's view model is disposed.
        m_parent_collapsible_section_holder.CleanResources();
        m_parent_collapsible_section_holder.ViewModel.Dispose();

      }
      if (m_navigation_button != null && m_navigation_button.ViewModel != null)
      {
        m_navigation_button.ViewModel.Dispose();
      }
      if (m_menu_button != null && m_menu_button.ViewModel != null)
      {
        m_menu_button.ViewModel.Dispose();
      }
      
      base.OnClosing(e);
      // After the base closing logic, Windows hands focus back to the Rhino main window.
      if (Rhino.Runtime.HostUtils.RunningOnWindows)
      {
        Rhino.RhinoApp.SetFocusToMainWindow();
      }

    }
  }
}
