using System;
using System.Threading.Tasks;
using Commands.ViewModels;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI;

namespace Commands.UI
{
  /// <summary>
  /// Progress dialog of the package side panel's Install button (written from its caller): once shown it installs the
  /// selected version of the package through the view model's package client, reports its progress on its label and
  /// the command line, tells the view model and closes. Installing over another version needs a restart.
  /// </summary>
  class InstallDialog : Dialog
  {
    readonly PackageManagerViewModel m_pmvm;
    readonly PackageInformation m_package;
    readonly Label m_progress = new Label();

    public InstallDialog(PackageManagerViewModel pmvm, PackageInformation pki)
    {
      m_pmvm = pmvm;
      m_package = pki;
      Title = Localization.LocalizeString("Install", 2178);
      Resizable = false;
      Padding = new Padding(10);
      Content = new StackLayout { Spacing = 10, Items = { m_progress, new ProgressBar { Indeterminate = true, Width = 300 } } };
    }

    /// <summary>Centres the dialog on the window it is shown over.</summary>
    public void CenterFormOnParentWindow()
    {
      if (Owner != null)
        Location = new Point(Owner.Location.X + (Owner.Width - Width) / 2, Owner.Location.Y + (Owner.Height - Height) / 2);
    }

    protected override void OnLoadComplete(EventArgs e)
    {
      base.OnLoadComplete(e);
      var name = m_package.Name;
      var version = m_package.SelectedVersion?.Number;
      var update = m_package.IsInstalled;
      var progress = new CommandLineProgress(m_progress);
      Task.Run(async () =>
      {
        try
        {
          await m_pmvm.TheOneYakClient.Install(name, version, progress);
          Application.Instance.Invoke(() =>
          {
            m_pmvm.UpdateNewlyInstalledPackage(name, version);
            // A plug-in loaded from the version installed before stays loaded until the application restarts.
            if (update)
              m_pmvm.GlobalRestartRequired = true;
          });
        }
        catch (Exception ex)
        {
          progress.Report(string.Format(Localization.LocalizeString("Failed to install {0} ({1}): {2}", 2179), name, version, ex.Message));
        }
        Application.Instance.Invoke(Close);
      });
    }

    /// <summary>Shows each progress message on the dialog's label and the command line, as it comes.</summary>
    internal class CommandLineProgress : IProgress<string>
    {
      readonly Label m_label;

      public CommandLineProgress(Label label)
      {
        m_label = label;
      }

      public void Report(string value)
      {
        Application.Instance.Invoke(() => m_label.Text = value);
        RhinoApp.WriteLine(value);
      }
    }
  }
}
