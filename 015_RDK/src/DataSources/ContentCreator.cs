/*
 * Wraps a native content creator pointer and forwards creation requests to native calls. These
 * requests add a collection or a single content, optionally under a parent content and a child
 * slot, change a content's type, or find, add or change a child in a slot. Each call marshals the
 * slot name through a StringWrapper that is disposed once the native call returns. Any returned
 * native pointer is turned into a RenderContent attached to the given parent. The constructor only
 * stores a pointer it is given, and disposing resets that pointer to IntPtr.Zero.
 */
using System;
using Rhino.Render;
using Rhino.Runtime.InteropWrappers;

namespace RDK.DataSources
{
    using RenderContent = Rhino.Render.RenderContent;
    /// <summary>
    /// Managed wrapper around an unmanaged content creator.
    /// </summary>
    internal class ContentCreator : IDisposable
    {
        /// <summary>
        /// Passed as the first argument to every native call below; it becomes IntPtr.Zero after
        /// Dispose.
        /// </summary>
        public IntPtr CppPointer { get; private set; }

        ///<summary>Wrap a unmanaged RDK::ContentCreator*</summary>
        public ContentCreator(System.IntPtr pRdkContentCreator)
        {
            // Stored as given with no check, so IntPtr.Zero is accepted here.
            CppPointer = pRdkContentCreator;
        }

        ~ContentCreator()
        {
            // Finalizer path with bDisposing false; Dispose(bool) does the same work either way.
            Dispose(false);
        }

        ///<summary>
        ///System.IDisposable override 
        ///</summary>
        public void Dispose()
        {
            Dispose(true);
            // Keeps the finalizer from running Dispose again after an explicit Dispose.
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Set CppPointer to IntPtr.Zero.
        /// </summary>
        void Dispose(bool bDisposing)
        {
            // The check makes a second Dispose call a no-op.
            if (CppPointer != IntPtr.Zero)
            {
                CppPointer = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Adds the contents in content_array, optionally under parent_content in the named child
        /// slot, and reports whether the native call returned 1.
        /// </summary>
        public bool AddContent(RenderContentCollection content_array, RenderContent parent_content = null, string child_slot_name = null)
        {
            int result_bool = 0;

            // The wrapper is built even for a null name, but its ConstPointer is passed only in
            // branches where the name is non-null.
            using (var su_child_slot_name = new StringWrapper(child_slot_name))
            {

                // The four conditions are mutually exclusive and cover every null/non-null
                // pairing, so exactly one native call runs.
                if (parent_content == null && child_slot_name != null)
                {
                    // The native call gets IntPtr.Zero for whichever argument is null. When both
                    // are null, both are passed as IntPtr.Zero.
                    result_bool = UnsafeNativeMethods.ContentCreator_AddContentArray(CppPointer, content_array.CppPointer, System.IntPtr.Zero, su_child_slot_name.ConstPointer);
                }
                if (parent_content == null && child_slot_name == null)
                {
                    result_bool = UnsafeNativeMethods.ContentCreator_AddContentArray(CppPointer, content_array.CppPointer, System.IntPtr.Zero, System.IntPtr.Zero);
                }
                if (parent_content != null && child_slot_name == null)
                {
                    result_bool = UnsafeNativeMethods.ContentCreator_AddContentArray(CppPointer, content_array.CppPointer, parent_content.CppPointer, System.IntPtr.Zero);
                }
                if (parent_content != null && child_slot_name != null)
                {
                    result_bool = UnsafeNativeMethods.ContentCreator_AddContentArray(CppPointer, content_array.CppPointer, parent_content.CppPointer, su_child_slot_name.ConstPointer);
                }
            }

            // Only a native result of exactly 1 gives true; 0, 2 or -1 all give false.
            return (result_bool == 1) ? (true) : (false);
        }


        /// <summary>
        /// Returns null when the native side creates nothing.
        /// </summary>
        public RenderContent AddContent(RenderContent parent_content = null, string child_slot_name = null)
        {
            // Stays null unless the native call returns a non-zero pointer.
            RenderContent result_child_content = null;

            IntPtr p_result_child_content = IntPtr.Zero;
            // The same four-way null split as the collection overload, here choosing arguments for
            // a single new content.
            using (var su_child_slot_name = new StringWrapper(child_slot_name))
            {
                if (parent_content == null && child_slot_name != null)
                {
                    p_result_child_content = UnsafeNativeMethods.ContentCreator_AddContent(CppPointer, IntPtr.Zero, su_child_slot_name.ConstPointer);
                }
                if (parent_content == null && child_slot_name == null)
                {
                    p_result_child_content = UnsafeNativeMethods.ContentCreator_AddContent(CppPointer, IntPtr.Zero, IntPtr.Zero);
                }
                if (parent_content != null && child_slot_name == null)
                {
                    p_result_child_content = UnsafeNativeMethods.ContentCreator_AddContent(CppPointer, parent_content.CppPointer, System.IntPtr.Zero);
                }
                if (parent_content != null && child_slot_name != null)
                {
                    p_result_child_content = UnsafeNativeMethods.ContentCreator_AddContent(CppPointer, parent_content.CppPointer, su_child_slot_name.ConstPointer);
                }
            }
            // The new content is wrapped with parent_content as its parent, which is null for a
            // top-level add.
            if (p_result_child_content != IntPtr.Zero)
                result_child_content = RenderContent.FromPointer(p_result_child_content, parent_content);

            return result_child_content;
        }

        /// <summary>
        /// Dereferences old_content and parent_content without a null check, so both must be
        /// non-null or a NullReferenceException is thrown; bPreserveOldChild is passed through
        /// unchanged.
        /// </summary>
        public RenderContent ChangeContentType(RenderContent old_content, RenderContent parent_content, string child_slot_name, bool bPreserveOldChild)
        {
            RenderContent result_child_content = null;

            IntPtr p_result_child_content = IntPtr.Zero;
            using (var su_child_slot_name = new StringWrapper(child_slot_name))
            {
                // A single call with no null branching, unlike the AddContent overloads.
                p_result_child_content = UnsafeNativeMethods.ContentCreator_ChangeContentType(CppPointer, old_content.CppPointer, parent_content.CppPointer, su_child_slot_name.ConstPointer, bPreserveOldChild);
            }
            // A zero pointer from native leaves the result null.
            if (p_result_child_content != IntPtr.Zero)
                result_child_content = RenderContent.FromPointer(p_result_child_content, parent_content);

            return result_child_content;
        }

        /// <summary>
        /// Needs a non-null parent_content because its CppPointer is read directly.
        /// </summary>
        public RenderContent FindChildAddOrChange(RenderContent parent_content, string child_slot_name, bool bPreserveOldChild)
        {
            RenderContent result_child_content = null;

            IntPtr p_result_child_content = IntPtr.Zero;
            using (var su_child_slot_name = new StringWrapper(child_slot_name))
            {
                // The native side receives the parent, the slot name and the preserve flag in one
                // call.
                p_result_child_content = UnsafeNativeMethods.ContentCreator_FindChildAddOrChange(CppPointer, parent_content.CppPointer, su_child_slot_name.ConstPointer, bPreserveOldChild);
            }
            if (p_result_child_content != IntPtr.Zero)
                result_child_content = RenderContent.FromPointer(p_result_child_content, parent_content);

            // Null when the native side returns no child.
            return result_child_content;
        }
    }
}
