/*
 * Keeps many same-sized icons in one shared bitmap, laid out as a grid of cells, and maps each
 * Guid to the index of its cell. Parse stores the base64 PNG text from XML, and the FullBitmap
 * getter decodes it lazily on first use. Reads copy one cell out, and fall back to scaling the
 * same id from the parent file's other size collections when the cell is missing or fully
 * transparent. Adding grows the bitmap by whole rows, deleting shifts later cells back one slot,
 * and Write re-encodes everything as PNG text.
 */
using System;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ImageAttributes = System.Drawing.Imaging.ImageAttributes;
using WrapMode = System.Drawing.Drawing2D.WrapMode;
using InterpolationMode = System.Drawing.Drawing2D.InterpolationMode;
using CompositingMode = System.Drawing.Drawing2D.CompositingMode;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using ImageFormat = System.Drawing.Imaging.ImageFormat;
using BitmapData = System.Drawing.Imaging.BitmapData;
using Rhino.UI.XML;
using Rhino.Runtime;
using Rhino.UI;

namespace Toolbars
{
  /// <summary>
  /// Pairs a cell index with an optional cached extracted copy; because this is a struct, a changed
  /// m_bitmap only persists when the item is written back into the dictionary.
  /// </summary>
  struct BitmapItem
  {
    /// <summary>
    /// Position counted left to right then row by row in FullBitmap; every reader rejects negative
    /// values.
    /// </summary>
    public readonly int m_index;
    public Bitmap m_bitmap;

    public BitmapItem(int index)
    {
      m_index = index;
      m_bitmap = null;
    }

    public BitmapItem(int index, Bitmap bitmap)
    {
      m_index = index;
      m_bitmap = bitmap;
    }
  }

  /// <summary>
  /// Bitmaps are arranged sequentially left to right, then row by row, e.g.
  /// +------+------+------+------+
  /// | 0    | 1    | 2    | 3    |
  /// +------+------+------+------+
  /// | 4    | 5    | 6    | 7    |
  /// +------+------+------+------+
  /// etc...
  /// The order of BitmapItem structures in the m_id_list dictionary
  /// has no bearing on where bitmaps live in the m_bitmap member,
  /// so list and listviews makes no assumptions on the bitmap index
  /// </summary>
  internal sealed class BitmapCollection : IDisposable
  {
    /// <summary>
    /// Dictionary order says nothing about cell order, which is why Write saves each index
    /// explicitly.
    /// </summary>
    private Dictionary<Guid, BitmapItem> m_id_list = new Dictionary<Guid, BitmapItem>();

    /// <summary>
    /// All raw pixel arithmetic below steps four bytes per pixel; the FullBitmap getter converts
    /// decoded images of other depths to 32 bpp to keep this true.
    /// </summary>
    private const int BYTES_PER_PIXEL = 4; // BGRA
    private const PixelFormat BITMAP_PIXEL_FORMAT = PixelFormat.Format32bppPArgb;
    /// <summary>
    /// A freshly created bitmap is at most this many cells wide; more items go into extra rows.
    /// </summary>
    private const int GROW_SIZE = 250;

    private Size m_item_size;

    static public Size SmallBitmapSize { get { return new Size(16, 16); } }
    static public Size NormalBitmapSize { get { return new Size(24, 24); } }
    static public Size LargeBitmapSize { get { return new Size(32, 32); } }

    public BitmapCollection(RuiFile file, Size size)
    {
      m_parent_rui_file = file;
      m_item_size = size;
    }

    private Size ItemSize { get { return m_item_size; } }

