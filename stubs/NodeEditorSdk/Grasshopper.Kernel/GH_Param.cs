// Stand-in for the node editor's typed parameter: every value put in is cast to T through T's own CastFrom.
using System;
using System.Collections.Generic;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
  public abstract class GH_Param<T> : GH_ActiveObject, IGH_Param where T : class, IGH_Goo
  {
    protected GH_Structure<T> m_data = new GH_Structure<T>();

    protected GH_Param(string name, string nickname, string description, string category, string subcategory, GH_ParamAccess access)
      : base(name, nickname, description, category, subcategory)
    {
      Access = access;
      CreateAttributes();
    }

    protected GH_Param(IGH_InstanceDescription tag) : this(tag, GH_ParamAccess.item) { }

    protected GH_Param(IGH_InstanceDescription tag, GH_ParamAccess access)
      : this(tag.Name, tag.NickName, tag.Description, tag.Category, tag.SubCategory, access) { }

    public bool MutableNickName { get; set; } = true;

    /// <summary>The parameters that feed this one (the stand-in's editor makes no wires).</summary>
    public IList<IGH_Param> Sources { get; } = new List<IGH_Param>();

    public int SourceCount => Sources.Count;

    public IList<IGH_Param> Recipients { get; } = new List<IGH_Param>();

    public GH_DataMapping DataMapping { get; set; }

    /// <summary>Wires a source into this parameter (and this one into the source's recipients).</summary>
    public void AddSource(IGH_Param source)
    {
      Sources.Add(source);
      source.Recipients.Add(this);
    }

    public void RemoveSource(IGH_Param source)
    {
      Sources.Remove(source);
      source.Recipients.Remove(this);
    }

    public void ReplaceSource(IGH_Param oldSource, IGH_Param newSource)
    {
      var index = Sources.IndexOf(oldSource);
      if (index < 0)
        return;
      RemoveSource(oldSource);
      Sources.Insert(index, newSource);
      newSource.Recipients.Add(this);
    }

    public GH_ParamWireDisplay WireDisplay { get; set; }

    protected void Menu_AppendWireDisplay(System.Windows.Forms.ToolStripDropDown menu)
    {
      var item = Menu_AppendItem(menu, "Wire Display");
      foreach (GH_ParamWireDisplay style in Enum.GetValues(typeof(GH_ParamWireDisplay)))
      {
        var display = style;
        var sub = new System.Windows.Forms.ToolStripMenuItem(style.ToString(), null, (s, e) => WireDisplay = display) { Checked = WireDisplay == style };
        item.DropDownItems.Add(sub);
      }
    }

    /// <summary>The box around the previewable data (this host draws no previews).</summary>
    protected Rhino.Geometry.BoundingBox Preview_ComputeClippingBox()
    {
      var box = Rhino.Geometry.BoundingBox.Empty;
      foreach (var goo in m_data.AllData(true))
        box.Union(goo is IGH_PreviewData preview ? preview.ClippingBox : goo is IGH_GeometricGoo geometric ? geometric.Boundingbox : Rhino.Geometry.BoundingBox.Empty);
      return box;
    }

    protected void Preview_DrawWires(IGH_PreviewArgs args) { }

    protected void Preview_DrawMeshes(IGH_PreviewArgs args) { }

    protected void Menu_AppendDisconnectWires(System.Windows.Forms.ToolStripDropDown menu) =>
      Menu_AppendItem(menu, "Disconnect", (s, e) => Sources.Clear(), SourceCount > 0);

    public override void CreateAttributes() => m_attributes = new Attributes.GH_FloatingParamAttributes(this);

    public GH_ParamAccess Access { get; set; }

    public bool Optional { get; set; }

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
      var preferred = PreferredCast(data);
      if (preferred != null)
        return preferred;
      var target = InstantiateT();
      if (target != null && target.CastFrom(data))
        return target;
      if (data is IGH_Goo source && source.CastTo<T>(out var cast))
        return cast;
      var from = data is IGH_Goo g ? g.TypeName : data?.GetType().Name ?? "null";
      AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Data conversion failed from {from} to {TypeName}");
      return null;
    }

    /// <summary>A parameter's own cast, tried before T's CastFrom; null where it has none.</summary>
    protected virtual T PreferredCast(object data) => null;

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

    public virtual void CollectData()
    {
      if (SourceCount > 0)
        CollectVolatileData_FromSources();
      else if (m_data.IsEmpty)
        CollectVolatileData_Custom();
    }

    /// <summary>Takes every source's data, branch by branch, through this parameter's cast.</summary>
    protected virtual void CollectVolatileData_FromSources()
    {
      m_data.Clear();
      foreach (var source in Sources)
      {
        var data = source.VolatileData;
        for (int b = 0; b < data.PathCount; b++)
        {
          var path = data.get_Path(b);
          m_data.EnsurePath(path);
          foreach (var item in data.get_Branch(b))
            AddVolatileData(path, -1, item);
        }
      }
    }

    /// <summary>Where a parameter adds its own items to its context menu.</summary>
    public virtual void AppendAdditionalMenuItems(System.Windows.Forms.ToolStripDropDown menu) { }

    public override bool AppendMenuItems(System.Windows.Forms.ToolStripDropDown menu)
    {
      Menu_AppendObjectName(menu);
      AppendAdditionalMenuItems(menu);
      return true;
    }

    /// <summary>Where a parameter makes its own data (a clock, a calendar).</summary>
    protected virtual void CollectVolatileData_Custom() { }

    public override string ToString() => $"{Name} ({NickName}): {TypeName} {Access}";
  }
}
