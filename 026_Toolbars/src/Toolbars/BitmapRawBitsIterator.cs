/*
 * Gives pointer-level read and write access to the pixels of a 24-bit or wider bitmap, which stays
 * locked from construction until Dispose. GetPixel and SetPixel turn logical coordinates into byte
 * addresses through Pixel, mirroring rows when the stride is negative. CopyFrom opens a second
 * iterator on the source bitmap and passes CopyFromHelper to its Iterate, so each source pixel is
 * written into this bitmap. IsTransparent caches in m_is_transparent the result of one Iterate
 * pass with IsTransparentBitIterator.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Toolbars
{
    /// <summary>
    /// Fast iterator of bitmap bits
    /// </summary>
    partial class BitmapRawBitsIterator : IDisposable
    {
        private Bitmap m_bitmap;
        private BitmapData m_bitmap_data;
        private unsafe byte* m_ptr_lock_bits;
        /// <summary>
        /// Tri-state cache for IsTransparent: -1 means not computed yet, 0 means some pixel is
        /// visible, 1 means every visited pixel had zero alpha.
        /// </summary>
        private int m_is_transparent = -1;

        /// <summary>
        /// The callback receives one pixel's coordinates, the bitmap height, its row order, whether
        /// it has alpha, its channel bytes by ref and the caller's data object, and returns a bool.
        /// </summary>
        public delegate bool BitIterator(int x, int y, int height, bool topDown, bool hasAlpha, ref byte r, ref byte g, ref byte b, ref byte a, object data);

        public readonly int PixelSize;

        /// <summary>Length in bytes of a single bitmap line</summary>
        public readonly int LineLength;

        /// <summary>Number of bits per pixel</summary>
        public readonly int BitsPerPixel;

        /// <summary>Bottom-up if false else top down iteration</summary>
        public readonly bool TopDown;

        public unsafe BitmapRawBitsIterator(Bitmap bitmap)
        {
            BitsPerPixel = System.Drawing.Image.GetPixelFormatSize(bitmap.PixelFormat);

            // Only the pixel format's size is checked, so Format8bppIndexed (8) throws here while
            // Format24bppRgb and Format32bppArgb pass.
            if (BitsPerPixel < 24)
                throw new NotSupportedException("Must provide a 24 or 32 bit bitmap");

            m_bitmap      = bitmap;
            m_bitmap_data = m_bitmap.LockBits(Rectangle.FromLTRB(0, 0, m_bitmap.Width, m_bitmap.Height), ImageLockMode.ReadWrite, m_bitmap.PixelFormat);
            m_ptr_lock_bits = (byte*)m_bitmap_data.Scan0.ToPointer();

            // For example, 32 bits per pixel gives 4 bytes, and a fourth byte means GetPixel and
            // SetPixel also handle alpha.
            PixelSize = BitsPerPixel / 8;

            int stride = m_bitmap_data.Stride;
            // A stride of -1200 gives LineLength 1200 and TopDown false, because a negative stride
            // marks a bottom-up layout.
            LineLength = stride < 0 ? -stride : stride;
            TopDown = m_bitmap_data.Stride > 0;
        }

        /// <summary>
        /// Must be called to unlock the bitmap; a second call does nothing because m_bitmap is
        /// already null.
        /// </summary>
        public unsafe void Dispose()
        {
            if (m_bitmap != null)
            {
                if (m_bitmap_data != null)
                    m_bitmap.UnlockBits(m_bitmap_data);

                m_bitmap = null;
                m_bitmap_data = null;
                m_ptr_lock_bits = null;
            }
        }
        public unsafe Color GetPixel(int x, int y)
        {
          // Mirrors the row for bottom-up data, so in a bitmap 10 pixels high y = 0 becomes 9.
          if (!TopDown)
            y = m_bitmap.Height - y - 1;


            // A 24-bit pixel has no alpha byte, so it reads back as fully opaque.
            int   a    = 255;
            byte* pixel = Pixel(x, y);
            if (PixelSize > 3)
                a = pixel[3];
            // GDI+ uses BGR order
            return Color.FromArgb(a, pixel[2], pixel[1], pixel[0]);
        }

        public unsafe void SetPixel(int x, int y, Color color)
        {
          if (!TopDown)
            y = m_bitmap.Height - y - 1;

          byte* pixel = Pixel(x, y);
            pixel[2] = color.R;
            pixel[1] = color.G;
            pixel[0] = color.B;
            if (PixelSize > 3)
                pixel[3] = color.A;
        }

        /// <summary>
        /// Works out the byte offset with no bounds check, so x and y must lie inside the bitmap;
        /// for LineLength 400 and 4-byte pixels, (3, 2) is 2*400 + 3*4 = 812.
        /// </summary>
        private unsafe byte* Pixel(int x, int y)
        {
          return m_ptr_lock_bits + (y * LineLength + PixelSize * x);
        }

        public bool CopyFrom(Bitmap bitmap)
        {
          // Bitmaps of different sizes are rejected without touching any pixels.
          if (bitmap.Size != m_bitmap.Size)
            {
                return false;
            }

            // The using block unlocks the source again even if Iterate throws; a source narrower
            // than 24 bits throws in the constructor.
            using (BitmapRawBitsIterator iterSrc = new BitmapRawBitsIterator(bitmap))
            {
                return iterSrc.Iterate(CopyFromHelper, null);
            }
        }

        private unsafe bool CopyFromHelper(int x, int y, int height, bool topDown, bool hasAlpha, ref byte r, ref byte g, ref byte b, ref byte a, object data)
        {
          byte* pixel = Pixel(x, y);
          pixel[2] = r;
          pixel[1] = g;
          pixel[0] = b;
          // Alpha is copied only when the source has it and this bitmap has a byte to hold it.
          if (hasAlpha && PixelSize > 3)
            pixel[3] = a;

          return true;
        }

        /// <summary>
        /// Records 0 and returns false on the first pixel that has no alpha or has alpha above
        /// zero.
        /// </summary>
        private bool IsTransparentBitIterator(int x, int y, int height, bool topDown, bool hasAlpha, ref byte r, ref byte g, ref byte b, ref byte a, object data)
        {
          if (!hasAlpha || a > 0)
            {
              m_is_transparent = 0;
              return false;
            }
          return true;
        }


        public Bitmap Bitmap
        {
          get { return m_bitmap; }
        }

        public bool IsTransparent
        {
            get
            {
                if (m_is_transparent < 0)
                {
                    Iterate(IsTransparentBitIterator, null);
                    // If no pixel reset the flag during the pass, every visited pixel was fully
                    // transparent.
                    if (m_is_transparent < 0)
                        m_is_transparent = 1;
                }

                return m_is_transparent > 0;
            }
        }
    }
}
