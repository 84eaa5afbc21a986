using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Xml;
using System.Security.Permissions;
using Rhino.UI.Controls;

namespace Toolbars {
  /// <summary>
  /// Holds three parallel BitmapCollection instances (small, normal, large) that share item ids;
  /// every add, delete and clear touches all three so an id valid in one is valid in the others.
  /// </summary>
  internal sealed class BitmapCollections : IDisposable {
    internal enum CollectionImageSize : int { Small = 0, Medium = 1, Large = 2 }

    public static string RuiFileNodeName => "bitmaps";

    public static BitmapCollections CreateFromXmlNode(RuiFile parentFile, XmlNode node) {
      if (node.Name != RuiFileNodeName) {
        return null;
      }

      var bitmaps = new BitmapCollections(parentFile);
      bitmaps.ParseBitmaps(node);
      return bitmaps;
    }

    /// <summary>
    /// Create a blank set of collections with the familiar 16,24,32(normal) sizes
    /// </summary>
    /// <param name="file"></param>
    public BitmapCollections(RuiFile file) {
      m_small_collection = new BitmapCollection(file, BitmapCollection.SmallBitmapSize);
      m_medium_collection = new BitmapCollection(file, BitmapCollection.NormalBitmapSize);
      m_large_collection = new BitmapCollection(file, BitmapCollection.LargeBitmapSize);
    }

    /// <summary>
    /// Add a new item to the collection. In order for this to complete succesfully,
    /// you must provide a small, normal, and large bitmap. Each bitmap must be square.
    /// </summary>
    /// <param name="bmpSmall">Small bitmap to add to collection. Must be square and 16x16 pixels.</param>
    /// <param name="bmpNormal">Normal bitmap to add to collection. Must be square and 24x24 pixels.</param>
    /// <param name="bmpLarge">Large bitmap to add to collection. Must be square and 32x32 pixels.</param>
    /// <returns>The Guid assigned to the new item.</returns>
    public Guid AddItem(Bitmap bmpSmall, Bitmap bmpNormal, Bitmap bmpLarge) {
      if (bmpSmall == null) throw new ArgumentNullException(nameof(bmpSmall));
      if (bmpNormal == null) throw new ArgumentNullException(nameof(bmpNormal));
      if (bmpLarge == null) throw new ArgumentNullException(nameof(bmpLarge));
      // Each collection reserves a blank slot before anything is stored; if any reservation fails
      // no bitmap is added and Guid.Empty is returned.
      bool rc = m_small_collection.InternalAppendBlankItems(1);
      if (rc) {
        rc = m_medium_collection.InternalAppendBlankItems(1);
        if (rc) {
          rc = m_large_collection.InternalAppendBlankItems(1);
        }
      }

      if (rc) {
        // Add to the medium collection FIRST since we need to 
        // test the normal id to see if it already exists
        var id = m_medium_collection.AddItem(bmpNormal);
        // The small and large images are stored only when the normal collection accepted the item,
        // and they reuse its id so all three sizes stay under one key.
        if (Guid.Empty != id) {
          m_small_collection.InternalAddItem(id, bmpSmall);
          m_large_collection.InternalAddItem(id, bmpLarge);
        }
        return id;
      }
      return Guid.Empty;
    }

    public Guid AddItem(Bitmap bitmap) {
      if (bitmap == null) throw new ArgumentNullException(nameof(bitmap));

      bool rc = m_small_collection.InternalAppendBlankItems(1);
      if (rc) {
        rc = m_medium_collection.InternalAppendBlankItems(1);
        if (rc) {
          rc = m_large_collection.InternalAppendBlankItems(1);
        }
      }

      if (rc) {
        // Add to the medium collection FIRST since we need to 
        // test the normal id to see if it already exists
        var id = m_medium_collection.AddItem(bitmap);
        if (Guid.Empty != id) {
          // The same bitmap goes into all three collections; any resizing is left to those
          // collections.
          m_small_collection.InternalAddItem(id, bitmap);
          m_large_collection.InternalAddItem(id, bitmap);
        }
        return id;
      }
      return Guid.Empty;
    }

    /// <summary>
    /// Add a blank item to the collection. This can be useful for creating a blank
    /// spot in a button bar for later insertion of a button, but I'm not sure why
    /// anybody would want to put things in the bitmap collection that don't
    /// reference what they are supposed to.
    /// </summary>
    /// <returns>The Guid assigned to the new item.</returns>
    public Guid AddBlankItem() {
      var rc = m_small_collection.InternalAppendBlankItems(1);
      if (rc) {
        rc = m_medium_collection.InternalAppendBlankItems(1);
        if (rc) {
          rc = m_large_collection.InternalAppendBlankItems(1);
        }
      }

      var id = Guid.Empty;
      if (rc) {
        // The id comes from Guid.NewGuid here rather than from the normal collection as in
        // AddItem.
        id = Guid.NewGuid();
        if (id != Guid.Empty) {
          m_small_collection.AddBlankItem(id);
          m_medium_collection.AddBlankItem(id);
          m_large_collection.AddBlankItem(id);
        }
      }

      return id;
    }

