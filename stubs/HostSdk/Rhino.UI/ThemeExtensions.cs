// Stand-in for the host SDK's theme hook: a control's look is applied now and again whenever the host's theme changes
// (this host's theme never changes).
using System;

namespace Rhino.UI
{
  public static class ThemeExtensions
  {
    public static void ApplyTheme<T>(this Eto.Forms.Control control, T owner, Action<T> apply) => apply?.Invoke(owner);
  }
}
