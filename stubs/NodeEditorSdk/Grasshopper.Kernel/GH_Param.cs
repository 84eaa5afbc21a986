// Stand-in for the node editor's typed parameter: every value put in is cast to T through T's own CastFrom.
using System;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
  public abstract class GH_Param<T> : GH_ActiveObject, IGH_Param where T : class, IGH_Goo
  {
    readonly GH_Structure<T> m_data = new GH_Structure<T>();

    protected GH_Param(string name, string nickname, string description, string category, string subcategory, GH_ParamAccess access)
      : base(name, nickname, description, category, subcategory)
    {
      Access = access;
      CreateAttributes();
    }

    public override void CreateAttributes() => m_attributes = new Attributes.GH_FloatingParamAttributes(this);

    public GH_ParamAccess Access { get; set; }

    public bool Optional { get; set; }

    public bool MutableNickName { get; set; } = true;

    public Type Type => typeof(T);

    public virtual string TypeName => InstantiateT()?.TypeName ?? typeof(T).Name;

    public GH_Structure<T> VolatileData => m_data;

    IGH_Structure IGH_Param.VolatileData => m_data;

    public int VolatileDataCount => m_data.DataCount;

    protected virtual T InstantiateT() => typeof(T).IsAbstract || typeof(T).GetConstructor(Type.EmptyTypes) == null ? null : (T)Activator.CreateInstance(typeof(T));

    /// <summary>data as T: itself, or a new T cast from it; null (and an error on this parameter) where no cast applies.</summary>
    public virtual T Cast(object data)
    {
      if (data is T goo)
        return goo;
      var target = InstantiateT();
      if (target != null && target.CastFrom(data))
        return target;
      if (data is IGH_Goo source && source.CastTo<T>(out var cast))
        return cast;
      var from = data is IGH_Goo g ? g.TypeName : data?.GetType().Name ?? "null";
      AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Data conversion failed from {from} to {TypeName}");
      return null;
    }

    public void AddVolatileData(GH_Path path, int index, object data)
    {
      var branch = m_data.EnsurePath(path);
      var goo = data == null ? null : Cast(data);
      if (data != null && goo == null)
        return;
      if (index < 0 || index >= branch.Count)
        branch.Add(goo);
      else
        branch.Insert(index, goo);
    }

    public void ClearData()
    {
      m_data.Clear();
      ClearRuntimeMessages();
    }

    public virtual void CollectData() { }

    public override string ToString() => $"{Name} ({NickName}): {TypeName} {Access}";
  }
}
