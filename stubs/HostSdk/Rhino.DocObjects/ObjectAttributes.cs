// Stand-in for the host SDK's object attributes.
namespace Rhino.DocObjects
{
  public class ObjectAttributes
  {
    public string Name { get; set; }

    public int LayerIndex { get; set; }

    public System.Guid ObjectId { get; set; }

    public ObjectMode Mode { get; set; }

    public bool Visible => Mode != ObjectMode.Hidden;

    public Custom.UserDataList UserData { get; private set; } = new Custom.UserDataList();

    /// <summary>A copy, with copies of the user data.</summary>
    public ObjectColorSource ColorSource { get; set; }

    public System.Drawing.Color ObjectColor { get; set; } = System.Drawing.Color.Black;

    public void Dispose() { }

    public ObjectAttributes Duplicate()
    {
      var copy = (ObjectAttributes)MemberwiseClone();
      copy.UserData = new Custom.UserDataList();
      UserData.CopyTo(copy.UserData);
      return copy;
    }

    /// <summary>Attributes carry nothing placed in space here, so moving them changes nothing.</summary>
    public bool Transform(Geometry.Transform xform) => true;
  }
}
