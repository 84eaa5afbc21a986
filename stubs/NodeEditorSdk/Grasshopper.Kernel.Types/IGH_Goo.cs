// Stand-in for the node editor's goo interface: every value that flows through a parameter.
namespace Grasshopper.Kernel.Types
{
  public interface IGH_Goo
  {
    bool IsValid { get; }
    string IsValidWhyNot { get; }
    string TypeName { get; }
    string TypeDescription { get; }
    IGH_Goo Duplicate();
    bool CastFrom(object source);
    bool CastTo<Q>(out Q target);
    object ScriptVariable();
    string ToString();
  }
}
