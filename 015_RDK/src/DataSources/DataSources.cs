/*
 * Wraps native RDK objects in managed handles. Each class keeps the native pointer in CppPointer
 * and forwards calls through UnsafeNativeMethods. ContentManipulator,
 * ContentNewExistingBrowserParams and ModalEditContentBucket only borrow a pointer supplied by
 * their caller, so disposing them just clears it. SimpleContentArray either creates its own native
 * array, which it deletes on dispose, or wraps a borrowed one. Strings cross the boundary through
 * StringWrapper or StringHolder, and non-zero native results become RenderContent,
 * RenderContentKindList or SimpleContentArray wrappers, with null returned for zero.
 */
using System;
using Rhino.Runtime.InteropWrappers;
using Rhino.Render;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using RDK.Panels.ContentNewExistingBrowser;

namespace RDK.DataSources
{
  using RenderContent = Rhino.Render.RenderContent;
  /// <summary>
  /// Non-owning handle to a native content manipulator; the pointer comes from the caller and is
  /// never deleted here.
  /// </summary>
  internal sealed class ContentManipulator : IDisposable
  {
    public IntPtr CppPointer { get; private set; }

    public ContentManipulator(IntPtr pContentManipulator)
    {
      CppPointer = pContentManipulator;
    }
    ~ContentManipulator()
    {
      Dispose(false);
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Only forgets the pointer and calls no native delete, so the native object's lifetime stays
    /// with whoever supplied it; later calls would pass a zero pointer to native code.
    /// </summary>
    private void Dispose(bool bDisposing)
    {
      CppPointer = IntPtr.Zero;
    }

    /// <summary>
    /// get ChangeChildContentEx2
    /// </summary>
    /// <param name="filename"> - [in] content name, filename, etc. for content instancing.  Currently
    /// only the extension is used during creating a new content type, and compared to each item in the
    /// external content browser choice list.</param>
    /// <param name="parent"> - [in] content tree parent</param>
    /// <param name="childslotname"> - [in] child slot name</param>
    /// <param name="kinds"> - [in] list of RDK content kinds that are allowed</param>
    /// <param name="flags"> - [in] flags to give guidance and constraints</param>
    /// <param name="uAcceptable"> - [in] acceptable handlers</param>
    /// <returns></returns>
    public RenderContent ChangeChildContent(string filename, RenderContent parent, string childslotname, RenderContentKindList kinds, uint flags, uint uAcceptable)
    {
      // Both wrappers must stay alive until the native call returns, since only their ConstPointer
      // values are passed; the using blocks release them afterwards.
      using (var filenameWrapper = new StringWrapper(filename))
      using (var childslotnameWrapper = new StringWrapper(childslotname))
      {
        // parent and kinds are dereferenced for their CppPointer, so neither may be null.
        var output = UnsafeNativeMethods.ContentManipulator_ChangeChildContent(CppPointer, filenameWrapper.ConstPointer, parent.CppPointer, childslotnameWrapper.ConstPointer, kinds.CppPointer, flags, uAcceptable);
        // A zero result falls through to the null return instead of producing a wrapper.
        if (output != IntPtr.Zero)
          return RenderContent.FromPointer(output);
      }

      return null;
    }
  }

  /// <summary>
  /// Managed view of a native array of render contents, either freshly created and owned or
  /// wrapping an array that belongs to native code.
  /// </summary>
  public sealed class SimpleContentArray :  IDisposable
  {
    /// <summary>
    /// Tells whether we own the unmanaged instance we're pointing at and should delete it
    /// (i.e. if we created it ourselves we delete it, but if we just "wrap" an existing
    /// instance we should NOT attempt to delete it)
    /// </summary>
    private readonly bool m_owner;

    public IntPtr CppPointer { get; private set; }

    public  SimpleContentArray()
    {
      m_owner = true;
      // The default constructor allocates a new native array and marks it owned, so Dispose will
      // delete it.
      CppPointer = UnsafeNativeMethods.RdkSimpleContentArray_New();
    }

    public SimpleContentArray(IntPtr pArray)
    {
      // Borrowed arrays, such as the one ModalEditContentBucket.ContentsIn returns, are never
      // deleted by this wrapper.
      m_owner = false;
      CppPointer = pArray;
    }

