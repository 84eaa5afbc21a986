/*
 * Each read of IsValid runs the optional Validate check, fires Valid or Invalid to match, and
 * returns the outcome; a missing Validate counts as valid.
 */
using System;
using Eto.Forms;
using Rhino.UI;

namespace ValidationClient.UI
{
  public class ControlValidator
  {
    public Control Target { get; set; }
    public Func<bool> Validate { get; set; }
    public Action Valid { get; set; }
    public Action Invalid { get; set; }

    public bool IsValid
    {
      get
      {
        if (Validate == null || Validate())
        {
          if (Valid != null)
            Valid();
          return true;
        }
        if (Invalid != null)
          Invalid();
        return false;
      }
    }
  }
}
