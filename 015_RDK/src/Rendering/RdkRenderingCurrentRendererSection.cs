/*
 * Fills a drop-down with every installed plug-in whose type is Render and keeps it in step with
 * the application's current renderer in both directions. Picking an item writes the chosen plug-in
 * id to ViewModel.CurrentRenderer. RhinoApp.RendererChanged, and activation of a view model, push
 * the current renderer back into the drop-down. The RendererChanged subscription is added on
 * LoadComplete or HookListeners and removed on UnLoad or UnHookListeners, with a flag so repeated
 * calls never subscribe twice.
 */
#pragma warning disable 1591
using System;
using Rhino;
using Rhino.Runtime;
using Rhino.Render;
using Eto.Forms;
using Eto.Drawing;
using Rhino.PlugIns;
using Rhino.Display;
using Rhino.UI;
using RDK.Utilities;
using Rhino.Resources;

namespace RDK.Rendering
{
  /// <summary>
  /// RenderSection.Hidden reads this attribute through GetType().GUID and looks for it in the
  /// default render plug-in's list of visible sections.
  /// </summary>
  [System.Runtime.InteropServices.Guid("5B1FAC38-CE66-4319-A05F-88185FC757EE")]
  class RdkRenderingCurrentRendererSection : RenderSection
  {
    private DropDown m_drop_down;
    /// <summary>
    /// True while RenderChanged is attached to RhinoApp.RendererChanged; it lets register and
    /// unregister be called any number of times without double or missing subscriptions.
    /// </summary>
    private bool m_control_hook;
    /// <summary>
    /// Generic render icon used for plug-ins that supply no icon of their own.
    /// </summary>
    private Icon m_render_plugin_icon;

    public override LocalizeStringPair Caption
    {
      get
      {
        return new LocalizeStringPair("Current Renderer", Localization.LocalizeString("Current Renderer", 230));
      }
    }

    public override LocalizeStringPair CommandOptionName
    {
      get
      {
        return new LocalizeStringPair("CurrentRenderer", Localization.LocalizeString("CurrentRenderer", 1729));
      }
    }

    public override bool Hidden
    {
      get
      {
        return false;
      }
    }

    public override int SectionHeight
    {
      get
      {
        // The height follows the laid-out content rather than a fixed number.
        return Content.Height;
      }
    }

    public override bool InitiallyExpanded
    {
      get
      {
        return false;
      }
    }

    public RdkRenderingCurrentRendererSection()
    {
      InitializeComponents();
      InitializeLayout();
      PopulateDropDown();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    private void InitializeComponents()
    {
      m_control_hook = false;
      m_drop_down = new DropDown();
      m_drop_down.SelectedIndexChanged += DropDownRenderChanged;

      m_render_plugin_icon = Assets.Rhino.Eto.Icons.TryGet(ResourceIds.PluginRenderSvg, new Size(16, 16));
    }

    private void InitializeLayout()
    {
      var layout_table = new TableLayout { Spacing = new Size(5, 5) };
      layout_table.Rows.Add(new TableRow(new TableCell[] {m_drop_down}));
      layout_table.Rows.Add(null);// Push to top
      Content = layout_table;
    }

    private void PopulateDropDown()
    {
      // Each key is a plug-in id. It is stored as its string form in the item key so that
      // DropDownRenderChanged can parse the selection back into a Guid.
      var plugIns = PlugIn.GetInstalledPlugIns();
      foreach(var plugIn in plugIns)
      {
        var plugIn_info = PlugIn.GetPlugInInfo(plugIn.Key);
        if(plugIn_info.PlugInType == PlugInType.Render)
        {
          var item = new ImageListItem();
          item.Key = plugIn.Key.ToString();
          item.Text = plugIn.Value.ToString();
          // Plug-in icons are drawn at 14 pixels on macOS and 16 elsewhere.
          var size = HostUtils.RunningOnOSX ? 14 : 16;
          // If RdkUtilities.PlugInIcon returns null, the shared fallback icon is used.
          item.Image = RdkUtilities.PlugInIcon(plugIn_info, size) ?? m_render_plugin_icon;


          m_drop_down.Items.Add(item);
        }
      }
    }

    private void SetDropDownCurrentRenderer()
    {
      // The handler is detached while the selection is set from code, so the new selection is not
      // written straight back to ViewModel.CurrentRenderer.
      m_drop_down.SelectedIndexChanged -= DropDownRenderChanged;
      m_drop_down.SelectedKey = ViewModel.CurrentRenderer.ToString();
      m_drop_down.SelectedIndexChanged += DropDownRenderChanged;
    }

    #region Event handling

    private void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    private void RegisterControlEvents()
    {
      if(m_control_hook) return;
      RhinoApp.RendererChanged += RenderChanged;
      m_control_hook = true;
    }

    private void UnRegisterControlEvents()
    {
      if(!m_control_hook) return;
      RhinoApp.RendererChanged -= RenderChanged;
      m_control_hook = false;
    }

    #endregion

    #region Event listeners

    private void DropDownRenderChanged(object sender, EventArgs e)
    {
      // The keys are plug-in id strings written by PopulateDropDown, so the selected key parses
      // back into the renderer's Guid.
      ViewModel.CurrentRenderer = new Guid(m_drop_down.SelectedKey);
    }

    /// <summary>
    /// Fired by the application when the renderer changes anywhere, including through this
    /// section's own drop-down.
    /// </summary>
    private void RenderChanged(object sender, EventArgs e)
    {
      SetDropDownCurrentRenderer();
    }

    #endregion

    #region Public

    /// <summary>
    /// Does the same as the LoadComplete handler; the m_control_hook guard makes calling both
    /// harmless.
    /// </summary>
    public void HookListeners()
    {
      RegisterControlEvents();
    }

    public void UnHookListeners()
    {
      UnRegisterControlEvents();
    }

    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      // Selects the renderer held by the newly active view model.
      SetDropDownCurrentRenderer();
    }

    public override void EnableDisableControls()
    {

    }

    #endregion

  }
}
#pragma warning restore 1591
