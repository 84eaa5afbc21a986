/*
 * Walks the folder that RhRdkLibrariesFolder reports, loads every .rmtl, .renv and .rtex file
 * through native code, and checks whether the texture download for each loaded content failed.
 * RunCommand resets three static flags, waits for the user to settle the overwrite choice, then
 * recurses through the folder. Escape sets bCancel and a failed download sets DownloadFailed;
 * either flag stops the walk at the next file or folder. After a failure, a dialog replaces the
 * normal count summary.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Render;
using Rhino.Runtime.InteropWrappers;
using Rhino.UI;
using System.IO;

namespace RDK.Commands
{
  using RenderContent = Rhino.Render.RenderContent;
  public class DownloadMaterialLibrary : Command
  {
    /// <summary>
    /// Static state shared by the recursion and the Escape handler; RunCommand resets all three at
    /// the start of each run.
    /// </summary>
    private static bool DownloadFailed;
    private static int iCount;
    private static bool bCancel;

    internal static DownloadMaterialLibrary Instance { get; private set; }

    public DownloadMaterialLibrary() { Instance = this; }

    public override string EnglishName => LOC.COMMANDNAME("DownloadLibraryTextures");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var overwrite = true;
      bCancel = false;
      iCount = 0;
      DownloadFailed = false;

      // Pressing Escape during the walk sets bCancel through EscPressed.
      RhinoApp.EscapeKeyPressed += new EventHandler(EscPressed);
      using (var go = new GetOption())
      {
        var tgl = new OptionToggle(overwrite, Localization.LocalizeCommandOptionValue("No", 413), Localization.LocalizeCommandOptionValue("Yes", 538));
        go.SetCommandPrompt(Localization.LocalizeString("Downloading library textures", 1700));
        go.AcceptString(true);
        go.AcceptNothing(true);
        var toggle_index = go.AddOptionToggle(
          Localization.LocalizeCommandOptionName("OverwriteExisting", 412), ref tgl);

        // The loop exits on Enter, on a typed string (no option is picked, so the index maps to
        // the toggle), or on a click of the toggle; Cancel ends the command.
        while (true)
        {
          var rc = go.Get();
          if (rc == GetResult.Cancel)
            return Result.Cancel;
          if (rc == GetResult.Nothing || rc == GetResult.Option || rc == GetResult.String)
          {
            var opt = go.Option();
            var opt_index = (null != opt) ? opt.Index : toggle_index;
            if (toggle_index == opt_index)
              break;
          }
        }
        overwrite = tgl.CurrentValue;

        var path = "";
        // The native call writes the folder path into the wrapper's string through its pointer.
        using (var strPath = new StringWrapper(path))
        {
          IntPtr ptr = strPath.NonConstPointer;
          UnsafeNativeMethods.RhRdkLibrariesFolder(ptr);
          var sPath = strPath.ToString();

          ProcessMaterialLibraryPath(sPath, overwrite);
          // Once any content reports a failed download, the dialog decides the result: a false
          // result from ShowModal is a failure, anything else a success.
          if (DownloadFailed)
          {
            var dlg = new DownloadMaterialLibraryDialog();
            var bRes = dlg.ShowModal(RhinoEtoApp.MainWindow);
            if (!bRes)
            {
              RhinoApp.SetCommandPromptMessage(Localization.LocalizeString("Operation failed\n", 1702));
              return Result.Failure;
            }
            RhinoApp.Write(Localization.LocalizeString("Unpacked textures from LibraryTextures_Rhino_7.zip", 1726));
            return Result.Success;
          }

          if (bCancel)
            RhinoApp.Write(string.Format(Localization.LocalizeString("Unpacked textures for {0} render content files. Operation cancelled - escape pressed\n", 1564), iCount));
          else
            RhinoApp.Write(string.Format(Localization.LocalizeString("Unpacked textures for {0} render content files\n", 1565), iCount));
          // iCount includes every matching file that was loaded, even those whose load returned no
          // content.
          return bCancel ? Result.Cancel : Result.Success;
        }
      }
    }

    private void EscPressed(object sender, EventArgs e)
    {
      bCancel = true;
    }

    private void ProcessMaterialLibraryPath(string path, bool bOverwrite)
    {
      if (bCancel || DownloadFailed)
        return;

      // Files are handled before subfolders, depth first; the flag check on entry stops further
      // descent once the walk is cancelled or has failed.
      string[] files = System.IO.Directory.GetFiles(path);
      foreach (string file in files)
      {
        ProcessContentFile(file, bOverwrite);
      }

      string[]  subDirs = System.IO.Directory.GetDirectories(path);
      foreach (string subDir in subDirs)
      {
        ProcessMaterialLibraryPath(subDir, bOverwrite);
      }
    }

    private void ProcessContentFile(string path, bool bOverwrite)
    {
      if (bCancel || DownloadFailed)
        return;

      Console.WriteLine("Processed file '{0}'.", path);
      var sPath = path;
      using (var strPath = new StringWrapper(sPath))
      {
        IntPtr ptr = strPath.NonConstPointer;
        var name = Path.GetFileName(path);
        var extension = Path.GetExtension(path).ToLower();
        // ToLower makes the extension match case-insensitive; other files are skipped, though
        // RhinoApp.Wait still runs for them.
        if (extension.Equals(".rmtl") || extension.Equals(".renv") || extension.Equals(".rtex"))
        {
          RhinoApp.SetCommandPromptMessage(string.Format(Localization.LocalizeString("Loading textures for {0}", 1768), name));
          var pContent = UnsafeNativeMethods.RdkLoadContentFromFile(ptr, bOverwrite);
          iCount++;

          if (IntPtr.Zero != pContent)
          {
            var content = RenderContent.FromPointer(pContent, null);
            if (UnsafeNativeMethods.RdkCheckDownloadFailedForContent(content.CppPointer))
              DownloadFailed = true;
          }
        }
      }
      // RhinoApp.Wait lets pending window messages run, which is how Escape can set bCancel in the
      // middle of the walk.
      RhinoApp.Wait();
    }
  }
}
