/*
 * Builds a modal notice for an expired Rhino license or an expired WIP build. The constructor's
 * Mode argument chooses the title, message and buttons. Each button or link handler sets Result
 * and then closes the box, so Result holds the user's choice afterwards. Only the quit link
 * produces Abort. Every other path, including the license-key link and the download button, leaves
 * Ok.
 */
using System;
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Runtime;
using Rhino.UI;
using ValidationClient.Views;

namespace ValidationClient.UI.Views
{
  class RhinoExpiredMessage : CustomMessageBox
  {
    /// <summary>
    /// Starts as Ok, so closing the box without any handler running also leaves Ok.
    /// </summary>
    public DialogResult Result = DialogResult.Ok;
    public RhinoExpiredMessage(Mode mode)
    {
      Topmost = true;
      // Collects the controls handed to SetButtons, in the order each mode adds them.
      var buttons = new List<TextControl> { };
      switch (mode)
      {
        case Mode.Commercial:
          Title = Localization.LocalizeString("License Expired", 433);

          Content = new StackLayout
          {
            Items =
            {
              new Label { Text = Localization.LocalizeString("Your Rhino license has expired.\r\n\r\nRhino will no longer save or load third-party plug-ins.", 434) },
              new WrappingLinkLabel
              {
                Text = Localization.LocalizeString("Change your license key", 435),
                Click = EnterLicenseButton_Click
              }
            }
          };

          // This is the only button in commercial mode and is also SetButtons' second argument. It
          // closes with Ok.
          var okButton = new Button { Text = Localization.LocalizeString("Run Without Saving", 450) };
          okButton.Click += ContinueButton_Click;
          buttons.Add(okButton);
          SetButtons(buttons, okButton);

          break;

        case Mode.WIP:
        {
          Title = Localization.LocalizeString("WIP Expired", 451);
          Content = new Label {Text = Localization.LocalizeString("This build of Rhino WIP is expired.\r\n\r\nPlease download and install the latest build.", 452)};
          var quitLink = new WrappingLinkLabel
          {
            Text = Localization.LocalizeString("Close Rhino", 453),
            Click = QuitButton_Click
          };
          // The quit link is added before the Download button, and the Download button is the one
          // passed as SetButtons' second argument.
          buttons.Add(quitLink);

          var downloadButton = new Button {Text = Localization.LocalizeString("Download", 454)};
          downloadButton.Click += DownloadButton_Click;
          buttons.Add(downloadButton);
          SetButtons(buttons, downloadButton);
          break;
        }

        // Any Mode other than Commercial or WIP throws here, before a title or content is set.
        default:
          throw new NotImplementedException();
      }
    }

    void EnterLicenseButton_Click(object sender, EventArgs e)
    {
      // The license prompt gets this box as its parent. Its return value is ignored: Result is set
      // to Ok and the box closes once the call returns.
      RhinoApp.AskUserForRhinoLicense(true, this);
      Result = DialogResult.Ok;
      Close();
    }

    void QuitButton_Click(object sender, EventArgs e)
    {
      // This is the only path that sets Abort.
      Result = DialogResult.Abort;
      Close();
    }

    void ContinueButton_Click(object sender, EventArgs e)
    {
      Result = DialogResult.Ok;
      Close();
    }

    void DownloadButton_Click(object sender, EventArgs e)
    {
      // Opens one of two download pages, depending on whether the host runs Windows, and then
      // closes with Ok like the other non-quit paths.
      if (HostUtils.RunningOnWindows)
        System.Diagnostics.Process.Start("https://www.vendor.example/download/rhino-for-windows/wip");
      else
        System.Diagnostics.Process.Start("https://www.vendor.example/go/download/rhino-for-mac/wip/latest");
      Result = DialogResult.Ok;
      Close();
    }
  }
}
