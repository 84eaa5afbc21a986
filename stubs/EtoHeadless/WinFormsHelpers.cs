// Stand-in for the Eto Windows Forms platform's helpers (not served): a WinForms control hosted as an Eto control
// and back. Headless, the Eto side is a panel that draws nothing; an Eto control's WinForms side is a plain control.
using System.Runtime.CompilerServices;

namespace Eto.Forms
{
  public static class WinFormsHelpers
  {
    static readonly ConditionalWeakTable<object, object> g_pairs = new ConditionalWeakTable<object, object>();

    public static Control ToEto(this System.Windows.Forms.Control control)
      => control == null ? null : (Control)g_pairs.GetValue(control, c => new Panel { Tag = c });

    public static System.Windows.Forms.Control ToSwf(this Control control, bool create)
      => control == null ? null : (System.Windows.Forms.Control)g_pairs.GetValue(control, c => new System.Windows.Forms.Control());

    public static System.Windows.Forms.Form ToSwf(this Window window)
      => window == null ? null : (System.Windows.Forms.Form)g_pairs.GetValue(window, c => new System.Windows.Forms.Form { Text = window.Title });
  }
}
