/*
 * Pairs a control with a check. Reading IsValid runs Validate, where a null check counts as
 * passing, then fires Valid or Invalid, so every read has side effects.
 */
using System;
using Eto.Forms;

namespace ValidationClient.UI.ViewModels
{
 
  internal class ControlValidator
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
          Valid?.Invoke();
          return true;
        }
        Invalid?.Invoke();
        return false;
      }
    }
  }
}
