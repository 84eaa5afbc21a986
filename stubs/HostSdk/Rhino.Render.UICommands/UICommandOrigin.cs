// Stand-in for the host SDK's UICommandOrigin: where a menu of the host's tasks opens (the controller of the control it
// opens on, whether on an item, for a new-content button the kind of contents it makes, and for a sub-node control's add
// button the parent content and its child slot).
using System;
using System.Collections.Generic;

namespace Rhino.Render.UICommands
{
  public class UICommandOrigin : IDisposable
  {
    public UICommandOrigin() { }

    /// <summary>An origin on a control of that controller (a view model's native pointer); a new-content button's
    /// origin names the kind of contents it makes.</summary>
    public UICommandOrigin(IntPtr controller, bool onItem, RenderContentKind newContentKind = RenderContentKind.None)
    {
      Controller = controller;
      OnItem = onItem;
      NewContentKind = newContentKind;
    }

    /// <summary>The origin of a sub-node control's add button: a new child in that slot of the parent (its pointer).</summary>
    public UICommandOrigin(IntPtr controller, RenderContentKind kind, IntPtr parent, string childSlotName) : this(controller, false, kind)
    {
      Parent = parent;
      ChildSlotName = childSlotName;
    }

    internal IntPtr Parent { get; }

    internal string ChildSlotName { get; }

    internal IntPtr Controller { get; }

    internal bool OnItem { get; }

    internal RenderContentKind NewContentKind { get; }

    public IntPtr ParentWindow { get; set; }
    public Rhino.Render.RenderContentCollection GetContent() => default;

    public void Dispose() { }
  }
}
