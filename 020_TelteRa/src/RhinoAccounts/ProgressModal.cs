/*
 * Builds a modal dialog that swaps one window between two prebuilt layouts. One is a progress view
 * with an animated bar, a message, a hidden read-only URL box and Copy, Browser and Cancel
 * buttons. The other is a not-logged-in question with Yes and No buttons. The constructor creates
 * both layouts and exposes their controls as public properties, so callers can attach handlers,
 * change text and toggle visibility. The two Switch methods replace the content, reassign which
 * buttons answer Escape and Enter, and set whether the window stays on top.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Rhino.Resources;
using System;
using static Rhino.Resources.Assets;

namespace TelteRa.RhinoAccounts
{
  /// <summary>
  /// The dialog's result type is bool, but no member here closes the dialog or sets a result.
  /// </summary>
  public class ProgressModal : AutoSizingDialog<bool>
  {
    public Label MessageLabel { get; set; }
    public TextArea URLLabel { get; set; }
    public Button BrowserDidntOpenButton { get; set; }
    public Button CancelButton { get; set; }
    public Button CopyButton { get; set; }
    public Button NoButton { get; set; }
    public Button YesButton { get; set; }
    public StackLayout NotLoggedInLayout { get; set; }
    public StackLayout ProgressBarLayout { get; set; }

    public ProgressModal(string message, bool centerOnScreen = true)
    {
      // Width is fixed at 520, and the height of -1 leaves the vertical size to the layout.
      ClientSize = new Size(520, -1);

      if (centerOnScreen)
      {
        var screenBounds = Screen.Bounds;
        // Centers the dialog by subtracting half the client size from the screen midpoint, so the
        // 520 width shifts the left edge 260 pixels left of center.
        Location = new Point(
          (int)screenBounds.MiddleX - (ClientSize.Width / 2),
          (int)screenBounds.MiddleY - (ClientSize.Height / 2));
      }

      CancelButton = new Button()
      {
        Text = Localization.LocalizeString("Cancel", 11),
      };
      CopyButton = new Button()
      {
        Visible = false,
        Text = Localization.LocalizeString("Copy URL", 12),
      };
      // Reads URLLabel when the button is clicked, so it copies whatever text the box holds at
      // that moment.
      CopyButton.Click += (sender, e) => new Clipboard() { Text = URLLabel.Text };
      BrowserDidntOpenButton = new Button()
      {
        Text = Localization.LocalizeString("My Browser Didn't Open...", 13),
        Visible = false
      };
      MessageLabel = new Label()
      {
        Text = message
      };

      // A read-only TextArea with a transparent background shows the URL as selectable text rather
      // than as an editable field.
      URLLabel = new TextArea()
      {
        BackgroundColor = new Color(0, 0, 0, 0),
        Visible = false,
        ReadOnly = true
      };

      // Places Cancel at the far left on Mac and at the far right elsewhere, with the browser
      // button always in the middle.
      Button leftButton, middleButton, rightButton;
      if (Platform.IsMac)
      {
        leftButton = CancelButton;
        middleButton = BrowserDidntOpenButton;
        rightButton = CopyButton;
      }
      else
      {
        leftButton = CopyButton;
        middleButton = BrowserDidntOpenButton;
        rightButton = CancelButton;
      }

      // The leading null item in the button row acts as a spacer that pushes the buttons to the
      // right edge.
      ProgressBarLayout = new StackLayout()
      {
        ClientSize = new Size(-1, -1),
        Orientation = Orientation.Vertical,
        Padding = 10,
        Spacing = 10,
        HorizontalContentAlignment = HorizontalAlignment.Stretch,
        Items =
        {
          new Eto.Forms.ProgressBar()
          {
            // No progress value is ever set, so the bar only animates.
            Indeterminate = true
          },
          new StackLayoutItem(MessageLabel, false),
          new StackLayoutItem(URLLabel, true),
          new StackLayout()
          {
            Padding = 0,
            Spacing = 10,
            Orientation = Orientation.Horizontal,
            Items =
            {
              null,
              leftButton,
              middleButton,
              rightButton
            }
          }
        }
      };
      YesButton = new Button()
      {
        Text = Localization.LocalizeString("Yes", 14)
      };

      NoButton = new Button()
      {
        Text = Localization.LocalizeString("No", 15)
      };
      // On Mac, No sits left of Yes, and on other platforms Yes comes first.
      Button left, right;
      if (Platform.IsMac)
      {
        left = NoButton;
        right = YesButton;
      }
      else
      {
        left = YesButton;
        right = NoButton;
      }
      Icon i = Assets.Rhino.Eto.Icons.TryGet(ResourceIds.QuestionPng);
      NotLoggedInLayout = new StackLayout()
      {
        ClientSize = new Size(-1, -1),
        Orientation = Orientation.Vertical,
        Padding = 10,
        Spacing = 10,
        HorizontalContentAlignment = HorizontalAlignment.Stretch,
        Items =
        {
          // Keep in a StackLayout to add Padding at top
          new StackLayout()
          {
            Orientation = Orientation.Horizontal,
            Padding = 20,
            Spacing = 20,
            VerticalContentAlignment = VerticalAlignment.Stretch,
            Items =
            {
              i,
              new Label()
              {
                Text = Localization.LocalizeString("You are not currently logged in to your Rhino Account. Would you like to log in now?", 16),
                Wrap = WrapMode.Word,
                Size = new Size(400, -1)
              }
            }
          },
          new StackLayout()
          {
            Padding = 0,
            Spacing = 10,
            Orientation = Orientation.Horizontal,
            Items =
            {
              null,
              left,
              right
            }
          }
        }
      };

      // Every new dialog starts in the progress view.
      SwitchToProgressLayout();
    }

    public void SwitchToNotLoggedInLayout()
    {
      // While asking, Escape maps to No and Enter to Yes, and the window stays above others.
      Content = NotLoggedInLayout;
      AbortButton = NoButton;
      DefaultButton = YesButton;
      Topmost = true;
    }

    public void SwitchToProgressLayout()
    {
      // Clears the default button so Enter does nothing here, while Escape maps to Cancel.
      Content = ProgressBarLayout;
      AbortButton = CancelButton;
      DefaultButton = null;
      Topmost = false;
    }
    
    private void CopyButton_Click(object sender, EventArgs e)
    {
      Clipboard c = new Clipboard();
      c.Text = URLLabel.Text;
    }
  }
}
