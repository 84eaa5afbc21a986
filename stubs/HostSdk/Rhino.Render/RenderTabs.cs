// Stand-in for the host SDK's RenderTabs: the tabs plug-ins add to the render window's side pane, kept as registered.
// The host makes a tab's control when a render window session shows that tab.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RenderTabs
  {
    /// <summary>The registered tabs: plug-in, control type, render engine, caption and icon.</summary>
    internal static readonly List<(PlugIns.PlugIn PlugIn, Type Type, Guid RenderEngineId, string Caption, System.Drawing.Icon Icon)> Registered =
      new List<(PlugIns.PlugIn, Type, Guid, string, System.Drawing.Icon)>();

    /// <summary>The controls made for a session's tabs, by session id and tab id.</summary>
    internal static readonly Dictionary<(Guid, Guid), object> Controls = new Dictionary<(Guid, Guid), object>();

    public void RegisterTab(PlugIns.PlugIn plugin, Type tabType, Guid renderEngineId, string caption, System.Drawing.Icon icon) =>
      Registered.Add((plugin, tabType, renderEngineId, caption, icon));

    /// <summary>The control of a session's tab; null when that session shows no such tab.</summary>
    public static object GetTabControl(Guid sessionId, Guid tabId) => Controls.TryGetValue((sessionId, tabId), out var control) ? control : null;
  }
}
