using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Render;
using Rhino.Runtime;
using Rhino.UI;

namespace RDK.Panels.LibrariesDlg
{
  /// <summary>
  /// Menu command that wraps a UserInterfaceCommand, copying its enabled state, text and a 16x16
  /// image once at construction; later changes to the wrapped command are not reflected.
  /// </summary>
  class FileCommand : Command
  {
    readonly UserInterfaceCommand m_cmd;
    public FileCommand (UserInterfaceCommand cmd)
    {
      m_cmd = cmd;
      Enabled = cmd.Enabled;
      MenuText = m_cmd.MenuString ();
      Image = cmd.Image (new System.Drawing.Size (16, 16)).ToEto ();

      // Can't seem to do Eto binding here. Hence special code to avoid the odd margin which appears when the image=null.
      if (HostUtils.RunningOnOSX && Image == null)
        Image = new Bitmap (new Size (1, 1), PixelFormat.Format32bppRgba);
    }
    protected override void OnExecuted (EventArgs e)
    {
      // Execution is forwarded unchanged to the wrapped command.
      m_cmd.Execute ();
    }
  }
}
