/*
 * Defines event data that pairs a tree-grid item with a pointer position, and a tree-grid item
 * that adds a string key, a name and an image to Eto's TreeGridItem.
 */
using Eto.Forms;
using System;
using Eto.Drawing;
using RDK.Controls.ThumbnailUI;

namespace RDK.Controls.NewContentControl
{
  class MouseHoverEventArgs : EventArgs
  {
    public PointF Point { get; private set; }
    public CustomTreeGridItem TreeItem { get; private set; }

    /// <summary>
    /// Both values are set only here; the private setters keep them fixed after construction.
    /// </summary>
    public MouseHoverEventArgs(CustomTreeGridItem tree_item, PointF point)
    {
      TreeItem = tree_item;
      Point = point;
    }
  }

  class CustomTreeGridItem : TreeGridItem
  {
    string m_key;
    string m_name;
    /// <summary>
    /// Stays null until the Image setter is called.
    /// </summary>
    Image m_image = null;

    public string Key { get { return this.m_key; } set { this.m_key = value; } }
    public string Name { get { return this.m_name; } set { this.m_name = value; } }
    public Image Image { get { return this.m_image; } set { this.m_image = value; } }

    public CustomTreeGridItem()
    { }

  }

}
