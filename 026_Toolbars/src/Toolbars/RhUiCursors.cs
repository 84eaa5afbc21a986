/*
 * Loads custom cursors from embedded .cur resources on first use and caches each one in its own
 * static field. Each resource is written to a file in Rhino's temp folder, loaded into a native
 * handle with RhInteropServices.LoadCursorFromFile, wrapped in a Cursor, and the file is then
 * deleted. A failed load leaves the field null, so the next access tries again. Dispose frees only
 * the menu-editor insert cursor.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

namespace Toolbars
{
  static class RhUiCursors
  {
    private static Cursor g_menu_editor_insert_menu_item;
    private static Cursor g_right_mouse_simple_cur;
    private static Cursor g_left_mouse_simple_cur;
    private static Cursor g_bucket_cur;
    private static Cursor g_dropper_cur;
    private static Cursor g_pencil_cur;

    public static void Dispose()
    {
      if (null != g_menu_editor_insert_menu_item)
        g_menu_editor_insert_menu_item.Dispose();
      g_menu_editor_insert_menu_item = null;
    }

    public static Cursor MenuEditorInsertMenuItem { get { return GetCursorResource("MenuEditorInsertMenuItem.cur", ref g_menu_editor_insert_menu_item); } }
    public static Cursor RightMouseSimple { get { return GetCursorResource("RightMouseSimple.cur", ref g_right_mouse_simple_cur); } }
    public static Cursor LeftMouseSimple { get { return GetCursorResource("LeftMouseSimple.cur", ref g_left_mouse_simple_cur); } }
    public static Cursor Bucket { get { return GetCursorResource("bucket.cur", ref g_bucket_cur); } }
    public static Cursor Dropper { get { return GetCursorResource("dropper.cur", ref g_dropper_cur); } }
    public static Cursor Pencil { get { return GetCursorResource("pencil.cur", ref g_pencil_cur); } }

    /// <summary>
    /// The field is passed by ref so that a successful load is stored straight into the field of
    /// the getter that asked.
    /// </summary>
    static Cursor GetCursorResource(string resourceItem, ref Cursor cursor)
    {
      if (null != cursor) return cursor;
      
      try
      {
        string temp_folder = Rhino.UI.RuiEnvironment.TempFolder;
        if (!Directory.Exists(temp_folder))
          Directory.CreateDirectory(temp_folder);

        // Checked again because CreateDirectory above may not have produced the folder, and
        // everything after needs it.
        if (Directory.Exists(temp_folder))
        {
          string fname = temp_folder + Path.DirectorySeparatorChar + resourceItem;
          using (var stream = typeof(RhUiCursors).Assembly.GetManifestResourceStream("Toolbars.Resources." + resourceItem))
          {
            if (stream != null)
            {
              using (BinaryReader br = new BinaryReader(stream))
              {
                byte[] bytes = br.ReadBytes((int)stream.Length);
                // The file is written only when the whole resource was read. FileMode.CreateNew
                // fails if the file already exists, which is why an existing file is deleted
                // first.
                if (bytes.Length == stream.Length)
                {
                  if (File.Exists(fname))
                    File.Delete(fname);
                  using (var file_stream = new FileStream(fname, FileMode.CreateNew))
                  {
                    file_stream.Write(bytes, 0, bytes.Length);
                    file_stream.Flush();
                  }
                }
              }
            }
          }

          if (File.Exists(fname))
          {
            var handle = RhInteropServices.LoadCursorFromFile(fname);
            if (handle != IntPtr.Zero)
            {
              cursor = new Cursor(handle);
              // Through reflection, sets the Cursor's instance field named "handle" to the same
              // native handle.
              cursor.GetType().InvokeMember("handle", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.SetField, null, cursor, new object[] { handle });
            }
            // The file is deleted whether or not the load produced a handle.
            File.Delete(fname);
          }
        }
      }
      catch (Exception ex)
      {
        // The error goes to Rhino's exception report, and the method returns whatever cursor had
        // been assigned before the failure, possibly null.
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }

      return cursor;
    }
  }
}
