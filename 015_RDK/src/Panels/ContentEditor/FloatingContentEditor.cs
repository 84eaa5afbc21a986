/*
 * Builds the floating, single-content editor window for a render content and wires its managed
 * views to a native back end. InitializeComponents creates the breadcrumb, navigation button, menu
 * button, section holder, help button and an unsupported-renderer label. It then passes the native
 * pointers of their view models, with the document serial and content kind, into one native
 * initialization call. That call returns the editor id that the section holder needs. Afterwards
 * the editor sets the initial selection and title and activates the view. PropertyChanged
 * notifications from the content view keep the title and splitter orientation current.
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
using Rhino.DocObjects;
using Rhino.UI.Controls;
using static Rhino.Resources.Assets.Rhino.Eto;
using Rhino.Resources;
using Rhino.Render;

namespace RDK.Panels.ContentEditor
{
  internal class FloatingContentEditor : SingleContentEditor
  {
    public FloatingContentEditor(SimpleContentArray collection)
     : base(collection)
    {
      MinimumSize = new Size(100, 200);
    }

    protected override void InitializeComponents()
    {
      // The window is owned by the Rhino main window and left off the taskbar, so it behaves as a
      // child tool window of the application.
      Owner = Rhino.UI.RhinoEtoApp.MainWindow;
      ShowInTaskbar = false;

      // Create our primary view and bind
      m_floating_content_view = new SingleContentEditorUI(m_collection);
      // The handler reacts only to the ContentChanged and ContentEditorSettings property names;
      // other notifications are ignored.
      m_floating_content_view.PropertyChanged += OnFloatingContentChanged;

      // I am a floating entity
      m_breadcrumb = new BreadCrumb { ViewModel = new RdkBreadCrumbViewModel() };
      m_navigation_button = new NavigationButton();
      m_menu_button = new MenuButton(m_kind);
      m_parent_collapsible_section_holder = new ParentCollapsibleSectionHolder();

      m_help_button = new ImageButton
      {
        Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(ResourceIds.Svg_namedItemHelpSvg, new Size(16, 16)),
        ToolTip = Rhino.UI.Localization.LocalizeString("Help", 756),
      };
      // The help page is chosen from the content kind at click time; any kind other than material,
      // environment or texture opens nothing.
      m_help_button.Click += (object sender, EventArgs args) =>
      {
        if(m_kind == RenderContentKind.Material)
        {
          Rhino.UI.RhinoHelp.Show("commands/materials.htm");
        }
        if(m_kind == RenderContentKind.Environment)
        {
          Rhino.UI.RhinoHelp.Show("commands/environments.htm");
        }
        if(m_kind == RenderContentKind.Texture)
        {
          Rhino.UI.RhinoHelp.Show("commands/textures.htm");
        }
      };

      // The label starts hidden, and its text is chosen per kind; kinds outside the three listed
      // leave its text unset.
      m_support_render_lb = new Label { Visible = false, BackgroundColor = Eto.Drawing.Colors.Yellow };
      if (m_kind == RenderContentKind.Material)
      {
        m_support_render_lb.Text = Rhino.UI.Localization.LocalizeString("Current renderer does not support materials.", 1681);
      }
      if (m_kind == RenderContentKind.Environment)
      {
        m_support_render_lb.Text = Rhino.UI.Localization.LocalizeString("Current renderer does not support environments.", 1686);
      }
      if (m_kind == RenderContentKind.Texture)
      {
        m_support_render_lb.Text = Rhino.UI.Localization.LocalizeString("Current renderer does not support textures.", 1689);
      }

      // The serial stays 0 when there is no content or the content has no associated document, and
      // that 0 is what the native back end receives.
      m_doc_serial = 0;
      if (null != m_content)
      {
        if (null != m_content.DocumentAssoc)
        {
          m_doc_serial = m_content.DocumentAssoc.RuntimeSerialNumber;
        }
      }

      // Initialize unmanaged back-end
      Guid id = Guid.Empty;
      // Every view model must already exist here, because their native pointers are handed to the
      // back end; id starts as Guid.Empty and is filled in by the native call through ref.
      m_back_end = new RdkBackEnd(UnsafeNativeMethods.RdkInitializeFloatingEditorBackEnd(
          m_doc_serial,
          ref id,
          (uint)m_kind,
          m_breadcrumb.ViewModel.CppPointer,
          m_floating_content_view.ViewModel.CppPointer,
          m_parent_collapsible_section_holder.ViewModel.CppPointer,
          m_menu_button.ViewModel.CppPointer,
          m_navigation_button.ViewModel.CppPointer)
          );
      // This must come after the back-end call, since the editor id is only known once the native
      // side has written it.
      m_parent_collapsible_section_holder.SetEditorUuid(id);

      // Set an initial selection to update initial values
      m_floating_content_view.SetInitialSelection();

      // The title is set only when a content is selected; with none, the window keeps whatever
      // title it already had.
      if (null != m_floating_content_view.RenderContent)
      {
        Title = String.Format(Rhino.UI.Localization.LocalizeString("Editing {0}", 1918), m_floating_content_view.RenderContent.DisplayName);
      }

      // Activation and navigation setup run last, after the back end exists and the initial
      // selection has populated the view.
      m_floating_content_view.ViewModelActivated();
      m_navigation_button.InitializeNavigationButton();
    }

    void OnFloatingContentChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // On a content change the title is rebuilt from the new display name; with no view or no
      // content the method returns and the title is left unchanged.
      if (e.PropertyName.Equals("ContentChanged"))
      {
        if (null == m_floating_content_view || null == m_floating_content_view.RenderContent)
          return;

        Title = String.Format(Rhino.UI.Localization.LocalizeString("Editing {0}", 1919), m_floating_content_view.RenderContent.DisplayName);
      }

      // A settings change re-reads the layout choice and applies it to the splitter, so the
      // orientation follows the editor setting without reopening the window.
      if (e.PropertyName.Equals("ContentEditorSettings"))
      {
        // Reset current layout to match the setting.
        var new_layout = GetLayout();
        m_splitter_layout.Orientation = new_layout;
      }
    }
  }
}
