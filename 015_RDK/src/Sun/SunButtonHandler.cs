/*
 * Supplies two header buttons for the sun panel: index 0 imports sun settings and index 1 saves
 * them. ButtonDetails gives each button its tooltip and 32×32 icon, and OnButtonClicked runs the
 * matching scripted -_Sun _Options command. Any other index makes both methods return false.
 */
using System.Drawing;
using Rhino;




using Rhino.UI;
using Rhino.UI.Controls;

namespace RDK.Sun
{
  class SunButtonHandler : IHeaderButtonHandler
  {
    public void DeleteThis()
    {
    }

    /// <summary>
    /// ButtonDetails and OnButtonClicked both test against these constants, so each button's icon
    /// and its command stay paired; changing an index moves both together.
    /// </summary>
    const int LOAD_BUTTON_INDEX = 0;
    const int SAVE_BUTTON_INDEX = 1;

    public bool ButtonDetails(int index, ref Bitmap iconOut, ref string sToolTipOut)
    {
      if (index == LOAD_BUTTON_INDEX)
      {
        sToolTipOut = Localization.LocalizeString("Import", 944);
        iconOut = Rhino.Resources.Assets.Rhino.SystemDrawing.Bitmaps.TryGet(Rhino.Resources.ResourceIds.Svg_namedItemImportFrom3dmFileHotSvg, new Size(32, 32));
        return true;
      }

      if (index == SAVE_BUTTON_INDEX)
      {
        sToolTipOut = Localization.LocalizeString("Save As", 945);
        iconOut = Rhino.Resources.Assets.Rhino.SystemDrawing.Bitmaps.TryGet(Rhino.Resources.ResourceIds.Svg_namedItemSaveHotSvg, new Size(32, 32));
        return true;
      }

      return false;
    }

    public bool OnButtonClicked(int index)
    {
      if (index == LOAD_BUTTON_INDEX)
      {
        // The leading hyphen runs Sun in its command-line form, and the trailing _Enter ends the
        // command after the _Browse step.
        RhinoApp.RunScript("-_Sun _Options _Import _Browse _Enter", true);
        return true;
      }

      if (index == SAVE_BUTTON_INDEX)
      {
        RhinoApp.RunScript("-_Sun _Options _Save _Browse _Enter", true);
        return true;
      }

      return false;
    }

    /// <summary>
    /// Every index gets the same 20×20 rectangle at origin 0,0, whatever header rectangle is passed
    /// in.
    /// </summary>
    public System.Drawing.Rectangle ButtonRect(int index, System.Drawing.Rectangle rectHeader)
    {
      const int button_size = 20;
      return new System.Drawing.Rectangle(0, 0, button_size, button_size);
    }
  }
}
