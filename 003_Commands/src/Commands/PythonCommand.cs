/*
 * A script-running command whose body is a Python script embedded as a resource. Each run creates
 * a script engine bound to the current document and this command, reads the named resource as text
 * and executes it. PythonTestCommand is a hidden variant with the same behavior.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Runtime;

namespace Commands.Commands
{
    [CommandStyle(Style.ScriptRunner)]
    class PythonCommand : Command
  {
    private readonly string m_english_name;
    private readonly Guid m_id;
    private readonly string m_resource_name;

    public PythonCommand(string englishName, string resourceName)
    {
      m_english_name = englishName;
      // A new Guid is made per instance, so the id is not stable between sessions.
      m_id = Guid.NewGuid();
      m_resource_name = resourceName;
    }

    public override Guid Id => m_id;
    public override string EnglishName => m_english_name;

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var script = PythonScript.Create();
      script.ScriptContextDoc = doc;
      script.ScriptContextCommand = this;

      var resource = typeof(PythonTestCommand).Assembly.GetManifestResourceStream(m_resource_name);
      // A missing resource name yields Failure without running anything.
      if (null == resource)
        return Result.Failure;

      var sr = new StreamReader(resource);
      var contents = sr.ReadToEnd();
      sr.Close();

      if (!script.ExecuteScript(contents))
        return Result.Failure;

      return Result.Success;
    }
  }

  [CommandStyle(Style.Hidden | Style.ScriptRunner)]
    class PythonTestCommand : PythonCommand
  {
    public PythonTestCommand(string englishName, string resourceName) : base(englishName, resourceName)
    {
    }
  }
}
