/*
 * Imports one fixed file path into the current document in batch mode, but only if that file
 * exists.
 */
using System.IO;
using Rhino;
using Rhino.Commands;
using Rhino.FileIO;

namespace Commands.Commands
{
  [Rhino.Commands.CommandStyle(Style.Hidden)]
  public class TestScriptedReadFile : Command
  {
    static TestScriptedReadFile _instance;
    public TestScriptedReadFile()
    {
      _instance = this;
    }

    ///<summary>The only instance of the TestScriptedReadFile command.</summary>
    public static TestScriptedReadFile Instance
    {
      get { return _instance; }
    }

    public override string EnglishName => "TestScriptedReadFile";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      string path = @"C:\Users\sampleuser\Desktop\untitled.fbx";
      if (!string.IsNullOrEmpty(path) && File.Exists(path))
      {
        var options = new FileReadOptions();
        // ImportMode adds the file's contents to the open document rather than opening it as a new
        // one. BatchMode means no questions are asked during the read.
        options.ImportMode = true;
        options.BatchMode = true;
        RhinoDoc.ReadFile(path, options);
      }

      // Returns Success whether the file was missing or read, since the ReadFile result is not
      // used.
      return Result.Success;
    }
  }
}
