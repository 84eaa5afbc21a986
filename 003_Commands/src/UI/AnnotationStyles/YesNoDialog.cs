/*
 * Modal question dialog with an icon, a word-wrapped message and a right-aligned row of buttons:
 * Yes and No, plus the "to All" variants and Cancel when asked for. Each button closes the dialog
 * with its own YesNoResult. The static Show builds the dialog, runs it modally over the parent,
 * reads Result and then disposes it.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Annotations;
using Rhino.UI.Controls;

namespace Commands.UI.AnnotationStyles
{
  class YesNoDialog: Dialog<YesNoResult>
  {
    public static YesNoResult Show(Control parent, string message, string caption, bool includeAll = true, bool includeCancel = true)
    {
      using (var dialog = new YesNoDialog(message, caption, includeAll, includeCancel))
      {
        dialog.ShowModal(parent);
        return dialog.Result;
      }
    }

    public YesNoDialog(string message, string caption, bool includeAll, bool includeCancel)
    {
      // Closing the window without a button returns this value: Cancel when a Cancel button
      // exists, otherwise No.
      Result = includeCancel ? YesNoResult.Cancel : YesNoResult.No;
      Resizable = false;
      Title = caption;

      YesButton = new Button { Text = Localization.LocalizeString("Yes", 1136) };
      YesButton.Click += (sender, args) => Close(YesNoResult.Yes);

      YesToAllButton = new Button { Text = Localization.LocalizeString("Yes to All", 1137) };
      YesToAllButton.Click += (sender, args) => Close(YesNoResult.YesToAll);

      NoButton = new Button { Text = Localization.LocalizeString("No", 1138) };
      NoButton.Click += (sender, args) => Close(YesNoResult.No);

      NoToAllButton = new Button { Text = Localization.LocalizeString("No to All", 1139) };
      NoToAllButton.Click += (sender, args) => Close(YesNoResult.NoToAll);

      CancelButton = new Button { Text = Localization.LocalizeString("Cancel", 1140) };
      CancelButton.Click += (sender, args) => Close(YesNoResult.Cancel);

      // The leading null item takes the spare width and pushes the buttons right. They follow in
      // the order Yes, Yes to All, No, No to All, Cancel, leaving out any the flags exclude.
      var okcancel = new StackLayout
      {
        Padding = 0,
        Spacing = StandardLayout.Spacing.Width,
        Orientation = Orientation.Horizontal,
        Items = { null, YesButton }
      };
      // The "to All" and Cancel buttons are created whatever the flags, so their properties are
      // never null, and only their placement depends on the flags.
      if (includeAll)
        okcancel.Items.Add(YesToAllButton);
      okcancel.Items.Add(NoButton);
      if (includeAll)
        okcancel.Items.Add(NoToAllButton);
      if (includeCancel)
        okcancel.Items.Add(CancelButton);


      // Loads the icon from a resource embedded in this assembly.
      var image = Icon.FromResource("Commands.Resources.question.png", GetType().Assembly);

      var label = new Label { Text = message, Wrap = WrapMode.Word };


      // Pressing Enter chooses No, whichever buttons are shown.
      DefaultButton = NoButton;

      // The icon's cell does not scale, so the message takes the extra width, and the null first
      // cell of the second row lines the buttons up under the message.
      Content = new TableLayout
      {
        Padding = StandardLayout.Padding,
        Spacing = new Size(10, 10),
        Rows =
        {
          new TableRow(new TableCell(image, false), label),
          new TableRow(null, okcancel)
        }
      };
    }

    public Button YesButton
    {
      get;
    }

    void OnYesButtonClicked(object sender, System.EventArgs args)
    {
      this.Close(YesNoResult.Yes);
    }

    public Button YesToAllButton
    {
      get;
    }

    void OnYesToAllButtonClicked(object sender, System.EventArgs args)
    {
      this.Close(YesNoResult.YesToAll);
    }

    public Button NoButton
    {
      get;
    }

    void OnNoButtonClicked(object sender, System.EventArgs args)
    {
      this.Close(YesNoResult.No);
    }

    public Button NoToAllButton
    {
      get;
    }

    void OnNoToAllButtonClicked(object sender, System.EventArgs args)
    {
      this.Close(YesNoResult.NoToAll);
    }

    public Button CancelButton
    {
      get;
    }

    void OnCancelButtonClicked(object sender, System.EventArgs args)
    {
      this.Close(YesNoResult.Cancel);
    }
  }
}
