/*
 * Abstract base for every page of the validation wizard. It holds the shared LicenseUiModel, the
 * page title and text, the button captions, and default hooks that subclasses override for
 * Next/Back handling, display, main content and help content. Email, Registration, DbContext and
 * Controller all go through UiModel, so every step of one wizard run reads and writes the same
 * registration and controller. CanGoNext and CanGoBack follow from whether the button captions are
 * non-empty. When ShowDiscoveryModeOptions is set, the help area becomes an Options link whose
 * context menu is rebuilt on each opening; its commands either push another step or set
 * UiModel.Result and close the wizard.
 */
using ValidationClient.Views;
using EtoUI.Model;
using Rhino;
using Rhino.Runtime;
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.ViewModels;
using static Rhino.Resources.Assets.Rhino.Eto;
using Rhino.Resources;
using System.Windows.Input;
using System.Collections.Generic;

#pragma warning disable 649 // field is never assigned to, and will always have its default value null

namespace ValidationClient.UI.ViewModels
{
  abstract class BaseValidationStep : ViewModel
  {
    public LicenseUiModel UiModel { get; set; }
    public bool ShowDiscoveryModeOptions { get; set; }

    public string Title { get; set; }
    public string Text { get; set; }

    private string m_next_button_text;
    public string NextButtonText
    {
      get { return m_next_button_text; }
      set
      {
        // SetProperty returns true only when the caption actually changed. CanGoNext is derived
        // from this caption, so bindings on it are notified as well. Setting the caption to null
        // or empty disables Next.
        if (SetProperty(value, ref m_next_button_text))
          RaisePropertyChanged(nameof(CanGoNext));
      }
    }

    /// <summary>
    /// Subclasses may override this to ignore the caption; HtmlViewModel, for example, always
    /// returns true.
    /// </summary>
    public virtual bool CanGoNext
    {
      get { return !string.IsNullOrEmpty(NextButtonText); }
    }

    public string BackButtonText { get; set; }
    /// <summary>
    /// BackButtonText raises no change notification, so CanGoBack is not re-announced when that
    /// caption changes later.
    /// </summary>
    public virtual bool CanGoBack
    {
      get { return !string.IsNullOrEmpty(BackButtonText); }
    }

    public Image PanelSidebarImage { get; set; }
    public string LinkText { get; set; }

    /// <summary>
    /// The single context menu behind the Options link; its items are recreated each time it opens.
    /// </summary>
    private ContextMenu Menu { get; set; } = new ContextMenu();
    private bool m_agrees_to_eula;

    protected BaseValidationStep(LicenseUiModel uiModel)
    {
      UiModel = uiModel;
    }

    public bool AgreesToEula
    {
      get { return m_agrees_to_eula; }
      set { SetProperty(value, ref m_agrees_to_eula); }
    }

    private string m_email;
    public string Email
    {
      get { return m_email; }
      set
      {
        // An unchanged value leaves Registration alone. Otherwise the address is mirrored into the
        // shared Registration, which the Enter License Key command later checks and saves.
        if (!SetProperty(value, ref m_email))
          return;

        Registration.EmailAddress = m_email;
      }
    }

    public DbContext DbContext
    {
      get { return UiModel.DbContext; }
    }

    public Registration Registration
    {
      get { return UiModel.Registration; }
    }

    /// <summary>
    /// Static fields are localized once, when the class is first initialized, so a later language
    /// change does not update these defaults.
    /// </summary>
    public static string DefaultNextButtonText = Localization.LocalizeString("Continue", 34);
    public static string DefaultBackButtonText = Localization.LocalizeString("Back", 37);

    public IValidationWizardController Controller
    {
      get { return UiModel.Controller; }
    }

    /// <summary>
    /// The default hooks accept both buttons, log the shown panel and name no next step; subclasses
    /// override them as needed.
    /// </summary>
    public virtual bool OnNextButtonClicked()
    {
      return true;
    }

    public virtual bool OnBackButtonClicked()
    {
      return true;
    }

    public virtual void OnShown()
    {
      Util.Log("Panel {0} shown", GetType().FullName);
    }

    public virtual BaseValidationStep GetNextStep()
    {
      return null;
    }

    public virtual Control GetMainContent()
    {
      // The default content is the step's Text, centred in a single-cell table.
      return new TableLayout(new TableRow(new TableCell(new Label { Text = Text, TextAlignment = TextAlignment.Center })));
    }

    public virtual Control GetHelpContent()
    {
      // There are two modes. With discovery options, an Options link pops up the menu. Otherwise a
      // plain link calls OnLinkClicked when LinkText is set. With neither, there is no help
      // content (null).
      if (ShowDiscoveryModeOptions)
      {
        LinkText = Localization.LocalizeString("Options", 15);
        // Creating the menu here because when its created in the constructor and the local has been changed the meny
        // doesnt get translated with Localize.LocalizeString
        Menu.Opening += (object sender, EventArgs args) => 
        {
          CreateContextMenu();
        };

        var label = new WrappingLinkLabel
        {
          Text = LinkText,
        };
        // The Options link is visible only once AgreesToEula is true on the label's data context,
        // which must be a BaseValidationStep for this binding.
        label.BindDataContext(c => c.Visible, (BaseValidationStep m) => m.AgreesToEula, DualBindingMode.OneWay);

        label.Click += (sender, e) =>
        {
          // The menu opens just below the label, at its location plus its height plus 4. For
          // example, a label at Y 20 that is 16 high opens the menu at Y 40.
          var pointer = label.Location;
          pointer.Y = pointer.Y + label.Height + 4;
          Menu.Show(label, pointer);
        };
        return label;
      }
      else
      {
        if (!string.IsNullOrEmpty(LinkText))
        {
          var label = new WrappingLinkLabel { Text = LinkText };
          label.Click += (sender, e) =>
          {
            OnLinkClicked();
          };
          return label;
        }
      }
      return null;
    }

