/*
 * Titled thumbnail with a serial from a static counter, 0 for the first instance and one more for
 * each after it, plus an ImageLoaded flag that the image loader sets.
 */
using Rhino;
using Rhino.UI;

namespace RDK.Panels.Libraries
{
  internal class LibrariesThumbnail : Rhino.UI.Controls.Thumb
  {
    private readonly int m_Serial;
    private static int m_NextSerial;
    private bool m_ImageLoaded;

    public int Serial { get { return m_Serial; } }

    public bool ImageLoaded { get => m_ImageLoaded; set => m_ImageLoaded = value; }

    public LibrariesThumbnail(string label)
    {
      Title = label;
      m_Serial = m_NextSerial++;
    }
  }
}