    /// <summary>
    /// Getter decodes m_encoded_bitmap once and then discards the text, so a failed decode is not
    /// retried and leaves the property null.
    /// </summary>
    private Bitmap FullBitmap
    {
      get
      {
        if (m_full_bitmap == null && null != m_encoded_bitmap)
        {
          try
          {
            byte[] buf = Convert.FromBase64String(m_encoded_bitmap);
            // An empty buffer leaves the bitmap null rather than throwing.
            if (buf.Length > 0)
            {
              Bitmap decoded = new System.Drawing.Bitmap(new MemoryStream(buf));
              // For example, a 24 bpp PNG gives 24, not 32, and is cloned to Format32bppArgb so
              // the byte offsets below stay valid.
              if (System.Drawing.Image.GetPixelFormatSize(decoded.PixelFormat) != BYTES_PER_PIXEL * 8)
              {
                // Pixel access below works on 4 bytes per pixel
                Bitmap converted = decoded.Clone(new Rectangle(0, 0, decoded.Width, decoded.Height), PixelFormat.Format32bppArgb);
                decoded.Dispose();
                decoded = converted;
              }
              m_full_bitmap = decoded;
            }
          }
          catch (Exception ex)
          {
            HostUtils.ExceptionReport(ex);
          }
          // Cleared on success and failure alike.
          m_encoded_bitmap = null;
        }
        return m_full_bitmap;
      }
      // Setter disposes the previous bitmap and drops any undecoded text, so the assigned value
      // replaces both.
      set
      {
        if (m_full_bitmap != null)
          m_full_bitmap.Dispose();
        m_encoded_bitmap = null;
        m_full_bitmap = value;
      }
    }

    /// <summary>
    ///  Add another item to the bitmap
    /// </summary>
    /// <returns>The bitmap id that was assigned to the new bitmap</returns>
    public Guid AddItem(Bitmap bmp)
    {
      Guid id = Guid.NewGuid();
      if (InternalAddItem(id, bmp))
        return id;
      return Guid.Empty;
    }

    /// <summary>
    /// Extract the bitmap associated with guid id.  The width and height of the returned bitmap
    /// are determined from BitmapSize.  If id is not in the list, a null bitmap is returned.
    /// </summary>
    /// <param name="guid">bitmap id</param>
    public Bitmap ExtractBitmap(Guid guid)
    {
      bool allBitsAreTransparent;
      Bitmap bmp = ExtractBitmap(guid, out allBitsAreTransparent);
      if (null == bmp || allBitsAreTransparent)
      {
        BitmapCollections.CollectionImageSize preferred = BitmapCollections.CollectionImageSize.Large;
        BitmapCollections.CollectionImageSize alternate = BitmapCollections.CollectionImageSize.Small;
        if (ItemSize == BitmapCollections.BitmapSize(BitmapCollections.CollectionImageSize.Large))
        {
          preferred = BitmapCollections.CollectionImageSize.Medium;
        }
        else if (ItemSize == BitmapCollections.BitmapSize(BitmapCollections.CollectionImageSize.Small))
        {
          preferred = BitmapCollections.CollectionImageSize.Medium;
          alternate = BitmapCollections.CollectionImageSize.Large;
        }
        // Calls the private overload on the sibling, so the sibling does no fallback of its own
        // and the lookup cannot recurse back here.
        Bitmap pref_source_bmp = m_parent_rui_file.Bitmaps.GetBitmapCollection(preferred).ExtractBitmap(guid, out allBitsAreTransparent);
        if (null == pref_source_bmp || allBitsAreTransparent)
        {
          if (null != pref_source_bmp)
            pref_source_bmp.Dispose();
          pref_source_bmp = m_parent_rui_file.Bitmaps.GetBitmapCollection(alternate).ExtractBitmap(guid, out allBitsAreTransparent);
        }
        if (null != pref_source_bmp && !allBitsAreTransparent)
        {
          if (null == bmp)
          {
            // With no cell of its own, a blank ItemSize bitmap is made in FullBitmap's format, or
            // premultiplied ARGB when there is none.
            PixelFormat px_format = FullBitmap == null ? PixelFormat.Format32bppPArgb : FullBitmap.PixelFormat;
            bmp = new Bitmap(ItemSize.Width, ItemSize.Height, px_format);
          }
          using (Graphics g = Graphics.FromImage(bmp))
          {
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            // SourceCopy together with Clear makes the scaled image replace the old pixels instead
            // of blending over them.
            g.CompositingMode = CompositingMode.SourceCopy;
            g.Clear(Color.Transparent);

            // Scale the other sized image
            Rectangle src_rect = Rectangle.FromLTRB(0, 0, pref_source_bmp.Width, pref_source_bmp.Height);
            Rectangle dest_rect = Rectangle.FromLTRB(0, 0, bmp.Width, bmp.Height);
            g.DrawImage(pref_source_bmp, dest_rect, src_rect, GraphicsUnit.Pixel);
          }

        }
        // The borrowed source is disposed on every path; only bmp leaves the method.
        if (null != pref_source_bmp)
          pref_source_bmp.Dispose();
      }

      return bmp;
    }

