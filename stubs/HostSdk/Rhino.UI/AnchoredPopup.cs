// Stand-in for the host SDK's AnchoredPopup: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public static class AnchoredPopup
  {
    public static void StayWithAnchor(Rhino.UI.Controls.CustomTextEditBox text_box, Eto.Forms.Drawable arg1) { }

    public static void StayWithAnchor(Eto.Forms.Form text_box, Rhino.UI.DragDropDrawableControl arg1) { }
  }
}
