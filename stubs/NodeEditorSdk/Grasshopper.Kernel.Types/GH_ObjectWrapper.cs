// Stand-in for the node editor's generic goo: wraps any object and casts by its value.
namespace Grasshopper.Kernel.Types
{
  public class GH_ObjectWrapper : GH_Goo<object>
  {
    public GH_ObjectWrapper() { }

    public GH_ObjectWrapper(object data) : base(data) { }

    public override bool IsValid => m_value != null;

    public override string TypeName => m_value == null ? "Null" : m_value is IGH_Goo goo ? goo.TypeName : m_value.GetType().Name;

    public override string TypeDescription => "A wrapped object";

    public override IGH_Goo Duplicate() => new GH_ObjectWrapper(m_value);

    public override string ToString() => m_value?.ToString() ?? "<null>";

    public override bool CastFrom(object source)
    {
      m_value = source is IGH_Goo goo ? goo.ScriptVariable() : source;
      return true;
    }

    /// <summary>Hands out the value, or casts it through the target goo's own CastFrom.</summary>
    public override bool CastTo<Q>(out Q target)
    {
      if (m_value is IGH_Goo inner && inner.CastTo(out target))
        return true;
      if (base.CastTo(out target))
        return true;
      if (typeof(IGH_Goo).IsAssignableFrom(typeof(Q)) && !typeof(Q).IsAbstract && typeof(Q).GetConstructor(System.Type.EmptyTypes) != null)
      {
        var goo = (IGH_Goo)System.Activator.CreateInstance(typeof(Q));
        if (goo.CastFrom(m_value))
        {
          target = (Q)goo;
          return true;
        }
      }
      target = default;
      return false;
    }
  }
}
