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

    /// <summary>A tab's control for the document (a constructor taking its serial number, else the plain one), handed the
    /// session's controller, as the native side makes it; null when the type makes no control.</summary>
    internal static object NewTabControl(Type type, uint docSerial, IntPtr controller)
    {
      var control = type.GetConstructor(new[] { typeof(uint) }) != null ? Activator.CreateInstance(type, docSerial) : Activator.CreateInstance(type);
      type.GetProperty("SetController", typeof(IntPtr))?.SetValue(control, controller);
      return control;
    }

    /// <summary>Tells a session's tab whether it shows (TabActivated: 1 or 0), as the native side does.</summary>
    internal static void Activate(Guid sessionId, Guid tabId, bool shown)
    {
      var control = GetTabControl(sessionId, tabId);
      control?.GetType().GetMethod("TabActivated", new[] { typeof(uint) })?.Invoke(control, new object[] { shown ? 1u : 0u });
    }

    /// <summary>The control of a session's tab; null when that session shows no such tab.</summary>
    public static object GetTabControl(Guid sessionId, Guid tabId) => Controls.TryGetValue((sessionId, tabId), out var control) ? control : null;
  }
}
