/*
 * Labels which mouse action a ThumbWithLabel forwards, together with the original Eto mouse
 * arguments.
 */
using Eto.Forms;

namespace RDK.Controls.Thumbnaillist
{
  enum ThumbEvent
  {
    MouseDown,
    MouseUp,
    MouseMove,
    MouseDoubleClick
  };

  class ThumbEventArgs : System.EventArgs
  {
    public ThumbEvent EventValue;
    public MouseEventArgs MouseEventValues;
  }
}