    public virtual void OnLinkClicked() { }

    #region LicenseDiscoverOptions
    public ICommand MenuLogin { get; set; }
    public ICommand MenuEmail { get; set; }
    public ICommand MenuEnterLicense { get; set; }
    public ICommand MenuUseTheLanZoo { get; set; }
    public ICommand MenuRemoveLicense { get; set; }

    void Menu_Opening(object sender, EventArgs e)
    {
      CreateContextMenu();
    }

    void CreateContextMenu()
    {
      // Items are cleared first so that reopening the menu does not stack duplicate entries. The
      // commands are recreated too.
      Menu.Items.Clear();

      // Login closes the wizard with the CloudZoo result and marks the login prompt as skipped.
      MenuLogin = new RelayCommand<object>((obj) =>
      {
        UiModel.Result = LicenseUiModelResult.CloudZoo;
        UiModel.SkipLoginPrompt = true;
        Controller.Close();
      });
      MenuEmail = new RelayCommand<object>((obj) =>
      {
        Controller.Push(new BeginLicenseDiscovery(UiModel));
      });
      MenuEnterLicense = new RelayCommand<object>((obj) =>
      {
        // The confirm field is copied from the entered address before the check, so the user types
        // it only once. If the check fails, its error is shown and no step is pushed.
        Registration.ConfirmEmailAddress = Registration.EmailAddress;
        string error;
        if (!Registration.EmailAddressesMatchAndAreNotEmpty(out error))
        {
          MessageBox.Show(Application.Instance.MainForm, error, MessageBoxType.Information);
          return;
        }
        // The registered email is stored on the license and the registration is saved before
        // moving on to key entry.
        UiModel.License.Data.RegisteredEmail = UiModel.Registration.EmailAddress;
        UiModel.Registration.Save();
        Controller.Push(new DiscoveryEnterLicenseKey(UiModel));
      });
      MenuUseTheLanZoo = new RelayCommand<object>((obj) =>
      {
        Controller.Push(new SetZooServer(UiModel));
      });
      MenuRemoveLicense = new RelayCommand<object>((obj) =>
      {
        const ShowMessageOptions MessageOptions =
          ShowMessageOptions.TopMost;

        // Removal needs confirmation in a top-most modal dialog that names this device. Any answer
        // other than OK changes nothing.
        if (Rhino.UI.Dialogs.ShowMessage(
          null,
          string.Format(Localization.LocalizeString("This will logout and remove your license from '{0}'", 509), HostUtils.DeviceName),
          Localization.LocalizeString("Warning", 510),
          ShowMessageButton.OKCancel,
          ShowMessageIcon.Information,
          ShowMessageDefaultButton.Button1,
          MessageOptions,
          ShowMessageMode.Modal) != ShowMessageResult.OK)
        {
          return;
        }

        // This step only records the choice in Result and closes the wizard.
        UiModel.Result = LicenseUiModelResult.RemoveAndLogout;
        Controller.Close();
      });

      var buttons = new List<MenuItem>
      {
        //user account
        new ButtonMenuItem
        {
            Text = Localization.LocalizeString("Login", 511),
            ID = "login",
            Image = Icons.TryGet(ResourceIds.LicenseDiscovery_loginPng),
            Command = MenuLogin
        },
        new ButtonMenuItem
        {
            Text = Localization.LocalizeString("Enter Email", 512),
            Image = Icons.TryGet(ResourceIds.LicenseDiscovery_emailPng),
            ID = "enteremail",
            Command = MenuEmail
        },
        new ButtonMenuItem
        {
            Text = Localization.LocalizeString("Enter License Key", 513),
            Image = Icons.TryGet(ResourceIds.LicenseDiscovery_enterLicenseKeyPng),
            ID = "enterkey",
            Command = MenuEnterLicense
        }
      };
      Menu.Items.AddRange(buttons);

      // The LAN Zoo entry is added only when not running on a server. Login, Enter Email, Enter
      // License Key and Remove License are always present.
      if (!HostUtils.RunningOnServer)
      {
        var useTheLanZoo = new ButtonMenuItem
        {
          Text = Localization.LocalizeString("Use the LAN Zoo", 514),
          ID = "usezoo",
          Image = Icons.TryGet(ResourceIds.LicenseDiscovery_zooPng),
          Command = MenuUseTheLanZoo
        };

        Menu.Items.Add(useTheLanZoo);
      }

      var removeLicense = new ButtonMenuItem
      {
        Text = Localization.LocalizeString("Remove License", 515),
        ID = "remove",
        Image = Icons.TryGet(ResourceIds.LicenseDiscovery_removeLicenseKeyPng),
        Command = MenuRemoveLicense
      };

      Menu.Items.Add(removeLicense);


    }
    #endregion
  }
}
