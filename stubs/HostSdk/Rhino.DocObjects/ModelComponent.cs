// Stand-in for the host SDK's model component base: the rule for the names of a document's named items.
namespace Rhino.DocObjects
{
  public static class ModelComponent
  {
    /// <summary>A name is valid when it is not empty, has no leading or trailing blanks and no control characters.</summary>
    public static bool IsValidComponentName(string name) =>
      !string.IsNullOrEmpty(name) && name.Trim() == name && !System.Linq.Enumerable.Any(name, char.IsControl);
  }
}
