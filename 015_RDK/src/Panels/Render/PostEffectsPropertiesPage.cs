using System;

using Eto.Drawing;
using Eto.Forms;

using Rhino;
using Rhino.UI;

using Rhino.Display;
using Rhino.PlugIns;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.Runtime;
using Rhino.UI.Controls;
using System.Runtime.InteropServices;
using Rhino.DocObjects;

namespace RDK.Panels.Render
{
  /// <summary>
  /// The 'Post Effects' section of the 'View Properties' collapsable group panel.
  ///
  /// This is hosted in a Eto.Form and inserted into the properties stack by the 'Page' class.
  /// </summary>
  class PostEffectsPropertiesPageSection : Panel
  {
    CheckBox m_on_off;
    private RenderPanelTabControl m_tabs;
    RenderViewModel m_view_model;
    private bool m_events_enabled;
    private IntPtr m_back_end = IntPtr.Zero;

    /// <summary>
    /// The view is held by runtime serial number and looked up each time, so a closed view yields
    /// null and is skipped.
    /// </summary>
    private uint m_id_view;

    /// <summary>
    /// DisplayData does nothing between Destroy and the next Create.
    /// </summary>
    private bool m_created;

    /// <summary>
    /// -1 means no tab saved yet; the index outlives Destroy and Create so the same tab reopens.
    /// </summary>
    int m_last_selected_tab = -1;

    /// <summary>
    /// Constructor.
    /// </summary>
    public PostEffectsPropertiesPageSection() { }
    private bool _isDisposed;

    protected override void Dispose(bool disposing)
    {
      if (_isDisposed)
      {
        return;
      }

      if (disposing)
      {
        Destroy();
      }

      _isDisposed = true;
      base.Dispose(disposing);
    }

    /// <summary>
    /// Run Destroy before calling Create again, since Create overwrites the view model and back end
    /// fields.
    /// </summary>
    public void Create(uint doc_serial, RhinoView view)
    {
      m_created = true;

      m_id_view = view.RuntimeSerialNumber;

      m_view_model = new RenderViewModel() { TempForceSupportsRenderingWorkAround = true };
      m_back_end = UnsafeNativeMethods.RdkInitializePostEffectViewSettingsBackEnd(m_view_model.CppPointer);
      // Binds the native back end to the view by its serial number.
      UnsafeNativeMethods.RdkPostEffectViewSettingsBackEnd_SetView(m_back_end, m_id_view);

      this.InitializeComponents(view);
      this.InitializeLayout();

      // Restore the selected tab.
      if (m_last_selected_tab >= 0)
      {
        m_tabs.Tabs.SelectedIndex = m_last_selected_tab;
      }

      // Events go on before DisplayData, which detaches and reattaches them itself.
      RegisterControlEvents();

      this.DisplayData();
    }

    /// <summary>
    /// Must be called when the section is destroyed.
    /// </summary>
    public void Destroy()
    {
      // Cleared first so DisplayData does nothing during teardown.
      m_created = false;
      UnRegisterControlEvents();

      // Save the selected tab.
      if (m_tabs != null && m_tabs.Tabs != null)
      {
        m_last_selected_tab = m_tabs.Tabs.SelectedIndex;
      }

      m_tabs?.DestroyPages();

      if (null != m_view_model)
      {
        m_view_model.Dispose();
        m_view_model = null;
      }

      if (IntPtr.Zero != m_back_end)
      {
        UnsafeNativeMethods.IRhRdkBackEnd_Delete(m_back_end);
        m_back_end = IntPtr.Zero;
      }
    }

    void InitializeComponents(RhinoView view)
    {
      // Without a realtime display mode the checkbox starts unchecked.
      var enabled = false;
      if (view.RealtimeDisplayMode != null)
      {
        enabled = view.RealtimeDisplayMode.PostEffectsOn;
      }

      m_on_off = new CheckBox()
      {
        Text = Localization.LocalizeString("Enable Post Effects", 112),
        ToolTip = Localization.LocalizeString("Enable/Disable Post Effects", 738),
        Checked = enabled,
      };

      m_tabs = new RenderPanelTabControl(PostEffectsPanel.HostedIn.ViewProperties, m_view_model);

      if (HostUtils.RunningOnOSX)
      {
        // Set the width of the pages a bit wider than the default.
        // Don't do this for Windows, so that the dialog still
        // shows up correctly on smaller resolution monitors.
        m_tabs.Tabs.Size = new Size(-1, 600);
      }

    }

    void InitializeLayout()
    {
      TableLayout vl = new TableLayout
      {
        Spacing = Rhino.UI.Controls.RhinoLayout.Spacing(Rhino.UI.Controls.RhinoLayout.SpacingType.Tiny)
      };
      vl.Rows.Add(new TableRow(m_on_off));
      vl.Rows.Add(new TableRow(m_tabs.Tabs) { ScaleHeight = true });
      Content = vl;
    }

    public void RegisterControlEvents()
    {
      if (!m_events_enabled)
      {
        m_on_off.CheckedChanged += OnEnableDisableCheckedChanged;
        if (null != m_view_model)
        {
          m_view_model.RegisterControlEvents();
          m_view_model.PostEffectsChanged += OnPostEffectsChanged;
        }
        m_events_enabled = true;
      }
    }

