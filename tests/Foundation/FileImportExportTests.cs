/*
 * Drives the OBJ importer and the PLY exporter through host commands on a two-mesh OBJ file. The
 * checks cover option prompts, what is read or written, the plug-ins' dialog flags and how the
 * host reports mistakes. Tests that set ShowOptionsDialog change state on the plug-in's shared
 * instance, and the test that needs a never-saved dialog runs in its own process.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Foundation
{
  /// <summary>Parts 008 (OBJ import) and 007 (PLY export) through the host's Import, Open and Export.</summary>
  public class FileImportExportTests
  {
    static string TwoMeshes(string folder)
    {
      var path = Path.Combine(folder, "two.obj");
      // Seven vertices: a unit square named square, and a triangle on vertices 5 to 7 one unit
      // above it.
      File.WriteAllText(path, "v 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\no square\nf 1 2 3 4\nv 0 0 1\nv 1 0 1\nv 0 1 1\no triangle\nf 5 6 7\n");
      return path;
    }

    [Fact]
    public void ScriptedImportReadsBothMeshesThroughTheOptionsPrompt()
    {
      var obj = TwoMeshes(HostSession.Folder());
      // Naming MapYtoZ alone switches it to Yes, and the empty answer accepts the options.
      var output = HostSession.Run($"-Open \"{obj}\"", "MapYtoZ", "", "List");
      Assert.Contains("Choose OBJ option", output);
      Assert.Contains("MapYtoZ=Yes", output);
      Assert.Contains("2 object(s) read", output);
      Assert.Contains("Mesh \"square\" 4 vertices, 1 faces", output);
      Assert.Contains("Mesh \"triangle\" 3 vertices, 1 faces", output);
    }

    [Fact]
    public void InteractiveImportShowsTheDialogAndItsCancelReadsNothing()
    {
      var obj = TwoMeshes(HostSession.Folder());
      // With the flag on, Open without the dash shows the dialog, which ends in cancel, so nothing
      // is read.
      Import_OBJ.ImportObjPlugIn.Instance.ShowOptionsDialog = true;
      var output = HostSession.Run($"Open \"{obj}\"", "List");
      Assert.Contains("was not read", output);
      Assert.Contains("0 object(s).", output);
    }

    [Fact]
    public void ResetMessageBoxesTurnsTheImportDialogBackOn()
    {
      var obj = TwoMeshes(HostSession.Folder());
      Import_OBJ.ImportObjPlugIn.Instance.ShowOptionsDialog = false;
      // With the dialog turned off, an interactive import reads with the stored settings.
      Assert.Contains("2 object(s) read", HostSession.Run($"Open \"{obj}\""));
      HostSession.Run("ResetMessageBoxes");
      Assert.True(Import_OBJ.ImportObjPlugIn.Instance.ShowOptionsDialog);
      Assert.Contains("was not read", HostSession.Run($"Open \"{obj}\""));
    }

    [Fact]
    public void OptionsButtonsOpenEachPlugInsDialog()
    {
      // Each name opens that plug-in's options dialog; abc has no exporter, and the host reports
      // that without a failure.
      var output = HostSession.Run("FileOptions Import obj", "FileOptions Export ply", "FileOptions Export abc");
      Assert.DoesNotContain("failed", output);
      Assert.Contains("No Export file type is registered for \".abc\"", output);
    }

    [Fact]
    public void ExportWritesTheMeshesAsAsciiAndBinaryPly()
    {
      var folder = HostSession.Folder();
      var obj = TwoMeshes(folder);
      var ascii = Path.Combine(folder, "a.ply");
      var binary = Path.Combine(folder, "b.ply");
      HostSession.Run($"-Open \"{obj}\"", "");
      var output = HostSession.Run($"-Export \"{ascii}\"", "ExportType=ASCII", "", $"-Export \"{binary}\"", "ExportType=Binary", "",
        // Doubles are offered only when the prompt opens with binary already saved.
        $"-Export \"{binary}\"", "VertexesAsDoubles=Yes", "ExportNormals=No", "");
      Assert.Contains("writing " + ascii + ": Success", output);
      var text = File.ReadAllText(ascii);
      Assert.Contains("format ascii 1.0\nelement vertex 7\n", text);
      Assert.Contains("element face 2\n", text);
      // OBJ indices start at 1 and PLY indices at 0, so the square's 1 2 3 4 becomes 0 1 2 3 and
      // the triangle's 5 6 7 becomes 4 5 6, each written after its vertex count.
      Assert.EndsWith("4 0 1 2 3\n3 4 5 6\n", text);
      var bytes = File.ReadAllBytes(binary);
      var header = System.Text.Encoding.ASCII.GetString(bytes, 0, 200);
      Assert.StartsWith("ply\nformat binary_little_endian 1.0\nelement vertex 7\nproperty double x\n", header);
      // With ExportNormals off, no normal property appears in the header. The size check below
      // sums the 11 bytes of end_header and its newline, 7 × 24 bytes of vertices, and 17 and 13
      // bytes for the two faces.
      Assert.DoesNotContain("nx", header.Substring(0, header.IndexOf("end_header")));
      // 7 vertices of three doubles, then a quad and a triangle: a count byte and 4-byte indices.
      Assert.Equal(header.IndexOf("end_header\n") + 11 + 7 * 24 + (1 + 16) + (1 + 12), bytes.Length);
    }

    [Fact]
    public void InteractiveExportShowsTheDialogAndItsCancelWritesNothing()
    {
      var folder = HostSession.Folder();
      var ply = Path.Combine(folder, "c.ply");
      HostSession.Run($"-Open \"{TwoMeshes(folder)}\"", "");
      Assert.Contains("writing " + ply + ": Cancel", HostSession.Run($"Export \"{ply}\""));
      Assert.False(File.Exists(ply));
    }

    [Fact]
    public void TheFirstExportsOkLeavesTheDialogOn()
    {
      var folder = HostSession.Folder();
      var first = Path.Combine(folder, "d.ply");
      var second = Path.Combine(folder, "e.ply");
      // A host of its own, where the dialog's do-not-show box has never been saved: its box starts clear, so OK keeps it on.
      var output = HostSession.RunInOwnProcess($"-Open \"{TwoMeshes(folder)}\"", "", $"Export \"{first}\"", "Press OK", $"Export \"{second}\"");
      // OK on the first export writes the file, and the dialog still opens for the second, which
      // cancels with no answer.
      Assert.Contains("writing " + first + ": Success", output);
      Assert.Contains("writing " + second + ": Cancel", output);
    }

    [Fact]
    public void MistakesGiveTheHostsErrorAndTheHostGoesOn()
    {
      var folder = HostSession.Folder();
      // Every command after a mistake still runs. Missing files, an unregistered extension, an
      // unknown command and a command that throws are each reported, and Commands at the end still
      // lists the throwing command under its plug-in.
      var output = HostSession.Run($"-Import \"{Path.Combine(folder, "missing.obj")}\"", "Open missing.hostdoc", $"Import \"{Path.Combine(folder, "x.abc")}\"", "NoSuchCommand", "TestCrashExport_DAE", "Commands");
      Assert.Contains("File not found", output);
      Assert.Contains("File not found: missing.hostdoc", output);
      Assert.Contains("No file type is registered for \".abc\"", output);
      Assert.Contains("Unknown command: NoSuchCommand", output);
      Assert.Contains("Command TestCrashExport_DAE failed: System.ApplicationException: Yuk", output);
      Assert.Contains("TestCrashExport_DAE (Export_DAE)", output);
    }
  }
}