    /// <summary>
    /// The nominal size for the enum is scaled for the current DPI before lookup, so on a high-DPI
    /// display a small request can pull from the normal or large image.
    /// </summary>
    public Bitmap GetBitmap(Guid bitmapId, CollectionImageSize size) {
      var bitmap_size = BitmapSize(size);
      bitmap_size = RhInteropServices.ScaleSizeForDpi(bitmap_size);
      return GetBitmap(bitmapId, bitmap_size);
    }

    /// <summary>
    /// Get a bitmap from the collection, resized to the given size.
    /// Resulting bitmaps are cached, so these resources are not disposable by the client.
    /// </summary>
    /// <param name="bitmapId"></param>
    /// <param name="size"></param>
    /// <returns></returns>
    public Bitmap GetBitmap(Guid bitmapId, Size size) {
      // Only the smaller side is used and results are always square; a request for 24x40 returns a
      // 24x24 image.
      var baseSize = Math.Min(size.Width, size.Height);
      Bitmap result = null;
      // Cache entries are keyed by id and hold one bitmap per square edge length, so a request for
      // 16 and one for 32 on the same id keep two separate cached bitmaps.
      if (m_bitmap_cache.TryGetValue(bitmapId, out var l)) {
        foreach (var b in l) {
          if (b.Width == baseSize) {
            result = b;
            break;
          }
        }
      }

      if (result == null) {
        CollectionImageSize[] lookupOrder;
        // The lookup prefers the nearest stored size at or above the request, falling back to
        // smaller ones only when larger ones are missing. A request for 20 tries normal, then
        // large, then small.
        if (baseSize <= BitmapCollection.SmallBitmapSize.Width) {
          lookupOrder = new[] { CollectionImageSize.Small, CollectionImageSize.Medium, CollectionImageSize.Large };
        }
        else if (baseSize <= BitmapCollection.NormalBitmapSize.Width) {
          lookupOrder = new[] { CollectionImageSize.Medium, CollectionImageSize.Large, CollectionImageSize.Small };
        }
        else {
          lookupOrder = new[] { CollectionImageSize.Large, CollectionImageSize.Medium, CollectionImageSize.Small };
        }

        foreach (var csize in lookupOrder) {
          var bmp = GetBitmapCollection(csize).ExtractBitmap(bitmapId);
          if (bmp == null) continue;

          if (bmp.Width == baseSize) {
            result = bmp;
          }
          else {
            // Resizing makes a new bitmap, so the extracted one is disposed here; an exact-size
            // extraction is kept as is and goes straight into the cache.
            result = new Bitmap(bmp, new Size(baseSize, baseSize));
            bmp.Dispose();
          }
          break;
        }

        // Ids missing from all three collections return null and leave nothing in the cache, so a
        // later call will try the extraction again.
        if (result != null) {
          if (l == null) {
            l = new List<Bitmap>();
          }
          l.Add(result);
          m_bitmap_cache[bitmapId] = l;
        }
      }

      return result;
    }

    /// <summary>
    /// Draw a bitmap in a collection into the given destination graphics and rect.
    ///ALWAYS draws it using nearest-neighbor interpolation to prevent client apps
    /// from compromising the look and feel.
    /// </summary>
    /// <param name="bitmapId"></param>
    /// <param name="g"></param>
    /// <param name="size"></param>
    /// <param name="destination"></param>
    /// <returns></returns>
    public bool DrawBitmap(Guid bitmapId, Graphics g, CollectionImageSize size, Point destination) {
      var bitmap_size = BitmapSize(size);
      bitmap_size = RhInteropServices.ScaleSizeForDpi(bitmap_size);
      return DrawBitmap(bitmapId, g, new Rectangle(destination, bitmap_size));
    }

