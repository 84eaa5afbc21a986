/*
 * Supplies a single header button at index 0 with a light-bulb icon and tooltip that shows a
 * message box when clicked; any other index is reported as having no button.
 */
using Eto.Forms;
using RDK_EtoUI;
using Rhino.UI.Controls;
using System.Drawing;

namespace RDK.RenderContent
{
  class GemHeaderButtonHandler : IHeaderButtonHandler
  {
    public void DeleteThis()
    {
    }

    public bool ButtonDetails(int index, ref Bitmap iconOut, ref string sToolTipOut)
    {
      if (index == 0)
      {
        sToolTipOut = "gem";
        iconOut = RDK_EtoUIPlugIn.GetBitmap("light_bulb_on.ico", new Size(20,20));
        return true;
      }
      return false;
    }

    public bool OnButtonClicked(int index)
    {
      if (index == 0)
      {
        MessageBox.Show("hello");
        return true;
      }
      return false;
    }

    /// <summary>
    /// Returns a fixed 20 by 20 rectangle at the origin for any index and header.
    /// </summary>
    public Rectangle ButtonRect(int index, Rectangle rectHeader)
    {
      return new Rectangle(0, 0, 20, 20);
    }
  }
}
