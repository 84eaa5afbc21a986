/*
 * Wraps a pointer to a native thumbnail-list window and forwards window operations (move, show,
 * enable, caption, parent, window handle) and holder operations (background colour, top margin) to
 * UnsafeNativeMethods. The pointer given to the constructor is stored in m_p_cpp, and each native
 * call passes it, either through CppPointer or by reading the field directly. Parent and ViewModel
 * also keep a managed copy of their last assigned value. ContentHash is a separate per-content
 * record that pairs a hash and id with a preview job signature, a bitmap and a preview quality,
 * and lets the signature be released on its own.
 */
using System;
using System.Drawing;
using Rhino;
using Rhino.UI.Controls;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.UI;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Display;
using Rhino.Runtime.InteropWrappers;
using RDK.Controls.ThumbnailUI;

namespace RDK.Controls.ThumbnailUI
{
  using RenderContent = Rhino.Render.RenderContent;
  // This internal class is used to marhal the properties in IRhRdkThumbnailList interface
  internal sealed class NativeThumbnailList : IThumbnailList
  {
    #region member
    /// <summary>
    /// Holds whatever was last assigned through ViewModel, and is returned unchanged by its getter.
    /// </summary>
    private RdkThumbnaillistViewModel m_viewmodel;
    /// <summary>
    /// Native object pointer; window calls read it through CppPointer, while the holder calls below
    /// pass the field directly, so both paths use the same value.
    /// </summary>
    internal IntPtr m_p_cpp = IntPtr.Zero;
    /// <summary>
    /// Starts as IntPtr.Zero, so Parent reads zero until the first assignment.
    /// </summary>
    private IntPtr m_parent = IntPtr.Zero;
    #endregion

    public void Dispose()
    {
    }

    public void Move(Rectangle rect, bool bRepaint, bool bRepaintNC)
    {
      // The Rectangle is passed as its four edges rather than as position and size; for example, a
      // rect at (10,20) of size 100x50 passes 10, 20, 110, 70.
      UnsafeNativeMethods.IRhinoUiWindow_Move(CppPointer, rect.Left, rect.Top, rect.Right, rect.Bottom, bRepaint, bRepaintNC);
    }

    public bool Created
    {
      get { return UnsafeNativeMethods.IRhinoUiWindow_IsCreated(CppPointer); }
    }

    public bool Shown
    {
      get { return UnsafeNativeMethods.IRhinoUiWindow_IsShown(CppPointer); }
      set { UnsafeNativeMethods.IRhinoUiWindow_Show(CppPointer, value); }
    }

    public bool Enabled
    {
      get { return UnsafeNativeMethods.IRhinoUiWindow_IsEnabled(CppPointer); }
      set { UnsafeNativeMethods.IRhinoUiWindow_Enable(CppPointer, value); }
    }

    public LocalizeStringPair Caption
    {
      get
      {
        // Two separate buffers are filled by two native calls that differ only in the flag; the
        // true call becomes the first member of the pair and the false call the second, and both
        // buffers are disposed after their text is copied out with ToString.
        using (var val = new StringHolder())
        using (var eng = new StringHolder())
        {
          var v_pointer = val.NonConstPointer();
          UnsafeNativeMethods.IRhinoUiWindow_Caption(CppPointer, v_pointer, true);
          var e_pointer = eng.NonConstPointer();
          UnsafeNativeMethods.IRhinoUiWindow_Caption(CppPointer, e_pointer, false);
          return new LocalizeStringPair(val.ToString(), eng.ToString());
        }
      }
    }

    public IntPtr Parent
    {
      // The getter returns the parent that the setter last assigned.
      get { return m_parent; }
      // The value is cached before forwarding so the getter can answer without a native call.
      set { m_parent = value; UnsafeNativeMethods.IRhinoUiWindow_SetParent(CppPointer, value); }
    }

    /// <summary>
    /// Only stores the pointer; no native call happens until a member is used.
    /// </summary>
    public NativeThumbnailList(IntPtr native_ptr)
    {
      m_p_cpp = native_ptr;
    }

    public IntPtr Window
    {
      get { return UnsafeNativeMethods.IRhinoUiWindow_GetWindow(CppPointer); }
    }

    public System.Drawing.Color BackgroundColor
    {
      // The colour is packed into a single 32-bit ARGB integer. Callers holding an IThumbnailList
      // reference reach the explicit interface implementation further down, not this setter.
      set { UnsafeNativeMethods.IRhinoUiHolder_SetBackgroundColor(m_p_cpp, value.ToArgb()); }
    }

