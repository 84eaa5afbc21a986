/*
 * Wraps native drag-and-drop objects that carry render contents and raw data. A ContentDragItem
 * packs a RenderContentCollection and a fixed drag-source UUID into a native item, and
 * CPIDD_DragItems gathers such items. DragDrop exchanges DragDropDataCollection lists of
 * DragDropData entries, each an id plus a byte buffer, with native code and reports when a drag
 * enters, exits or completes. DragDropDataCollection and DragDropData delete the native objects
 * they created themselves, while every other wrapper only clears its pointer on dispose.
 * CPIDD_DragItems also passes its native pointer through .NET serialization and offers
 * BinaryFormatter helpers to turn objects into byte arrays and back.
 */
#region Using

using Rhino.Render;
using Rhino.Runtime.InteropWrappers;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

#endregion Using

namespace RDK.DragDrop
{
  /// <summary>
  /// Serialization records only the native address, so a deserialized instance refers to the same
  /// native collection and does not duplicate its items.
  /// </summary>
  [Serializable]
  public class CPIDD_DragItems : IDisposable, ISerializable
  {
    private IntPtr m_cpp;

    public IntPtr CppPointer { get { return m_cpp; } }

    public CPIDD_DragItems()
    {
      m_cpp = UnsafeNativeMethods.CPIDD_DragItems_New();
    }

    /// <summary>
    /// Deserialization constructor: reads back the pointer that GetObjectData stores under the
    /// CppPointer key, so the two key names must match.
    /// </summary>
    public CPIDD_DragItems(SerializationInfo info, StreamingContext ctxt)
    {
      // Pointer into our cpp dll
      m_cpp = (IntPtr)info.GetValue("CppPointer", typeof(IntPtr));
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("CppPointer", m_cpp);
    }

    ~CPIDD_DragItems()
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
      // Clears the pointer and calls no native delete, so this wrapper never frees the native
      // collection itself.
      if (m_cpp != IntPtr.Zero)
      {
        // discard unmanaged resources
        m_cpp = IntPtr.Zero;
      }
    }

    /// <summary>
    /// Transforms an object into a byte array
    /// </summary>
    public static byte[] ObjectToByteArray(object obj)
    {
      // A null object yields null rather than an empty array.
      if (obj == null)
        return null;
      BinaryFormatter bf = new BinaryFormatter();
      // ToArray copies the stream contents, so the result stays valid after the stream is
      // disposed.
      using (var ms = new MemoryStream())
      {
        bf.Serialize(ms, obj);
        return ms.ToArray();
      }
    }

    /// <summary>
    /// Transforms a byte array into an object
    /// </summary>
    /// <remarks>
    /// According SonarQube this is a security risk - https://rules.sonarsource.com/csharp/RSPEC-5766
    //This rule raises an issue when a deserialization causes a call to a "destructor",
    //either directly within the type being deserialized or within other types that are members of the object graph.
    //Reproducing the issue will be complicated, and in some cases, it will be impossible.
    //The notable exceptions to this rules are as follows: those instances when a .NET
    //Framework class is known to be "destructor safe", whether used directly or declared as a type parameter in a generic.
    //Currently, this set of exceptions includes
    //   byte, sbyte, char, ushort, short, uint, int, ulong, long, bool, float, double, string
    //   DateTime
    //   Collections for the type parameters above
    //   IDictionary keyed on the types above
    /// </remarks>
    public static object ByteArrayToObject(byte[] arrBytes)
    {
      // The bytes are copied into a fresh stream, which is rewound so Deserialize starts reading
      // at the first byte; a null array throws on Length.
      MemoryStream memStream = new MemoryStream();
      BinaryFormatter binForm = new BinaryFormatter();
      memStream.Write(arrBytes, 0, arrBytes.Length);
      memStream.Seek(0, SeekOrigin.Begin);
      return binForm.Deserialize(memStream);
    }

