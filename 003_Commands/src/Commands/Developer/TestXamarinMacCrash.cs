/*
 * Hidden macOS-only test command that opens a topmost form while two background tasks loop until
 * the form is closed. One task repeatedly loads an icon from an embedded resource. The other
 * synchronously invokes the UI thread to update a label with an increasing counter. Closing the
 * form clears the shared isRunning flag, which ends both loops.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.Commands;
using System.Threading.Tasks;
using Command = Rhino.Commands.Command;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.Hidden)]
  public class TestXamarinMacCrash : Command
  {
    public override string EnglishName => "TestXamarinMacCrash";

    protected override Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
    {
      // A Xamarin.Mac crash: elsewhere its two loops would only spin.
      if (!Rhino.Runtime.HostUtils.RunningOnOSX)
      {
        Rhino.RhinoApp.WriteLine($"{EnglishName} tests a macOS crash: it runs on macOS only.");
        return Result.Nothing;
      }

      bool isRunning = true;

      var t = Task.Run(() =>
      {
        while (isRunning)
        {
          var icon = Icon.FromResource("Commands.Resources.rhp_file@2x.png", GetType().Assembly);
        }
      });

      var form = new Form { Topmost = true, ClientSize = new Size(200, 200) };
      form.Closed += (sender, e) => isRunning = false;
      var label = new Label();
      form.Content = new DynamicLayout
      (
        new Label
        {
          Text = "Testing..."
        },
        new Panel
        {
          Content = label
        }
      );
      form.Show();

      int count = 0;
      Task.Run(() =>
      {
        while (isRunning)
        {
          // Invoke waits for the UI thread, so each label update finishes before the next pass of
          // the loop.
          Application.Instance.Invoke(() =>
          {
            label.Text = "Woot " + count++;
          });
        }
      });

      return Result.Success;
    }
  }
}
