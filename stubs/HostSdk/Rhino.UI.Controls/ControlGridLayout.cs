// Stand-in for the host SDK's control grid: an Eto container that holds its item controls, each in a cell of
// ItemSize (headless, nothing is laid out or drawn: with no width to wrap in, the items stand in one column).
using System;
using System.Collections.ObjectModel;
using Eto.Drawing;
using Eto.Forms;

namespace Rhino.UI.Controls
{
  public class ControlGridLayout : Panel
  {
    public Size ItemSize { get; set; }

    public Padding ItemPadding { get; set; }

    public GridWrapMode GridWrapMode { get; set; }

    /// <summary>The width an item asks for, where it differs from ItemSize.</summary>
    public Func<Control, int> MeasureItemWidth { get; set; }

    public Collection<Control> Items { get; } = new Collection<Control>();

    public int Columns => 1;

    public int Rows => Math.Max(1, Items.Count);
  }
}
