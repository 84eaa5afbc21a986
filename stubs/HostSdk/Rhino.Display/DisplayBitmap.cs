// Stand-in for the host SDK's display bitmap: holds the bitmap a viewport would draw (viewports draw nothing here).
using System.Drawing;

namespace Rhino.Display
{
  public class DisplayBitmap
  {
    public DisplayBitmap(Bitmap bitmap) { Bitmap = bitmap; }

    public Bitmap Bitmap { get; }
  }
}
