/*
 * Computes the drag threshold in device pixels. It multiplies a stored pixel count by the main
 * window's logical pixel size.
 */
using Rhino;
using Rhino.Render;
using Rhino.UI;

namespace RDK.Controls.Definitions
{
  class Drag
  {
    /// <summary>
    /// For example, the default 4 pixels on a window whose logical pixel size is 2.0 gives a
    /// DragOffset of 8.0.
    /// </summary>
    public static float DragOffset => DragOfset.DPI() * DragOfset.GetSetting();
  }

  class DragOfset
  {

    public static int GetSetting()

    {
      var ps = RDK.Utilities.RdkUtilities.PersistentSettings();

      // new tree folder:
      ps = ps.AddChild("DragThreshold");

      return ps.GetInteger("Pixels", 4);
    }

    public static float DPI()
    {
      // With no main window yet, the scale is 1, so the offset equals the stored pixel count.
      if (null == RhinoEtoApp.MainWindow)
        return 1.0f; // loading early

      return RhinoEtoApp.MainWindow.LogicalPixelSize; // in mac desktop this is 2.0
    }


  }

}
