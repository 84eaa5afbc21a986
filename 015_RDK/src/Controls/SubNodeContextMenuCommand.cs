/*
 * Wraps one render content UI task as an Eto menu command for a sub-node control. The constructor
 * reads the task's text, enabled state and icons once and keeps only its id. Each execution
 * rebuilds the task list from the control's current origin, finds the task by that id and runs it.
 */
using Eto.Forms;
using Rhino.Render.UICommands;
using Rhino.Render;
using Rhino.UI;
using System;
using System.Drawing;
using RDK.DataSources;

namespace RDK.Controls
{
  class SubNodeContextMenuCommand : Eto.Forms.Command
  {
    private Guid m_task_uuid;
    private RenderContentKind m_kind;
    private SubNodeCtrl m_subnode_ctrl;
    private Bitmap m_ImgOut, m_ImgIn;

    public SubNodeContextMenuCommand(UICommand task, UICommandOrigin origin, RenderContentKind kind, SubNodeCtrl sn)
    {
      m_task_uuid = task.Id();
      m_kind = kind;
      m_subnode_ctrl = sn;

      MenuText = task.MenuString(origin, m_kind);

      using (var update = new UICommandUpdate(origin))
      {
        // UserUpdate fills the update object, whose flag then sets the command's enabled state.
        task.UserUpdate(update);
        Enabled = update.IsEnabled();
        m_ImgIn = task.IconIn(m_kind, 32, 32);
        m_ImgOut = task.IconOut(m_kind, 32, 32);

        if (m_ImgOut != null)
        {
          Image = m_ImgOut.ToEto();
        }
      }
    }

    protected override void OnExecuted(EventArgs e)
    {
	    base.OnExecuted(e);	

      using (var origin_factory = m_subnode_ctrl.GetTaskOriginFactory())
      {
        // With no factory, or if the rebuilt list lacks the id, the command does nothing.
        if (null == origin_factory)
        {
          return;
        }

        using (var tasks = new MenuTaskCollection())
        {
          using (var origin = origin_factory.Origin())
          {
            tasks.Build(origin, true);

            using (var task = tasks.Find(m_task_uuid))
            {
              if (null == task)
              {
                return;
              }

              task.UserExecute(origin);
            }
          }
        }
      }
    }
  }
}
