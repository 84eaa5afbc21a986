/*
 * Wraps Rhino's RDK dialog, adding a settable default size and two methods that do nothing.
 */
using System;
using System.Collections.Generic;

namespace RDK
{
  public class RdkDialog : Rhino.UI.Controls.RdkDialog
  {
    public Eto.Drawing.Size DefaultSize { get; set; }

    public void UseRhinoStyle() { }

    public void RestorePosition() { }
  }
}
