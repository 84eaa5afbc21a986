// Stand-in for the host SDK's Thumb: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class Thumb : Eto.Forms.Drawable
  {
    public Eto.Drawing.Image Image { get; set; }
    public bool Hidden { get; set; }
    public int ColumnIndex { get; set; }
    public int RowIndex { get; set; }
    public bool Selected { get; set; }
    public object Data { get; set; }
    public string Title { get; set; }

    /// <summary>The name of the item the thumb shows.</summary>
    public new string Tag { get; set; }
  }
}
