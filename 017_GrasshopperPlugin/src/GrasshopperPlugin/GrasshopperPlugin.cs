/*
 * Hosts Grasshopper as a Rhino plug-in. Assembly-resolution hooks load Grasshopper, GH_IO and
 * GH_Util from the plug-in's own folder or its subfolders. .gh and .ghx files are registered as
 * importable and handed to Grasshopper's opener. The constructor wires the resolvers. OnLoad loads
 * Grasshopper and then registers the render-mesh providers and the crash hook, and OnShutdown
 * saves settings before unloading. On the Mac host the plug-in also follows Rhino document closing
 * and switching, and gives the native crash handler a pinned callback that saves the active
 * Grasshopper document to a path it supplies.
 */
using System;
using System.Runtime.InteropServices;
using System.Linq;
using System.Reflection;
using Grasshopper;
using Grasshopper.Plugin;
using IO = System.IO;
using System.Windows.Forms;
using Rhino;
using Rhino.FileIO;
using Rhino.PlugIns;
using Rhino.Render;

namespace GrasshopperPlugin
{
  /// <summary>
  /// <para>Every RhinoCommon .rhp assembly must have one and only one PlugIn-derived
  /// class. DO NOT create instances of this class yourself. It is the
  /// responsibility of Rhino to create an instance of this class.</para>
  /// </summary>
  public class GrasshopperPlugin : FileImportPlugIn
  {
    public GrasshopperPlugin()
    {
      // The resolvers are attached before anything touches Grasshopper types; any exception is
      // only logged, so construction still completes.
      try
      {
        AppDomain.CurrentDomain.AssemblyResolve += ResolveGH_IO;
        AppDomain.CurrentDomain.AssemblyResolve += ResolveGH_Util;
        AppDomain.CurrentDomain.AssemblyResolve += ResolveGrasshopper;
        if (Rhino.Runtime.HostUtils.RunningOnOSX)
        {
          RhinoDoc.CloseDocument += RhinoDoc_CloseDocument;
          RhinoDoc.ActiveDocumentChanged += RhinoDoc_ActiveDocumentChanged;
        }
      }
      catch (Exception ex)
      {
        RhinoApp.WriteLine("Grasshopper construction exception: " + ex.Message);
      }
    }

    #region resolve assemblies
    private Assembly ResolveGrasshopper(object sender, ResolveEventArgs e)
    {
      // Any successful resolve, here or in the two handlers below, unhooks ResolveGH_Util; this
      // handler and ResolveGH_IO stay attached.
      var rc = ResolveGeneric(sender, e, "Grasshopper");
      if (rc != null)
      {
        AppDomain.CurrentDomain.AssemblyResolve -= ResolveGH_Util;
      }

      return rc;
    }
    private Assembly ResolveGH_IO(object sender, ResolveEventArgs e)
    {
      var rc = ResolveGeneric(sender, e, "GH_IO");
      if (rc != null)
      {
        AppDomain.CurrentDomain.AssemblyResolve -= ResolveGH_Util;
      }

      return rc;
    }
    private Assembly ResolveGH_Util(object sender, ResolveEventArgs e)
    {
      var rc = ResolveGeneric(sender, e, "GH_Util");
      if (rc != null)
      {
        AppDomain.CurrentDomain.AssemblyResolve -= ResolveGH_Util;
      }

      return rc;
    }

