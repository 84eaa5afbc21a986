// Stand-in for the host SDK's entry of the length formats list: the format's name and its description.
namespace Rhino.UI.Annotations
{
  public class DimensionLengthDisplayInfo
  {
    internal DimensionLengthDisplayInfo(string name, string description)
    {
      DimensionLengthDisplayName = name;
      LocalizedDescription = description;
    }

    public string DimensionLengthDisplayName { get; }

    public string LocalizedDescription { get; }
  }
}
