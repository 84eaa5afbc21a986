/*
 * Wraps one render-content UI task as an Eto menu command for a floating content editor. The
 * constructor asks the task for its menu text, enabled state and checked state for the given
 * origin once, and picks an icon from that. Only the task's id is kept. On click, OnExecuted gets
 * a new origin from the window, rebuilds the task collection, finds the task again by that id and
 * runs it.
 */
using Eto.Forms;
using System;
using System.Drawing;
using Rhino.Render.UICommands;
using Rhino.UI;
using Eto.Drawing;

namespace RDK.Panels.ContentEditor
{
  class FloatingContentEditorContextMenuCommand : Command
  {
    private Guid m_task_uuid;
    private Rhino.Render.RenderContentKind m_kind;
    private readonly bool m_bOnItem;
    private SingleContentEditorUI m_window;

    public FloatingContentEditorContextMenuCommand(UICommand task, Rhino.Render.UICommands.UICommandOrigin origin, Rhino.Render.RenderContentKind kind, bool bOnItem, SingleContentEditorUI window)
    {
      m_task_uuid = task.Id();
      m_kind = kind;
      m_bOnItem = bOnItem;
      m_window = window;

      MenuText = task.MenuString(origin, m_kind);
      // The menu text, enabled state and image are read here only once, so the item shows the
      // task's state at the time it was built.
      using (UICommandUpdate update=new UICommandUpdate(origin))
      {
        task.Update(update);
        Enabled = update.IsEnabled();
        if (Enabled)
        {
          // A checked task gets the "in" icon and an unchecked one the "out" icon, both asked for
          // at 32 by 32; a disabled item, or a null bitmap, leaves Image unset.
          if (update.IsChecked())
          {
            System.Drawing.Bitmap pIn = task.IconIn(m_kind, 32, 32);
            if (null != pIn) Image = pIn.ToEto();
          }
          else
          {
            System.Drawing.Bitmap pOut = task.IconOut(m_kind, 32, 32);
            if (null != pOut) Image = pOut.ToEto();
          }
        }
      }
    }

    protected override void OnExecuted(EventArgs e)
    {
      base.OnExecuted(e);
      using (RDK.DataSources.MenuTaskOriginFactory oFac = m_window.GetTaskOriginFactory(m_bOnItem))
      {
        using (RDK.DataSources.MenuTaskCollection mtc = new RDK.DataSources.MenuTaskCollection())
        {
          using (UICommandOrigin origin = oFac.Origin())
          {
            mtc.Build(origin, m_bOnItem);
            using (UICommand task = mtc.Find(m_task_uuid))
            {
              // If the rebuilt collection no longer holds this id, the click does nothing.
              if (null == task) return;
              task.UserExecute(origin);
            }
          }
        }
      }
    }
  }
}
