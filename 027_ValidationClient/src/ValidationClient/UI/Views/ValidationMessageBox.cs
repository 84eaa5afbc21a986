/*
 * Provides a modal dialog shell with a padded body area above a horizontal row of buttons, and a
 * license-validation warning built on it. The shell's Content property redirects to the body
 * panel, so subclasses set their message there while the button row stays in place. SetButtons
 * replaces that row and picks the default button. The warning computes how many days remain before
 * online validation is due and records in Result which choice closed it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Eto.Forms;
using Eto.Drawing;
using Rhino.UI;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;
using ValidationClient.Views;
using Panel = Eto.Forms.Panel;

namespace ValidationClient.UI.Views
{
  internal class CustomMessageBox : Dialog
  {
    #region Fields

    private Panel m_body;
    private StackLayout m_button_layout;

    #endregion Fields

    #region Methods

    /// <summary>
    /// Hides the dialog's own Content. The real window content is the outer stack set through
    /// base.Content in the constructor, and this property only swaps what sits inside the body
    /// panel.
    /// </summary>
    public Control Content
    {
      get { return m_body.Content; }
      set { m_body.Content = value; }
    }

    public List<TextControl> buttons { get; set; }

    protected void SetButtons(List<TextControl> buttons, Button defaultButton)
    {
      // Clearing first means a second SetButtons call replaces the row instead of appending to it;
      // buttons appear left to right in list order.
      m_button_layout.Items.Clear();
      foreach (var button in buttons)
      {
        m_button_layout.Items.Add(button);
      }

      if (defaultButton != null)
      {
        DefaultButton = defaultButton;
        defaultButton.Focus();
      }
    }

    #endregion Methods

    public CustomMessageBox()
    {
      var layout = new StackLayout
      {
        Orientation = Orientation.Vertical,
        HorizontalContentAlignment = HorizontalAlignment.Left
      };

      m_body = new Panel { Padding = 40 };
      layout.Items.Add(m_body);

      m_button_layout = new StackLayout
      {
        Orientation = Orientation.Horizontal,
        VerticalContentAlignment = VerticalAlignment.Top,
        Padding = 10,
        Spacing = 10
      };

      layout.Items.Add(m_button_layout);
      base.Content = layout;
    }
  }

  internal class ValidationIncompleteWarning : CustomMessageBox
  {
    #region Fields

    /// <summary>
    /// Starts as Ok, so closing the warning without clicking either option is reported the same as
    /// Validate Now.
    /// </summary>
    public DialogResult Result = DialogResult.Ok;

    #endregion Fields

    #region Constructors

    public ValidationIncompleteWarning(LicenseUiModel uiModel)
    {
      Topmost = true;

      Title = Localization.LocalizeString("Validation Required", 473);

      var buttons = new List<TextControl>();

      var laterLink = new WrappingLinkLabel { Text = Localization.LocalizeString("Ask me later", 474) };

      laterLink.Click += QuitButton_Click;
      buttons.Add(laterLink);

      var validateButton = new Button { Text = Localization.LocalizeString("Validate Now", 475) };

      validateButton.Click += ContinueButton_Click;
      buttons.Add(validateButton);

      // Validate Now becomes the default button and takes focus, so pressing Enter chooses it.
      SetButtons(buttons, validateButton);

      // The subtraction gives a TimeSpan. The int cast truncates toward zero and Math.Max clamps
      // negatives: 2.9 days shows 2, while 0.7 days and -3 days both give 0, which keeps the
      // "validate now" text.
      var daysRemaining = uiModel.License.Data.OnlineValidationRequiredBefore - ZooCommon.Time.NtpDateTimeNow();
      var daysMessage = Math.Max(0, (int)daysRemaining.TotalDays);
      var message =
              string.Format(Localization.LocalizeString("You must validate your {0} license now.", 476), uiModel.License.Header.ProductTitle);

      if (daysMessage > 0)
      {
        message =
            string.Format(Localization.LocalizeString("You must validate your {0} license in the next {1} days.", 477), uiModel.License.Header.ProductTitle, daysMessage);
      }

      var labelContent = new Label { Text = message };
      Content = labelContent;
    }

    private void QuitButton_Click(object sender, EventArgs e)
    {
      Result = DialogResult.Cancel;
      Close();
    }

    private void ContinueButton_Click(object sender, EventArgs e)
    {
      Result = DialogResult.Ok;
      Close();
    }
    #endregion Constructors

  }
}
