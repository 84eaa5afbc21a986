// Stand-in for the host SDK's compiled Python code: what PythonScript.Compile returns, run later in a scope.
namespace Rhino.Runtime
{
  public abstract class PythonCompiledCode
  {
    public abstract void Execute(PythonScript scope);
  }
}