    public int TopMargin
    {
      // Margin slot 0 is used by both the getter and the setter.
      get { return UnsafeNativeMethods.IRhinoUiHolder_GetMargin(m_p_cpp, 0); }
      set { UnsafeNativeMethods.IRhinoUiHolder_SetMargin(m_p_cpp, 0, value); }
    }

    public int Height
    {
      // A fixed value; no native query is made.
      get { return 100; }
    }

    public bool Hidden
    {
      get { return false; }
    }

    public RdkThumbnaillistViewModel ViewModel
    {
      get
      {
        return m_viewmodel;
      }
      set
      {
        m_viewmodel = value;
      }
    }

    public void ViewModelActivated()
    {

    }

    public PreviewAppearance SelectedAppearance()
    {
      throw new System.NotImplementedException();
    }

    public bool PropagateSelectedAppearance()
    {
      throw new System.NotImplementedException();
    }

    public RenderContent ContentFromThumbId(ref Guid uuidThumb)
    {
      throw new System.NotImplementedException();
    }

    public void GetGridMetrics(ref int w, ref int h, ref int ox, ref int oy)
    {
      throw new System.NotImplementedException();
    }

    public void GetStatisticsHeaderHeight()
    {
      throw new System.NotImplementedException();
    }

    public Guid UUID()
    {
      throw new System.NotImplementedException();
    }

    public void Clear()
    {
      throw new System.NotImplementedException();
    }

    public void Add(Thumbnail t)
    {
      throw new System.NotImplementedException();
    }

    public IRhRdkThumbnail Get(ref Guid u)
    {
      throw new System.NotImplementedException();
    }

    public IRhRdkThumbnailList_Modes Mode()
    {
      throw new System.NotImplementedException();
    }

    public void SetMode(IRhRdkThumbnailList_Modes m, bool b)
    {
      throw new System.NotImplementedException();
    }

    public Shapes Shape()
    {
      throw new System.NotImplementedException();
    }

    public IRhRdkContentThumbnailList_Sizes GetSize()
    {
      throw new System.NotImplementedException();
    }

    public void SetClientText(string w)
    {
      throw new System.NotImplementedException();
    }

    public void SetCustomBitmapSize(int w, int h)
    {
      throw new System.NotImplementedException();
    }

    public bool ShowLabels()
    {
      throw new System.NotImplementedException();
    }

    public void SetShowLabels(bool b)
    {
      throw new System.NotImplementedException();
    }

    public void SetSettingsPath(string w)
    {
      throw new System.NotImplementedException();
    }

    public void SetSearchPattern(string w)
    {
      throw new System.NotImplementedException();
    }

    public void SaveMetaDataToDocument()
    {
      throw new System.NotImplementedException();
    }

    public void ParentSet()
    {
      throw new System.NotImplementedException();
    }

    /// <summary>
    /// Same value as m_p_cpp; every IRhinoUiWindow call in this class goes through this property.
    /// </summary>
    public IntPtr CppPointer
    {
      get { return m_p_cpp; }
    }

    Color IThumbnailList.BackgroundColor
    {
      get
      {
        throw new NotImplementedException();
      }

      set
      {
        throw new NotImplementedException();
      }
    }

    public bool ShowUnits
    {
      get
      {
        throw new NotImplementedException();
      }

      set
      {
        throw new NotImplementedException();
      }
    }

    public bool TreeModeOnly
    {
      get
      {
        throw new NotImplementedException();
      }

      set
      {
        throw new NotImplementedException();
      }
    }

      /// <summary>
      /// Reports false without touching any content.
      /// </summary>
      public bool DeleteSelectedContents()
    {
      return false;
    }
  };

  /// <summary>
  /// Record for one content's preview: its hash and id together with the signature, bitmap and
  /// quality of the preview made for it.
  /// </summary>
  internal class ContentHash
  {
    public uint Hash;
    public Guid Id;
    public PreviewJobSignature PJS;
    public Eto.Drawing.Bitmap Bitmap;
    public Rhino.Render.Utilities.PreviewQuality Quality;
    /// <summary>
    /// A second call is harmless because the field is nulled after disposal; Bitmap is left as it
    /// is.
    /// </summary>
    public void DisposePreviewData()
    {
      PJS?.Dispose();
      PJS = null;
    }
  }
}
