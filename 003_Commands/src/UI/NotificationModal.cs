/*
 * A modal dialog that shows a Notification: an icon chosen by severity, the message, and up to
 * three buttons. _refreshView copies the notification's titles and text into the controls and runs
 * again on every PropertyChanged. The confirm and alternate buttons report through the
 * notification's ButtonClicked callback without closing the dialog. Closing the dialog by any
 * route reports Closed, unless SilentClose suppressed that report. The constructor creates every
 * control before the first _refreshView, which reads all of them.
 */
using System;
using System.Reflection;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Runtime;
using Rhino.Runtime.Notifications;

namespace Commands.UI
{
  class NotificationModal : AutoSizingDialogCommands<bool>
  {
    Button _cancelButton;
    Button _confirmButton;
    Button _alternateButton;
    ImageView _imageView;
    Label _messageLabel;
    /// <summary>
    /// SilentClose sets this flag, and the Closing handler reads it and resets it to false.
    /// </summary>
    bool _silentClose;

    void _refreshView()
    {
      // Only a null title falls back to the localized "Cancel"; an empty title stays empty.
      _cancelButton.Text = Notification.CancelButtonTitle ?? Rhino.UI.Localization.LocalizeString("Cancel", 1296);

      // Confirm is hidden when it has no title or there is no callback to report to. DefaultButton
      // is cleared so no hidden button stays the default.
      if (string.IsNullOrEmpty(Notification.ConfirmButtonTitle) || Notification.ButtonClicked == null)
      {
        _confirmButton.Visible = false;
        DefaultButton = null;
      }
      else
      {
        _confirmButton.Visible = true;
        DefaultButton = _confirmButton;
        _confirmButton.Text = Notification.ConfirmButtonTitle;
      }

      if (string.IsNullOrEmpty(Notification.AlternateButtonTitle) || Notification.ButtonClicked == null)
      {
        _alternateButton.Visible = false;
      }
      else
      {
        _alternateButton.Visible = true;
        _alternateButton.Text = Notification.AlternateButtonTitle;
      }

      Title = Notification.Title;
      _messageLabel.Text = Notification.Message;
      string severity;
      // The severity selects the resource name; for example, Warning loads
      // "Commands.Resources.warning128_128.png". Unknown values use the info icon.
      switch (Notification.SeverityLevel)
      {
        case Notification.Severity.Debug:
          severity = "debug";
          break;
        case Notification.Severity.Info:
          severity = "info";
          break;
        case Notification.Severity.Warning:
          severity = "warning";
          break;
        case Notification.Severity.Serious:
          severity = "serious";
          break;
        case Notification.Severity.Critical:
          severity = "critical";
          break;
        default:
          severity = "info";
          break;
      }
      _imageView.Image = Icon.FromResource($"Commands.Resources.{severity}128_128.png", GetType().Assembly);
    }

    public Notification Notification
    {
      get;
      private set;
    }

    public NotificationModal(Notification notification, bool centerOnScreen = true)
    {
      if (centerOnScreen)
      {
        var rect = Screen.Bounds;
        // Centers the dialog on the screen: for a screen middle of (960,540) and a 400 by 200
        // client, the location is (760,440).
        Location = new Point((int)rect.MiddleX - ClientSize.Width / 2, (int)rect.MiddleY - ClientSize.Height / 2);
      }
      Notification = notification;

      Closing += (modal, eventArgs) =>
      {
        // Every close raises Closing, including one from the cancel button, Escape or the window
        // frame, so Closed is reported once per close unless silenced.
        if(!_silentClose)
          Notification.ButtonClicked?.Invoke(ButtonType.Closed);
        _silentClose = false;
      };
      if (HostUtils.RunningOnWindows)
      {
        Closed += (sender, args) =>
        {
          // On Windows only, the command window caret is reactivated after the dialog has closed.
          UnsafeNativeMethods.CRhinoApp_ActivateCommandWindowCaret();
        };
      }

      _cancelButton = new Button();
      // Cancel reports nothing itself; its Close triggers the Closing handler, which reports
      // Closed.
      _cancelButton.Click += (sender, e) => Close();
      // AbortButton links the cancel button to the dialog's abort key.
      AbortButton = _cancelButton;

      _confirmButton = new Button();
      _confirmButton.Click += (sender, e) => Notification.ButtonClicked?.Invoke(ButtonType.Confirm);

      _alternateButton = new Button();
      _alternateButton.Click += (sender, e) => Notification.ButtonClicked?.Invoke(ButtonType.Alternate);

      _messageLabel = new Label();
      _imageView = new ImageView {Height = 64, Width = 64};

      // The first refresh fills the controls; the PropertyChanged subscription keeps them in step
      // with later changes to the notification.
      _refreshView();
      notification.PropertyChanged += (sender, e) => _refreshView();

      Button a, b;
      // Button order follows the platform: cancel then confirm on Mac, confirm then cancel
      // elsewhere. The alternate button stays first in both cases.
      if (Eto.Forms.Application.Instance.Platform.IsMac)
      {
        a = _cancelButton;
        b = _confirmButton;
      }
      else
      {
        a = _confirmButton;
        b = _cancelButton;
      }

      Content = new StackLayout
      {
        Orientation = Orientation.Vertical,
        Padding = 10,
        Spacing = 10,
        HorizontalContentAlignment = HorizontalAlignment.Stretch,
        Items =
        {
          new StackLayout
          {
            Orientation = Orientation.Horizontal,
            Spacing = 10,
            Items =
            {
              new StackLayoutItem(_imageView, VerticalAlignment.Center),
              new StackLayout
              {
                Orientation = Orientation.Vertical,
                Padding = 10,
                Spacing = 10,
                ClientSize = new Size(360, -1),
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Items = {_messageLabel}

              }
            }
          },
          new StackLayout
          {
            Orientation = Orientation.Horizontal,
            Spacing = 10,
            Items =
            {
              _alternateButton,
              null,
              a,
              b
            }
          }
        }
      };
    }

    public void SilentClose()
    {
      // The flag makes the Closing handler skip the Closed report. An InvalidOperationException
      // from Close is swallowed so repeated calls are tolerated.
      _silentClose = true;
      try
      {
        Close();
      }
      catch (InvalidOperationException)
      {
        // Ignore if already closed.
      }
    }
  }
}
