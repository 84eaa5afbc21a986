/*
 * Loads an embedded image together with any variants named with an "@<scale>x" suffix, keeps them
 * in a scale-sorted map, and exposes the one chosen for a DPI scale. FromResource finds the base
 * resource and uses TryGetScale to pick variant names from the manifest. The private constructor
 * then loads each variant and selects an initial bitmap from RhInteropServices.DpiScale. When no
 * stored bitmap matches a scale exactly, SetBitmapFromScale resamples the nearest larger one, or
 * the largest if none is larger, and caches the result under that scale. Dispose releases every
 * stored bitmap.
 */
using System;
using Rhino.UI;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Reflection;
using System.Collections.Generic;
using System.IO;

namespace Toolbars
{
  class RhUiBitmap : IDisposable
  {
    public static RhUiBitmap FromResource(string resourceName)
    {
      // Empty or whitespace-only names also raise ArgumentNullException.
      if (string.IsNullOrWhiteSpace(resourceName))
        throw new ArgumentNullException(nameof(resourceName));

      // For example, "icon.png" gives resourceBase "Toolbars.Resources.icon" and baseResource
      // "Toolbars.Resources.icon.png".
      var resourceBase = resourceName;
      var extension = Path.GetExtension(resourceName);
      if (!string.IsNullOrWhiteSpace(extension))
        resourceBase = resourceName.Substring(0, resourceName.Length - extension.Length);

      resourceBase = "Toolbars.Resources." + resourceBase;
      var baseResource = resourceBase + extension;
      var assembly = typeof(RhUiBitmap).Assembly;
      var baseBitmap = BitmapFromResourceString(assembly, baseResource);
      // When the base resource is missing, FromResource returns null and no variants are looked
      // up.
      if (baseBitmap == null)
        return null;

      var names = new Dictionary<double, string>()
      {
        { 1.0, baseResource }
      };

      var allNames = assembly.GetManifestResourceNames();
      for (int i = 0; i < allNames.Length; i++)
      {
        var name = allNames[i];
        if (baseResource.Equals(name, StringComparison.Ordinal))
          continue;

        double scale;
        // Dictionary.Add throws if two names parse to the same scale, for example "@2x" and
        // "@2.0x" with the same extension.
        if (TryGetScale(resourceBase, extension, name, out scale))
          names.Add(scale, name);
      }

      return new RhUiBitmap(assembly, baseBitmap, names);
    }

    static bool TryGetScale(string baseResource, string extension, string name, out double scale)
    {
      scale = 0.0;
      if (!name.StartsWith(baseResource, StringComparison.Ordinal) ||
        !name.EndsWith(extension, StringComparison.Ordinal))
      {
        return false;
      }

      var startScale = baseResource.Length;
      // The character right after the base name must be '@'; otherwise a longer name that shares
      // the prefix would match.
      if (name.Length <= startScale || name[startScale] != '@')
        return false;

      var endScale = name.IndexOf("x" + extension, startScale, StringComparison.OrdinalIgnoreCase);
      if (endScale <= startScale)
        return false;

      double value;
      // Scales of 1.0 or less are rejected so that the base resource stays the only entry under
      // key 1.0.
      if (!double.TryParse(name.Substring(startScale + 1, endScale - startScale - 1), out value) || value <= 1.0)
        return false;

      scale = value;
      return true;
    }

    /// <summary>
    /// A missing stream and any exception from decoding both yield null.
    /// </summary>
    static Bitmap BitmapFromResourceString(Assembly assembly, string name)
    {
      try
      {
        using (var stream = assembly.GetManifestResourceStream(name))
          return stream == null ? null : new Bitmap(stream);
      }
      catch
      {
        return null;
      }
    }

    /// <summary>
    /// Holds the scale of the bitmap currently exposed through Bitmap.
    /// </summary>
    double m_dpi_scale = 1.0;
    /// <summary>
    /// Kept sorted ascending by scale so that the loop in SetBitmapFromScale can stop at the first
    /// scale at or above the request.
    /// </summary>
    readonly SortedDictionary<double, Bitmap> m_bitmaps = new SortedDictionary<double, Bitmap>();

    RhUiBitmap(Assembly assembly, Bitmap baseBitmap, Dictionary<double, string> names)
    {
      if (baseBitmap == null)
        throw new ArgumentNullException(nameof(baseBitmap));

      m_bitmaps.Add(1.0d, baseBitmap);
      BaseSize = baseBitmap.Size;

      foreach (var item in names)
      {
        // Key 1.0 is skipped because the base bitmap was already added; a variant that fails to
        // load is dropped without error.
        if (item.Key == 1.0)
          continue;

        var scaledBitmap = BitmapFromResourceString(assembly, item.Value);
        if (scaledBitmap != null)
          m_bitmaps.Add(item.Key, scaledBitmap);
      }

      SetBitmapFromScale(Toolbars.RhInteropServices.DpiScale);
    }

    void SetBitmapFromScale(double scale)
    {
      Bitmap bitmap;
      if (m_bitmaps.TryGetValue(scale, out bitmap))
      {
        Bitmap = bitmap;
        m_dpi_scale = scale;
        return;
      }

      bitmap = null;
      // Stops at the first stored scale that is at least the request, or ends on the largest. For
      // example, with {1.0, 2.0} and a 16x16 base, a request for 1.5 resamples the 2.0 bitmap to
      // 24x24, and 3.0 scales it up to 48x48.
      foreach (var item in m_bitmaps)
      {
        bitmap = item.Value;
        if (item.Key >= scale)
          break;
      }
      // The map is empty only after Dispose, and then the current bitmap and scale are left
      // unchanged.
      if (bitmap == null)
        return;

      var new_size = new Size((int)(BaseSize.Width * scale), (int)(BaseSize.Height * scale));
      Bitmap = new Bitmap(new_size.Width, new_size.Height, bitmap.PixelFormat);
      using (var g = Graphics.FromImage(Bitmap))
      {
        g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
        // SourceCopy writes source pixels, alpha included, instead of blending them onto the new
        // blank bitmap.
        g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
        g.DrawImage(bitmap,
          Rectangle.FromLTRB(0, 0, new_size.Width, new_size.Height),
          Rectangle.FromLTRB(0, 0, bitmap.Width, bitmap.Height),
          GraphicsUnit.Pixel);
      }

      // Caching under the requested scale makes later requests for it take the exact-match path
      // above.
      m_bitmaps.Add(scale, Bitmap);
      m_dpi_scale = scale;
    }

    public double DpiScale
    {
      get { return m_dpi_scale; }
      set
      {
        // Values below 1.0 and the current scale are ignored.
        if (value < 1.0 || value == m_dpi_scale)
          return;

        SetBitmapFromScale(value);
      }
    }

    public Bitmap Bitmap { get; private set; }
    Size BaseSize { get; }

    public void Dispose()
    {
      foreach (var item in m_bitmaps)
        item.Value?.Dispose();
      m_bitmaps.Clear();
      Bitmap = null;
    }
  } // class
} // namespace
