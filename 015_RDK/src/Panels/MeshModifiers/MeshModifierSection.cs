/*
 * Base panel for mesh modifier sections. It places a hidden warning tip above the panel's own
 * content and shows the tip whenever the Displacement plug-in is not loaded. The wrapping happens
 * in OnPreLoad, and the tip's visibility is refreshed in OnLoad.
 */
using Eto.Forms;
using Rhino.PlugIns;
using Rhino.UI;
using Rhino.UI.Controls;
using System;

namespace RDK.Panels.MeshModifiers
{
  public abstract class MeshModifierSection : RdkPropertiesPanel
  {
    private static readonly Guid DisplacementPlugInId = new Guid("F293DE5C-D1FF-467A-9BD1-CAC8EC4B2E6B");

    private TipCtrl m_plugin_not_loaded_tip;
    private bool m_warning_inserted;

    protected static bool IsDisplacementPlugInLoaded()
    {
      // The non-short-circuit & evaluates both sides, and the call assigns loaded. The result is
      // true only when the plug-in exists and is loaded.
      return PlugIn.PlugInExists(DisplacementPlugInId, out var loaded, out var loadProtected) & loaded;
    }

    protected override void OnPreLoad(EventArgs e)
    {
      base.OnPreLoad(e);
      EnsurePluginNotLoadedWarning();
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      UpdatePluginNotLoadedWarning();
    }

    /// <summary>
    /// Runs once per panel, guarded by m_warning_inserted. The existing content is detached from
    /// the panel, then placed in the second row with ScaleHeight so it fills the height below the
    /// tip.
    /// </summary>
    private void EnsurePluginNotLoadedWarning()
    {
      if (m_warning_inserted)
      {
        return;
      }

      m_warning_inserted = true;

      m_plugin_not_loaded_tip = new TipCtrl();
      m_plugin_not_loaded_tip.SetCustomColors();
      m_plugin_not_loaded_tip.LabelText = Localization.LocalizeString("The Displacement plug-in is not loaded, so mesh modifiers are unavailable. Enable it in the Plug-in Manager.", 2221);
      m_plugin_not_loaded_tip.Visible = false;

      var contentControl = Content;
      Content = null;

      var warningLayout = new TableLayout
      {
        Rows =
        {
          new TableRow(m_plugin_not_loaded_tip),
          new TableRow(contentControl)
          {
            ScaleHeight = true
          }
        }
      };

      Content = warningLayout;
    }

    /// <summary>
    /// Derived classes can call this too. It creates the tip first if OnPreLoad has not already
    /// done so.
    /// </summary>
    protected void UpdatePluginNotLoadedWarning()
    {
      EnsurePluginNotLoadedWarning();
      m_plugin_not_loaded_tip.Visible = !IsDisplacementPlugInLoaded();
    }
  }
}
