// Stand-in for the node editor's data access handed to SolveInstance: the current iteration's items, lists
// or trees of the inputs, and the outputs to fill.
using System.Collections;
using System.Collections.Generic;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
  public interface IGH_DataAccess
  {
    int Iteration { get; }
    bool GetData<T>(int index, ref T destination);
    bool GetData<T>(string name, ref T destination);
    bool GetDataList<T>(int index, List<T> list);
    bool GetDataList<T>(string name, List<T> list);
    bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo;
    bool GetDataTree<T>(string name, out GH_Structure<T> tree) where T : IGH_Goo;
    bool SetData(int paramIndex, object data);
    bool SetData(string paramName, object data);
    bool SetDataList(int paramIndex, IEnumerable data);
    bool SetDataList(string paramName, IEnumerable data);
    bool SetDataTree(int paramIndex, IGH_DataTree tree);
    bool SetDataTree(int paramIndex, IGH_Structure tree);
    void AbortComponentSolution();
    /// <summary>The path the current iteration's data go to in an output.</summary>
    GH_Path ParameterTargetPath(int paramIndex);
    int Util_CountNullRefs<T>(List<T> L);
    int Util_CountNonNullRefs<T>(List<T> L);
    /// <summary>A copy of the list without its nulls.</summary>
    List<T> Util_RemoveNullRefs<T>(List<T> L);
    /// <summary>Whether the list holds at least N items that are not null.</summary>
    bool Util_EnsureNonNullCount<T>(List<T> L, int N);
    /// <summary>Asks not to fill skipped iterations with empty branches (the stand-in's solver makes none).</summary>
    void DisableGapLogic();
    void DisableGapLogic(int paramIndex);
  }
}
