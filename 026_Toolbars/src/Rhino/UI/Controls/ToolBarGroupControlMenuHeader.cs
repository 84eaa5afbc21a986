/*
 * Borderless, topmost form that paints one toolbar group item's tab label and/or small bitmap over
 * a given screen rectangle. ShowMenuHeader stores the item and group control, then positions and
 * shows the form. OnPaint draws according to the group control's tab display style, orientation
 * and location. OnClosed drops both references.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Toolbars;
using Rhino.UI.Controls;

namespace Rhino.UI.Controls
{
  /// <summary>
  /// Provides a simple "window" to draw a tab client area inside of.
  /// </summary>
  class ToolBarGroupControlMenuHeader : Form
  {
    /// <summary>
    /// Throws when control or item is null. Size is applied again after Show, so the form ends at
    /// exactly r.Size.
    /// </summary>
    public void ShowMenuHeader(ToolBarGroupControl control, ToolBarGroupItem item, Rectangle r)
    {
      if (null == control)
        throw new ArgumentNullException("control");
      if (null == item)
        throw new ArgumentNullException("item");
      m_Item = item;
      m_GroupControl = control;
      this.Location = r.Location;
      this.Size = r.Size;
      Show();
      this.Size = r.Size;
      Refresh();
    }

    public ToolBarGroupControlMenuHeader()
    {
      SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
      InitializeComponent();
    }

    /// <summary>
    /// Builds a centred, single-line StringFormat that OnPaint reuses and temporarily switches to
    /// vertical text.
    /// </summary>
    private void InitializeComponent()
    {
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
        this.BackColor = System.Drawing.SystemColors.Window;
        this.ControlBox = false;
        this.DoubleBuffered = true;
        this.ForeColor = System.Drawing.SystemColors.WindowText;
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "MenuHeader";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
        this.TopMost = true;

        this.MinimumSize = new Size(0, 0);
        this.MaximumSize = new Size(0, 0);

      m_StringFormat = new StringFormat();
      m_StringFormat.Alignment = StringAlignment.Center;
      m_StringFormat.LineAlignment = StringAlignment.Center;
      m_StringFormat.FormatFlags |= StringFormatFlags.NoWrap;
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      e.Graphics.Clear(SystemColors.MenuBar);
      e.Graphics.DrawRectangle(SystemPens.MenuText, ClientRectangle);
      if (null != m_Item)
      {
        RuiSettings.ItemDisplayStyle display_style = m_GroupControl.TabDisplayStyle;
        if (RuiSettings.ItemDisplayStyle.Text == display_style || RuiSettings.ItemDisplayStyle.BitmapAndText == display_style)
        {
          string s = m_Item.DisplayString;
          if (!String.IsNullOrEmpty(s))
          {
            Rectangle r = ClientRectangle;
            r.Width -= 1; // reverse the +1 that HandleMenuHeader added to display the bottom border.
            StringFormatFlags old_f = m_StringFormat.FormatFlags;
            // Vertical tabs replace the flags with DirectionVertical, dropping NoWrap until they
            // are restored after drawing.
            if (m_GroupControl.TabIsVertical)
              m_StringFormat.FormatFlags = StringFormatFlags.DirectionVertical;
            if (RuiSettings.ItemDisplayStyle.BitmapAndText == display_style)
            {
              // With BitmapAndText, the text box is shifted by half the small bitmap plus one
              // pixel; a 16-pixel bitmap shifts it 9 pixels.
              if (m_GroupControl.TabIsHorizontal)
                r.X = r.X + ((BitmapCollection.SmallBitmapSize.Width / 2) + 1);
              else
                r.Y = r.Y + ((BitmapCollection.SmallBitmapSize.Height / 2) + 1);
            }

            // Mirror the drawing if tabs are on the left side.
            System.Drawing.Drawing2D.Matrix m = null;
            var old_m = e.Graphics.Transform;
            // Tabs on the left are drawn rotated 180 degrees about the rectangle's centre after a
            // 2-pixel offset; the previous transform is restored afterwards and the matrix
            // disposed.
            if (null != m_GroupControl && m_GroupControl.TabLocation == TabLocationKey.Left)
            {
              m = new System.Drawing.Drawing2D.Matrix();
              r.Offset(2, 2);
              m.RotateAt(180, new PointF((r.X + (r.Width / 2)), (r.Y + (r.Height / 2))));
            }
            if (null != m)
              e.Graphics.Transform = m;

            System.Drawing.Text.TextRenderingHint tr = e.Graphics.TextRenderingHint;
            // The ClearType hint is set only for this DrawString and then restored.
            e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            e.Graphics.DrawString(s, Fonts.NormalFont, SystemBrushes.MenuText, r, m_StringFormat);
            e.Graphics.TextRenderingHint = tr;
            e.Graphics.Transform = old_m;
            if (null != m)
              m.Dispose();
            if (m_GroupControl.TabIsVertical)
              m_StringFormat.FormatFlags = old_f;
          }
        }

        if (RuiSettings.ItemDisplayStyle.Bitmap == display_style || RuiSettings.ItemDisplayStyle.BitmapAndText == display_style)
        {
          Toolbars.ToolBar t = m_Item.ToolBar();
          // Nothing is drawn when the item has no toolbar or the toolbar's bitmap id is empty.
          if (null != t && Guid.Empty != t.BitmapId)
          {
            Rectangle r = ClientRectangle;
            r.Size = BitmapCollection.SmallBitmapSize;
            // The bitmap is inset by half its height along the tab and 2 pixels across it.
            if (m_GroupControl.TabIsHorizontal)
              r.Offset(r.Height / 2, 2);
            else
              r.Offset(2, r.Height / 2);
            m_GroupControl.EmbeddedToolBarGroup.File.Bitmaps.DrawBitmap(t.BitmapId, e.Graphics, Toolbars.BitmapCollections.CollectionImageSize.Small, r.Location);
          }
        }
      }
    }

    protected override void OnClosed(EventArgs e)
    {
      base.OnClosed(e);
      // With the references cleared, any later paint draws only the background and border.
      m_Item = null;
      m_GroupControl = null;
    }

    private ToolBarGroupItem m_Item = null;
    private ToolBarGroupControl m_GroupControl = null;
    private StringFormat m_StringFormat = null;
  }
}