    ~SimpleContentArray()
    {
      Dispose(false);
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    private void Dispose(bool bDisposing)
    {
      // The zero check makes Dispose idempotent: a second call finds the pointer already cleared
      // and does nothing.
      if (CppPointer != IntPtr.Zero)
      {
        if (m_owner)
        {
          UnsafeNativeMethods.RdkSimpleContentArray_Delete(CppPointer);
        }
        CppPointer = IntPtr.Zero;
      }
    }

    public void Append(RenderContent content)
    {
      // After disposal the append is silently skipped rather than failing.
      if (CppPointer != IntPtr.Zero)
      {
        UnsafeNativeMethods.RdkSimpleContentArray_Add(CppPointer, content.CppPointer);
      }
    }
    /// <summary>
    /// Returns the description of the content kind of this collection.
    /// </summary>
    /// <returns></returns>
    public string ContentKindDescription()
    {
      if (CppPointer != IntPtr.Zero)
      {
        // The wrapper starts empty and is filled by native code through its NonConstPointer; the
        // text is read back before the wrapper is disposed.
        var str = "";
        using (StringWrapper description = new StringWrapper(str))
        {
          UnsafeNativeMethods.RdkSimpleContentArray_ContentKindDescription(CppPointer, description.NonConstPointer);
          str = description.ToString();
        }
        return str;
      }
      // A disposed array reports an empty description.
      return "";
    }

    /// <summary>
    /// Returns the number of items in this collection.
    /// </summary>
    /// <returns></returns>
    public int Count()
    {
      // A disposed array reports zero items, so a loop over Count and At ends at once.
      if (CppPointer != IntPtr.Zero)
        return UnsafeNativeMethods.RdkSimpleContentArray_Count(CppPointer);
      return 0;
    }

    /// <summary>
    /// Returns the item at the specified index.
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public RenderContent At(int index)
    {
      if (CppPointer != IntPtr.Zero)
      {
        // index goes to native code unchecked; a zero pointer back becomes null instead of a
        // wrapper.
        var p = UnsafeNativeMethods.RdkSimpleContentArray_At(CppPointer, index);
        if (p != IntPtr.Zero)
        {
          return RenderContent.FromPointer(p);
        }
      }
      return null;
    }
  }


  /// <summary>
  /// Non-owning view of native browser parameters; every accessor reads straight from native memory
  /// on each call, so nothing is cached.
  /// </summary>
  internal sealed class ContentNewExistingBrowserParams : IDisposable
  {
    public IntPtr CppPointer { get; private set; }

