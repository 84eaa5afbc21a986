// Stand-in for the host SDK's object attributes.
namespace Rhino.DocObjects
{
  public class ObjectAttributes
  {
    public string Name { get; set; }

    public ObjectMode Mode { get; set; }

    public bool Visible => Mode != ObjectMode.Hidden;

    public Custom.UserDataList UserData { get; } = new Custom.UserDataList();

    /// <summary>A copy, with copies of the user data.</summary>
    public ObjectAttributes Duplicate()
    {
      var copy = new ObjectAttributes { Name = Name, Mode = Mode };
      UserData.CopyTo(copy.UserData);
      return copy;
    }

    /// <summary>Attributes carry nothing placed in space here, so moving them changes nothing.</summary>
    public bool Transform(Geometry.Transform xform) => true;
  }
}
