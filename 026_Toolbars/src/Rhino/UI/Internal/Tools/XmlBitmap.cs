using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Drawing.Imaging;
using Rhino.UI.XML;
using Rhino.Runtime;
using Toolbars;

namespace Rhino.UI.Internal.Tools
{
  /// <summary>
  /// Holds many equally sized icons packed left to right, top to bottom in one shared bitmap; each
  /// GUID maps to a cell index in that grid.
  /// </summary>
  internal class XmlBitmap : IDisposable
  {
    #region members
    protected Bitmap m_Bitmap = null;
    protected System.Drawing.Size m_ItemSize = BitmapCollection.NormalBitmapSize;
    protected Dictionary<Guid, BitmapItem> m_IDList = new Dictionary<Guid, BitmapItem>();
    #endregion

    #region ctor
    /// <summary>
    /// Every icon in the strip must be cx by cy; Parse throws if the stored item size differs.
    /// </summary>
    public XmlBitmap(int cx, int cy)
    {
      m_ItemSize.Width = cx;
      m_ItemSize.Height = cy;
    }
    #endregion

    #region IDisposable Members
    /// <summary>
    /// Use this function to release all unmanaged resources
    /// </summary>
    public void Dispose()
    {
      if (null != m_IDList)
        m_IDList.Clear();

      m_IDList = null;

      if (null != m_Bitmap)
        m_Bitmap.Dispose();
      m_Bitmap = null;
    }
    #endregion

    /// <summary>
    /// Use this function to initialize all managed and unmanaged resources
    /// </summary>
    public bool Parse(XmlNode node)
    {
      bool rc = true;

      if (null == node)
        rc = false;

      if (rc)
      {
        // A null node returns false before this loop, so children are only walked for a real node.
        for (XmlNode childNode = node.FirstChild; null != childNode; childNode = childNode.NextSibling)
        {
          ParseItems(childNode);
        }
      }
      return rc;
    }
    public void ParseItems(XmlNode node)
    {
      // Element names are matched case-insensitively; unknown elements are ignored.
      if (!string.IsNullOrEmpty(node.Name))
      {
        if (0 == string.Compare(node.Name, "bitmap_item", true))
        {
          Guid itemGuid = Guid.Empty;
          if (StringParse.GetNodeAttributeGuid(node, "guid", ref itemGuid))
          {
            // An item without an index attribute takes the next position in list order.
            int item_index = m_IDList.Count;
            StringParse.GetNodeAttributeInt(node, "index", ref item_index);
            // Dictionary.Add throws on a duplicate guid, so repeated bitmap_item entries abort
            // parsing.
            m_IDList.Add(itemGuid, new BitmapItem(item_index, null));
          }
        }
        else if (!string.IsNullOrEmpty(node.Name)
                && 0 == string.Compare(node.Name, "bitmap", true))
        {
          // read in the size of the bitmaps and make sure they match the given size
          int item_width = m_ItemSize.Width;
          int item_height = m_ItemSize.Height;
          XmlHelpers.GetNodeAttributeInt(node, "item_width", ref item_width);
          XmlHelpers.GetNodeAttributeInt(node, "item_height", ref item_height);

          // Rejecting a size mismatch keeps cell arithmetic valid: index-to-cell maths assumes the
          // stored grid uses m_ItemSize.
          if (item_width != m_ItemSize.Width)
            throw new ArgumentOutOfRangeException("width");

          if (item_height != m_ItemSize.Height)
            throw new ArgumentOutOfRangeException("height");

          // base64 encoded bitmap image
          if (!string.IsNullOrEmpty(node.InnerText))
          {
            try
            {
              // convert the data to a byte array
              byte[] bufferArray = Convert.FromBase64String(node.InnerText);
              // An image smaller than one cell is discarded and the previous bitmap is kept.
              if (bufferArray.Length > 0)
              {
                // create a bitmap from the byte array
                Bitmap tempBitmap = new Bitmap(new MemoryStream(bufferArray));
                if (null != tempBitmap && (tempBitmap.Width >= m_ItemSize.Width && tempBitmap.Height >= m_ItemSize.Height) )
                {
                  // Skip bitmaps that are too small, otherwise assign it to the local member
                  if (null != m_Bitmap)
                  {
                    m_Bitmap.Dispose();
                  }
                  m_Bitmap = tempBitmap;
                }
              }
            }
            catch(System.Exception ex)
            {
              // Bad base64 or undecodable image data is reported, not thrown, leaving any earlier
              // bitmap in place.
              HostUtils.ExceptionReport(ex);
            }
          }
        }
      }
    }

