// Written from its callers (the file is not in the part): a command that runs a script file.
namespace RhinoDLR_Python
{
  interface IScriptedCommand
  {
    string ScriptPath();
  }
}
