using Eto.Forms;
using Eto.Drawing;
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using Rhino.UI.Forms;
using System;
using Commands.ViewModels;

namespace Commands.UI
{
  /// <summary>
  /// Modal package dialog with Online and Installed tabs that share one view model.
  /// </summary>
  internal sealed class PackageManager : CommandDialog
  {
    private readonly PackageManagerViewModel m_pmvm;

    public PackageManager(PersistentSettings settings) : this(settings, null)
    { }

    public PackageManager(PersistentSettings settings, string searchTerm) : this(settings, searchTerm, false)
    { }

    public PackageManager(PersistentSettings settings, string searchTerm, bool showInstalled)
    {
      // Without configured sources the dialog closes before the view model is built, so m_pmvm
      // stays null.
      if (string.IsNullOrWhiteSpace(ApplicationSettings.PackageManagerSettings.Sources))
      {
        // This is the best way to communicate this to the user and centralizes the error message
        // otherwise it would have to be localized in multiple places or localized here with a message
        // that is completely different from the other message. The PackageManagerViewModel will
        // actually force the Sources to have a value and try to use Rhino's default sources. 
        MessageBox.Show("No package sources configured!", MessageBoxType.Error);
        Close(Result.Failure);
        return;
      }

      m_pmvm = new PackageManagerViewModel(settings, searchTerm);
      DataContext = m_pmvm;
      // The view model reports failures by setting ErrorMessage, which reaches the setter below
      // and closes the dialog.
      this.BindDataContext(ctrl => ctrl.ErrorMessage, (PackageManagerViewModel vm) => vm.ErrorMessage, DualBindingMode.TwoWay);
      m_pmvm.Populate(searchTerm, showInstalled);

      Title = Localization.LocalizeString("Package Manager", 1482);
      MinimumSize = new Size(800, 600);
      Size = new Size(800, 600);
      Resizable = true;
      SavePosition = true;

      Content = Body();
      // Index 1 is the Installed tab because of the order pages are added in Body.
      if (showInstalled)
        (Content as TabControl).SelectedIndex = 1;

      // ShowModal blocks until the dialog closes, so the button changes below only take effect
      // after it returns.
      this.ShowModal(RhinoEtoApp.MainWindow);

      AbortButton.Text = Localization.LocalizeString("Close", 2070);
      DefaultButton.Visible = false;
    }


    private Control Body()
    {
      var tabControl = new TabControl{
        DataContext = m_pmvm
      };
      tabControl.SelectedIndexChanged += Tabs_SelectedIndexChanged;

      OnlineLayout online = new OnlineLayout(m_pmvm);
      tabControl.Pages.Add(new TabPage {
        Padding = new Padding(10, 10),
        Text = Localization.LocalizeString("Online", 1491),
        Content = online
      });
      // Ready is set only after the tab page exists, so pre-release changes during construction do
      // not start a search.
      online.Ready = true;
      tabControl.Pages.Add(new TabPage
      {
        Padding = new Padding(10, 10),
        Text = Localization.LocalizeString("Installed", 1492),
        Content = new InstalledLayout()
      });

      return tabControl;
    }

    /// <summary>
    /// Selecting Online searches with the shared term; selecting another tab clears the online
    /// results and side panel.
    /// </summary>
    private void Tabs_SelectedIndexChanged(object sender, EventArgs e)
    {
      // We are using the online tab as the storage point for when the packages on each tab
      // have been installed. We DO NOT call the initial search unless it seaches on one of the
      // tabs. 

      var tabControl = sender as TabControl;
      if (tabControl == null)
        return;

      var content = tabControl.SelectedPage.Content;
      if (content is OnlineLayout ol)
      {
        ol.SearchTerm = m_pmvm.SearchTerm;
        // Runs the search off the UI thread so switching tabs does not wait on network access.
        System.Threading.Tasks.Task.Run(() => ol.DoSearch());
      }
      else if (tabControl.Pages[0].Content is OnlineLayout olo)
      {
        olo.ResetSidePanel();
        olo.ClearGridView();
      }

      if (tabControl.SelectedPage.Content is BaseLayout bl)
        bl.SelectText();
    }

    #region databinding
    /// <summary>
    /// The getter always returns null, so the two-way binding never pushes a value back into the
    /// view model.
    /// </summary>
    public string ErrorMessage {
      get { return null;  }
      set {
        if (!string.IsNullOrEmpty(value))
        {
          MessageBox.Show(this, value, MessageBoxType.Error);
          Close(Result.Failure);
        }
      }
    }

    #endregion
  }
}
