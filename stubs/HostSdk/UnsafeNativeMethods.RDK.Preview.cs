// Stand-in for the host SDK's UnsafeNativeMethods: the rendering kit's preview properties (the host keeps each content's), which
// the rendering-kit UI part reads and writes through a controller's preview properties data source.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

internal static partial class UnsafeNativeMethods
{
  /// <summary>The preview properties a content's preview is made with, in this order (a value of each, as a number).</summary>
  public enum PreviewProperty
  {
    Geometry,
    Size,
    RotationType,
    RotationX,
    RotationY,
    Background,
    Lighting,
  }

  /// <summary>The host's preview properties: each content's own (the host's defaults until set), its environment for a
  /// custom background, and the defaults (a sphere of size 1, the camera turned, a checkered background, simple lighting).</summary>
  static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Rhino.Render.RenderContent, PreviewValues> g_preview_values =
    new System.Runtime.CompilerServices.ConditionalWeakTable<Rhino.Render.RenderContent, PreviewValues>();

  static readonly PreviewValues g_preview_defaults = new PreviewValues { Values = new double[] { 6, 1, 0, 0, 0, 2, 0 } };

  class PreviewValues
  {
    public double[] Values;
    public Guid Environment;
    public PreviewValues Copy() => new PreviewValues { Values = (double[])Values.Clone(), Environment = Environment };
  }

  /// <summary>The preview properties data source of the contents edited (a pointer to their selection).</summary>
  internal static IntPtr RdkPreviewProperties_New(Rhino.Render.RenderContentCollection contents) => GCHandle.ToIntPtr(GCHandle.Alloc(contents));

  static List<PreviewValues> PreviewValuesOf(IntPtr p) =>
    (p == IntPtr.Zero ? null : GCHandle.FromIntPtr(p).Target as Rhino.Render.RenderContentCollection)?.Select(c => g_preview_values.GetValue(c, x => g_preview_defaults.Copy())).ToList() ?? new List<PreviewValues>();

  public static int RdkPreviewProperties_ContentCount(IntPtr p) => PreviewValuesOf(p).Count;

  /// <summary>The value the contents share; -1 where they differ (the defaults' for no contents).</summary>
  public static double RdkPreviewProperties_Value(IntPtr p, PreviewProperty property)
  {
    var values = PreviewValuesOf(p).Select(v => v.Values[(int)property]).Distinct().ToList();
    return values.Count == 0 ? g_preview_defaults.Values[(int)property] : values.Count == 1 ? values[0] : -1;
  }

  public static void RdkPreviewProperties_SetValue(IntPtr p, PreviewProperty property, double value)
  {
    foreach (var values in PreviewValuesOf(p))
      values.Values[(int)property] = value;
  }

  /// <summary>The host makes previews of every geometry, background and lighting.</summary>
  public static bool RdkPreviewProperties_IsEnabled(IntPtr p, PreviewProperty property, int value) => true;

  public static void RdkPreviewProperties_SetEnvironment(IntPtr p, Guid id)
  {
    foreach (var values in PreviewValuesOf(p))
      values.Environment = id;
  }

  /// <summary>The environments of the contents' documents their previews show, each once.</summary>
  public static void RdkPreviewProperties_Environments(IntPtr p, Rhino.Render.RenderContentCollection collection)
  {
    var contents = p == IntPtr.Zero ? null : GCHandle.FromIntPtr(p).Target as Rhino.Render.RenderContentCollection;
    foreach (var content in contents ?? Enumerable.Empty<Rhino.Render.RenderContent>())
    {
      var environment = Rhino.Render.RenderContent.FromId(content.DocumentAssoc, g_preview_values.GetValue(content, x => g_preview_defaults.Copy()).Environment);
      if (environment != null && collection.Find_Sel(environment.Id) == null)
        collection.Append(environment);
    }
  }

  /// <summary>The values the contents share become the defaults; false with no contents.</summary>
  public static bool RdkPreviewProperties_SaveAsDefaults(IntPtr p)
  {
    var all = PreviewValuesOf(p);
    if (all.Count == 0)
      return false;
    for (int i = 0; i < g_preview_defaults.Values.Length; i++)
      if (all.Select(v => v.Values[i]).Distinct().Count() == 1)
        g_preview_defaults.Values[i] = all[0].Values[i];
    if (all.Select(v => v.Environment).Distinct().Count() == 1)
      g_preview_defaults.Environment = all[0].Environment;
    return true;
  }

  public static bool RdkPreviewProperties_LoadFromDefaults(IntPtr p)
  {
    foreach (var values in PreviewValuesOf(p))
    {
      values.Values = (double[])g_preview_defaults.Values.Clone();
      values.Environment = g_preview_defaults.Environment;
    }
    return true;
  }
}