    /// <summary>
    /// Extract the bitmap associated with guid id.  The width and height of the returned bitmap
    /// are determined from BitmapSize.  If id is not in the list, a null bitmap is returned.
    /// </summary>
    /// <param name="guid">bitmap id</param>
    private unsafe Bitmap ExtractBitmap(Guid guid, out bool allBitsAreTransparent)
    {
      allBitsAreTransparent = true;

      // Maybe we don't know about this bitmap
      if (guid == Guid.Empty)
        return null;

      BitmapItem item;
      if (!m_id_list.TryGetValue(guid, out item))
        return null;

      // Rejects indexes past the cells that fit, which can happen for ids registered by
      // AddBlankItem before the bitmap grew.
      if (item.m_index < 0 || item.m_index >= CountFromBitmapSize)
        return null;

      if (FullBitmap == null)
        return null;

      Bitmap rc = new Bitmap(ItemSize.Width, ItemSize.Height, FullBitmap.PixelFormat);

      BitmapData imgSrc = FullBitmap.LockBits(new Rectangle(0, 0, FullBitmap.Width, FullBitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, FullBitmap.PixelFormat);
      BitmapData imgDest = rc.LockBits(new Rectangle(0, 0, rc.Width, rc.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, rc.PixelFormat);

      if (null != imgDest && null != imgSrc)
      {
        byte* pBitsDest = (byte*)imgDest.Scan0.ToPointer();
        byte* pBitsSrc = (byte*)imgSrc.Scan0.ToPointer();
        // Example: FullBitmap 96 wide with 24-pixel items holds 4 cells per row; index 6 gives row
        // 1, column 2, so copying starts at pixel (48, 24).
        int startRow = item.m_index / (FullBitmap.Width / ItemSize.Width);
        int startCol = item.m_index - (startRow * (FullBitmap.Width / ItemSize.Width));
        int startX = startCol * ItemSize.Width;
        int startY = startRow * ItemSize.Height;
        for (int y = 0; y < rc.Height; y++)
        {
          // Row offsets use Stride rather than Width times four, so any row padding is skipped
          // correctly.
          int idxY_src = (startY + y) * imgSrc.Stride;
          int idxY_dest = y * imgDest.Stride;
          for (int x = 0; x < rc.Width; x++)
          {
            int idxX_dest = idxY_dest + (x * BYTES_PER_PIXEL);
            int idxX_src = idxY_src + ((startX + x) * BYTES_PER_PIXEL);
            pBitsDest[idxX_dest] = pBitsSrc[idxX_src];
            pBitsDest[idxX_dest + 1] = pBitsSrc[idxX_src + 1];
            pBitsDest[idxX_dest + 2] = pBitsSrc[idxX_src + 2];
            byte alpha = pBitsSrc[idxX_src + 3];
            pBitsDest[idxX_dest + 3] = alpha;
            allBitsAreTransparent &= (alpha == 0);
          }
        }
      }
      // Both locks are released before returning, or later GDI+ calls on these bitmaps would fail.
      if (null != imgSrc)
        FullBitmap.UnlockBits(imgSrc);

      if (null != imgDest)
        rc.UnlockBits(imgDest);
      return rc;
    }

    public int IdCount
    {
      get
      {
        return m_id_list.Count;
      }
    }

    public bool Exists(Guid guid)
    {
      return guid != Guid.Empty && m_id_list.ContainsKey(guid);
    }

    /// <summary>
    /// Extracts an item once and stores the result back into the dictionary, because item is a copy
    /// of the struct. Later calls return that same instance until SetItemBitmap clears it. The
    /// cached image may be a scaled fallback from another size.
    /// </summary>
    public Bitmap CachedExtractedBitmap(Guid guid)
    {
      if (Guid.Empty == guid)
        return null;

      BitmapItem item;
      if (m_id_list.TryGetValue(guid, out item))
      {
        if (null == item.m_bitmap)
        {
          item.m_bitmap = ExtractBitmap(guid);
          if (null != item.m_bitmap)
            m_id_list[guid] = item;
        }
        return item.m_bitmap;
      }
      return null;
    }

    /// <summary>
    /// Removes one item by moving every later cell back one slot and decrementing the stored
    /// indexes above it. Snapshots of the bitmap and the dictionary are restored if any step
    /// throws.
    /// </summary>
    public void DeleteItem(Guid guid)
    {
      BitmapItem item;
      if (!m_id_list.TryGetValue(guid, out item))
        return;

      if (item.m_index < 0)
        return;

      // Read before the null check, so it is 0 whenever there is no bitmap.
      int n = CountFromBitmapSize;
      if (FullBitmap == null)
        return;

      if (item.m_index >= n)
        return;

      Bitmap bmpBackup = null;
      Dictionary<Guid, BitmapItem> idBackup = null;
      try
      {
        bmpBackup = (Bitmap)FullBitmap.Clone();
        idBackup = new Dictionary<Guid, BitmapItem>(m_id_list);

        // Shift all items after this one back by one
        BitmapData bitdata = FullBitmap.LockBits(
            new Rectangle(0,
                0,
                FullBitmap.Width,
                FullBitmap.Height),
            System.Drawing.Imaging.ImageLockMode.ReadWrite,
            FullBitmap.PixelFormat);
        // Rows are addressed as Width times four bytes, the 4-byte layout used throughout this
        // class.
        int allbytes = bitdata.Width * bitdata.Height * BYTES_PER_PIXEL;
        byte[] sBits = new byte[allbytes];
        Marshal.Copy(bitdata.Scan0, sBits, 0, allbytes);
        // Cells are moved in ascending order, so each source is read before it is overwritten.
        // Example with 4 cells per row: deleting index 2 moves 3 to 2, then 4 (row 1, col 0) to 3
        // (row 0, col 3), and so on.
        for (int i = item.m_index + 1; i < n && i <= m_id_list.Count; i++)
        {
          int fromIndex_row = i / (FullBitmap.Width / ItemSize.Width);
          int fromIndex_col = i - (fromIndex_row * (FullBitmap.Width / ItemSize.Width));

          // Move onto the previous item
          int toIndex_row = (i - 1) / (FullBitmap.Width / ItemSize.Width);
          int toIndex_col = (i - 1) - (toIndex_row * (FullBitmap.Width / ItemSize.Width));
          int bytesPerRow = (FullBitmap.Width * BYTES_PER_PIXEL);
          for (int j = 0; j < ItemSize.Height; j++)
          {
            int fromIndex_r = (fromIndex_row * ItemSize.Height + j) * bytesPerRow;
            int toIndex_r = (toIndex_row * ItemSize.Height + j) * bytesPerRow;
            for (int k = 0; k < ItemSize.Width; k++)
            {
              int fromIndex_c = fromIndex_r + (fromIndex_col * ItemSize.Width + k) * BYTES_PER_PIXEL;
              int toIndex_c = toIndex_r + (toIndex_col * ItemSize.Width + k) * BYTES_PER_PIXEL;
              sBits[toIndex_c] = sBits[fromIndex_c];
              sBits[toIndex_c + 1] = sBits[fromIndex_c + 1];
              sBits[toIndex_c + 2] = sBits[fromIndex_c + 2];
              sBits[toIndex_c + 3] = sBits[fromIndex_c + 3];
            }
          }
        }
        Marshal.Copy(sBits, 0, bitdata.Scan0, allbytes);
        FullBitmap.UnlockBits(bitdata);

        // Update id's and indices accordingly
        m_id_list.Remove(guid);

        // Update all indices after it by one
        Guid[] guids = new Guid[m_id_list.Count];
        m_id_list.Keys.CopyTo(guids, 0);

        BitmapItem[] items = new BitmapItem[m_id_list.Count];
        m_id_list.Values.CopyTo(items, 0);
        for (int i = 0; i < items.Length; i++)
        {
          // Cached extracted bitmaps are kept, since the image itself did not change.
          if (items[i].m_index > item.m_index)
            m_id_list[guids[i]] = new BitmapItem(items[i].m_index - 1, items[i].m_bitmap);
        }
      }
      catch (Exception ex)
      {
        HostUtils.ExceptionReport(ex);
        // Reverts to the snapshots so the ids and cells stay consistent after a partial shift.
        if (null != bmpBackup)
        {
          FullBitmap.Dispose();
          FullBitmap = bmpBackup;
        }
        if (null != idBackup)
        {
          m_id_list.Clear();
          foreach (KeyValuePair<Guid, BitmapItem> pair in idBackup)
            m_id_list.Add(pair.Key, pair.Value);
        }
        return;
      }
      // On success the snapshots are no longer needed.
      if (null != bmpBackup)
        bmpBackup.Dispose();
      if (null != idBackup)
        idBackup.Clear();
    }

    /// <summary>
    /// Raised after a cell has been redrawn, with this collection and the item's id.
    /// </summary>
    public event Action<BitmapCollection, Guid> OnSetItemBitmap;

    /// <summary>
    /// Draws bmp into the item's cell, scaling it when its size differs. The cached extracted copy
    /// is dropped first, even on paths that then return false or throw.
    /// </summary>
    public bool SetItemBitmap(Guid guid, Bitmap bmp)
    {
      // Maybe we don't know about this bitmap
      if (Guid.Empty == guid)
        return false;

      BitmapItem item;
      if (!m_id_list.TryGetValue(guid, out item))
        return false;

      // Drop the cached extracted bitmap
      if (null != item.m_bitmap)
        m_id_list[guid] = new BitmapItem(item.m_index, null);

      if (null == bmp)
        throw new ArgumentNullException("bmp");

      if (null == FullBitmap)
        return false;

      if (item.m_index < 0)
        return false;

      if (item.m_index >= CountFromBitmapSize)
        return false;

      Graphics g = Graphics.FromImage(FullBitmap);
      int startRow = item.m_index / (FullBitmap.Width / ItemSize.Width);
      int startCol = item.m_index - (startRow * (FullBitmap.Width / ItemSize.Width));

      g.InterpolationMode = InterpolationMode.HighQualityBicubic;
      g.CompositingMode = CompositingMode.SourceCopy;

      Rectangle rectDestination = new Rectangle(startCol * ItemSize.Width, startRow * ItemSize.Height, ItemSize.Width, ItemSize.Height);

      // Same size: copied 1:1 with SourceCopy, so the cell's old pixels, alpha included, are fully
      // replaced.
      if (bmp.Size == ItemSize)
      {
        g.DrawImage(bmp,
          rectDestination,
          new Rectangle(0, 0, bmp.Width, bmp.Height),
          GraphicsUnit.Pixel);
      }
      else
      {
        try
        {
          using (var wrapModeAttribute = new ImageAttributes())
          {
            // TileFlipXY mirrors the source at its edges, so bicubic sampling near the border does
            // not pull in transparent pixels from outside the image.
            wrapModeAttribute.SetWrapMode(WrapMode.TileFlipXY);
            // Three points give the upper-left, upper-right and lower-left corners of the target,
            // as this DrawImage overload expects.
            Point[] ptaDestination = new Point[] {
              new Point(rectDestination.Left, rectDestination.Top),
              new Point(rectDestination.Right, rectDestination.Top),
              new Point(rectDestination.Left, rectDestination.Bottom)
            };
            g.DrawImage(bmp, ptaDestination, new Rectangle(0, 0, bmp.Width, bmp.Height), GraphicsUnit.Pixel, wrapModeAttribute);
          }
        }
        catch (Exception ex)
        {
          HostUtils.ExceptionReport(ex);
        }
      }
      g.Dispose();

      // State "dirty" flag must be set by whatever's instigating the call to
      // SetItemBitmap
      if (null != m_parent_rui_file)
        m_parent_rui_file.Bitmaps.ClearCachedBitmap(guid);

      // Trigger update to caches
      if (null != OnSetItemBitmap)
        OnSetItemBitmap(this, guid);

      return true;
    }

    /// <summary>
    /// Prefers the cached extracted bitmap, which may be a scaled fallback, and otherwise draws the
    /// cell straight from FullBitmap. Returns true even when neither exists; exceptions are
    /// reported and give false.
    /// </summary>
    public bool DrawItem(Graphics g, Point ptDestination, Guid guid)
    {
      try
      {
        BitmapItem item;
        if (!m_id_list.TryGetValue(guid, out item))
          return false;

        if (item.m_index < 0)
          return false;

        CompositingMode saveMode = g.CompositingMode;
        InterpolationMode saveInterpMode = g.InterpolationMode;

        g.CompositingMode = CompositingMode.SourceOver;
        // Nearest neighbour at scale 1 keeps icon pixels crisp; higher scales use smoother
        // interpolation.
        g.InterpolationMode = RhInteropServices.DpiScaleIsOne ? InterpolationMode.NearestNeighbor : InterpolationMode.High;

        Bitmap bmp = CachedExtractedBitmap(guid);
        if (null != bmp)
        {
          if (RhInteropServices.DpiScaleIsOne)
            g.DrawImageUnscaled(bmp, ptDestination);
          else
          {
            // Width is used for both sides; for example, 24 at scale 1.5 draws 36 by 36.
            int possibleDpiSize = (int) ((float) ItemSize.Width * RhInteropServices.DpiScale);
            g.DrawImage(bmp, ptDestination.X, ptDestination.Y, possibleDpiSize, possibleDpiSize);
          }
        }
        else if (null != FullBitmap)
        {

          int startRow = item.m_index / (FullBitmap.Width / ItemSize.Width);
          int startCol = item.m_index - (startRow * (FullBitmap.Width / ItemSize.Width));
          g.DrawImage(FullBitmap,
            ptDestination.X,
            ptDestination.Y,
            new Rectangle(startCol * ItemSize.Width, startRow * ItemSize.Height, ItemSize.Width, ItemSize.Height),
            GraphicsUnit.Pixel);
        }

        g.InterpolationMode = saveInterpMode;
        g.CompositingMode = saveMode;
        return true;
      }
      catch (Exception ex)
      {
        HostUtils.ExceptionReport(ex);
      }
      return false;
    }

    /// <summary>
    /// Stretches the cell from FullBitmap into the rectangle, with no cache and no fallback from
    /// other sizes.
    /// </summary>
    public bool DrawItem(Graphics g, Rectangle rDestination, Guid guid)
    {
      BitmapItem item;
      if (FullBitmap == null || !m_id_list.TryGetValue(guid, out item))
        return false;

      if (item.m_index < 0)
        return false;

      int startRow = item.m_index / (FullBitmap.Width / ItemSize.Width);
      int startCol = item.m_index - (startRow * (FullBitmap.Width / ItemSize.Width));
      CompositingMode saveMode = g.CompositingMode;
      g.CompositingMode = CompositingMode.SourceOver;
      g.DrawImage(FullBitmap,
        rDestination,
        new Rectangle(startCol * ItemSize.Width, startRow * ItemSize.Height, ItemSize.Width, ItemSize.Height),
        GraphicsUnit.Pixel);
      g.CompositingMode = saveMode;
      return true;
    }

    /// <summary>
    /// Counts only whole cells; for example, 6000 by 48 with 24-pixel items gives 250 times 2,
    /// which is 500. Partial cells at the edges are ignored.
    /// </summary>
    private int CountFromBitmapSize
    {
      get
      {
        if (FullBitmap == null)
          return 0;

        return (FullBitmap.Width / ItemSize.Width) * (FullBitmap.Height / ItemSize.Height);
      }
    }

    /// <summary>
    /// Write the bitmap to file
    /// </summary>
    /// <param name="filename"></param>
    public bool ExportToPngFile(string filename)
    {
      if (string.IsNullOrEmpty(filename) || null == FullBitmap)
        return false;

      try
      {
        if (File.Exists(filename))
          File.Delete(filename);
        FullBitmap.Save(filename, ImageFormat.Png);
      }
      catch
      {
        return false;
      }
      return true;
    }

    /// <remarks>Forces new bitmaps to be created if there is insufficient space</remarks>
    public bool InternalAppendBlankItems(int iGrowBy)
    {
      if (null == FullBitmap)
      {
        // Create a brand new bitmap
        int width = Math.Min(iGrowBy, GROW_SIZE) * ItemSize.Width;
        int height = ItemSize.Height;
        if (iGrowBy > GROW_SIZE)
        {
          int iFullHeightColumns = iGrowBy / GROW_SIZE;
          if (iFullHeightColumns * GROW_SIZE < iGrowBy)
            iFullHeightColumns += 1;
          height *= iFullHeightColumns;
        }
        FullBitmap = new System.Drawing.Bitmap(width, height, PixelFormat.Format32bppPArgb);
      }
      else if (m_id_list.Count + iGrowBy > CountFromBitmapSize)
      {
        // Append more images
        int width = FullBitmap.Width;
        int height = ItemSize.Height;

        // How many items fit in one row of the existing bitmap?
        int numFullHeightColumns = FullBitmap.Width / ItemSize.Width;
        if (m_id_list.Count + iGrowBy > numFullHeightColumns)
        {
          // We know we are going to have to make more vertical space regardless
          int iTotalCols = (m_id_list.Count + iGrowBy) / numFullHeightColumns;
          if (iTotalCols * numFullHeightColumns < m_id_list.Count + iGrowBy)
            iTotalCols += 1;
          height *= iTotalCols;
        }
        
        Bitmap tmpbmp;
        try
        {
          tmpbmp = new Bitmap(width, height, PixelFormat.Format32bppPArgb);
          Graphics g = Graphics.FromImage(tmpbmp);

          g.Clear(System.Drawing.Color.Gray);
          g.Clear(System.Drawing.Color.Transparent);
          g.InterpolationMode = InterpolationMode.High;
          g.CompositingMode = CompositingMode.SourceCopy;

          Rectangle bmpWholeRect = new Rectangle(0, 0, FullBitmap.Width, FullBitmap.Height);
          // SourceCopy copies the old cells, alpha included, into the top-left of the larger
          // image.
          g.DrawImage(FullBitmap, bmpWholeRect, bmpWholeRect, GraphicsUnit.Pixel);
          FullBitmap.Dispose();
          FullBitmap = null;

          g.Dispose();
        }
        catch (Exception ex)
        {
          HostUtils.ExceptionReport(ex);
          return false;
        }
        // The setter takes ownership of the new bitmap.
        FullBitmap = tmpbmp;
      }
      return true;
    }

    /// <summary>
    /// The new item's index is the current count, which is the next free cell when the existing
    /// indexes run from 0 to Count - 1. Returns true even if SetItemBitmap returns false, and a
    /// null bmp throws only after the id has been added.
    /// </summary>
    public bool InternalAddItem(Guid guid, Bitmap bmp)
    {
      if (!InternalAppendBlankItems(1))
        return false;
      m_id_list.Add(guid, new BitmapItem(m_id_list.Count));
      SetItemBitmap(guid, bmp);

      return true;
    }


    /// <summary>
    /// Holds the base64 text read from XML until the FullBitmap getter decodes it.
    /// </summary>
    private string m_encoded_bitmap;
    private Bitmap m_full_bitmap;
    private RuiFile m_parent_rui_file;
    private const string NODE_BITMAPITEM = "bitmap_item";
    private const string NODE_BITMAP = "bitmap";

    /// <summary>
    /// Dispatches each child node; children with other names are ignored.
    /// </summary>
    public void Parse(XmlNode node)
    {
      foreach (XmlNode n in node)
        ParseItems(n);
    }

    /// <param name="node">BitmapCollection's node</param>
    private void ParseItems(XmlNode node)
    {
      switch (node.Name)
      {
        case NODE_BITMAPITEM:
          {
            // Read <Item> node info within a single <BitmapCollection> file
            // fail silently
            Guid id;
            // A missing or unreadable guid attribute skips only this item.
            if (!StringParse.TryGetAttributeGuid(node, "guid", out id))
              return;

            // Legacy rui files omitted the index attribute and expected
            // it to be generated based on the number of parsed tokens
            int index = m_id_list.Count;
            // Newer rui files specify an index in order for us to ignore
            // bitmap dimensions on read
            StringParse.GetNodeAttributeInt(node, "index", ref index);

            // Dictionary.Add throws on a duplicate guid.
            m_id_list.Add(id, new BitmapItem(index, null));
            break;
          }
        case NODE_BITMAP:
          {
            int item_width = ItemSize.Width;
            int item_height = ItemSize.Height;
            StringParse.GetNodeAttributeInt(node, "item_width", ref item_width);
            StringParse.GetNodeAttributeInt(node, "item_height", ref item_height);
            // The cell grid only lines up at this collection's item size, so a mismatch is
            // rejected outright.
            if (item_width != ItemSize.Width || item_height != ItemSize.Height)
              throw new ApplicationException("invalid bitmap size");

            // Only stored here; decoding waits until FullBitmap is first read.
            m_encoded_bitmap = node.InnerText;
            break;
          }
      }
    }

    /// <summary>
    /// Writes the item size, one bitmap_item per id with its explicit index, then the image as
    /// base64 PNG. Reading FullBitmap here decodes any still-pending text first, so unchanged data
    /// is re-encoded. If encoding fails, the bitmap element is written empty.
    /// </summary>
    public void Write(System.Xml.XmlWriter writer, string elementName)
    {
      writer.WriteStartElement(elementName);
      writer.WriteAttributeString("item_width", m_item_size.Width.ToString());
      writer.WriteAttributeString("item_height", m_item_size.Height.ToString());

      // We have all these item indices
      foreach (KeyValuePair<Guid, BitmapItem> kv in m_id_list)
      {
        writer.WriteStartElement(NODE_BITMAPITEM);
        writer.WriteAttributeString("guid", kv.Key.ToString());
        writer.WriteAttributeString("index", kv.Value.m_index.ToString());
        writer.WriteEndElement();
      }

      writer.WriteStartElement(NODE_BITMAP);
      if (FullBitmap != null)
      {
        try
        {
          using (MemoryStream ms = new MemoryStream())
          {
            FullBitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            byte[] buf = ms.ToArray();
            if (buf != null && buf.Length > 0)
              writer.WriteString(Convert.ToBase64String(buf, Base64FormattingOptions.InsertLineBreaks));
          }
        }
        catch (Exception ex)
        {
          HostUtils.ExceptionReport(ex);
        }
      }
      writer.WriteEndElement();

      writer.WriteEndElement();
    }

    /// <summary>
    /// Releases the bitmap and clears the ids; the collection cannot be used afterwards because the
    /// dictionary reference is gone.
    /// </summary>
    public void Dispose()
    {
      if (m_id_list != null)
        m_id_list.Clear();

      m_id_list = null;

      if (null != m_full_bitmap)
        m_full_bitmap.Dispose();

      m_full_bitmap = null;
      m_parent_rui_file = null;
    }

    /// <summary>
    /// Intended to be used like this:
    ///  BitmapCollection imageListClone = imageList.Clone();
    ///  imageListClone.OnSetItemBitmap += your_panel_instance.OnSetButtonBitmap;
    ///  CommandBarButtonColors options = new CommandBarButtonColors();
    ///  ctl.UpdateButtonColorOptions(ref options);
    ///  your_panel_instance.Bitmaps = imageListClone;
    /// </summary>
    public BitmapCollection Clone()
    {
      BitmapCollection clone = new BitmapCollection(m_parent_rui_file, m_item_size);

      // Copy id list
      clone.m_id_list.Clear();
      foreach (var entry in m_id_list)
        clone.m_id_list.Add(entry.Key, entry.Value);

      // Make a copy of the full sized bitmap
      if (null != clone.m_full_bitmap)
        clone.m_full_bitmap.Dispose();
      clone.FullBitmap = null;
      if (null != FullBitmap)
        clone.FullBitmap = FullBitmap.Clone(new Rectangle(0, 0, FullBitmap.Width, FullBitmap.Height), FullBitmap.PixelFormat);

      return clone;
    }

    /// <summary>
    /// Only the ids are removed; FullBitmap is left as it is.
    /// </summary>
    public void ClearIdList() 
    {
      m_id_list.Clear();
    }

    /// <summary>
    /// Registers id at the next index without growing or drawing into FullBitmap; until enough
    /// cells exist, extraction for it returns null.
    /// </summary>
    public void AddBlankItem(Guid id)
    {
      m_id_list.Add(id, new BitmapItem(m_id_list.Count));
    }
  }
}
