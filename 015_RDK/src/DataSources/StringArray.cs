/*
 * Wraps a pointer to a native string array and offers count, indexed read and append. The
 * parameterless constructor creates the array and owns it, deleting it on Dispose or finalization.
 * The pointer constructor only borrows an existing array and just forgets the pointer. After
 * disposal the pointer is zero, so Count returns 0 and At returns an empty string.
 */
using System;
using Rhino.Runtime.InteropWrappers;

namespace RDK.DataSources
{
    /// <summary>
    /// Simple wrapper around a native string array.
    /// </summary>
    public class StringArray : IDisposable
    {
        #region Fields

        private IntPtr m_cpp;
        /// <summary>
        /// True only when this object created the array; it decides whether disposal deletes the
        /// native memory.
        /// </summary>
        private bool bCreated;
        #endregion

        public IntPtr CppPointer
        {
            get
            {
                return m_cpp;
            }
        }
        public StringArray(IntPtr p)
        {
            m_cpp = p;
        }

        public StringArray()
        {
            bCreated = true;
            m_cpp = UnsafeNativeMethods.StringArray_New();
        }

        ~StringArray()
        {
            Dispose(false);
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Called by both Dispose and the finalizer; zeroing the pointer turns a second call into
        /// nothing.
        /// </summary>
        private void Dispose(bool bDisposing)
        {
            if (m_cpp != IntPtr.Zero)
            {
                if (bCreated)
                {
                    UnsafeNativeMethods.StringArray_Delete(m_cpp);
                }
                m_cpp = IntPtr.Zero;
            }
        }

        public int Count()
        {
            if (m_cpp != IntPtr.Zero)
            {
                return UnsafeNativeMethods.StringArray_Count(m_cpp);
            }
            return 0;
        }
        /// <summary>
        /// The element is copied into a StringHolder, turned into a managed string and released
        /// before returning.
        /// </summary>
        public string At(int index)
        {            
            if (m_cpp != IntPtr.Zero)
            {
                using (StringHolder sh = new StringHolder())
                {
                    IntPtr pString = sh.NonConstPointer();
                    UnsafeNativeMethods.StringArray_At(m_cpp, index, pString);
                    return sh.ToString();
                }                
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// The text is wrapped as a native string only for the length of the call.
        /// </summary>
        public void Append(string text)
        {
            using (var stringWrapper = new StringWrapper(text))
            {
                IntPtr pString = stringWrapper.NonConstPointer;
                UnsafeNativeMethods.StringArray_Add(m_cpp, pString);
            }
        }
    }
}
