// Stand-in for the node editor's interface of a component whose parameters a user may add or remove.
namespace Grasshopper.Kernel
{
  public interface IGH_VariableParameterComponent
  {
    bool CanInsertParameter(GH_ParameterSide side, int index);
    bool CanRemoveParameter(GH_ParameterSide side, int index);
    IGH_Param CreateParameter(GH_ParameterSide side, int index);
    bool DestroyParameter(GH_ParameterSide side, int index);
    void VariableParameterMaintenance();
  }
}
