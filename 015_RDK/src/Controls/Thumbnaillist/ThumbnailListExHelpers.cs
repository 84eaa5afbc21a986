/*
 * Small helper types for the thumbnail list: event arguments for editing a new item, assigning by
 * item type, hover previews and selection, plus plain holders for padding and tooltip data.
 * LineCtrl is a Drawable that paints a gray horizontal rule through its vertical middle.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Color = Eto.Drawing.Color;
using Point = Eto.Drawing.Point;
using Rectangle = Eto.Drawing.Rectangle;
using Size = Eto.Drawing.Size;
using SystemDrawing = System.Drawing;

#pragma warning disable 1591, CS1591, SA1600

namespace RDK.Controls.Thumbnaillist
{
  internal class NewItemEditArgs : EventArgs
  {
    public NewItemEx Item { get; private set; }

    public NewItemEditArgs(NewItemEx item)
    {
      Item = item;
    }
  }

  internal class AssignByEventArgs : EventArgs
  {
    public ItemType ItemType;
  }

  internal class LineCtrl : Drawable
  {
    public LineCtrl()
    {
    }

    /// <summary>
    /// Returns early when the value is unchanged, so only a real change repaints the control.
    /// </summary>
    public override bool Enabled
    {
      set
      {
        if (Enabled == value) return;
        base.Enabled = value;
        Invalidate();
      }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);

      DrawLine(e.Graphics);
    }

    /// <summary>
    /// The line spans the full width at half the height: a 100 by 10 client area draws from (0,5)
    /// to (100,5).
    /// </summary>
    internal void DrawLine(Graphics g)
    {
      var color = Colors.Gray;
      var rect = new RectangleF(ClientSize);
      g.DrawLine(color, 0, rect.Height / 2, rect.Width, rect.Height / 2);
    }
  }

  internal class MyPadding
  {
    public Eto.Drawing.Rectangle Rectangle = Rectangle.Empty;
    public bool Left;
    public bool Right;
  }

  internal class MouseHoverEventArgs : EventArgs
  {
    public PointF Point { get; private set; }
    public CustomTreeGridItem TreeItem { get; private set; }
    public bool ShowPreview { get; private set; }

    /// <summary>
    /// The empty form signals "hide the preview": ShowPreview is false and TreeItem stays null.
    /// </summary>
    public MouseHoverEventArgs()
    {
      ShowPreview = false;
    }

    public MouseHoverEventArgs(CustomTreeGridItem tree_item, PointF point)
    {
      ShowPreview = true;
      TreeItem = tree_item;
      Point = point;
    }
  }

  internal class SelectionEventArgs : EventArgs
  {
    public Rhino.Render.RenderContentCollection Collection;
    public MouseButtons MouseButton;
    public bool CloseDropDown;
  }

  internal class ToolTipUtil
  {
    public bool TinyIcon;
    public Point Location = Point.Empty;
    public string Text = "";
  }
}
