/*
 * Shows two image buttons that copy the rendering post-effect settings between the working data
 * and the document defaults. The constructor gives the panel its own view model, filled by copying
 * the caller's data sources, then builds the buttons and layout. Handlers are attached once the
 * panel has loaded and removed on unload. A click asks the post-effects writer to load from or
 * save to the document defaults, then commits or discards the post-effects provider depending on
 * whether that call succeeded. A post-effects change notification reruns DisplayData, which
 * detaches and reattaches the handlers around its update.
 */
using System;
using Rhino.Render;
using Rhino.Runtime;
using RDK.Utilities;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Resources;
using static Rhino.Resources.Assets.Rhino.Eto;
using Rhino.UI;
using Rhino.UI.Controls;

namespace RDK.Panels.Render
{
  class PostEffectGeneralButtons : Panel
  {
    /// <summary>
    /// Image button that swaps between two images when its enabled state changes; the image
    /// assigned at creation is shown only until the first such change.
    /// </summary>
    public class ImageButtonEx : ImageButton
    {
      public Image m_disabled_image;
      public Image m_enabled_image;

      protected override void OnEnabledChanged(EventArgs e)
      {
        base.OnEnabledChanged(e);

        // When enabled, or when disabled with no gray image, the enabled image is used, so a null
        // m_enabled_image at that point leaves the button with no image.
        if (!Enabled && m_disabled_image != null)
        {
          Image = m_disabled_image;
        }
        else
        {
          Image = m_enabled_image;
        }
      }
    }

    readonly RenderViewModel m_view_model;

    public ImageButtonEx m_bt_set_defaults;
    public ImageButtonEx m_bt_use_defaults;
    /// <summary>
    /// True while handlers are attached; it makes repeated Register or UnRegister calls add or
    /// remove each handler only once.
    /// </summary>
    private bool m_events_enabled;

    private bool _isDisposed;

    public PostEffectGeneralButtons(RenderViewModel vm)
    {
      // A separate view model is created and the caller's data sources are copied into it, so this
      // panel's commits and events go through its own instance, which Dispose releases.
      m_view_model = new RenderViewModel();
      UnsafeNativeMethods.ControllerCopyDataSources(vm.CppPointer, m_view_model.CppPointer);

      InitializeComponents();
      InitializeLayout();
      DisplayData();
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    /// <summary>
    /// The flag turns repeated Dispose calls into no-ops, so the owned view model and the base
    /// class are disposed only once.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (_isDisposed)
        return;

      m_view_model?.Dispose();
      _isDisposed = true;

      base.Dispose(disposing);
    }

    RenderViewModel Controller() { return m_view_model; }

    void InitializeComponents()
    {
      Size size_bt = new Size(20, 20);

      m_bt_set_defaults = new ImageButtonEx
      {
        Image = Icons.TryGet(ResourceIds.Svg_renderSetAsDocumentDefaultsSvg, new Size(16, 16)),
        ToolTip = Localization.LocalizeString("Save post effects to document", 30),
      };

      m_bt_use_defaults = new ImageButtonEx
      {
        Image = Icons.TryGet(ResourceIds.Svg_renderUseDocumentDefaultsSvg, new Size(16, 16)),
        ToolTip = Localization.LocalizeString("Load post effects from document", 1359),
      };

      m_bt_set_defaults.m_enabled_image = Icons.TryGet(ResourceIds.Svg_renderSetAsDocumentDefaultsSvg, size_bt);
      m_bt_use_defaults.m_enabled_image = Icons.TryGet(ResourceIds.Svg_renderUseDocumentDefaultsSvg, size_bt);

      m_bt_use_defaults.m_disabled_image = Icons.TryGet(ResourceIds.Svg_renderUseDocumentDefaultsGraySvg, size_bt);
      m_bt_set_defaults.m_disabled_image = Icons.TryGet(ResourceIds.Svg_renderSetAsDocumentDefaultsGraySvg, size_bt);
    }

    void InitializeLayout()
    {
      var layout = new TableLayout();

      // The trailing null cell and the null row absorb spare width and height, keeping the buttons
      // packed at the top left.
      layout.Rows.Add(new TableRow(m_bt_use_defaults, m_bt_set_defaults, null));
      layout.Rows.Add((TableRow)null);

      Content = layout;

      if (HostUtils.RunningOnWindows)
        BackgroundColor = RdkUtilities.PanelBackgroundColor_MacWin();
    }

    void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
    }

    void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    /// <summary>
    /// Handlers are detached while the controls are updated, so changes made from code cannot
    /// trigger click or change handlers, and are then reattached.
    /// </summary>
    public void DisplayData()
    {
      UnRegisterControlEvents();
      EnableDisableControls();
      RegisterControlEvents();
    }

    void EnableDisableControls()
    {
      m_bt_set_defaults.Visible = true;
      m_bt_use_defaults.Visible = true;
    }

    void RegisterControlEvents()
    {
      if (false == m_events_enabled)
      {
        if (m_view_model != null)
        {
          m_view_model.RegisterControlEvents();

          m_view_model.PostEffectsChanged += OnPostEffectsChanged;
        }

        m_bt_set_defaults.Click += OnSetDocDefaultsClicked;
        m_bt_use_defaults.Click += OnUseDocDefaultsClicked;

        m_events_enabled = true;
      }
    }

    void UnRegisterControlEvents()
    {
      if (m_events_enabled)
      {
        if (m_view_model != null)
        {
          m_view_model.UnRegisterControlEvents();

          m_view_model.PostEffectsChanged -= OnPostEffectsChanged;
        }

        m_bt_use_defaults.Click -= OnUseDocDefaultsClicked;
        m_bt_set_defaults.Click -= OnSetDocDefaultsClicked;

        m_events_enabled = false;
      }
    }

    void OnUseDocDefaultsClicked(object sender, EventArgs e)
    {
      RenderingPostEffects PEPs = Controller().PostEffectsWriter;

      if (PEPs != null)
      {
        // A successful load is committed to the post-effects data source; on failure the writer's
        // pending changes are discarded instead.
        if (PEPs.LoadFromDocumentDefaults())
        {
          // Data source update will do this.
          Controller().Commit(DataSource.ProviderIds.RdkRenderingPostEffects);
        }
        else
        {
          Controller().Discard(DataSource.ProviderIds.RdkRenderingPostEffects);
        }
      }
    }

    void OnSetDocDefaultsClicked(object sender, EventArgs e)
    {
      // With no writer available there is nothing to save, so the click does nothing.
      RenderingPostEffects PEPs = Controller().PostEffectsWriter;

      if (PEPs != null)
      {
        if (PEPs.SaveToDocumentDefaults())
        {
          // Data source update will do this.
          Controller().Commit(DataSource.ProviderIds.RdkRenderingPostEffects);
        }
        else
        {
          Controller().Discard(DataSource.ProviderIds.RdkRenderingPostEffects);
        }
      }
    }

    void OnPostEffectsChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // Data source update will do this.
      DisplayData();
    }
  }
}
