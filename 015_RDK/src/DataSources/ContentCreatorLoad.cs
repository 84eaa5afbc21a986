using System;
using Rhino;
using Rhino.Render;

namespace RDK.DataSources
{

    /// <summary>
    /// Managed wrapper around an unmanaged content creator that is bound to a document.
    /// </summary>
    internal class ContentCreatorLoad : IDisposable
    {
        /// <summary>
        /// Made from either a document serial number or a native document pointer, and tied to the
        /// given content kind.
        /// </summary>
        public IntPtr CppPointer {get; private set;}  

        public ContentCreatorLoad(RhinoDoc doc, RenderContentKind kind)
        {
          CppPointer = UnsafeNativeMethods.ContentCreatorLoadSerial_New(doc.RuntimeSerialNumber, (uint)kind);
        }

        ///<summary>Wrap a unmanaged RDK::RenderContentCreator*</summary>
        public ContentCreatorLoad(IntPtr pRdkDoc, RenderContentKind kind)
        {
          CppPointer = UnsafeNativeMethods.ContentCreatorLoadRdkDocument_New(pRdkDoc, (uint)kind);
        }


        ~ContentCreatorLoad()
        {
            Dispose(false);
        }

        ///<summary>
        ///System.IDisposable override 
        ///</summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases nothing. The native creator made by the constructors is not freed here.
        /// </summary>
        void Dispose(bool bDisposing)
        {
        }
    }
}