    private Assembly ResolveGeneric(object sender, ResolveEventArgs e, string genericTarget)
    {
      // Requests for satellite resource assemblies are declined, so they never load the main DLL.
      if (e.Name.Contains(".resources,"))
        return null;

      // Matching is a case-insensitive prefix test on the full display name, e.g. "GH_IO,
      // Version=..." matches the GH_IO target.
      if (e.Name.StartsWith(genericTarget, StringComparison.OrdinalIgnoreCase))
        try
        {
          // The DLL is first looked for as <target>.dll next to this plug-in's assembly.
          var asmFolder = IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
          var path = IO.Path.Combine(asmFolder, genericTarget + ".dll");
          if (!IO.File.Exists(path))
          {
            // expected location doesn't exist. we'll try looking in the subfolders instead.
            var alternatives = IO.Directory.GetFiles(asmFolder, $"{genericTarget}.dll", IO.SearchOption.AllDirectories);
            // The first match in any subfolder is used and announced in an information box. If
            // none is found, path still names the missing file, LoadFrom throws, and control goes
            // to the catch below.
            if (alternatives.Length > 0)
            {
              path = alternatives[0];
            }

            if (IO.File.Exists(path))
            {
              MessageBox.Show(
                $"{genericTarget}.dll could not be found in the expected location.\nHowever, I did manage to find another one here:\n{path}\n\nWe'll be using this one instead.",
                "Grasshopper loading snag", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
          }
          return Assembly.LoadFrom(path);
        }
        catch (Exception err)
        {
          // A load failure is logged and shown in a stop box, and null is returned so the runtime
          // treats the name as unresolved by this handler.
          RhinoApp.WriteLine(err.Message + "\n");
          MessageBox.Show(
            genericTarget + ".dll could not be found in the expected location.\nGrasshopper will not be able to run. We're terribly sorry\nfor the inconvenience.",
            "Grasshopper loading failure", MessageBoxButtons.OK, MessageBoxIcon.Stop);
        }

      return null;
    }

    #endregion

    #region Framework FileImport hook

    protected override FileTypeList AddFileTypes(FileReadOptions options)
    {
      // A single import entry covers both the gh and ghx extensions.
      var rc = new FileTypeList();
      rc.AddFileType("Grasshopper (*.gh, *.ghx)", new[] { "gh", "ghx" });
      return rc;
    }

    protected override bool ReadFile(string filename, int index, RhinoDoc doc, FileReadOptions options)
    {
      // The index, the Rhino document and the options are not used; the path goes to Grasshopper's
      // opener, and its success is returned.
      return Commands.Run_GrasshopperOpen(filename);
    }
    #endregion

    ///<summary>Called when the plug-in is being loaded.</summary>
    protected override LoadReturnCode OnLoad(ref string errorMessage)
    {
      // Banners show and hide automatically only when Rhino has a UI; headless runs also turn off
      // overwrite protection for document IO.
      Instances.AutoShowBanner = !RhinoApp.IsRunningHeadless;
      Instances.AutoHideBanner = !RhinoApp.IsRunningHeadless;

      Grasshopper.Kernel.GH_DocumentIO.DisableOverwriteProtection = RhinoApp.IsRunningHeadless;

      // A failed load returns ErrorShowDialog with errorMessage filled by the loader, and skips
      // the provider and crash-hook setup.
      var rc = GH_PluginUtil.LoadGrasshopper(ref errorMessage) ? LoadReturnCode.Success : LoadReturnCode.ErrorShowDialog;
      if (rc == LoadReturnCode.Success)
      {
        // Providers are looked up in the assembly that defines GH_BezierSolver and registered
        // under the given id.
        CustomRenderMeshProvider.RegisterProviders(Assembly.GetAssembly(typeof(Grasshopper.GUI.GH_BezierSolver)), new Guid("B45A29B1-4343-4035-989E-044E8580D9CF"));
        // The delegate is kept in a static field so that the GCHandle and the native registration
        // refer to the same instance.
        _writeFileHook = OnSaveCurrentFileHook;
        // Pin the callback so the runtime never collects it while it's wired to the native crash handler.
        _crashProcHandle = GCHandle.Alloc(_writeFileHook);
        if (Rhino.Runtime.HostUtils.RunningOnOSX) // the native entry point exists only in the Mac host
          GhNativeMethods.RHC_SetGrasshopperCrashCallback(_writeFileHook);
      }
      return rc;
    }

    protected override void OnShutdown()
    {
      GH_PluginUtil.SaveSettings();
      GH_PluginUtil.UnloadGrasshopper();
    }

    private static GCHandle _crashProcHandle;
    private static GhNativeMethods.GhWriteFileCallback _writeFileHook;

    private static class GhNativeMethods
    {
      /// <summary>
      /// "__Internal" makes the entry point resolve from the host process itself rather than from a
      /// separate library.
      /// </summary>
      const string Lib = "__Internal"; // Mac only

      [DllImport(Lib, CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
      internal static extern void RHC_SetGrasshopperCrashCallback(GhWriteFileCallback callback);

      /// <summary>
      /// Callback used by the native crash handler to save the current file.
      /// </summary>
      internal delegate void GhWriteFileCallback(nint ptrPath);
    }

    /// <summary>
    /// Saves the current GH file in case of an imminent application crash.
    /// </summary>
    /// <returns>True if the contents were saved successfully; False if not.</returns>
    static bool SaveCurrentFile(string destination)
    {
      // Returns false without writing when there is no active canvas or the canvas has no
      // document; otherwise it returns SaveQuiet's result.
      var gh1Canvas = Instances.ActiveCanvas;
      if (gh1Canvas == null)
        return false;

      var gh1Doc = gh1Canvas.Document;
      if (gh1Doc == null)
        return false;

      var gh1Io = new Grasshopper.Kernel.GH_DocumentIO(gh1Doc);
      return gh1Io.SaveQuiet(destination);
    }

    /// <summary>
    /// Handles save requests sent from the native crash handler.
    /// </summary>
    /// <param name="ptrPath"></param>
    static void OnSaveCurrentFileHook(nint ptrPath)
    {
      // The pointer is converted to a managed string; the save result is dropped because the
      // native callback returns nothing.
      var path = Rhino.Runtime.InteropWrappers.StringWrapper.GetStringFromPointer(ptrPath);
      SaveCurrentFile(path);
    }

    private void RhinoDoc_CloseDocument(object sender, DocumentEventArgs e)
    {
      // Does nothing if the Grasshopper editor was never created.
      if (Instances.DocumentEditor == null)
        return;
      if (!Rhino.Runtime.HostUtils.RunningOnOSX)
        return;
      var docs = RhinoDoc.OpenDocuments();
      if (docs == null)
        return;

      var any_available = false;
      // The editor is hidden only when at least one document is still open and none of them is
      // available; with an empty list its visibility is left alone.
      if (docs.Length != 0)
      {
        foreach (var d in docs)
          if (d.IsAvailable)
          {
            any_available = true;
            break;
          }

        if (Instances.DocumentEditor == null)
          return;
        if (!any_available)
          Instances.DocumentEditor.Visible = false;
      }

      // While Rhino is closing, Grasshopper documents are neither offered for saving nor removed.
      if (RhinoApp.IsClosing)
        return;
      // Grasshopper documents tied to the closing Rhino document are matched by runtime serial
      // number; if any of them is modified, a modal multi-document save dialog is shown first.
      var ghdocs = Instances.DocumentServer.AllDocuments.Where(r => r.RhinoDocument.RuntimeSerialNumber == e.DocumentSerialNumber).ToList();
      if (ghdocs.Any(r => r.IsModified))
      {
        var dialog = new Grasshopper.GUI.GH_MultiDocSave();
        foreach (var d in ghdocs)
        {
          dialog.AddDocument(d);
        }

        Grasshopper.GUI.GH_EtoUtil.CenterFormOnScreen(dialog, true);
        dialog.ShowModal();
      }

      // All matched documents are then removed whatever the dialog's outcome, and once no
      // documents remain the editor is closed for good.
      foreach (var d in ghdocs)
      {
        Instances.DocumentServer.RemoveDocument(d);
      }

      if (Instances.DocumentEditor != null && Instances.DocumentServer.AllDocumentCount == 0)
        Instances.DocumentEditor.CloseForReal();
    }

    private void RhinoDoc_ActiveDocumentChanged(object sender, DocumentEventArgs e)
    {
      // Only headless documents are skipped; a null Document still passes the test, and its serial
      // number is forwarded as the active one.
      if (e.Document?.IsHeadless != true)
        Instances.DocumentServer.SetActiveDocument(e.DocumentSerialNumber);
    }

    public override object GetPlugInObject()
    {
      // Each request returns a new GH_RhinoScriptInterface.
      return new GH_RhinoScriptInterface();
    }

    /// <summary>
    /// Rhino loads the plug-in only when one of its commands, file types or objects is needed.
    /// </summary>
    public override PlugInLoadTime LoadTime => PlugInLoadTime.WhenNeeded;
  }
}