    /// <summary>
    /// Draw a bitmap in a collection into the given destination graphics and rect.
    /// ALWAYS draws it using nearest-neighbor interpolation to prevent client apps
    /// from compromising the look and feel.
    /// </summary>
    /// <param name="bitmapId"></param>
    /// <param name="g"></param>
    /// <param name="destination"></param>
    /// <returns></returns>
    public bool DrawBitmap(Guid bitmapId, Graphics g, Rectangle destination) {
      var bmp = GetBitmap(bitmapId, destination.Size);
      if (bmp != null) {
        // The caller's compositing and interpolation modes are saved and restored so drawing a
        // button leaves the Graphics as it was found.
        var old_compositing = g.CompositingMode;
        var old_interpolation = g.InterpolationMode;
        g.CompositingMode = CompositingMode.SourceOver;
        g.InterpolationMode = InterpolationMode.NearestNeighbor;
        // GetBitmap has already produced an image at the destination size, so it is drawn without
        // scaling at the rectangle's location.
        g.DrawImageUnscaled(bmp, destination.Location);
        g.InterpolationMode = old_interpolation;
        g.CompositingMode = old_compositing;
      }
      return bmp != null;
    }

    /// <summary>
    /// Given a Graphics pointer, the origin of a draw rectangle, and the guid reference
    /// of a toolbar, draw the operation
    /// </summary>
    /// <param name="g"></param>
    /// <param name="ptDestination"></param>
    /// <param name="guid"></param>
    public bool DrawToolBarItem(Graphics g, Point ptDestination, Guid guid) {
      var bmpcol = GetBitmapCollection(RuiSettings.ToolBar);
      var rc = bmpcol.DrawItem(g, ptDestination, guid);
      return rc;
    }

    public static Size BitmapSize(CollectionImageSize size) {
      if (size == CollectionImageSize.Large)
        return BitmapCollection.LargeBitmapSize;
      else if (size == CollectionImageSize.Small)
        return BitmapCollection.SmallBitmapSize;
      return BitmapCollection.NormalBitmapSize;
    }

    /// <summary>
    /// Only 0 and 2 map to Small and Large; every other value, including negatives, falls back to
    /// Medium.
    /// </summary>
    public static CollectionImageSize CollectionIdFromInt(int i) {
      if (i == 0)
        return CollectionImageSize.Small;

      if (2 == i)
        return CollectionImageSize.Large;

      return CollectionImageSize.Medium;
    }

    /// <summary>
    /// Returns null only for an enum value outside the three defined sizes, which is why the
    /// callers below check for null.
    /// </summary>
    internal BitmapCollection GetBitmapCollection(CollectionImageSize size) {
      return size == CollectionImageSize.Small ? m_small_collection
        : size == CollectionImageSize.Large ? m_large_collection
        : size == CollectionImageSize.Medium ? m_medium_collection
        : (BitmapCollection)null;
    }

    #region Legacy command support

    internal bool ExportToPngFile(CollectionImageSize size, string sFileName) {
      var pCollection = GetBitmapCollection(size);
      return pCollection != null && pCollection.ExportToPngFile(sFileName);
    }

    public bool Exists(CollectionImageSize size, Guid guid) {
      var collection = GetBitmapCollection(size);
      return (collection != null && collection.Exists(guid));
    }

    public Bitmap CachedExtractedBitmap(CollectionImageSize size, Guid guid) {
      var collection = GetBitmapCollection(size);
      if (collection == null) {
        return null;
      }
      return collection.CachedExtractedBitmap(guid);
    }

    public Bitmap ExtractBitmap(CollectionImageSize size, Guid guid) {
      var collection = GetBitmapCollection(size);
      if (collection == null) {
        return null;
      }
      return collection.ExtractBitmap(guid);
    }

    public Guid CloneBitmap(Guid guid) {
      // All three sizes must exist for the id; if any is missing no clone is made and Guid.Empty
      // is returned.
      var bitmapSmall = m_small_collection.CachedExtractedBitmap(guid);
      var bitmapMedium = m_medium_collection.CachedExtractedBitmap(guid);
      var bitmapLarge = m_large_collection.CachedExtractedBitmap(guid);
      if (bitmapSmall != null && bitmapMedium != null && bitmapLarge != null) {
        return AddItem(bitmapSmall, bitmapMedium, bitmapLarge);
      }
      return Guid.Empty;
    }

    public bool SetItemBitmap(CollectionImageSize imageSize, Guid guid, Bitmap bmp) {
      var collection = GetBitmapCollection(imageSize);
      if (collection == null) {
        return false;
      }
      return collection.SetItemBitmap(guid, bmp);
    }
    #endregion

    /// <summary>
    /// Cached resized bitmaps are disposed along with the id lists, since they would otherwise
    /// refer to items that no longer exist.
    /// </summary>
    internal void Clear() {
      m_small_collection.ClearIdList();
      m_medium_collection.ClearIdList();
      m_large_collection.ClearIdList();
      ClearBitmapCache();
    }

    /// <summary>
    /// The resized-bitmap cache is left untouched here; ClearCachedBitmap removes entries for a
    /// single id.
    /// </summary>
    internal void DeleteItem(Guid guid) {
      m_small_collection.DeleteItem(guid);
      m_medium_collection.DeleteItem(guid);
      m_large_collection.DeleteItem(guid);
    }

