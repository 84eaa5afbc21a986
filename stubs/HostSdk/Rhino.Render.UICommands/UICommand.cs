// Stand-in for the host SDK's render UI command: a task of the host's rendering menus (a command the host's native side
// offers at an origin). The host's tasks are its own; one here answers as the host does when it has nothing.
using System;

namespace Rhino.Render.UICommands
{
  public class UICommand : IDisposable
  {
    public Guid Id() => Guid.Empty;

    public string MenuString(UICommandOrigin origin, RenderContentKind kind) => "";

    /// <summary>Whether the task shows in the menu at the origin.</summary>
    public bool Query(UICommandOrigin origin, bool bOnItem) => false;

    public bool IsEnabled(UICommandOrigin origin) => false;

    /// <summary>Where the task sorts in its menu.</summary>
    public int MenuOrder(UICommandOrigin origin) => 0;

    public UICommandSubMenus SubMenu() => UICommandSubMenus.None;

    public UICommandSeparator MenuSeparators() => UICommandSeparator.None;

    /// <summary>The task's images: drawn by the host, which draws none here.</summary>
    public System.Drawing.Bitmap IconOut(RenderContentKind kind, int width, int height) => null;

    public System.Drawing.Bitmap IconIn(RenderContentKind kind, int width, int height) => null;

    public void Update(UICommandUpdate update) { }

    public void UserUpdate(UICommandUpdate update) { }

    /// <summary>Runs the task at the origin.</summary>
    public Commands.Result UserExecute(UICommandOrigin origin) => Commands.Result.Nothing;

    public void Dispose() { }
  }
}
