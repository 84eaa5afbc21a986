// Stand-in for the node editor's parameter with persistent data: values set on the parameter itself (its
// default, or what a user typed) that it collects when nothing else feeds it.
using System.Collections.Generic;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
  public abstract class GH_PersistentParam<T> : GH_Param<T>, IGH_PersistentParam where T : class, IGH_Goo
  {
    protected GH_PersistentParam(string name, string nickname, string description, string category, string subcategory)
      : base(name, nickname, description, category, subcategory, GH_ParamAccess.item) { }

    public GH_Structure<T> PersistentData { get; } = new GH_Structure<T>();

    public int PersistentDataCount => PersistentData.DataCount;

    /// <summary>Replaces the persistent data by values cast to T, in one branch {0}; false if one fails to cast.</summary>
    public bool SetPersistentData(params object[] values)
    {
      var cast = new List<T>();
      foreach (var value in values)
      {
        var goo = Cast(value);
        if (goo == null)
          return false;
        cast.Add(goo);
      }
      PersistentData.Clear();
      PersistentData.AppendRange(cast, new GH_Path(0));
      return true;
    }

    protected GH_PersistentParam(GH_InstanceDescription tag) : base(tag) { }

    /// <summary>The prompts for one value and for many (the editor's "Set one/Set multiple" menu items).</summary>
    protected virtual GH_GetterResult Prompt_Singular(ref T value) => GH_GetterResult.cancel;

    protected virtual GH_GetterResult Prompt_Plural(ref List<T> values) => GH_GetterResult.cancel;

    /// <summary>The context menu's items for setting values; null means the editor's own.</summary>
    protected virtual System.Windows.Forms.ToolStripMenuItem Menu_CustomSingleValueItem() => null;

    protected virtual System.Windows.Forms.ToolStripMenuItem Menu_CustomMultiValueItem() => null;

    protected virtual void Menu_AppendPromptMore(System.Windows.Forms.ToolStripDropDown menu) { }

    /// <summary>Takes its sources' data when wired, else the persistent data when nothing was put in (no branch at all, not even an empty one).</summary>
    public override void CollectData()
    {
      if (SourceCount > 0)
        base.CollectData();
      else if (VolatileData.PathCount == 0 && !PersistentData.IsEmpty)
        foreach (var path in PersistentData.Paths)
          VolatileData.AppendRange(PersistentData.get_Branch(path), path);
    }
  }
}