    /// <summary>
    /// Add an item to the collection
    /// </summary>
    /// <param name="item">The item to be added</param>
    /// <returns></returns>
    public bool Add(CPIDD_DragItem item)
    {
      // item must not be null; the returned bool is the native call's result.
      return UnsafeNativeMethods.CPIDD_DragItems_Add(m_cpp, item.CppPointer);
    }
  }

  /// <summary>
  /// Base for native drag items: subclasses set m_cpp in their constructors, and the base only
  /// clears it on dispose.
  /// </summary>
  public abstract class CPIDD_DragItem : IDisposable
  {
    protected IntPtr m_cpp;

    public IntPtr CppPointer { get { return m_cpp; } }

    public CPIDD_DragItem()
    {
    }

    ~CPIDD_DragItem()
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
      if (m_cpp != IntPtr.Zero)
      {
        // discard unmanaged resources
        m_cpp = IntPtr.Zero;
      }
    }
  }

  internal class ContentDragItem : CPIDD_DragItem
  {
    /// <summary>
    /// This is a UUID as used in corepanels.cpp IID_IdentifyDragSource
    /// If this is not the same this drop is assumed to come from an external 
    /// source and would be possibly retried with a different drop operation.
    /// </summary>
    Guid uuidDragSource = new Guid("99424CD5-63EA-4f2f-9761-5BCE525EEA97");

    public ContentDragItem(RenderContentCollection collection)
    {
      // collection must not be null; the native item is built from its pointer together with the
      // fixed source UUID.
      m_cpp = UnsafeNativeMethods.ContentDragItem_New(collection.CppPointer, uuidDragSource);
    }
  }

  /// <summary>
  /// Non-owning handle to a native drag-and-drop object handed in by the caller.
  /// </summary>
  public class DragDrop : IDisposable
  {
    private IntPtr m_cpp;

    public IntPtr CppPointer { get { return m_cpp; } }

    public DragDrop(IntPtr pDragDrop)
    {
      m_cpp = pDragDrop;
    }

    ~DragDrop()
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
      if (m_cpp != IntPtr.Zero)
      {
        // discard unmanaged resources
        m_cpp = IntPtr.Zero;
      }
    }

    /// <summary>
    /// Bit flags: All equals Copy | Move | Link, that is 1 | 2 | 4 = 7, so one value may combine
    /// several operations.
    /// </summary>
    public enum DragOperation : uint
    {
      None = 0,
      Copy = 1,
      Move = 2,
      Link = 4,
      All = 7
    }

    /// <summary>
    /// Copies the items passed to us by DROP into this 
    /// </summary>
    /// <param name="collection"></param>
    /// <param name="pBefore"></param>
    /// <param name="op"></param>
    /// <returns></returns>
    public bool SetDragDataCollection(DragDropDataCollection collection, IntPtr pBefore, DragOperation op)
    {
      // pBefore is forwarded unchanged and the operation is cast to its uint flag value.
      return UnsafeNativeMethods.DragDrop_SetDragDataArray(m_cpp, collection.CppPointer,
        pBefore, (uint)op);
    }

    /// <summary>
    /// Called during drop operations
    /// </summary>
    /// <returns></returns>
    public DragDropDataCollection GetDragDataCollection()
    {
      // A new owning collection is filled by native code; when native code reports failure, null
      // is returned in place of the collection.
      DragDropDataCollection array = new DragDropDataCollection();
      bool rc = UnsafeNativeMethods.DragDrop_GetDragDataArray(m_cpp, array.CppPointer);
      return rc ? array : null;
    }

    public void NotifyDropCompleted(DragOperation o)
    {
      // Unlike SetDragDataCollection, this call passes the operation as an int.
      UnsafeNativeMethods.DragDrop_NotifyDropCompleted(m_cpp, (int)o);
    }

    public void DragEntered()
    {
      UnsafeNativeMethods.DragDrop_DragEntered(m_cpp);
    }

    public void DragExited()
    {
      UnsafeNativeMethods.DragDrop_DragExited(m_cpp);
    }
  }

  public sealed class DragDropDataCollection : IDisposable
  {
    private IntPtr m_cpp;
    /// <summary>
    /// True only when the constructor created the native collection, which Dispose then deletes.
    /// </summary>
    private bool m_owner;

    public IntPtr CppPointer { get { return m_cpp; } }

    public DragDropDataCollection()
    {
      m_owner = true;
      m_cpp = UnsafeNativeMethods.DragDropDataCollection_New();
    }

    public DragDropDataCollection(IntPtr pArray)
    {
      m_owner = false;
      // Wraps an existing native collection, which Dispose leaves alive.
      m_cpp = pArray;
    }

    ~DragDropDataCollection()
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
      if (m_cpp != IntPtr.Zero)
      {
        if (m_owner)
        {
          UnsafeNativeMethods.DragDropDataCollection_Delete(m_cpp);
        }
        m_cpp = IntPtr.Zero;
      }
    }

    public void Append(DragDropData data)
    {
      if (m_cpp != IntPtr.Zero)
      {
        UnsafeNativeMethods.DragDropDataCollection_Add(m_cpp, data.CppPointer);
      }
    }

    /// <summary>
    /// Returns the number of items in this collection.
    /// </summary>
    /// <returns></returns>
    public int Count()
    {
      if (m_cpp != IntPtr.Zero)
        return UnsafeNativeMethods.DragDropDataCollection_Count(m_cpp);
      
      return 0;
    }

    /// <summary>
    /// Returns the item at the specified index.
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public DragDropData At(int index)
    {
      IntPtr pConstData = IntPtr.Zero;

      if (m_cpp != IntPtr.Zero)
      {
        // A non-zero item pointer is wrapped without ownership, so disposing the returned
        // DragDropData never deletes the collection's entry.
        pConstData = UnsafeNativeMethods.DragDropDataCollection_At(m_cpp, index);
        if (pConstData != IntPtr.Zero)
        {
          return new DragDropData(pConstData);
        }
      }
      return null;
    }
  }

  /// <summary>
  /// Named byte buffer exchanged during drag and drop; owned when built from data or copied,
  /// borrowed when wrapping a native pointer.
  /// </summary>
  public class DragDropData : IDisposable
  {
    private IntPtr m_cpp;
    private bool m_delete;

    public IntPtr CppPointer { get { return m_cpp; } }

    public DragDropData(string id, byte[] buffer, int size)
    {
      m_delete = true;
      using (var str = new StringWrapper(id))
      {
        IntPtr strPtr = str.ConstPointer;
        // size is passed separately from buffer, so it is up to the caller to keep it within
        // buffer.Length.
        m_cpp = UnsafeNativeMethods.DragDropData_New(strPtr, buffer, size);
      }
    }

    public DragDropData(DragDropData data)
    {
      m_delete = true;
      // Makes a separate native copy that this wrapper owns and deletes, independent of the
      // source's lifetime.
      m_cpp = UnsafeNativeMethods.DragDropData_New_Copy(data.CppPointer);
    }

    public DragDropData(IntPtr pDragDrop)
    {
      m_delete = false;
      m_cpp = pDragDrop;
    }

    ~DragDropData()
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
      if (m_cpp != IntPtr.Zero)
      {
        if (m_delete)
        {
          UnsafeNativeMethods.DragDropData_Delete(m_cpp);
        }
        m_cpp = IntPtr.Zero;
      }
    }

    public string DataId()
    {
      using (var id = new Rhino.Runtime.InteropWrappers.StringHolder())
      {
        IntPtr ptrStr = id.NonConstPointer();
        UnsafeNativeMethods.DragDropData_DataId(m_cpp, ptrStr);
        return id.ToString();
      }
    }

    public int BufferSize()
    {
      return UnsafeNativeMethods.DragDropData_BufferSize(m_cpp);
    }

    public byte[] Buffer()
    {
      // Two native calls: the size is read first so the array has exactly that length, then native
      // code fills it; a size of 0 gives an empty array.
      int size = UnsafeNativeMethods.DragDropData_BufferSize(m_cpp);
      var buffer = new byte[size];
      UnsafeNativeMethods.DragDropData_Buffer(m_cpp, buffer);
      return buffer;
    }
  }
}
