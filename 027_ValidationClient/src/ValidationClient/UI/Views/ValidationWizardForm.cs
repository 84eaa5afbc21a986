/*
 * Hosts the licensing wizard, a dialog that shows one validation step at a time and serves as the
 * steps' controller. The current step is the form's DataContext, and bindings read its title,
 * button texts, visibility flags, help content and main content from it, so changing DataContext
 * is what switches screens. Push records the current step on a history stack before showing a new
 * one, and Pop restores the last recorded step for Back. The constructor registers the form as
 * UiModel.Controller before pushing the initial step, and closing is intercepted while the license
 * still lacks a validation code.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using TelteRa.RhinoAccounts;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;
using ValidationClient.ViewModels;

namespace ValidationClient.UI.Views
{
  // This window is not generic and only works for the Licensing wizard.
  internal class ValidationWizardForm : Dialog, IValidationWizardController
  {
    /// <summary>
    /// Holds earlier steps for Back; the step on screen is not on this stack but in DataContext.
    /// </summary>
    private readonly Stack<BaseValidationStep> m_steps = new Stack<BaseValidationStep>();
    private readonly Label m_title_label;

    public ValidationWizardForm(LicenseUiModel uiModel)
    {
      UiModel = uiModel;
      ClientSize = new Size(380, 450);
      Title = "Licensing";
      // The plain title is set first, so if localization or the version lookup throws, the empty
      // catch still leaves a usable title.
      try
      {
        Title = Localization.LocalizeString("Licensing", 429) + " " + GetRhinoVersion();
      }
      catch
      {
      }

      Icon = Icon.FromResource("ValidationClient.wizard.ico");

      MinimumSize = ClientSize;
      Resizable = true;
      Minimizable = false;
      Maximizable = false;
      Topmost = true;

      Menu = new MenuBar();
      var helpPanel = new Panel();
      helpPanel.BindDataContext(
        new DelegateBinding<Panel, Control>(null, (c, val) => c.Content = val),
        new DelegateBinding<BaseValidationStep, Control>(step => step.GetHelpContent()));

      // Captured by the binding below so the main content is rebuilt, and OnShown called, only
      // when a different step arrives. Rebinding the same step keeps the existing controls and
      // their state.
      BaseValidationStep lastStep = null;
      var contentPanel = new Panel();
      contentPanel.BindDataContext(
        new DelegateBinding<Panel, BaseValidationStep>(null, (c, step) =>
        {
          if (step != null && step != lastStep)
          {
            c.Content = MainContent = step.GetMainContent();
            step.OnShown();
          }
          lastStep = step;
        }),
        new DelegateBinding<BaseValidationStep, BaseValidationStep>(step => step));
      m_title_label = new Label { Font = SystemFonts.Bold(18), TextAlignment = TextAlignment.Center };
      m_title_label.BindDataContext(l => l.Text, (BaseValidationStep step) => step.Title);

      var backButton = new Button();
      backButton.BindDataContext(b => b.Text, (BaseValidationStep step) => step.BackButtonText);
      // Back is shown only when the step allows it and there is history to return to. Pop needs a
      // non-empty stack because Peek throws on an empty one.
      backButton.BindDataContext(
        new DelegateBinding<Button, bool>(null, (c, val) => c.Visible = val),
        new DelegateBinding<BaseValidationStep, bool>(step => step.CanGoBack && m_steps.Count > 0));
      backButton.Click += BackClicked;

      var nextButton = NextButton = new Button();
      nextButton.BindDataContext(b => b.Visible, (BaseValidationStep step) => step.CanGoNext);
      nextButton.BindDataContext(b => b.Text, (BaseValidationStep step) => step.NextButtonText);
      nextButton.Click += NextClicked;

      var contentVisiblePanel = new Panel { MinimumSize = new Size(100, 0) };
      contentVisiblePanel.BindDataContext(
        new DelegateBinding<Panel, bool>(null, (c, val) => c.Visible = val),
        new DelegateBinding<BaseValidationStep, bool>(step => !step.CanGoNext));

      // Layout stuffs.
      var contentLayout = new TableLayout(new TableRow(m_title_label), new TableRow(contentPanel))
      { Padding = new Padding(20, 10, 20, 0), Spacing = new Size(0, 5) };

      var buttonLayout = new TableLayout
      {
        Rows = { new TableRow(new TableCell(helpPanel), new TableCell(null, true), new TableCell(backButton), new TableCell(nextButton)) },
        Spacing = new Size(5, 0), Padding = 10
      };

      // Create the dialog content
      Content = new TableLayout(
        new TableRow(contentLayout) { ScaleHeight = true },
        buttonLayout);

      DefaultButton = nextButton;

      // Set before the first Push so that the initial step can already reach this form through the
      // model.
      uiModel.Controller = this;
      Push(uiModel.GetInitialStep());
    }

    public Button NextButton { get; private set; }
    public LicenseUiModel UiModel { get; private set; }

    public Control MainContent { get; private set; }

    private void BackClicked(object sender, EventArgs e)
    {
      var dialog = DataContext as BaseValidationStep;
      // The step's handler returns false to keep the wizard on the current screen.
      if (dialog == null || !dialog.OnBackButtonClicked())
      {
        return;
      }

      Pop();
    }

    private void NextClicked(object sender, EventArgs e)
    {
      var dialog = DataContext as BaseValidationStep;
      if (dialog == null || !dialog.OnNextButtonClicked())
      {
        return;
      }
      var step = dialog.GetNextStep();
      // A null next step leaves the current step on screen, so a step can handle Next itself and
      // stay put.
      if (step != null)
      {
        Push(step);
      }
    }

    public void Pop()
    {
      var _ = m_steps.Peek();
      // Replacing DataContext fires every binding, so the title, buttons and content all switch to
      // the restored step.
      DataContext = m_steps.Pop();
      var step = (BaseValidationStep)DataContext;
      m_title_label.Visible = !string.IsNullOrWhiteSpace(step.Title);
    }

    public void Hide()
    {
      Visible = false;
    }

    public async Task<Uri> LoginAndRunRedirectUriActionAsync(Func<Uri, Tuple<OpenIDConnectToken, OAuth2Token>, CancellationToken, Task<Uri>> redirectUriFn, CancellationToken cancelToken)
    {
      if (UiModel.CloudZooLoginAsyncWithRedirect == null)
        return null;
      Uri uri = null;
      // The callback stores whatever redirectUriFn returns; uri stays null if the login never
      // invokes it. Progress reports go to a fresh Progress instance with no handler and are
      // dropped.
      await UiModel.CloudZooLoginAsyncWithRedirect(cancelToken, new Progress<Tuple<string, string>>(), async (redirectUri, tokens, token) => uri = await redirectUriFn(redirectUri, tokens, token), true);
      return uri;
    }

    public async Task<Uri> LoginAndOpenWebUriAsync(Uri uri, CancellationToken cancelToken, Action<Tuple<string, string>> progress)
    {
      if (uri == null || UiModel.CloudZooLoginAsyncWithRedirect == null)
        return null;
      // The callback always hands back the given uri as the redirect target, and the method
      // returns that same uri once the login task completes. Progress reports reach the caller's
      // action.
      await UiModel.CloudZooLoginAsyncWithRedirect(cancelToken, new Progress<Tuple<string, string>>(progress), (redirectUri, tokens, token) => Task.FromResult(uri), false);
      return uri;
    }

    public void Push(BaseValidationStep step)
    {
      if (step == null)
      {
        throw new ArgumentNullException(nameof(step));
      }

      // Invoke runs the switch on the UI thread, so Push can be called from background tasks such
      // as login callbacks.
      Application.Instance.Invoke(
        () =>
        {
          // A DiscoveryValidateLicense step is never recorded, so Back from the following step
          // skips over it.
          if (DataContext is BaseValidationStep top && !(DataContext is DiscoveryValidateLicense))
          {
            m_steps.Push(top);
          }

          DataContext = step;
          m_title_label.Visible = !string.IsNullOrWhiteSpace(step.Title);
        });
    }

    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
      Focus();
    }

    protected override void OnClosing(CancelEventArgs e)
    {
      // Applies only when online validation is required and no validation code is stored yet;
      // otherwise closing goes ahead.
      if (UiModel.License.Data.RequiresOnlineValidation && string.IsNullOrEmpty(UiModel.License.Data.ValidationCode))
      {
        // If no outcome has been chosen, closing counts as skipping registration and running
        // standalone.
        if (UiModel.Result == LicenseUiModelResult.None)
        {
          UiModel.SkipRegistration = true;
          UiModel.Result = LicenseUiModelResult.Standalone;
        }

        var wizardStateCompleted = new List<Type>();
        wizardStateCompleted.Add(typeof(Registration1));
        wizardStateCompleted.Add(typeof(Registration2));
        wizardStateCompleted.Add(typeof(Registration3));
        wizardStateCompleted.Add(typeof(EnterValidationCode));
        wizardStateCompleted.Add(typeof(ValidateManually));
        wizardStateCompleted.Add(typeof(ServerNotFoundStep));
        wizardStateCompleted.Add(typeof(ReadyToValidate));
        wizardStateCompleted.Add(typeof(EnterEmail));
        wizardStateCompleted.Add(typeof(EnterUpgradeKey));

        var wizardStateValidating = new List<Type> { typeof(ConnectToServer), typeof(ValidateWithServer) };
        var cancelScreen = false;
        foreach (var t in wizardStateCompleted)
        {
          if (DataContext.GetType() == t)
          {
            cancelScreen = true;
          }
        }

        // Closing is cancelled outright while the current step is ConnectToServer, and no warning
        // is shown.
        if (DataContext.GetType() == typeof(ConnectToServer))
        {
          foreach (var t in wizardStateValidating)
          {
            if (DataContext.GetType() == t)
            {
              e.Cancel = true;
            }
          }
        }

        // For the listed steps the user is warned. Validate Now cancels the close so the wizard
        // stays open, and so does dismissing the warning, since its Result starts as Ok. Ask me
        // later lets the close go ahead.
        if (cancelScreen)
        {
          var messageBox = new ValidationIncompleteWarning(UiModel);
          messageBox.ShowModal(this);
          if (messageBox.Result == DialogResult.Ok)
          {
            e.Cancel = true;
          }
        }
      }

      base.OnClosing(e);
    }

    private string GetRhinoVersion()
    {
      var sb = new System.Text.StringBuilder();
      var version = Rhino.RhinoApp.Version;
      sb.Append(" (");
      // A MinValue build date is treated as a developer build. The builder is restarted to drop
      // the leading " (", giving "<major> SR<n> (Developer Build)", with the SR part added only
      // when the service release is above zero.
      if (Rhino.RhinoApp.BuildDate == DateTime.MinValue)
      {
        sb = new System.Text.StringBuilder();
        sb.Append(version.Major);
        if (Rhino.RhinoApp.ExeServiceRelease > 0)
        {
          sb.Append(" SR");
          sb.Append(Rhino.RhinoApp.ExeServiceRelease.ToString());
        }

        sb.Append(" (Developer Build");
      }
      else
      {
        // Release builds produce " (<major>.<minor>.<build>.<revision>, <yyyy-MM-dd>)" once the
        // closing parenthesis is appended below.
        sb.Append($"{version.Major}.{version.Minor}.{version.Build}.{version.Revision}").Append(", ");
        sb.Append(Rhino.RhinoApp.BuildDate.ToString("yyyy-MM-dd"));
      }

      sb.Append(")");
      return sb.ToString();
    }
  }
}
