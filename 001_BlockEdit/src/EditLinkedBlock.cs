using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using BlockEdit.UI;
using Rhino;
using Environment = System.Environment;
using StringComparison = System.StringComparison;

namespace BlockEdit
{
  /// <summary>
  /// Opens a linked block file in a second instance or document and waits for it to be edited.
  /// </summary>
  internal class EditLinkedBlock
  {
    private static MethodInfo g_suspend_until_document_is_closed;

    public EditLinkedBlock(Editor editor)
    {
      if (editor == null)
        throw new ArgumentNullException("editor");
      m_editor = editor;
    }

    private readonly Editor m_editor;

    public bool EditLinkedFile(string fileName)
    {
      // The file time is recorded before and after editing, and editing is skipped when the first
      // call fails.
      bool success = m_editor.SetLastWriteTime(fileName, true);
      if (!success)
        return false;
      success = Rhino.Runtime.HostUtils.RunningOnWindows ?
        EditInNewInstanceOfRhinoWindows(fileName) : MacRhinoEditLinkedBlock(fileName);
      if (success)
        success = m_editor.SetLastWriteTime(fileName, false);
      return success;
    }

    private bool MacRhinoEditLinkedBlock(string fileName)
    {
      var parent = (m_editor == null) ? null : m_editor.Doc;
      if (parent == null)
        return false;
      var child = ShellExecuteForm.OpenFile(fileName);
      if (child == null)
        return false;
      SuspendUntilDocumentIsClosed(parent,child);
      return true;
    }

    private static void SuspendUntilDocumentIsClosed(RhinoDoc docToSuspend, RhinoDoc docToWaitFor)
    {
      if (SuspendMethod != null)
        SuspendMethod.Invoke(null, new RhinoDoc[] { docToSuspend, docToWaitFor });
    }

    /// <summary>
    /// The Mac platform method is found by reflection and cached; when it is not found, the lookup
    /// is retried on each call and no suspension happens.
    /// </summary>
    private static MethodInfo SuspendMethod
    {
      get
      {
        if (g_suspend_until_document_is_closed != null)
          return g_suspend_until_document_is_closed;

        foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
          var v_type = assembly.GetType("RhinoMac.Runtime.MacPlatformService");
          if (v_type != null)
          {
            g_suspend_until_document_is_closed = v_type.GetMethod("SuspendUntilDocumentIsClosed",
                BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            break;
          }
        }
        return g_suspend_until_document_is_closed;
      }
    }

    /// <summary>
    /// Windows only.
    /// </summary>
    /// <param name="fileName"></param>
    /// <returns>False if Rhino was unable to be launched. </returns>
    private static bool EditInNewInstanceOfRhinoWindows(string fileName)
    {
      // Use the same command line args for this instance with the new instance, except for the /nosplash arg,
      //   and add our own argument at the end for opening the file.  This ensures that if for some reason we started Rhino with something
      //   other than rhino.exe, we still have everything setup properly.
      var a = Environment.GetCommandLineArgs();
      // Index 0 is the executable path; without it there is nothing to relaunch.
      if (a.Length < 1)
        return false;

      var processInfo = new ProcessStartInfo
      {
        // callers should be using Rhino.exe or 64.exe
        FileName = a[0],
        UseShellExecute = true,
        Arguments = "/NoSplash",
        Verb = "open",
        // So relative data in the linked archive can be found easily.
        WorkingDirectory = System.IO.Path.GetDirectoryName(fileName) ?? Directory.GetCurrentDirectory()
      };
      // Only switch arguments from this instance are passed on; plain arguments such as a
      // previously opened file are dropped, and /nosplash is skipped because it is already added.
      for (int i = 1; i < a.Length; i++)
      {
        string buf = a[i];
        // ignore this command
        if (buf.StartsWith("/", StringComparison.Ordinal) && !buf.Equals("/nosplash", StringComparison.OrdinalIgnoreCase))
          processInfo.Arguments += " " + buf;
      }
      // Existing quotes are trimmed and the name is quoted again so paths with spaces arrive as
      // one argument.
      processInfo.Arguments += " \"" + fileName.Trim('"') + "\"";
      var process = Process.Start(processInfo);
      // A process that has already exited is treated as a launch failure.
      if (process == null || process.HasExited)
      {
        Editor.DisplayMessage(Rhino.UI.Localization.LocalizeString("Error launching Rhino", 16));
        return false;
      }
      ShellExecuteForm.ShowForm(process);
      return true;
    }
  }
}
