// Stand-in for the node editor's solver loop over a component's input trees: one SolveInstance per item of
// the item-access inputs (longest list, the last item repeating), per branch of the list-access inputs (the
// last branch repeating); tree-access inputs are handed over whole.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
  internal sealed class GH_StructureIterator : IGH_DataAccess
  {
    readonly GH_Component m_owner;
    int m_branch, m_item;
    bool m_manyItems, m_abort;
    GH_Path m_path = new GH_Path(0);

    internal GH_StructureIterator(GH_Component owner) { m_owner = owner; }

    public int Iteration { get; private set; }

    List<IGH_Param> Inputs => m_owner.Params.Input;
    List<IGH_Param> Outputs => m_owner.Params.Output;

    /// <summary>
    /// Unlike Grasshopper, which skips the solution when a required input has no data, this stub
    /// calls solve at least once even when every input is empty.
    /// </summary>
    internal void Run(Action<IGH_DataAccess> solve)
    {
      var master = Inputs.Where(p => p.Access != GH_ParamAccess.tree).OrderByDescending(p => p.VolatileData.PathCount).FirstOrDefault();
      var branches = Math.Max(1, master?.VolatileData.PathCount ?? 1);
      Iteration = 0;
      for (m_branch = 0; m_branch < branches; m_branch++)
      {
        m_path = master != null && master.VolatileData.PathCount > 0 ? master.VolatileData.get_Path(m_branch) : new GH_Path(0);
        var itemInputs = Inputs.Where(p => p.Access == GH_ParamAccess.item).ToList();
        var items = itemInputs.Count == 0 ? 1 : Math.Max(1, itemInputs.Max(p => Branch(p).Count));
        m_manyItems = items > 1;
        for (m_item = 0; m_item < items; m_item++)
        {
          solve(this);
          Iteration++;
          if (m_abort)
            return;
        }
      }
    }

    IList Branch(IGH_Param param)
    {
      var data = param.VolatileData;
      return data.PathCount == 0 ? new object[0] : data.get_Branch(Math.Min(m_branch, data.PathCount - 1));
    }

    /// <summary>Where the current iteration's output goes: the iteration's path, one level deeper per item when a list comes out of each item.</summary>
    GH_Path OutputPath(IGH_Param param) => param.Access != GH_ParamAccess.item && m_manyItems ? m_path.AppendElement(m_item) : m_path;

    bool Convert<T>(IGH_Param param, object item, out T target)
    {
      target = default;
      if (item is T same)
      {
        target = same;
        return true;
      }
      if (item is IGH_Goo goo)
      {
        if (goo.CastTo(out target))
          return true;
        if (typeof(IGH_Goo).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract && typeof(T).GetConstructor(Type.EmptyTypes) != null)
        {
          var cast = (IGH_Goo)Activator.CreateInstance(typeof(T));
          if (cast.CastFrom(goo))
          {
            target = (T)cast;
            return true;
          }
        }
      }
      var from = item is IGH_Goo g ? g.TypeName : item?.GetType().Name ?? "null";
      m_owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Input parameter {param.NickName} cannot convert {from} to {typeof(T).Name}");
      return false;
    }

    public bool GetData<T>(int index, ref T destination)
    {
      if (index < 0 || index >= Inputs.Count)
        return false;
      var branch = Branch(Inputs[index]);
      if (branch.Count == 0)
        return false;
      var item = branch[Math.Min(m_item, branch.Count - 1)];
      if (item == null || !Convert<T>(Inputs[index], item, out var value))
        return false;
      destination = value;
      return true;
    }

    public bool GetData<T>(string name, ref T destination) => GetData(m_owner.Params.IndexOfInputParam(name), ref destination);

    public bool GetDataList<T>(int index, List<T> list)
    {
      if (index < 0 || index >= Inputs.Count || list == null)
        return false;
      var branch = Branch(Inputs[index]);
      foreach (var item in branch)
        if (item != null && Convert<T>(Inputs[index], item, out var value))
          list.Add(value);
      return branch.Count > 0;
    }

    public bool GetDataList<T>(string name, List<T> list) => GetDataList(m_owner.Params.IndexOfInputParam(name), list);

    public bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo
    {
      tree = null;
      if (index < 0 || index >= Inputs.Count)
        return false;
      var data = Inputs[index].VolatileData;
      if (data is GH_Structure<T> same)
      {
        tree = same;
        return true;
      }
      tree = new GH_Structure<T>();
      foreach (var path in data.Paths)
      {
        var branch = tree.EnsurePath(path);
        foreach (var item in data.get_Branch(path))
          branch.Add(item != null && Convert<T>(Inputs[index], item, out var value) ? value : default);
      }
      return true;
    }

    public bool GetDataTree<T>(string name, out GH_Structure<T> tree) where T : IGH_Goo => GetDataTree(m_owner.Params.IndexOfInputParam(name), out tree);

    public bool SetData(int paramIndex, object data)
    {
      if (paramIndex < 0 || paramIndex >= Outputs.Count)
        return false;
      Outputs[paramIndex].AddVolatileData(OutputPath(Outputs[paramIndex]), -1, data);
      return true;
    }

    public bool SetData(string paramName, object data) => SetData(m_owner.Params.IndexOfOutputParam(paramName), data);

    public bool SetDataList(int paramIndex, IEnumerable data)
    {
      if (paramIndex < 0 || paramIndex >= Outputs.Count)
        return false;
      var path = OutputPath(Outputs[paramIndex]);
      if (data == null)
        return false;
      Outputs[paramIndex].VolatileData.EnsurePath(path);
      foreach (var item in data)
        Outputs[paramIndex].AddVolatileData(path, -1, item);
      return true;
    }

    public bool SetDataList(string paramName, IEnumerable data) => SetDataList(m_owner.Params.IndexOfOutputParam(paramName), data);

    public bool SetDataTree(int paramIndex, IGH_DataTree tree)
    {
      if (paramIndex < 0 || paramIndex >= Outputs.Count || tree == null)
        return false;
      foreach (var path in tree.Paths)
      {
        Outputs[paramIndex].VolatileData.EnsurePath(path);
        foreach (var item in tree.Branch(path))
          Outputs[paramIndex].AddVolatileData(path, -1, item);
      }
      return true;
    }

    public bool SetDataTree(int paramIndex, IGH_Structure tree)
    {
      if (paramIndex < 0 || paramIndex >= Outputs.Count || tree == null)
        return false;
      foreach (var path in tree.Paths)
        foreach (var item in tree.get_Branch(path))
          Outputs[paramIndex].AddVolatileData(path, -1, item);
      return true;
    }

    public void AbortComponentSolution() => m_abort = true;

    public GH_Path ParameterTargetPath(int paramIndex) => paramIndex >= 0 && paramIndex < Outputs.Count ? OutputPath(Outputs[paramIndex]) : m_path;

    /// <summary>
    /// Empty in this stub, which never fills output gaps anyway; in Grasshopper it stops the nulls
    /// or empty branches that would otherwise be written for iterations that set no output.
    /// </summary>
    public void DisableGapLogic() { }

    public void DisableGapLogic(int paramIndex) { }

    public int Util_CountNullRefs<T>(List<T> L) => L == null ? 0 : L.Count(item => item == null);

    public int Util_CountNonNullRefs<T>(List<T> L) => L == null ? 0 : L.Count(item => item != null);

    public List<T> Util_RemoveNullRefs<T>(List<T> L) => L == null ? new List<T>() : L.Where(item => item != null).ToList();

    public bool Util_EnsureNonNullCount<T>(List<T> L, int N) => Util_CountNonNullRefs(L) >= N;
  }
}
