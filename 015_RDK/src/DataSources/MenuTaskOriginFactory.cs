using System;
using Rhino.Render;
using Rhino.Render.UICommands;

namespace RDK.DataSources
{
  /// <summary>
  /// Makes the origins the host's menu tasks are asked about: where a menu was opened (a control, its controller,
  /// the contents it shows and what it allows). The host's tasks are its own; an origin only carries these.
  /// </summary>
  internal class MenuTaskOriginFactory : IDisposable
  {
    InstanceIdArray m_ids = new InstanceIdArray();

    /// <summary>The native controller or control the menu belongs to.</summary>
    public IntPtr Controller { get; private set; }

    public IntPtr ControlController { get; private set; }

    public void SetController(IntPtr controller) => Controller = controller;

    public void SetControlController(IntPtr controller) => ControlController = controller;

    public void SetInstanceIdArray(InstanceIdArray ids) => m_ids = ids ?? new InstanceIdArray();

    public InstanceIdArray GetInstanceIdArray() => m_ids;

    public RenderContentKindList AllowedKinds { get; set; }

    public bool Locked { get; set; }

    public bool Ambivalent { get; set; }

    public bool OnItem { get; set; }

    public string ChildSlotName { get; set; }

    public RenderUICommandContext UserControl { get; set; }

    public PreviewAppearance PreviewAppearance { get; set; }

    public UICommandOrigin Origin() => new UICommandOrigin(Controller, OnItem);

    /// <summary>The origin of a content control's add (new) button, for contents of that kind.</summary>
    public UICommandOrigin NewButtonTaskOrigin(RenderContentKind kind, bool onItem = false) => new UICommandOrigin(Controller, onItem, kind);

    /// <summary>The origin of a sub-node control's add button: a new child in the slot of that parent.</summary>
    public UICommandOrigin SubNodeNewButtonTaskOrigin(RenderContentKind kind, IntPtr parent, string childSlotName) => new UICommandOrigin(Controller, kind, parent, childSlotName);

    public UICommandOrigin NewAddDecalTaskOrigin(RenderContentKind kind) => new UICommandOrigin();

    public void Dispose() { }
  }
}
