using System.Linq;
using Eto.Forms;

namespace Commands.UI
{
  /// <summary>
  /// MatchCrv's floating options window for a document: the match options of MatchCurveDialog, and whether the
  /// user closed it with OK (Result) rather than Cancel or the window's close box.
  /// </summary>
  class MatchCurvePanel : MatchCurveDialog
  {
    public MatchCurvePanel(uint documentRuntimeSerialNumber)
    {
      DocumentRuntimeSerialNumber = documentRuntimeSerialNumber;
      var ok = Children.OfType<Button>().FirstOrDefault(b => b.Text == Rhino.UI.Localization.LocalizeString("OK", 490));
      if (ok != null)
        ok.Click += (sender, e) => Result = true;
    }

    public uint DocumentRuntimeSerialNumber { get; }

    /// <summary>True once closed with OK.</summary>
    public bool Result { get; private set; }
  }
}
