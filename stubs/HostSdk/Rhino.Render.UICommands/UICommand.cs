// Stand-in for the host SDK's render UI command: a task of the host's rendering menus (a command the host's native side
// offers at an origin: those of a content editor's back end, ContentEditorBackEnd). One the host does not offer answers as
// the host does when it has nothing.
using System;

namespace Rhino.Render.UICommands
{
  public class UICommand : IDisposable
  {
    readonly Guid m_id;
    readonly string m_menu_string;
    readonly Func<UICommandOrigin, bool> m_enabled;
    readonly Func<UICommandOrigin, Commands.Result> m_execute;

    public UICommand() { }

    /// <summary>A task of the host's: its id, its menu text, when it is enabled at an origin and what it does there.</summary>
    internal UICommand(Guid id, string menuString, Func<UICommandOrigin, bool> enabled, Func<UICommandOrigin, Commands.Result> execute, UICommandSubMenus subMenu = UICommandSubMenus.Main)
    {
      m_sub_menu = subMenu;
      m_id = id;
      m_menu_string = menuString;
      m_enabled = enabled;
      m_execute = execute;
    }

    public Guid Id() => m_id;

    public string MenuString(UICommandOrigin origin, RenderContentKind kind) => m_menu_string ?? "";

    /// <summary>Whether the task shows in the menu at the origin (the host lists only the tasks of an origin).</summary>
    public bool Query(UICommandOrigin origin, bool bOnItem) => m_execute != null;

    public bool IsEnabled(UICommandOrigin origin) => m_enabled?.Invoke(origin) == true;

    /// <summary>Where the task sorts in its menu.</summary>
    public int MenuOrder(UICommandOrigin origin) => 0;

    readonly UICommandSubMenus m_sub_menu;

    /// <summary>The host's tasks show in the main menu (a sub-node control's add button's: in its menu's own list).</summary>
    public UICommandSubMenus SubMenu() => m_execute != null ? m_sub_menu : UICommandSubMenus.None;

    public UICommandSeparator MenuSeparators() => UICommandSeparator.None;

    /// <summary>The task's images: drawn by the host, which draws none here.</summary>
    public System.Drawing.Bitmap IconOut(RenderContentKind kind, int width, int height) => null;

    public System.Drawing.Bitmap IconIn(RenderContentKind kind, int width, int height) => null;

    public void Update(UICommandUpdate update) => update.Enabled = IsEnabled(update.Origin);

    public void UserUpdate(UICommandUpdate update) => Update(update);

    /// <summary>Runs the task at the origin (nothing where it is disabled).</summary>
    public Commands.Result UserExecute(UICommandOrigin origin) => IsEnabled(origin) ? m_execute(origin) : Commands.Result.Nothing;

    public void Dispose() { }
  }
}