    public bool AddItem(Guid guid, System.Drawing.Bitmap bmp )
    {
      bool rc = true;
      // The grid only grows when the new item would not fit in the existing cells.
      if ((m_IDList.Count + 1) > CountFromBitmapSize)
      {
        rc = AppendBlankItems(1);
      }
      if (rc)
      {
        // The new item's index equals the count before adding, so indexes stay dense when items
        // are only added.
        m_IDList.Add(guid, new BitmapItem(m_IDList.Count));
        SetItemBitmap(guid, bmp);
        return true;
      }
      return false;
    }

    public bool AppendBlankItems(int iGrowBy)
    {
      if (null == m_Bitmap)
      {
        // A first allocation is at most GrowSize cells wide; more items wrap into extra rows. For
        // example, 600 items at 16 pixels give 250*16 = 4000 pixels wide and ceil(600/250) = 3
        // rows, 48 pixels high.
        int width = System.Math.Min(iGrowBy, GrowSize) * m_ItemSize.Width;
        int height = m_ItemSize.Height;

        if (iGrowBy > GrowSize)
        {
          int mult = iGrowBy / GrowSize;
          if (mult * GrowSize < iGrowBy)
            mult++;

          height *= mult;
        }

        m_Bitmap = new Bitmap(width, height, NewBitmapPixelFormat);
        if (m_Bitmap == null)
          throw new Exception("Error creating bitmap");

        return true;
      }
      else if ( (m_IDList.Count + iGrowBy) > CountFromBitmapSize)
      {
        // Growth keeps the current width and only adds rows, so existing cells keep their row and
        // column and their indexes stay valid.
        int cx = m_Bitmap.Width;
        int cy = m_ItemSize.Height;
        
        // How many items fit on a single line
        int iItemsPerLine = m_Bitmap.Width / m_ItemSize.Width;
        if ((m_IDList.Count + iGrowBy) > iItemsPerLine )
        {
          // Rows needed are rounded up: 251 items at 250 per line need 2 rows.
          int mult = (m_IDList.Count + iGrowBy) / iItemsPerLine;
          if (mult * iItemsPerLine < (m_IDList.Count + iGrowBy))
            mult++;

          cy *= mult;
        }
          
        try
        {
          // create the new bitmap

          Bitmap tmp = new Bitmap(cx, cy, PixelFormat.Format32bppPArgb);
          using (var gc = System.Drawing.Graphics.FromImage(tmp))
          {
            gc.Clear(System.Drawing.Color.Gray);
            // Clearing to transparent makes new cells empty; the gray clear is overwritten by it.
            gc.Clear(System.Drawing.Color.Transparent);
            gc.InterpolationMode = global::System.Drawing.Drawing2D.InterpolationMode.High;
            // SourceCopy copies alpha as is rather than blending old icons onto the background.
            gc.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;

            System.Drawing.Rectangle source_rect = new System.Drawing.Rectangle(0, 0, m_Bitmap.Width, m_Bitmap.Height);
            gc.DrawImage(m_Bitmap, source_rect, source_rect, System.Drawing.GraphicsUnit.Pixel);
          }
          // delete the old bitmap
          m_Bitmap.Dispose();
          m_Bitmap = tmp;
        }
        catch
        {
          return false;
        }
      }

      return true;
    }

    public bool SetItemBitmap(Guid guid, System.Drawing.Bitmap bmp)
    {
      if (Guid.Empty == guid)
        return false;

      BitmapItem itemID;
      if (false == m_IDList.TryGetValue(/*in*/ guid, /*out*/ out itemID))
        return false;

      // Any bitmap held on the item is dropped and only the index is kept, because the pixels now
      // live in the shared strip.
      if (null != itemID.m_Bitmap)
      {
        // Replace the bitmap reference for the item with null now that it's
        // safely in the collective bitmap
        m_IDList[guid] = new BitmapItem(itemID.m_Index);
      }

      if (null == bmp)
        throw new ArgumentNullException("bmp");

      // A missing strip or an index outside the grid returns false without drawing.
      if (null == m_Bitmap || (itemID.m_Index < 0 || itemID.m_Index >= CountFromBitmapSize))
        return false;

      using (var gc = System.Drawing.Graphics.FromImage(m_Bitmap))
      {
        // calculate what horz \ vert item it is in
        int ver = itemID.m_Index / (m_Bitmap.Width / m_ItemSize.Width);
        int horz = itemID.m_Index - (ver * (m_Bitmap.Width / m_ItemSize.Width));

        gc.InterpolationMode = global::System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
        gc.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;

        var image_rect = new System.Drawing.Rectangle((horz * m_ItemSize.Width), (ver * m_ItemSize.Height), m_ItemSize.Width, m_ItemSize.Height);

        // An exact-size image is copied one to one; other sizes are stretched to fill the cell.
        if (bmp.Size == m_ItemSize)
        {
          gc.DrawImage(bmp, image_rect, new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.GraphicsUnit.Pixel);
        }
        else
        {
          // Resize the bitmap using DrawImage with an ImageAttributes object
          try
          {
            using (var wrap = new System.Drawing.Imaging.ImageAttributes())
            {
              // This code causes the entire image to be stretched, but since we are comparing bitmaps that 
              // are 16 pixels wide, 24 pixels wide or 32 pixels wide, the stretch is small. Also
              // at 24 and 32 pixels we would like a high quality bilinear stretch regardless of whether
              // the image is a square <or> has a slightly off aspect ratio.
              wrap.SetWrapMode(global::System.Drawing.Drawing2D.WrapMode.TileFlipXY);
              System.Drawing.Point[] destinationPoints = new System.Drawing.Point[]{
                new System.Drawing.Point(image_rect.Left, image_rect.Top),
                new System.Drawing.Point(image_rect.Right, image_rect.Top),
                new System.Drawing.Point(image_rect.Left, image_rect.Bottom)
              };

              gc.DrawImage(bmp, destinationPoints, new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.GraphicsUnit.Pixel, wrap);
            }
          }
          catch (Exception ex)
          {
            HostUtils.ExceptionReport(ex);
          }
        }
      }

      return true;
    }

