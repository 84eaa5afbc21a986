/*
 * Shows a non-resizable Yes/No message dialog with an image, a message and a "Do not show this
 * message again" checkbox. Yes closes with true and No closes with false. When the dialog closes,
 * the checkbox state is copied into a field that NeverShowAgain reports.
 */
using System;
using Eto.Forms;
using Rhino.UI;
using Eto.Drawing;

#pragma warning disable 1591
namespace RDK.Panels.Snapshots
{
  /// <summary>
  /// SnapshotsNeverShowAgainMsgDlg
  /// </summary>
  /// <seealso cref="Eto.Forms.Dialog{System.Boolean}" />
  class SnapShotsNeverShowAgainMsgDlg : Dialog<bool>
  {
    string m_message;

    Image m_img;

    CheckBox m_checkDoNotShowAgain;

    /// <summary>
    /// True if the "Never Show again" checkbox is checked.
    /// </summary>
    bool m_never_show_again;


    public SnapShotsNeverShowAgainMsgDlg(string caption, string msg, Image img) : base()
    {
      m_message = msg;
      m_img = img;

      WindowState = WindowState.Normal;
      Title = caption;
      Resizable = false;
      Result = false;
      InitializeControls();
      InitializeLayout();

    }
    void InitializeControls()
    {
      Button ok_button = new Button();
      ok_button.Text = Localization.LocalizeString("Yes", 1489);
      this.DefaultButton = ok_button;
      DefaultButton.Click += (sender, e) => { Close(true); };
       

      Button cancel_button = new Button();
      cancel_button.Text = Localization.LocalizeString("No", 1490);
      AbortButton = cancel_button;
      AbortButton.Click += (s, e) => Close(false);

      //Check box
      m_checkDoNotShowAgain = new CheckBox()
      {
        Text = Localization.LocalizeString("Do not show this message again", 1491),
        Checked = false
      };
    }

    void InitializeLayout()
    {
      var layout = new TableLayout();
      layout.Padding = new Padding(10);
      layout.Spacing = new Size(5, 5);

      // The image view takes its size from m_img, so a non-null image is required.
      layout.Rows.Add(new TableLayout(new TableRow(
        new TableCell(new ImageView { Image = m_img, Size = m_img.Size }),
        new TableCell(new Label() { Text = m_message }))
      ));

      // The stretching empty cell pushes the Yes and No buttons to the right.
      layout.Rows.Add(new TableLayout( // didn't work if it was a TableRow!
        new TableRow(
          new TableCell(null, true),
          DefaultButton,
          AbortButton
      )));

      layout.Rows.Add(new TableRow(
        new TableCell(m_checkDoNotShowAgain)));
      // An empty final row takes up any extra vertical space.
      layout.Rows.Add(null);

      Content = layout;

      this.UseRhinoStyle();
    }
    public bool NeverShowAgain
    {
      get { return m_never_show_again; }
    }

    protected override void OnClosed(EventArgs e)
    {

      // The state is read here so NeverShowAgain still answers after the dialog has closed.
      // Checked is a nullable bool, and Value reads the set value.
      m_never_show_again = m_checkDoNotShowAgain.Checked.Value;

      base.OnClosed(e);

    }
  }
}
