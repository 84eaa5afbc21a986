/*
 * Provides two Eto controls: a label that looks and behaves like a hyperlink, and a table layout
 * that lists controls as bulleted rows, with each text item rendered as such a link label.
 */
using System;
using System.Diagnostics;
using Eto.Drawing;
using Eto.Forms;

namespace ValidationClient.Views
{
  class WrappingLinkLabel : Label
  {
    object mouseDownObject = null;

    public Color HoverColor { get; set; } = Color.FromArgb(31, 129, 249, 255);

    public Color BaseColor { get; set; } = Color.FromArgb(31, 129, 249, 255);

    /// <summary>
    /// Hover adds an underline and HoverColor, and leaving restores BaseColor. The two colors
    /// default to the same value, so hover only changes the underline unless HoverColor is set. A
    /// BaseColor set after construction takes effect only at the next MouseLeave.
    /// </summary>
    public WrappingLinkLabel()
    {
      // Basically making this look like a link.
      this.TextColor = this.BaseColor;
      this.Font = new Font(this.Font.Typeface, this.Font.Size, FontDecoration.None);
      this.MouseDown += (sender, args) => { this.mouseDownObject = sender; };
      // Click fires on MouseUp only after a MouseDown on this label, and the flag is then cleared.
      this.MouseUp += (sender, args) =>
      {
        if (this.mouseDownObject == null)
          return;

        Click?.Invoke(sender, args);
        this.mouseDownObject = null;
      };
      this.MouseEnter += (sender, args) =>
      {
        this.Font = new Font(this.Font.Typeface, this.Font.Size, FontDecoration.Underline);
        this.TextColor = this.HoverColor;
      };
      this.MouseLeave += (sender, args) =>
      {
        this.Font = new Font(this.Font.Typeface, this.Font.Size, FontDecoration.None);
        this.TextColor = this.BaseColor;
      };
      this.Cursor = Cursors.Pointer;
    }

    public EventHandler<EventArgs> Click { get; set; }
  }

  class BulletListLayout : TableLayout
  {
    public void AddItem(string label, string url)
    {
      AddItem(label, (sender, e) => { Process.Start(url); });
    }

    public void AddItem(string label, EventHandler<EventArgs> clickHandler)
    {
      var linkLabel = new WrappingLinkLabel { Text = label };
      // Click is a delegate-typed property, so += combines this handler with any already assigned.
      linkLabel.Click += clickHandler;
      AddItem(linkLabel);
    }

    /// <summary>
    /// Each row holds a bullet cell and the control, and neither cell is set to scale.
    /// </summary>
    public void AddItem(Control control)
    {
      var cells = new System.Collections.Generic.List<TableCell>();
      cells.Add(new TableCell(new Label() { Text = "•" }, false));
      cells.Add(new TableCell(control, false));
      Rows.Add(new TableRow(cells));
    }
  }
}
