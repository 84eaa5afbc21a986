// Stand-in for the host SDK's CurveCtrl: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class CurveCtrl : Eto.Forms.Drawable
  {
    public CurveCtrl(object pointy) { }
    public enum CurveType
    {
      Pointy,
      Round,
      Combined,
    }
  }
}
