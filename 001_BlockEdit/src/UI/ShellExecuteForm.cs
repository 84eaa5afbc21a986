using System.Diagnostics;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI;

namespace BlockEdit.UI
{
  /// <summary>Waits while a linked block's file is edited in another copy of the host, or opens it as a document.</summary>
  class ShellExecuteForm : Dialog
  {
    ShellExecuteForm(Process process)
    {
      Title = Localization.LocalizeString("Edit Linked Block", 56);
      var label = new Label { Text = Localization.LocalizeString("Editing the linked file.\nClose the other copy of Rhino to update the block.", 64) };
      Content = new TableLayout { Padding = new Padding(10), Rows = { label } };
      process.EnableRaisingEvents = true;
      process.Exited += (sender, e) => Application.Instance.AsyncInvoke(Close);
    }

    /// <summary>Shows the window until the process ends.</summary>
    public static void ShowForm(Process process)
    {
      if (process == null || process.HasExited)
        return;
      new ShellExecuteForm(process).ShowModal(RhinoEtoApp.MainWindow);
    }

    /// <summary>Opens the file as a document of its own; null when it can't be opened.</summary>
    public static RhinoDoc OpenFile(string fileName)
    {
      bool wasAlreadyOpen;
      return RhinoDoc.Open(fileName, out wasAlreadyOpen);
    }
  }
}
