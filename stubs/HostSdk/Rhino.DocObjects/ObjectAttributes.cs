// Stand-in for the host SDK's object attributes.
namespace Rhino.DocObjects
{
  public class ObjectAttributes
  {
    public string Name { get; set; }

    public int LayerIndex { get; set; }

    public System.Guid ObjectId { get; set; }

    public ObjectAttributes Duplicate() => (ObjectAttributes)MemberwiseClone();
  }
}