    private readonly Dictionary<Guid, List<Bitmap>> m_bitmap_cache = new Dictionary<Guid, List<Bitmap>>();

    private void ParseBitmaps(XmlNode node) {
      // Children with unknown names are skipped, and a size with no child keeps the blank
      // collection made by the constructor.
      for (var child = node.FirstChild; child != null; child = child.NextSibling) {
        if (child.Name == "small_bitmap")
          m_small_collection.Parse(child);
        else if (child.Name == "normal_bitmap")
          m_medium_collection.Parse(child);
        else if (child.Name == "large_bitmap")
          m_large_collection.Parse(child);
      }
    }

    internal void Write(XmlWriter writer) {
      writer.WriteStartElement("bitmaps");
      // order is important - new for V6 bitmaps
      m_small_collection.Write(writer, "small_bitmap");
      m_medium_collection.Write(writer, "normal_bitmap");
      m_large_collection.Write(writer, "large_bitmap");
      writer.WriteEndElement();
    }

    /// <summary>
    /// Collections are set to null after disposal, so calling Dispose again does no harm, but other
    /// members used afterwards will throw on the null fields.
    /// </summary>
    public void Dispose() {
      if (m_small_collection != null) {
        m_small_collection.Dispose();
      }
      m_small_collection = null;
      if (m_medium_collection != null) {
        m_medium_collection.Dispose();
      }
      m_medium_collection = null;
      if (m_large_collection != null) {
        m_large_collection.Dispose();
      }
      m_large_collection = null;
      ClearBitmapCache();
    }

    private void ClearBitmapCache() {
      // Cached bitmaps belong to this object, which is why GetBitmap callers must not dispose what
      // it returns.
      foreach (var l in m_bitmap_cache.Values) {
        foreach (var b in l) {
          b.Dispose();
        }
      }
      m_bitmap_cache.Clear();
    }

    internal void ClearCachedBitmap(Guid id) {
      m_bitmap_cache.TryGetValue(id, out var l);
      if (l == null) {
        return;
      }
      foreach (var b in l) {
        b.Dispose();
      }
      m_bitmap_cache.Remove(id);
    }

    BitmapCollection m_small_collection;  // 16x16 bitmaps (may 1 day be upgradeable)
    BitmapCollection m_medium_collection; // 24x24 bitmaps (plan to be upgradeable)
    BitmapCollection m_large_collection;  // 32x32 bitmaps (plan to be upgradeable)
    private const string NODE_SMALLCOLLECTION = "small_bitmap";
    private const string NODE_MEDIUMCOLLECTION = "normal_bitmap";
    private const string NODE_LARGECOLLECTION = "large_bitmap";

    BitmapCollection m_backup_small_collection;
    BitmapCollection m_backup_normal_collection;
    BitmapCollection m_backup_large_collection;

    internal void MakeBackup() {
      // Any earlier backup is disposed first so only one backup set exists at a time.
      DeleteBackup();
      m_backup_small_collection = m_small_collection.Clone();
      m_backup_normal_collection = m_medium_collection.Clone();
      m_backup_large_collection = m_large_collection.Clone();
    }

    /// <summary>
    /// Each size is restored on its own and only when its backup exists; the backup becomes the
    /// live collection, so a second call without a new MakeBackup changes nothing.
    /// </summary>
    internal void RestoreBackup() {
      if (m_backup_small_collection != null) {
        if (m_small_collection != null) {
          m_small_collection.Dispose();
        }
        m_small_collection = m_backup_small_collection;
        m_backup_small_collection = null;
      }

      if (m_backup_normal_collection != null) {
        if (m_medium_collection != null) {
          m_medium_collection.Dispose();
        }
        m_medium_collection = m_backup_normal_collection;
        m_backup_normal_collection = null;
      }

      if (m_backup_large_collection != null) {
        if (m_large_collection != null) {
          m_large_collection.Dispose();
        }
        m_large_collection = m_backup_large_collection;
        m_backup_large_collection = null;
      }
    }

    /// <summary>
    /// Disposes and drops any backup without touching the live collections; safe to call when no
    /// backup was made.
    /// </summary>
    internal void DeleteBackup() {
      if (m_backup_small_collection != null) {
        m_backup_small_collection.Dispose();
      }
      m_backup_small_collection = null;

      if (m_backup_normal_collection != null) {
        m_backup_normal_collection.Dispose();
      }
      m_backup_normal_collection = null;

      if (m_backup_large_collection != null) {
        m_backup_large_collection.Dispose();
      }
      m_backup_large_collection = null;
    }
  }
}
