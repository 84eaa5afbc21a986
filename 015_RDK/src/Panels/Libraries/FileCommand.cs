/*
 * Wraps a render UserInterfaceCommand as an Eto menu command. Its enabled state, menu text and
 * 16x16 icon are copied once at construction, and running the menu item executes the wrapped
 * command.
 */
using Eto.Forms;
using System;
using System.Drawing;
using System.Runtime;
using Rhino.Render;
using Rhino.Runtime;
using Rhino.UI;

namespace RDK.Panels.Libraries
{
  class FileCommand : Command
  {
    readonly UserInterfaceCommand m_cmd;

    public FileCommand(UserInterfaceCommand cmd)
    {
      m_cmd = cmd;
      Enabled = cmd.Enabled;
      MenuText = m_cmd.MenuString();
      Image = cmd.Image(new Size(16, 16)).ToEto();

      // On macOS a missing icon is replaced by a transparent 1x1 bitmap.
      if (HostUtils.RunningOnOSX && Image == null)
        Image = new Eto.Drawing.Bitmap(new Eto.Drawing.Size(1, 1), Eto.Drawing.PixelFormat.Format32bppRgba);
    }

    protected override void OnExecuted(EventArgs e)
    {
      m_cmd.Execute();
    }
  }
}
