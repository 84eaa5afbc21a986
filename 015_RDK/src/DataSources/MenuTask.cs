/*
 * Wraps native RDK menu-task objects, and each managed method forwards a stored pointer to an
 * UnsafeNativeMethods call. MenuTaskOrigin carries a native origin pointer that most MenuTask
 * queries and the UiMenuTaskUpdate constructor take, so a task's menu text, enabling, order and
 * execution can vary with that origin. MenuTask only holds its task pointer and clears it on
 * disposal, while UiMenuTaskUpdate creates its own native object and deletes it when disposed or
 * finalized. UserUpdate hands a UiMenuTaskUpdate's native pointer to the task, and IsEnabled and
 * IsChecked then read back from that same object, so it must stay undisposed until those calls are
 * done.
 */
using System;
using System.Drawing;
using Rhino.DocObjects;
using Rhino.Render;
using Rhino.Runtime.InteropWrappers;

using RDK.Controls.Definitions;

namespace RDK.DataSources
{
    /// <summary>
    /// Holds a native origin pointer; it has no Dispose and never frees the pointer.
    /// </summary>
    internal sealed class MenuTaskOrigin
    {
        public IntPtr CppPointer { get; private set; }

        public MenuTaskOrigin(IntPtr pTaskOrigin)
        {
            CppPointer = pTaskOrigin;
        }
    }

    internal sealed class MenuTask : IDisposable
    {
        /// <summary>
        /// Native task pointer, set to zero by Dispose; Id and RenderEngineId test for zero.
        /// </summary>
        IntPtr m_cpp;

        public MenuTask(IntPtr pTask)
        {
            m_cpp = pTask;
        }

        /// <summary>
        /// Runs only when Dispose was not called, since Dispose suppresses finalization.
        /// </summary>
        ~MenuTask()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Both the disposing path and the finalizing path only clear m_cpp; no native call is
        /// made.
        /// </summary>
        void Dispose(bool bDisposing) { if (m_cpp != IntPtr.Zero) m_cpp = IntPtr.Zero; }

        public Guid Id()
        {
            // new Guid() equals Guid.Empty, which is what comes back once the pointer has been
            // cleared.
            Guid rc = new Guid();

            if (m_cpp != IntPtr.Zero)
            {
                rc = UnsafeNativeMethods.CRhRdkTask_Id(m_cpp);
            }

            return rc;
        }

        public string MenuString(MenuTaskOrigin origin, RenderContentKind kind)
        {
            // The native call writes the menu text into the holder's buffer, and ToString reads it
            // back before the using block disposes the holder.
            using (var sh = new StringHolder())
            {
                IntPtr pStringBack = sh.NonConstPointer();

                // The content kind is passed as its unsigned underlying value, so the text can
                // differ by kind as well as by origin.
                UnsafeNativeMethods.CRhRdkTask_MenuString(m_cpp, origin.CppPointer, (uint)kind, pStringBack);

                return sh.ToString();
            }
        }

        public Guid RenderEngineId()
        {
            Guid rc = new Guid();
            if (m_cpp != IntPtr.Zero)
            {
                rc = UnsafeNativeMethods.CRhRdkTask_RenderEngineId(m_cpp);
            }
            return rc;
        }

        public bool IsEnabled(MenuTaskOrigin origin)
        {
            return UnsafeNativeMethods.CRhRdkTask_IsEnabled(m_cpp, origin.CppPointer);
        }

        public bool Query(MenuTaskOrigin origin, bool onItem)
        {
            return UnsafeNativeMethods.CRhRdkTask_Query(m_cpp, origin.CppPointer, onItem);
        }

        public int MenuOrder(MenuTaskOrigin origin)
        {
            return UnsafeNativeMethods.CRhRdkTask_MenuOrder(m_cpp, origin.CppPointer);
        }

        public bool IsForTopLevelContent()
        {
            return UnsafeNativeMethods.CRhRdkTask_IsForTopLevelContent(m_cpp);
        }

        public Bitmap IconOut(RenderContentKind kind, int size)
        {
            var rc = UnsafeNativeMethods.CRhRdkTask_IconOut(m_cpp, (uint)kind, size);
            // A zero pointer means there is no icon, so the result is null instead of a bitmap.
            if (rc == IntPtr.Zero)
                return null;

            return RhinoDib.ToBitmap(rc, true);
        }

        /// <summary>
        /// Same as IconOut, but uses the CRhRdkTask_IconIn native call.
        /// </summary>
        public Bitmap IconIn(RenderContentKind kind, int size)
        {
            var rc = UnsafeNativeMethods.CRhRdkTask_IconIn(m_cpp, (uint)kind, size);
            if (rc == IntPtr.Zero)
                return null;

            return RhinoDib.ToBitmap(rc, true);
        }
        
        public UserExecuteResult UserExecute(MenuTaskOrigin origin)
        {
            int rc = UnsafeNativeMethods.CRhRdkTask_UserExecute(m_cpp, origin.CppPointer);
            
            // The cast does not check the range, so a native value other than 0, 1 or 2 becomes an
            // unnamed UserExecuteResult instead of throwing.
            return (UserExecuteResult)rc;
        }

        public Separator MenuSeparators()
        {
            int rc = UnsafeNativeMethods.CRhRdkTask_MenuSeparators(m_cpp);
            
            return (Separator)rc;
        }

        public SubMenus SubMenu()
        {
            int rc = UnsafeNativeMethods.CRhRdkTask_SubMenu(m_cpp);
            
            return (SubMenus)rc;
        }

        public void SetFlagsForMoreTypes(uint flag)
        {
            // Only the flag reaches native code and m_cpp is not passed, so the result does not
            // depend on which MenuTask the call is made on.
            UnsafeNativeMethods.CRhRdkTask_RhRdkSetFlagsForMoreTypes(flag);
        }

        public Guid PlugInId()
        {
            return UnsafeNativeMethods.CRhRdkTask_PlugInId(m_cpp);
        }

        public void UserUpdate(UiMenuTaskUpdate tu)
        {
            // tu must still hold its native pointer here, because its IsEnabled and IsChecked read
            // that same object afterwards.
            UnsafeNativeMethods.CRhRdkTask_UserUpdate(m_cpp, tu.CppPointer);
        }
    }

    /// <summary>
    /// Owns a native update object built from an origin and deleted on disposal.
    /// </summary>
    internal class UiMenuTaskUpdate : IDisposable
    {
        public IntPtr CppPointer { get; private set; }

        public UiMenuTaskUpdate(MenuTaskOrigin origin)
        {
            CppPointer = UnsafeNativeMethods.UiMenuTaskUpdate_New(origin.CppPointer);
        }

        ~UiMenuTaskUpdate()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        void Dispose(bool bDisposing) 
        {
            // Zeroing after the delete turns a second Dispose, or a finalizer run after an
            // explicit Dispose, into a no-op instead of a double delete.
            if (CppPointer != IntPtr.Zero)
            {
                UnsafeNativeMethods.UiMenuTaskUpdate_Delete(CppPointer);
                CppPointer = IntPtr.Zero;
            }
        }

        public bool IsEnabled()
        {
            return UnsafeNativeMethods.UiMenuTaskUpdate_IsEnabled(CppPointer);
        }
        
        public bool IsChecked()
        {
            return UnsafeNativeMethods.UiMenuTaskUpdate_IsChecked(CppPointer);
        }
    }
}
