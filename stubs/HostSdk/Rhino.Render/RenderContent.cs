// Stand-in for the host SDK's render content: what a change to one is made by, between its BeginChange and EndChange.
namespace Rhino.Render
{
  public abstract class RenderContent
  {
    public enum ChangeContexts
    {
      UI = 0,
      Drop = 1,
      AutoUI = 2,
      Program = 3,
      Ignore = 4,
      Tree = 5,
      Undo = 6,
      FieldInit = 7,
      Serialize = 8,
      RealTimeUI = 9,
    }

    /// <summary>Whether a change is being made (between BeginChange and EndChange), and by what.</summary>
    internal ChangeContexts? Changing { get; private set; }

    public bool BeginChange(ChangeContexts changeContext)
    {
      Changing = changeContext;
      return true;
    }

    public bool EndChange()
    {
      var was = Changing != null;
      Changing = null;
      return was;
    }
  }
}