    public System.Drawing.Bitmap ExtractBitmap(Guid guid)
    {
      BitmapItem iID;
      if (null == m_Bitmap || 
          false == m_IDList.TryGetValue(guid, out iID) ||
          iID.m_Index < 0 ||
          iID.m_Index >= CountFromBitmapSize)
        return null;

      // The new icon uses the strip's pixel format so the byte copy below lines up pixel for
      // pixel.
      System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(m_ItemSize.Width, m_ItemSize.Height, m_Bitmap.PixelFormat);

      ExtractBitmap(guid, ref bmp);
      return bmp;
    }

    public bool ExtractBitmap(Guid guid, ref System.Drawing.Bitmap bmp)
    {
      BitmapItem iID;
      if (null == m_Bitmap || 
          false == m_IDList.TryGetValue(guid, out iID) ||
          iID.m_Index < 0 ||
          iID.m_Index >= CountFromBitmapSize)
        return false;

      // A null destination is not filled, but the call still returns true.
      if (null != bmp)
      {
        // Copy the pixels from the main bitmap to the new one by hand. Using DrawImage in .Net
        // causes the alpha to get flattened even if you are pulling from a 32-bit bitmap
        // and drawing to another 32-bit bitmap
        System.Drawing.Imaging.BitmapData data_src = m_Bitmap.LockBits(new System.Drawing.Rectangle(0, 0, m_Bitmap.Width, m_Bitmap.Height), ImageLockMode.ReadWrite, m_Bitmap.PixelFormat);
        System.Drawing.Imaging.BitmapData data_dst = bmp.LockBits(new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadWrite, bmp.PixelFormat);

        if (null != data_src && null != data_dst)
        {
          // Pointer to the first byte of the first pixel
          IntPtr pBitSrc = data_src.Scan0;
          IntPtr pBitDst = data_dst.Scan0;

          // Buffer sizes assume 4 bytes per pixel with stride equal to width times 4, which holds
          // for the 32-bit formats used here.
          int buffer_size_src = data_src.Width * data_src.Height * PixelSizeInBytes;
          byte[] buffer_src = new byte[buffer_size_src];

          int buffer_size_dst = data_dst.Width * data_dst.Height * PixelSizeInBytes;
          byte[] buffer_dst = new byte[buffer_size_dst];
          System.Runtime.InteropServices.Marshal.Copy(pBitSrc, buffer_src, 0, buffer_size_src);

          // How many items fit on a single line
          int ver = iID.m_Index / (m_Bitmap.Width / m_ItemSize.Width);
          int horz = iID.m_Index - (ver * (m_Bitmap.Width / m_ItemSize.Width));

          int horz_offset = horz * m_ItemSize.Width;
          int ver_offset = ver * m_ItemSize.Height;
          for (var src_row = 0; src_row < bmp.Height; ++src_row)
          {
            // This destination code is working with the full-sized destination bitmap
            int row_offset_dst = (ver_offset + src_row) * data_src.Stride;
            // From here ver and horz are reused as destination byte offsets, not grid coordinates.
            ver = src_row * data_dst.Stride;
            for (var src_col = 0; src_col < bmp.Width; ++src_col)
            {
              horz = ver + (src_col * PixelSizeInBytes);
              int col_offset_dst = row_offset_dst + ((horz_offset + src_col) * PixelSizeInBytes);
              // Copy the pixels from the temporary bitmap to the new one
              buffer_dst[horz + 0] = buffer_src[col_offset_dst + 0];
              buffer_dst[horz + 1] = buffer_src[col_offset_dst + 1];
              buffer_dst[horz + 2] = buffer_src[col_offset_dst + 2];
              buffer_dst[horz + 3] = buffer_src[col_offset_dst + 3];
            }
          }
          // Unlocking after the copy-back writes the edited pixels into the destination bitmap.
          System.Runtime.InteropServices.Marshal.Copy(buffer_dst, 0, pBitDst, buffer_size_dst);
        }
        if (null != data_src)
          m_Bitmap.UnlockBits(data_src);

        if (null != data_dst)
          bmp.UnlockBits(data_dst);
      }

      return true;
    }

