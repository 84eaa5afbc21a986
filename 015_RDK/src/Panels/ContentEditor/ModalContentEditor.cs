/*
 * Builds the modal editor window for a single render content bucket. The setup mirrors the
 * floating editor, but it has no navigation button, document serial or editor id. Its native back
 * end is created from the bucket's native pointer plus the native pointers of the breadcrumb,
 * content view, section holder and menu button view models. After that, the initial selection
 * fills the view, the title is set from the selected content's display name, and the view model is
 * activated. Later ContentChanged notifications refresh the title.
 */
using System;
using Eto.Forms;
using Rhino.Runtime;
using RDK.DataSources;
using Rhino.Render.DataSources;
using Rhino;
using RDK.Controls.BreadCrumb;
using RDK.Controls.BreadCrumbUI;
using Eto.Drawing;
using static Rhino.Resources.Assets.Rhino.Eto;
using Rhino.Resources;
using Rhino.UI.Controls;
using Rhino.Render;

namespace RDK.Panels.ContentEditor
{
  internal class ModalContentEditor : ModalSingleContentEditor
  {
    public ModalContentEditor(ModalEditContentBucket bucket) : base(bucket) { }

    protected override void InitializeComponents()
    {
      // Owning the window by the Rhino main window and hiding it from the taskbar keeps the modal
      // editor attached to the application window.
      Owner = Rhino.UI.RhinoEtoApp.MainWindow;
      ShowInTaskbar = false;

      // Create our primary view and bind
      m_floating_content_view = new SingleContentEditorUI(m_collection);
      // Only ContentChanged is handled here; unlike the floating editor, settings changes do not
      // alter the layout of this window.
      m_floating_content_view.PropertyChanged += OnFloatingContentChanged;

      m_breadcrumb = new BreadCrumb { ViewModel = new RdkBreadCrumbViewModel() };
      m_menu_button = new MenuButton(m_kind);

      // I am a modal, and have no navigation buttons
      m_parent_collapsible_section_holder = new ParentCollapsibleSectionHolder();

      m_help_button = new ImageButton
      {
        Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(ResourceIds.Svg_namedItemRestoreHotSvg, new Size(16, 16)),
        ToolTip = Rhino.UI.Localization.LocalizeString("Help", 757),
      };
      // Help is chosen by content kind when clicked; kinds other than material, environment or
      // texture show no page.
      m_help_button.Click += (object sender, EventArgs args) =>
      {
        if (m_kind == RenderContentKind.Material)
        {
          Rhino.UI.RhinoHelp.Show("commands/materials.htm");
        }
        if (m_kind == RenderContentKind.Environment)
        {
          Rhino.UI.RhinoHelp.Show("commands/environments.htm");
        }
        if (m_kind == RenderContentKind.Texture)
        {
          Rhino.UI.RhinoHelp.Show("commands/textures.htm");
        }
      };

      // The label is created hidden, and its message depends on the kind; any other kind leaves
      // the text unset.
      m_support_render_lb = new Label { Visible = false, BackgroundColor = Eto.Drawing.Colors.Yellow };
      if (m_kind == RenderContentKind.Material)
      {
        m_support_render_lb.Text = Rhino.UI.Localization.LocalizeString("Current renderer does not support materials.", 1692);
      }
      if (m_kind == RenderContentKind.Environment)
      {
        m_support_render_lb.Text = Rhino.UI.Localization.LocalizeString("Current renderer does not support environments.", 1694);
      }
      if (m_kind == RenderContentKind.Texture)
      {
        m_support_render_lb.Text = Rhino.UI.Localization.LocalizeString("Current renderer does not support textures.", 1695);
      }

      // Initialize unmanaged back-end
      m_back_end = new RdkBackEnd(UnsafeNativeMethods.RdkInitializeModalEditorBackEnd(
          m_bucket.CppPointer,
          (uint)m_kind,
          m_breadcrumb.ViewModel.CppPointer,
          m_floating_content_view.ViewModel.CppPointer,
          m_parent_collapsible_section_holder.ViewModel.CppPointer,
          m_menu_button.ViewModel.CppPointer)
          );

      // Set an initial selection to update initial values
      m_floating_content_view.SetInitialSelection();

      // If no content was selected by the initial selection, the title is left as it was.
      if (null != m_floating_content_view.RenderContent)
      {
        Title = String.Format(Rhino.UI.Localization.LocalizeString("Editing {0}", 1920), m_floating_content_view.RenderContent.DisplayName);
      }

      m_floating_content_view.ViewModelActivated();
    }

    void OnFloatingContentChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // When the content changes, the title is rebuilt from the new display name, unless the view
      // or its content is null, in which case nothing changes.
      if (e.PropertyName.Equals("ContentChanged"))
      {
        if (null == m_floating_content_view || null == m_floating_content_view.RenderContent)
          return;

        Title = String.Format(Rhino.UI.Localization.LocalizeString("Editing {0}", 1921), m_floating_content_view.RenderContent.DisplayName);
      }
    }
  }
}
