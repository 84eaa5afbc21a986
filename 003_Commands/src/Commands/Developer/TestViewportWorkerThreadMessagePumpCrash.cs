/*
 * Hidden test command that toggles the document meshing style between Custom and Fast and redraws.
 * It then stacks UI work: one queued call queues twenty more, and each of those shows a modal
 * dialog that closes itself once it is shown. A UI timer set to 0.1 seconds then shows a message
 * box and stops.
 */
using Eto.Forms;
using Rhino.Commands;
using Rhino.Geometry;
using System;
using Command = Rhino.Commands.Command;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.Hidden)]
  public class TestViewportWorkerThreadMessagePumpCrash : Command
  {
    /// <summary>
    /// The timer is held in a field so it stays referenced after RunCommand returns.
    /// </summary>
    UITimer timer;

    public override string EnglishName => "TestViewportWorkerThreadMessagePumpCrash";

    protected override Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
    {
      if (doc.MeshingParameterStyle == MeshingParameterStyle.Custom)
      {
        doc.MeshingParameterStyle = MeshingParameterStyle.Fast;
      }
      else
      {
        doc.MeshingParameterStyle = MeshingParameterStyle.Custom;
      }
      doc.Views.Redraw();



      Application.Instance.AsyncInvoke(() =>
      {
        for (int i = 0; i < 20; i++)
        {
          Application.Instance.AsyncInvoke(() =>
          {
            var dlg = new Dialog() { Content = "Hello!", ClientSize = new Eto.Drawing.Size(200, 200) };
            dlg.Shown += (sender, e) => Application.Instance.AsyncInvoke(() =>
            {
              dlg.Close();
              Console.WriteLine("Closed Dialog");
            });

            dlg.ShowModal();

            // ShowModal blocks until the dialog closes, so this line prints after "Closed Dialog".
            Console.WriteLine("Showing Dialog");
          });
        }
      });



      timer = new UITimer()
      {
        Interval = 0.1
      };
      timer.Elapsed += (sender, e) =>
      {
        MessageBox.Show("All good?", MessageBoxType.Information);
        timer.Stop();
      };
      timer.Start();



      return Result.Success;
    }
  }
}
