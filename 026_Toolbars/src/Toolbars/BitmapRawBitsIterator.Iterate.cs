namespace Toolbars
{
  partial class BitmapRawBitsIterator
  {
    /// <summary>
    /// Calls the iterator for every pixel, row by row in memory order, with its channels by
    /// reference so it can change them. Stops and returns false when the iterator does; true when
    /// every pixel was visited. Bitmaps without alpha pass 255 and keep no alpha change.
    /// </summary>
    public unsafe bool Iterate(BitIterator iterator, object data)
    {
      bool has_alpha = PixelSize > 3;
      int width = m_bitmap.Width, height = m_bitmap.Height;
      for (int y = 0; y < height; y++)
      {
        for (int x = 0; x < width; x++)
        {
          byte* pixel = Pixel(x, y);
          byte a = has_alpha ? pixel[3] : (byte)255;
          if (!iterator(x, y, height, TopDown, has_alpha, ref pixel[2], ref pixel[1], ref pixel[0], ref a, data))
            return false;
          if (has_alpha)
            pixel[3] = a;
        }
      }
      return true;
    }
  }
}
