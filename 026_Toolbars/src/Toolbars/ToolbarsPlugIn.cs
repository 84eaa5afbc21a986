using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.PlugIns;
using Rhino.Runtime.Notifications;
using Rhino.UI;
using Rhino.UI.Controls;
using Toolbars.Commands;
using Toolbars.Updates;

namespace Toolbars
{
  public class ToolbarsPlugIn : PlugIn
  {
    public ToolbarsPlugIn()
    {
      // ThePlugIn stays null until Rhino constructs the plug-in.
      ThePlugIn = this;
    }

    /// <summary>Gets the only instance of the Toolbars.ToolbarsPlugIn plug-in.</summary>
    public static ToolbarsPlugIn ThePlugIn
    {
      get;
      private set;
    }

    /// <summary>
    /// OnLoad loads the instance of the Toolbars plug-in.
    /// </summary>
    /// <param name="errorMessage">OnLoad can return a string that describes why the plug-in failed to initialize.</param>
    /// <returns>The return code indicates if OnLoad was successful or not.</returns>
    protected override LoadReturnCode OnLoad(ref string errorMessage)
    {
      ToolBarHooks.SetHooks();
      SettingsSaved += RuiSettings.OnPlugInSettingsSaved;

      return LoadReturnCode.Success;
    }

    protected override void OnShutdown()
    {
      // Settings and toolbar files are saved and the shared UI resources disposed before the
      // update prompt, so all of that finishes before any install starts.
      RuiSettings.SaveSettings();
      RhinoXmlUiRuiManager.SaveToolBarFiles();
      RhUiBitmaps.Dispose();
      RhUiCursors.Dispose();
      RhUiBrushes.Dispose();
      RhUiPens.Dispose();

      AskAndInstallUpdates();
    }

    /// <summary>
    ///  Check for and ask user if it is OK to install updates.
    /// </summary>
    private void AskAndInstallUpdates()
    {
      // Automated runs get no prompt, since a modal dialog would wait for input.
      if (RhinoApp.IsRunningAutomated)
        return;
      if (!CheckForUpdates.IsUpdateAvailable)
        return;
      if (CheckForUpdates.CountRunningRhinoProcesses() > 1)
        return; // Don't ask during shutdown if multiple instances of Rhino are running

      var notification = new Notification
      {
        Message = Rhino.UI.Localization.LocalizeString("An update is ready to be installed. Do you want to install it now?", 179), 
        Title = Rhino.UI.Localization.LocalizeString("Update Available", 195),
        ConfirmButtonTitle = Rhino.UI.Localization.LocalizeString("Yes", 226),
        CancelButtonTitle = Rhino.UI.Localization.LocalizeString("No", 227),
      };

      // Only Confirm does anything. The modal is hidden before the install begins. No simply
      // closes the notification.
      notification.ButtonClicked = (btnType) =>
      {
        if (btnType == ButtonType.Confirm)
        {
          notification.HideModal();
          CheckForUpdates.InstallUpdates();
        }
      };
      // Adds the notification to the notification center, then shows it modally.
      NotificationCenter.Notifications.Add(notification);
      notification.ShowModal();
    }

    /// <summary>
    /// Load the plug-in when Rhino starts.
    /// </summary>
    public override PlugInLoadTime LoadTime
    {
      // Loading at startup makes the toolbar hooks active from the start.
      get { return PlugInLoadTime.AtStartup; }
    }

    /// <summary>
    /// Provides a Rhino developer with a way to emit additional options into
    /// Rhino's Option dialog.
    /// </summary>
    protected override void OptionsDialogPages(List<OptionsDialogPage> pages)
    {
      pages.Add(new ToolbarsOptionsPage());
      pages.Add(new UpdatesAndStatisticsOptions());
    }

    /// <summary>
    /// Shown as a child page of the Toolbars page.
    /// </summary>
    private class ToolbarsOptionsPageA : OptionsDialogPage
    {
      private readonly ToolbarOptionsUserControl m_user_control = new ToolbarOptionsUserControl();

      public ToolbarsOptionsPageA()
       : base("Size and Styles")
      {
      }

      public override string LocalPageTitle
      {
        get { return Rhino.UI.Localization.LocalizeString("Size and Styles", this, 464); }
      }

      public override object PageControl
      {
        get { return m_user_control; }
      }

      public override void OnHelp()
      {
        RhinoHelp.Show(@"Options/Toolbars_Sizes_and_Styles.htm");
      }

      public override bool ShowDefaultsButton
      {
        get { return true; }
      }

      /// <summary>
      /// The page applies when the user control returns nonzero.
      /// </summary>
      public override bool OnApply()
      {
        // Returning false will cancel applying settings from another page
        return (m_user_control.OnApply() != 0);
      }

      public override void OnCancel()
      {
        m_user_control.OnCancel();
      }

      public override void OnDefaults()
      {
        m_user_control.OnDefaults();
      }
    }

    private class ToolbarsOptionsPage : OptionsDialogPage
    {
      private readonly ToolBarsUserControl m_user_control = new ToolBarsUserControl();

      public ToolbarsOptionsPage()
       : base("Toolbars")
      {
        // Adds the Size and Styles page beneath this one.
        Children.Add(new ToolbarsOptionsPageA());
      }

      public override string LocalPageTitle
      {
        get
        {
          return Rhino.UI.Localization.LocalizeString("Toolbars", this, 413); 
        }
      }

      public override object PageControl
      {
        get { return m_user_control; }
      }
      public override bool ShowDefaultsButton
      {
        get
        {
          // The Defaults button is hidden while a toolbar reset is pending.
          return (!RhinoXmlUiRuiManager.ToolbarResetPending);
        }
      }

      public override bool OnApply()
      {
        // Returning false will cancel applying settings from another page
        return (m_user_control.OnApply() != 0);
      }

      public override void OnDefaults()
      {
        m_user_control.OnDefaults();
      }

      public override Result RunScript(RhinoDoc doc, RunMode mode)
      {
        // Scripted use of this page runs the toolbar command.
        return CommandToolbar.RunScript();
      }

      public override void OnHelp()
      {
        RhinoHelp.Show(@"Options/Toolbars.htm");
      }
    }
  }
}