    /// <summary>
    /// Returns false on an empty name, no bitmap, or any delete or save failure instead of
    /// throwing.
    /// </summary>
    internal bool ExportToPNGFile(string sFileName)
    {
      if (string.IsNullOrEmpty(sFileName) || null == m_Bitmap)
        return false;

      try
      {
        // Do this in case the file already exists, and sFileName was given
        // as a path because GDI+ throws an exception...
        if (File.Exists(sFileName))
          File.Delete(sFileName);

        // Save the file as a PNG for the localization tool
        m_Bitmap.Save(sFileName, ImageFormat.Png);
      }
      catch
      {
        return false;
      }
      return true;
    }
    #region help functions

    public Dictionary<Guid, BitmapItem> IdList
    {
      get { return m_IDList; }
    }

    public System.Drawing.Size ItemSize
    {
      get { return m_ItemSize; }
    }

    public PixelFormat NewBitmapPixelFormat
    {
      // Since this is an icon library, we would prefer all the icons to 
      // use a single 32-bit pixel format for blending.
      get { return PixelFormat.Format32bppPArgb; }
    }

    /// <summary>
    /// Only whole cells count; partial rows or columns at the edges are ignored.
    /// </summary>
    public int CountFromBitmapSize
    {
      get
      {
        if (null == m_Bitmap)
          return 0;

        return ((m_Bitmap.Width / ItemSize.Width) * (m_Bitmap.Height / ItemSize.Height));
      }
    }

    public void ReplaceInDocument(System.Xml.XmlDocument doc, System.Xml.XmlNode nodeMain)
    {
      // All old children and attributes are removed, so the node is rebuilt only from this object.
      nodeMain.RemoveAll();
      doc.SetNamedNodeAttribute(nodeMain, "item_width", ItemSize.Width.ToString());
      doc.SetNamedNodeAttribute(nodeMain, "item_height", ItemSize.Height.ToString());

      // The order follows dictionary enumeration; on reload each item's index attribute restores
      // its cell.
      foreach (var item in m_IDList)
      {
        System.Xml.XmlNode item_node = doc.CreateElement("bitmap_item");
        XmlNode child_node = nodeMain.AppendChild(item_node);
        doc.SetNamedNodeAttribute(child_node, "guid", item.Key.ToString());
        doc.SetNamedNodeAttribute(child_node, "index", item.Value.m_Index.ToString());
      }

      // Write the bitmap
      System.Xml.XmlNode new_node = doc.CreateElement("bitmap");
      XmlNode current_node = nodeMain.AppendChild(new_node);

      if (null != m_Bitmap)
      {
        MemoryStream ms = new MemoryStream();
        m_Bitmap.Save(ms, global::System.Drawing.Imaging.ImageFormat.Png);

        // GetBuffer returns the stream's whole internal array, which can be longer than the PNG
        // written.
        byte[] bytes = ms.GetBuffer();
        if (null != bytes)
        {
          // Write out a base64 encoded buffer with CR\LF placed into the buffer so it's not so large on one line
          if (bytes.Length > 0)
            current_node.InnerText = Convert.ToBase64String(bytes, global::System.Base64FormattingOptions.InsertLineBreaks);
        }
      }
    }

    public int IDCount
    {
      get { return m_IDList.Count; }
    }

    public int GrowSize
    {
      // Cells per row when a strip is first created.
      get { return 250; }
    }
    #endregion

    #region BitmapItem
    /// <summary>
    /// A value type, so changes must be written back into the dictionary, as SetItemBitmap does.
    /// </summary>
    internal struct BitmapItem
    {
      #region members
      public int m_Index;
      public Bitmap m_Bitmap;
      #endregion

      #region ctor
      public BitmapItem(int iIndex)
      {
        m_Index = iIndex;
        m_Bitmap = null;
      }
      public BitmapItem(int iIndex, Bitmap bitmap)
      {
        m_Index = iIndex;
        m_Bitmap = bitmap;
      }
      #endregion
    }
    #endregion

    #region accessor
    /// <summary>
    /// Always 4, taken from the 32-bit premultiplied format rather than the strip's actual format.
    /// </summary>
    protected int PixelSizeInBytes { get { return global::System.Drawing.Image.GetPixelFormatSize(PixelFormat.Format32bppPArgb) / 8; } }
    #endregion
  }
}
