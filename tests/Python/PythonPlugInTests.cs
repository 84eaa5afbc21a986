/*
 * The tests start the host through HostSession and assert on its console text. Some of them write
 * .py files into the test host's PythonPlugins folder and rewrite them between runs of the same
 * command. The Exit test uses RunInOwnProcess so that shutting down does not end the shared
 * session.
 */
using System;
using System.IO;
using Xunit;

namespace Tests.Python
{
  /// <summary>
  /// Parts 022 and 023: the Python plug-in loads, registers its commands and a command of each `*_cmd.py` script
  /// under HostData/Plug-ins/PythonPlugins/&lt;package&gt;/dev, which runs in IronPython.
  /// </summary>
  public class PythonPlugInTests
  {
    [Fact]
    public void PlugInLoadsAndRegistersItsCommandsAndTheScriptCommands()
    {
      // Commands lists each registered command with its plug-in in parentheses. The last two come
      // from script files, not from the plug-in's own code.
      var output = HostSession.Run("Commands");
      Assert.Contains("EditPythonScript (RhinoDLR_Python)", output);
      Assert.Contains("StartAtomEditorListener (RhinoDLR_Python)", output);
      Assert.Contains("TestRhinoPythonSettings (RhinoDLR_Python)", output);
      Assert.Contains("AddPyPoint (RhinoDLR_Python)", output);
      Assert.Contains("BrokenPy (RhinoDLR_Python)", output);
    }

    [Fact]
    public void ScriptCommandAddsAPointToTheScriptContextsDocumentThroughIronPython()
    {
      // New empties the document, so List shows the script's point as object 0.
      var output = HostSession.Run("New", "AddPyPoint", "List");
      Assert.DoesNotContain("Failed loading the scriptcontext module", output);
      Assert.Contains("interactive: True half of 7: 3.5 objects: 1", output);
      Assert.Contains("0: Point \"\" 1,2,3", output);
    }

    [Fact]
    public void ExitWritesTheScriptCommandsIdsIntoTheConfigFolderItMakes()
    {
      var config = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HostData", "Plug-ins", "RhinoDLR_Python", "settings", "config");
      // Deleting the folder first means the assertion only passes if Exit creates it again.
      if (Directory.Exists(config))
        Directory.Delete(config, true);
      HostSession.RunInOwnProcess("Exit");
      Assert.Matches("AddPyPoint [0-9a-f-]{36}", File.ReadAllText(Path.Combine(config, "commandids.txt")));
    }

    [Fact]
    public void ChangedScriptIsReloadedOnTheNextRun()
    {
      var script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HostData", "Plug-ins", "PythonPlugins", "pytests", "dev", "ReloadPy_cmd.py");
      File.WriteAllText(script, "def RunCommand(is_interactive):\n    print('first version')\n    return 0\n");
      var first = HostSession.Run("ReloadPy");
      File.WriteAllText(script, "def RunCommand(is_interactive):\n    print('second version')\n    return 0\n");
      // The timestamp is pushed a minute ahead so the rewrite is seen as newer even when both
      // writes fall within the file system's time resolution.
      File.SetLastWriteTime(script, DateTime.Now.AddMinutes(1));
      var second = HostSession.Run("ReloadPy");
      Assert.Contains("first version", first);
      Assert.Contains("second version", second);
    }

    [Fact]
    public void ScriptWhoseFirstImportFailedIsImportedAgainOnceFixed()
    {
      var script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HostData", "Plug-ins", "PythonPlugins", "pytests", "dev", "RetryPy_cmd.py");
      // The missing colon after the def makes the first import fail with a syntax error.
      File.WriteAllText(script, "def RunCommand(is_interactive)\n    return 0\n");
      var broken = HostSession.Run("RetryPy");
      File.WriteAllText(script, "def RunCommand(is_interactive):\n    print('fixed version')\n    return 0\n");
      File.SetLastWriteTime(script, DateTime.Now.AddMinutes(1));
      var fixedRun = HostSession.Run("RetryPy");
      Assert.Contains("SyntaxError: invalid syntax", broken);
      Assert.Contains("fixed version", fixedRun);
    }

    [Fact]
    public void ScriptWithASyntaxErrorIsReportedAndTheHostGoesOn()
    {
      // The Point entered after BrokenPy shows that the host still takes commands after the script
      // error.
      var output = HostSession.Run("New", "BrokenPy", "Point 4,5,6", "List");
      Assert.Contains("BrokenPy_cmd.py\", line 1", output);
      Assert.Contains("SyntaxError: invalid syntax", output);
      Assert.Contains("0: Point \"\" 4,5,6", output);
    }

    [Fact]
    public void ScriptFileThatRaisesLeavesTheWorkingDirectoryAsItWas()
    {
      var script = Path.Combine(HostSession.Folder(), "Raises.py");
      File.WriteAllText(script, "raise Exception('boom')\n");
      HostSession.Run("New");
      var before = Directory.GetCurrentDirectory();
      // The script's raise surfaces as an exception from ExecuteFile. The working directory is
      // compared only after it.
      Assert.ThrowsAny<Exception>(() => Rhino.Runtime.PythonScript.Create().ExecuteFile(script));
      Assert.Equal(before, Directory.GetCurrentDirectory());
    }

    [Fact]
    public void EditorWindowIsBuiltHeadless()
    {
      var output = HostSession.Run("EditPythonScript");
      Assert.DoesNotContain("failed", output);
      Assert.DoesNotContain("EditPythonScript: Failure", output);
    }

    [Fact]
    public void ListenerPortSetBackToTheDefaultIsTheDefaultAgain()
    {
      // 9000 is set first, then 8080. The third call has no argument, so its prompt shows the
      // current value, and the empty answer keeps it.
      var output = HostSession.Run("SetAtomEditorListenerPort 9000", "SetAtomEditorListenerPort 8080", "SetAtomEditorListenerPort", "");
      Assert.Contains("HttpPost <9000>: 8080", output);
      Assert.Contains("HttpPost <8080>: \n", output);
    }

    [Fact]
    public void ListenerPortOutsideTheTcpRangeIsRefused()
    {
      // 70000 is above 65535, the highest TCP port.
      var output = HostSession.Run("SetAtomEditorListenerPort 70000");
      Assert.Contains("70000 is an invalid port number", output);
      Assert.Contains("SetAtomEditorListenerPort: Failure", output);
    }
  }
}
