// Stand-in for the node editor's goo base: a wrapper of one value with its casts.
namespace Grasshopper.Kernel.Types
{
  public abstract class GH_Goo<T> : IGH_Goo
  {
    protected T m_value;

    protected GH_Goo() { }

    protected GH_Goo(T internal_data) { m_value = internal_data; }

    protected GH_Goo(GH_Goo<T> other) { m_value = other.m_value; }

    public virtual T Value
    {
      get => m_value;
      set => m_value = value;
    }

    public abstract bool IsValid { get; }

    public virtual string IsValidWhyNot => IsValid ? string.Empty : $"This {TypeName} is not valid.";

    public abstract string TypeName { get; }

    public abstract string TypeDescription { get; }

    public abstract IGH_Goo Duplicate();

    public virtual bool CastFrom(object source) => false;

    /// <summary>Hands out the value itself (or this wrapper) where the target type takes it.</summary>
    public virtual bool CastTo<Q>(out Q target)
    {
      if (m_value is Q value)
      {
        target = value;
        return true;
      }
      if (this is Q self)
      {
        target = self;
        return true;
      }
      target = default;
      return false;
    }

    public virtual object ScriptVariable() => m_value;

    /// <summary>Definition files can't be written or read here: a goo keeps nothing.</summary>
    public virtual bool Write(GH_IO.Serialization.GH_IWriter writer) => true;

    public virtual bool Read(GH_IO.Serialization.GH_IReader reader) => true;

    public abstract override string ToString();
  }
}
