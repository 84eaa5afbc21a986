// Stand-in for the node editor SDK's legacy variable-parameter interface.
namespace Grasshopper.Kernel
{
  public interface IGH_VarParamComponent
  {
    bool IsVariableParam(GH_VarParamEventArgs e);
    bool IsInputVariable { get; }
    bool IsOutputVariable { get; }
    IGH_Param ConstructVariable(GH_VarParamEventArgs e);
    void ManagerConstructed(GH_VarParamSide side, GUI.GH_VariableParameterManager manager);
    void ParametersModified(GH_VarParamSide side);
  }
}