    public void UnRegisterControlEvents()
    {
      if (m_events_enabled)
      {
        m_on_off.CheckedChanged -= OnEnableDisableCheckedChanged;
        if (null != m_view_model)
        {
          m_view_model.UnRegisterControlEvents();
          m_view_model.PostEffectsChanged -= OnPostEffectsChanged;
        }
        m_events_enabled = false;
      }
    }

    private void OnEnableDisableCheckedChanged(object sender, EventArgs e)
    {
      // Events are off while the view setting is written so changes raised by it do not reach
      // DisplayData and reset the checkbox.
      UnRegisterControlEvents();

      // The checkbox is not three-state, so Checked is not expected to be null here.
      var on = m_on_off.Checked.Value;
      m_tabs.Tabs.Enabled = on;

      // If the view is gone, only the tabs' enabled state changes.
      var rv = RhinoView.FromRuntimeSerialNumber(m_id_view);
      if (null != rv)
      {
        if (rv.RealtimeDisplayMode != null)
        {
          rv.RealtimeDisplayMode.PostEffectsOn = on;
        }
      }

      RegisterControlEvents();
    }

    private void OnPostEffectsChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      DisplayData();
    }

    /// <summary>
    /// Fetch and display the user interface.
    /// </summary>
    public void DisplayData()
    {
      // Refreshes only between Create and Destroy.
      if (m_created)
      {
        UnRegisterControlEvents();

        bool enabled = false;

        var rv = RhinoView.FromRuntimeSerialNumber(m_id_view);
        if (null != rv)
        {
          if (rv.RealtimeDisplayMode != null)
          {
            enabled = rv.RealtimeDisplayMode.PostEffectsOn;
          }
        }

        // Checkbox and tabs mirror the view's setting, unchecked when no realtime display mode
        // exists.
        m_on_off.Checked = enabled;
        EnableDisableControls();

        m_tabs?.DisplayData();

        RegisterControlEvents();
      }
    }

    private void EnableDisableControls()
    {
      m_tabs.Tabs.Enabled = m_on_off.Checked.Value;
    }

    public void LoadFromDocumentDefaults()
    {
      var pe = Controller().PostEffectsWriter;
      if (null != pe)
      {
        // Every load ends in either Commit or Discard for the post effects provider.
        if (pe.LoadFromDocumentDefaults())
          Controller().Commit(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffects);
        else
          Controller().Discard(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffects);
      }
    }

    private RenderViewModel Controller()
    {
      return m_view_model;
    }
  }

  /// <summary>
  /// The 'Post Effects' page for the view properties panel.
  /// </summary>
  public class PostEffectsPropertiesPage : ObjectPropertiesPage
  {
    private uint m_doc_serial;
    private uint m_view_id;

    /// <summary>
    /// One section for the page's lifetime; Destroy and Create rebuild its contents.
    /// </summary>
    readonly PostEffectsPropertiesPageSection m_section;

    public PostEffectsPropertiesPage()
    {
      m_section = new PostEffectsPropertiesPageSection();
    }

    public override string EnglishPageTitle { get { return "Post Effects"; } }
    public override string LocalPageTitle { get { return Localization.LocalizeString("Post Effects", this, 1024); } }
    public override int Index { get { return base.Index; } }

    public override string PageIconEmbeddedResourceString => Rhino.Resources.ResourceIds.Svg_postEffects16x16Svg;

    public override System.Drawing.Icon PageIcon(System.Drawing.Size sizeInPixels) => Rhino.Resources.Assets.Rhino.SystemDrawing.Icons.TryGet(PageIconEmbeddedResourceString, sizeInPixels);

    public override Rhino.UI.PropertyPageType PageType { get { return PropertyPageType.Display; } }

    public sealed override object PageControl { get { return m_section; } }

    public override bool ShouldDisplay(ObjectPropertiesPageEventArgs e)
    {
      if (null == e.View)
        return false; // no display of the Post Effects filter panel if a view is not selected.

      if (!RenderPlugIn.CurrentRendererSupportsFeature(RenderPlugIn.RenderFeature.PostEffects))
        return false;

      // A missing display mode or attributes counts as no realtime display.
      if ((e.Viewport.DisplayMode?.DisplayAttributes?.RealtimeDisplayId ?? Guid.Empty) == Guid.Empty)
        return false; // No post effects without a realtime display mode.

      return true;
    }

    public override void UpdatePage(ObjectPropertiesPageEventArgs e)
    {
      // Rebuilt only when the document or view changes; the same view keeps its controls.
      if (e.DocRuntimeSerialNumber != m_doc_serial || e.View.RuntimeSerialNumber != m_view_id)
      {
        m_doc_serial = e.DocRuntimeSerialNumber;
        m_view_id = e.View.RuntimeSerialNumber;

        // Make a new dialog
        m_section.Destroy();
        m_section.Create(m_doc_serial, e.View);
      }
    }

    public override bool OnActivate(bool active)
    {
      // A zero document serial means UpdatePage has not run, so there is no view to rebuild for.
      if (active && null != m_section && 0 != m_doc_serial)
      {
        // Bottom of 'properties stack' has changed. We need to update the selected
        // 'page'. Though the page has been hidden, it still exists, but may not be
        // tied to the correct view since we are showing scratch views.
        var rv = RhinoView.FromRuntimeSerialNumber(m_view_id);
        // If the remembered view is gone, the section keeps its old contents.
        if (null != rv)
        {
          m_section.Destroy();
          m_section.Create(m_doc_serial, rv);
        }
      }

      return base.OnActivate(active);
    }
  }
}
