/*
 * Eto menu command for one render UI task in the type browser's context menu, or a bare separator
 * when built with no arguments. The constructor reads the task's menu text, enabled state and icon
 * at build time but keeps only its id. When run, it asks the dialog for a fresh origin, rebuilds
 * the task list and runs the task it finds again by that id.
 */
using System;
using Eto.Forms;
using Rhino.Render.UICommands;
using Rhino.UI;
using Rhino.Render;
using RDK.DataSources;

namespace RDK.Panels.NewContentTypeBrowser
{
  class ContextMenuCommand : Command
  {
    readonly bool m_bIsSeparator;
    Guid m_task_uuid;
    RenderContentKind m_kind;
    bool m_bOnItem;
    NewContentTypeBrowserDlg m_ctb;
    RenderUICommandContext m_control;

    public bool IsSeparator
    {
      get
      {
        return m_bIsSeparator;
      }
    }

    public ContextMenuCommand()
    {
      // Only this constructor sets the separator flag; the task fields stay at their defaults.
      m_bIsSeparator = true;
    }

    public ContextMenuCommand(UICommand task, UICommandOrigin origin, RenderContentKind kind, bool bOnItem, NewContentTypeBrowserDlg ctb, RenderUICommandContext control)
    {
      m_task_uuid = task.Id();
      m_kind = kind;
      m_bOnItem = bOnItem;
      m_ctb = ctb;
      m_control = control;

      MenuText = task.MenuString(origin, m_kind);
      var update = new UICommandUpdate(origin);
      task.Update(update);
      Enabled = update.IsEnabled();

      // Icon
      if (update.IsChecked())
      {
        var icon = task.IconIn(m_kind, 32, 32);
        if (icon != null) Image = icon.ToEto();
      }
      else
      {
        var icon = task.IconOut(m_kind, 32, 32);
        if (icon != null) Image = icon.ToEto();
      }
    }

    protected override void OnExecuted(EventArgs e)
    {
      base.OnExecuted(e);
      // The "choose" task accepts the dialog, like pressing the default button, instead of running.
      if (m_task_uuid == RdkUUIDs.uuidTaskChoose)
      {
        m_ctb.Close(true);
        return;
      }

      // The factory, task collection and origin are created and disposed here for this one run. If
      // the rebuilt list no longer holds the stored id, the command does nothing.
      using (var pOrigin = m_ctb.GetTaskOriginFactory(m_bOnItem, m_control))
      {
        using (var pTasks = new MenuTaskCollection())
        {
          using (var origin = pOrigin.Origin())
          {
            pTasks.Build(origin, m_bOnItem);
            using (var task = pTasks.Find(m_task_uuid))
            {
              if (null == task) return;
              task.UserExecute(origin);
            }
          }
        }
      }
    }
  }
}
