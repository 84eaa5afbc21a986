// Stand-in for the host SDK's form set-up: the host's font for the form and its controls.
using System.Windows.Forms;

namespace RhinoWindows.Forms
{
  public static class FormUtilities
  {
    public static void Initialize(Form form)
    {
      if (form != null)
        form.Font = Rhino.UI.Fonts.NormalFont;
    }
  }
}
