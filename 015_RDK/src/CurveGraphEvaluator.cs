using System;
using Rhino.Runtime.InteropWrappers;

// For dealing with Rhino's xml serialized graph models.

namespace RDK
{
  /// <summary>
  /// Owns one native curve graph evaluator, which is released by Dispose or else by the finalizer.
  /// </summary>
  internal class CurveGraphEvaluator : IDisposable
  {
    private IntPtr m_cpp = IntPtr.Zero;

    #region constructor/destructor
    public CurveGraphEvaluator(string xml)
    {
      // The wrapper only has to live through the native call; the evaluator does not hold on to it
      // afterwards.
      using (var sw = new StringWrapper(xml))
      {
        IntPtr pConstString = sw.NonConstPointer;
        m_cpp = UnsafeNativeMethods.CRhRdkCurveGraphEvaluator_New(pConstString);
      }
    }

    /// <summary>
    /// Safety net for callers that never call Dispose, so the native object is still freed.
    /// </summary>
    ~CurveGraphEvaluator()
    {
      Dispose(false);
    }
    #endregion

    #region IDisposable
    public void Dispose()
    {
      Dispose(true);

      // Take yourself off the Finalization queue 
      // to prevent finalization code for this object
      // from executing a second time.
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Resetting the pointer to zero makes a second call do nothing, so Dispose followed by the
    /// finalizer frees the object only once.
    /// </summary>
    private void Dispose(bool bDisposing)
    {
      if (m_cpp != IntPtr.Zero)
      {
        UnsafeNativeMethods.CRhRdkCurveGraphEvaluator_Delete(m_cpp);
        m_cpp = IntPtr.Zero;
      }
    }
    #endregion

    /// <summary>
    /// After Dispose, this passes a zero pointer to the native call.
    /// </summary>
    public int CurveCount()
    {
      return UnsafeNativeMethods.CRhRdkCurveGraphEvaluator_CurveCount(m_cpp);
    }

    public double GetCurveY(int iCurveIndex, double dX)
    {
      return UnsafeNativeMethods.CRhRdkCurveGraphEvaluator_GetCurveY(m_cpp, iCurveIndex, dX);
    }

    public IntPtr CppPointer
    {
      get { return m_cpp; }
    }
  }
}