    public ContentNewExistingBrowserParams(IntPtr p)
    {
      CppPointer = p;
    }
    ~ContentNewExistingBrowserParams()
    {
      Dispose(false);
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    private void Dispose(bool bDisposing)
    {
      // As with ContentManipulator, disposal only drops the borrowed pointer.
      CppPointer = IntPtr.Zero;
    }

    /// <summary>
    /// Holder of the RhinoDoc
    /// </summary>
    /// <returns></returns>
    public IntPtr RdkDocument()
    {
      return UnsafeNativeMethods.ContentNewExistingBrowserParams_RdkDocument(CppPointer);
    }

    /// <summary>
    /// UUID of the hybrid content "type". This will normally be
    /// RDK_DEFINITION_TYPE_TEXTURE, RDK_DEFINITION_TYPE_MATERIAL, . . .
    /// </summary>
    /// <returns></returns>
    public Guid UuidDefType()
    {
      return UnsafeNativeMethods.ContentNewExistingBrowserParams_UuidDefType(CppPointer);
    }

    /// <summary>
    /// UUID of the hybrid content "instance".  This will normally be uuidMaterial,
    /// uuidTexture, . . . 
    /// </summary>
    /// <returns></returns>
    public Guid UuidDefInstance()
    {
      return UnsafeNativeMethods.ContentNewExistingBrowserParams_UuidDefInstance(CppPointer);
    }

    /// <summary>
    /// flags as defined in rdk_instanceobtion.h and RenderSDK::)
    /// </summary>
    /// <returns></returns>
    public uint CcbuFlags()
    {
      return UnsafeNativeMethods.ContentNewExistingBrowserParams_CcbuFlags(CppPointer);
    }

    /// <summary>
    /// Attempt to harvest the RdkContent if it is valid
    /// </summary>
    /// <returns></returns>
    public bool Harvest()
    {
      // Native code returns an integer flag; any non-zero value counts as true, and AllowNone
      // below follows the same rule.
      return UnsafeNativeMethods.ContentNewExistingBrowserParams_Harvest(CppPointer) != 0;
    }

    /// <summary>
    /// Allow setting child slots to NONE
    /// </summary>
    /// <returns></returns>
    public bool AllowNone()
    {
      return UnsafeNativeMethods.ContentNewExistingBrowserParams_AllowNone(CppPointer) != 0;
    }

    /// <summary>
    /// Parent window, if any (Win)
    /// </summary>
    /// <returns></returns>
    public IntPtr ParentWindow()
    {
      return UnsafeNativeMethods.ContentNewExistingBrowserParams_ParentWindow(CppPointer);
    }

    /// <summary>
    /// Parent render content (for child slots), if any (can be NULL)
    /// </summary>
    /// <returns></returns>
    public RenderContent ParentContent()
    {
      // A missing parent arrives as a zero pointer and is mapped to null.
      var pc = UnsafeNativeMethods.ContentNewExistingBrowserParams_ParentContent(CppPointer);
      if(pc!=IntPtr.Zero)
      return RenderContent.FromPointer(pc);
      
      return null;
    }

    /// <summary>
    /// Name of child slot for the parent content (can be NULL)
    /// </summary>
    /// <returns></returns>
    public string ChildSlotName()
    {
      using (var slot = new Rhino.Runtime.InteropWrappers.StringHolder())
      {
        // Native code writes the slot name into the holder's buffer, which is converted to a
        // managed string before the holder is disposed.
        IntPtr ptrStr = slot.NonConstPointer();
        UnsafeNativeMethods.ContentNewExistingBrowserParams_ChildSlotName(CppPointer, ptrStr);
        return slot.ToString();
      }
    }

    /// <summary>
    /// List of RDK content kinds that are allowed (can be NULL)
    /// </summary>
    /// <returns></returns>
    public RenderContentKindList AllowedKinds()
    {
      var kinds = UnsafeNativeMethods.ContentNewExistingBrowserParams_AllowedKinds(CppPointer);
      // A zero pointer yields null, so callers must check before using the list.
      if(kinds!=IntPtr.Zero)
      return new RenderContentKindList(kinds);
      
      return null; 
    }

    /// <summary>
    /// Results of the dialog's invocation
    /// </summary>
    /// <returns></returns>
    public void SetResults(RDK.Panels.ContentNewExistingBrowser.Results c, InstanceIdArray a)
    {
      // The Results value is passed as its integer value, and a must not be null because its
      // CppPointer is read.
      UnsafeNativeMethods.ContentNewExistingBrowserParams_SetResults(CppPointer, (int)c, a.CppPointer);
    }
  }

  /// <summary>
  /// Non-owning handle to a native bucket whose input contents are read through ContentsIn and
  /// whose output contents are set through SetContentsOut.
  /// </summary>
  internal class ModalEditContentBucket : IDisposable
  {
    private IntPtr m_cpp;

    public IntPtr CppPointer { get { return m_cpp; } }

    public ModalEditContentBucket(IntPtr pModalEditContentBucket)
    {
      m_cpp = pModalEditContentBucket;
    }

    ~ModalEditContentBucket()
    {
      Dispose(false);
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    private void Dispose(bool bDisposing)
    {
      m_cpp = IntPtr.Zero;
    }

    public SimpleContentArray ContentsIn()
    {
      // The returned array wraps native memory without owning it, so disposing it leaves the
      // bucket's contents intact.
      var array = UnsafeNativeMethods.RdkModalEditContentBucket_ContentsIn(m_cpp);
      if (array != IntPtr.Zero)
        return new SimpleContentArray(array);

      return null;
    }

    public void SetContentsOut(SimpleContentArray collection)
    {
      // collection must not be null or already disposed, since a disposed array has a zero
      // CppPointer.
      UnsafeNativeMethods.RdkModalEditContentBucket_SetContentsOut(m_cpp, collection.CppPointer);
    }
  }
}
