// Stand-in for the host SDK's panels: registered panel types, made for the active document when shown (under the
// headless Eto platform they draw nothing) and closed again (the panel told it closes) with the Closed event. Each document has its own.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.UI
{
  public static class Panels
  {
    public enum FloatPanelMode
    {
      Show,
      Hide,
      Toggle
    }

    static readonly Dictionary<Guid, (Type Type, string Caption)> g_registered = new Dictionary<Guid, (Type, string)>();
    /// <summary>The panels that are open, with the document each was made for.</summary>
    internal static readonly List<(Guid Id, uint DocumentSerialNumber, object Panel, string Caption)> Open = new List<(Guid, uint, object, string)>();

    public static event EventHandler<PanelEventArgs> Closed;

    /// <summary>The id of the panel registered under that caption (ignoring case); empty when there is none.</summary>
    internal static Guid RegisteredPanelId(string caption) =>
      g_registered.FirstOrDefault(r => string.Equals(r.Value.Caption, caption, StringComparison.OrdinalIgnoreCase)).Key;

    /// <summary>The registered panels' ids and captions, in the order registered.</summary>
    internal static IEnumerable<(Guid Id, string Caption)> Registered => g_registered.Select(r => (r.Key, r.Value.Caption));

    public static void RegisterPanel(PlugIns.PlugIn plugin, Type panelType, string caption, System.Drawing.Icon icon) =>
      g_registered[panelType.GUID] = (panelType, caption);

    /// <summary>Registers the panel; each document gets its own here, whatever the kind.</summary>
    public static void RegisterPanel(PlugIns.PlugIn plugin, Type panelType, string caption, System.Drawing.Icon icon, PanelType type) =>
      RegisterPanel(plugin, panelType, caption, icon);

    public static bool FloatPanel(Guid panelTypeId, FloatPanelMode mode)
    {
      var open = IsPanelVisible(panelTypeId);
      if (mode == FloatPanelMode.Hide || (mode == FloatPanelMode.Toggle && open))
        return ClosePanel(panelTypeId);
      return open || OpenPanel(panelTypeId);
    }

    public static bool FloatPanel(Type panelType, FloatPanelMode mode) => FloatPanel(panelType.GUID, mode);

    static uint ActiveSerialNumber => RhinoDoc.ActiveDoc?.RuntimeSerialNumber ?? 0;

    /// <summary>Whether the panel is open; every open panel is its container's current tab here.</summary>
    public static bool IsPanelVisible(Guid panelId, bool isSelectedTab) => IsPanelVisible(panelId);

    public static bool IsPanelVisible(Guid panelId) => Open.Any(p => p.Id == panelId && p.DocumentSerialNumber == ActiveSerialNumber);

    /// <summary>Makes the panel for the active document (its constructor takes the document's serial number, or nothing);
    /// an id nothing registered opens none, and the host says so.</summary>
    public static bool OpenPanel(Guid panelId)
    {
      if (!g_registered.TryGetValue(panelId, out var registered))
      {
        RhinoApp.WriteLine($"No panel has the id {panelId}.");
        return false;
      }
      if (IsPanelVisible(panelId))
        return true;
      var serialNumber = ActiveSerialNumber;
      var panel = registered.Type.GetConstructor(new[] { typeof(uint) }) != null
        ? Activator.CreateInstance(registered.Type, serialNumber)
        : registered.Type.GetConstructor(new[] { typeof(RhinoDoc) }) != null
        ? Activator.CreateInstance(registered.Type, RhinoDoc.FromRuntimeSerialNumber(serialNumber))
        : Activator.CreateInstance(registered.Type);
      Open.Add((panelId, serialNumber, panel, registered.Caption));
      Show?.Invoke(panel, registered.Caption, serialNumber);
      return true;
    }

    /// <summary>Shows a panel just made for the document, as the host's dock bars do; the host program sets it.</summary>
    internal static Action<object, string, uint> Show;

    /// <summary>Opens the panel (a floating one: there are no dock bars here); whether it becomes the selected tab makes no difference.</summary>
    public static bool OpenPanel(Guid panelId, bool makeSelectedPanel) => OpenPanel(panelId);

    /// <summary>Opens the panel in that dock bar: as a floating one here, as no dock bar holds panels.</summary>
    public static bool OpenPanel(Guid dockBarId, Guid panelId, bool makeSelectedPanel) => OpenPanel(panelId);

    /// <summary>The dock bar that holds the panel: none here (Guid.Empty), as panels float.</summary>
    public static Guid PanelDockBar(Guid panelId) => Guid.Empty;

    /// <summary>The ids of the panels open for the active document.</summary>
    public static Guid[] GetOpenPanelIds() => Open.Where(p => p.DocumentSerialNumber == ActiveSerialNumber).Select(p => p.Id).Distinct().ToArray();

    /// <summary>Panels draw nothing here, so their icons are not shown: the new icon changes nothing that shows.</summary>
    public static void ChangePanelIcon(Type panelType, System.Drawing.Icon icon) { }

    /// <summary>Opens the panel (each open panel is its own container's selected tab here).</summary>
    public static bool OpenPanel(Type panelType, bool makeSelectedPanel) => OpenPanel(panelType.GUID);

    /// <summary>Opens the panel; the panels here are in no dock bar, so it opens as any panel does.</summary>
    public static bool OpenPanel(Guid dockBarId, Type panelType, bool makeSelectedPanel) => OpenPanel(panelType.GUID);

    /// <summary>The dock bar holding the open panel; no panel is docked here: empty.</summary>
    public static Guid PanelDockBar(Type panelType) => Guid.Empty;

    /// <summary>The open panel of that type made for the document; null when none is open.</summary>
    public static T GetPanel<T>(uint documentSerialNumber) where T : class =>
      Open.FirstOrDefault(p => p.DocumentSerialNumber == documentSerialNumber && p.Panel is T).Panel as T;

    /// <summary>The open panels of that id made for the document; null when none is open.</summary>
    public static object[] GetPanels(Guid panelId, RhinoDoc doc)
    {
      var panels = Open.Where(p => p.Id == panelId && p.DocumentSerialNumber == doc?.RuntimeSerialNumber).Select(p => p.Panel).ToArray();
      return panels.Length > 0 ? panels : null;
    }

    public static bool ClosePanel(Type panelType) => ClosePanel(panelType.GUID);

    public static bool ClosePanel(Guid panelId)
    {
      var closing = Open.Where(p => p.Id == panelId && p.DocumentSerialNumber == ActiveSerialNumber).ToList();
      foreach (var panel in closing)
      {
        (panel.Panel as IPanel)?.PanelClosing(panel.DocumentSerialNumber, false);
        Open.Remove(panel);
        Closed?.Invoke(null, new PanelEventArgs(panel.Id, panel.DocumentSerialNumber));
      }
      return closing.Count > 0;
    }

    /// <summary>A closed document's panels go with it, each told first that it closes with its document.</summary>
    internal static void OnDocumentClosed(uint documentSerialNumber)
    {
      foreach (var panel in Open.Where(p => p.DocumentSerialNumber == documentSerialNumber).ToList())
        (panel.Panel as IPanel)?.PanelClosing(documentSerialNumber, true);
      Open.RemoveAll(p => p.DocumentSerialNumber == documentSerialNumber);
    }

    /// <summary>The open panel of that id made for the document; null when it is not open.</summary>
    public static object GetPanel(Guid panelId, RhinoDoc doc) => GetPanels(panelId, doc)?.FirstOrDefault();

    /// <summary>Registers the panel with its icon given by resource id in an assembly (the host shows no icons).</summary>
    public static void RegisterPanel(PlugIns.PlugIn plugin, Type panelType, string caption, System.Reflection.Assembly iconAssembly, string iconResourceId, PanelType type) =>
      RegisterPanel(plugin, panelType, caption, (System.Drawing.Icon)null);
  }
}
