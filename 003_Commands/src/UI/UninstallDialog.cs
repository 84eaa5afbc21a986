using System;
using System.Threading.Tasks;
using Commands.ViewModels;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;

namespace Commands.UI
{
  /// <summary>
  /// Progress dialog of the package side panel's Uninstall button (written from its caller): once shown it removes the
  /// package through the view model's package client, reports it on its label and the command line, tells the view
  /// model and closes. What the package loaded stays loaded until the application restarts.
  /// </summary>
  class UninstallDialog : Dialog
  {
    readonly PackageManagerViewModel m_pmvm;
    readonly PackageInformation m_package;
    readonly Label m_progress = new Label();

    public UninstallDialog(PackageManagerViewModel pmvm, PackageInformation pki)
    {
      m_pmvm = pmvm;
      m_package = pki;
      Title = Localization.LocalizeString("Uninstall", 724);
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
      var progress = new InstallDialog.CommandLineProgress(m_progress);
      Task.Run(() =>
      {
        try
        {
          progress.Report(string.Format(Localization.LocalizeString("Uninstalling {0} ({1})...", 2180), name, m_package.InstalledVersion));
          m_pmvm.TheOneYakClient.Remove(name);
          progress.Report(string.Format(Localization.LocalizeString("Uninstalled {0}", 2181), name));
          Application.Instance.Invoke(() =>
          {
            m_pmvm.UpdateUninstalledPackage(name);
            m_pmvm.GlobalRestartRequired = true;
          });
        }
        catch (Exception ex)
        {
          progress.Report(string.Format(Localization.LocalizeString("Failed to uninstall {0}: {1}", 2182), name, ex.Message));
        }
        Application.Instance.Invoke(Close);
      });
    }
  }
}
