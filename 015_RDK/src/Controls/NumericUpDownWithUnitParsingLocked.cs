using Rhino.UI.Controls;

using Eto;
using Eto.Drawing;
using Eto.Forms;

namespace RDK.Controls
{
  /// <summary>
  /// RDK version of Rhino's NumericUpDownWithUnitParsing that can be locked
  /// to a specific value and will automatically unlock if the user changes
  /// the value directly.
  /// </summary>
  class NumericUpDownWithUnitParsingLocked : NumericUpDownWithUnitParsing
  {
    double m_dLockedValue;
    bool m_bIsLocked;

    public NumericUpDownWithUnitParsingLocked()
      : base(true)
    {
    }

    /// <summary>
    /// Returns lock state of the control. When either value is updated
    /// directly, lock value is set to value and true is returned.
    /// </summary>
    public bool IsLocked
    {
      get
      {
        return m_bIsLocked;
      }
    }
    /// <summary>
    /// Returns stored lock value which is only valid in IsLocked is true.
    /// </summary>
    public double LockedValue
    {
      get
      {
        return m_dLockedValue;
      }
    }
    /// <summary>
    /// Sets lock state of the control. Returns false if the lock state already
    /// equals bLock, otherwise the previous lock state.
    /// Value can be manually entered unless alternate text is visible. This
    /// allows the user to also continue to use specs as typed. When value
    /// is typed directly and is a value, the lock value is set to the display
    /// value.
    /// </summary>
    public bool SetLock(bool bLock)
    {
      // Returns false both when the state is unchanged and when unlocking from false, so the
      // result alone cannot tell these apart.
      if (m_bIsLocked == bLock) return false;

      bool bRet = m_bIsLocked;

      // While alternate text is visible the request is ignored, but the previous state is still
      // returned.
      if (IsAlternateTextVisible == false)
      {
        m_bIsLocked = bLock;
        if (bLock == true)
        {
          // The current value is captured as the lock value at the moment of locking.
          m_dLockedValue = Value;
        }
        else
        {
          // On unlock the stored value is reset to zero; LockedValue has meaning only while
          // locked.
          m_dLockedValue = 0;
        }
      }

      return bRet;
    }
  }

}
