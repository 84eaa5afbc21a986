/*
 * Wraps a render user-interface command as an Eto menu command, taking its menu text from that
 * command and passing execution on to it.
 */
using Eto.Forms;
using System;
using Rhino.Render;

namespace RDK
{
  namespace Panels
  {
    class MenuCommand : Command
    {
      private readonly UserInterfaceCommand m_cmd;
      public MenuCommand(UserInterfaceCommand cmd)
      {
        m_cmd = cmd;
        Enabled = true;
        MenuText = m_cmd.MenuString();
      }

      protected override void OnExecuted(EventArgs e)
      {
        m_cmd.Execute();
      }
    }
  }
}
