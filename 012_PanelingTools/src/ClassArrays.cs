/*
 * Wraps native list-of-rows handles for points, doubles, curves and geometry so that jagged
 * managed data can be passed to native calls and, for points and doubles, read back. Each class
 * allocates its native list in its constructor, appends one entry per managed row when rows are
 * supplied, and exposes the raw handle through ConstPointer and NonConstPointer. Native memory is
 * released by Dispose or, failing that, by the finalizer. Both go through one guarded delete, so
 * the handle is deleted at most once.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.PlugIns;
using Rhino.Commands;
using Rhino.Input.Custom;
using Rhino.Runtime;

using Rhino.Runtime.InteropWrappers;

class ClassArrayPointArray : IDisposable
{
  /// <summary>
  /// Native list handle. It becomes IntPtr.Zero after disposal, so both pointer accessors return
  /// zero from then on.
  /// </summary>
  IntPtr m_ptr;
  public IntPtr ConstPointer() { return m_ptr; }
  public IntPtr NonConstPointer() { return m_ptr; }
  public ClassArrayPointArray(){ m_ptr = UnsafeNativeMethods.PT_PointList_New(); }
  public ClassArrayPointArray(IEnumerable<Point3d[]> points)
  {
    m_ptr = UnsafeNativeMethods.PT_PointList_New();
    // Each managed row becomes one native entry, in enumeration order. row.Length tells the native
    // side how many points to read, and a null row throws before anything is appended.
    foreach( Point3d[] row in points )
    {
      UnsafeNativeMethods.PT_PointList_Append(m_ptr, row.Length, row);
    }
  }

  /// <summary>
  /// Rebuilds the jagged array by asking for the row count, then each row's length, and copying
  /// that many points into a new array. For example, native rows of 3 and 5 points come back as a
  /// two-item list holding Point3d[3] and Point3d[5].
  /// </summary>
  public List<Point3d[]> ToList()
  {
    IntPtr const_ptr = this.ConstPointer();
    int count = UnsafeNativeMethods.PT_PointList_Count(const_ptr);
    List<Point3d[]> rc = new List<Point3d[]>(count);
    for( int i=0;i<count;i++ )
    {
      int item_count = UnsafeNativeMethods.PT_PointList_ItemCount(const_ptr, i);
      Point3d[] row = new Point3d[item_count];
      UnsafeNativeMethods.PT_PointList_CopyValues(const_ptr, i, item_count, row);
      rc.Add(row);
    }
    return rc;
  }

  ~ClassArrayPointArray() { InternalDispose(); }
  /// <summary>
  /// SuppressFinalize keeps the finalizer from running a second release after an explicit Dispose.
  /// </summary>
  public void Dispose() { InternalDispose(); GC.SuppressFinalize(this); }
  void InternalDispose()
  {
    // The zero check plus resetting m_ptr lets Dispose and the finalizer both call this without
    // deleting the same handle twice.
    if (IntPtr.Zero != m_ptr)
    {
      UnsafeNativeMethods.PT_PointList_Delete(m_ptr);
      m_ptr = IntPtr.Zero;
    }
  }
}
///////////////////////////////////////

class ClassArrayDoubleArray : IDisposable
{
  IntPtr m_ptr;
  public IntPtr ConstPointer() { return m_ptr; }
  public IntPtr NonConstPointer() { return m_ptr; }
  public ClassArrayDoubleArray(){ m_ptr = UnsafeNativeMethods.PT_DoubleList_New(); }
  public ClassArrayDoubleArray(IEnumerable<double[]> values)
  {
    m_ptr = UnsafeNativeMethods.PT_DoubleList_New();
    foreach( double[] row in values )
    {
      UnsafeNativeMethods.PT_DoubleList_Append(m_ptr, row.Length, row);
    }
  }

  /// <summary>
  /// Uses the same count, length and copy sequence as the point version, but with double rows.
  /// </summary>
  public List<double[]> ToList()
  {
    IntPtr const_ptr = ConstPointer();
    int count = UnsafeNativeMethods.PT_DoubleList_Count(const_ptr);
    List<double[]> rc = new List<double[]>(count);
    for( int i=0;i<count;i++ )
    {
      int item_count = UnsafeNativeMethods.PT_DoubleList_ItemCount(const_ptr, i);
      double[] row = new double[item_count];
      UnsafeNativeMethods.PT_DoubleList_CopyValues(const_ptr, i, item_count, row);
      rc.Add(row);
    }
    return rc;
  }

  ~ClassArrayDoubleArray() { InternalDispose(); }
  public void Dispose() { InternalDispose(); GC.SuppressFinalize(this); }
  void InternalDispose()
  {
    if (IntPtr.Zero != m_ptr)
    {
      UnsafeNativeMethods.PT_DoubleList_Delete(m_ptr);
      m_ptr = IntPtr.Zero;
    }
  }
}
///////////////////////////////////////

class ClassArrayCurveArray : IDisposable
{
  IntPtr m_ptr;
  public IntPtr ConstPointer() { return m_ptr; }
  public IntPtr NonConstPointer() { return m_ptr; }
  public ClassArrayCurveArray() {m_ptr = UnsafeNativeMethods.PT_CurveList_New();}
  public ClassArrayCurveArray(IEnumerable<IEnumerable<Curve>> values)
  {
    m_ptr = UnsafeNativeMethods.PT_CurveList_New();
    foreach(IEnumerable<Curve> row in values)
    {
      // The row is packed into a temporary native curve array, its handle is appended, and the
      // using block disposes the temporary at the end of each iteration.
      using( SimpleArrayCurvePointer const_simple_array = new SimpleArrayCurvePointer(row) )
      {
        IntPtr const_ptr_row = const_simple_array.ConstPointer();
        UnsafeNativeMethods.PT_CurveList_Append(m_ptr, const_ptr_row);
      }
    }
  }

  ~ClassArrayCurveArray() { InternalDispose(); }
  public void Dispose() { InternalDispose(); GC.SuppressFinalize(this); }
  void InternalDispose()
  {
    if (IntPtr.Zero != m_ptr)
    {
      UnsafeNativeMethods.PT_CurveList_Delete(m_ptr);
      m_ptr = IntPtr.Zero;
    }
  }
}
///////////////////////////////////////

class ClassArrayGeometryArray : IDisposable
{
  IntPtr m_ptr;
  public IntPtr ConstPointer() { return m_ptr; }
  public IntPtr NonConstPointer() { return m_ptr; }
  public ClassArrayGeometryArray() {m_ptr = UnsafeNativeMethods.PT_GeometryList_New();}
  public ClassArrayGeometryArray(IEnumerable<IEnumerable<GeometryBase>> values)
  {
    m_ptr = UnsafeNativeMethods.PT_GeometryList_New();
    foreach(IEnumerable<GeometryBase> row in values)
    {
      // Uses the same per-row temporary array and append as the curve version, but for any
      // GeometryBase.
      using (SimpleArrayGeometryPointer const_simple_array = new SimpleArrayGeometryPointer(row))
      {
        IntPtr const_ptr_row = const_simple_array.ConstPointer();
        UnsafeNativeMethods.PT_GeometryList_Append(m_ptr, const_ptr_row);
      }
    }
  }

  ~ClassArrayGeometryArray() { InternalDispose(); }
  public void Dispose() { InternalDispose(); GC.SuppressFinalize(this); }
  void InternalDispose()
  {
    if (IntPtr.Zero != m_ptr)
    {
      UnsafeNativeMethods.PT_GeometryList_Delete(m_ptr);
      m_ptr = IntPtr.Zero;
    }
  }
}
