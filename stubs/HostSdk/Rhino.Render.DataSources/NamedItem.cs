// Stand-in for the host SDK's named item (a named view, construction plane, position or snapshot as its panel lists it).
namespace Rhino.Render.DataSources
{
  public class NamedItem
  {
    public NamedItem(string name, string displayName)
    {
      Name = name;
      DisplayName = displayName;
    }

    public string Name { get; }

    public string DisplayName { get; }

    /// <summary>The item's thumbnail; none here (the host draws no views).</summary>
    public System.Drawing.Bitmap Image() => null;
  }
}
