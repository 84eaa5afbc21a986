// Stand-in for the host SDK's result of a history replay: an object the record made, and its updated geometry.
namespace Rhino.DocObjects
{
  public class ReplayHistoryResult
  {
    internal ReplayHistoryResult(RhinoObject existing) { ExistingObject = existing; }

    public RhinoObject ExistingObject { get; }

    public bool UpdateToBrep(Geometry.Brep brep, ObjectAttributes attributes)
    {
      if (ExistingObject == null || brep == null)
        return false;
      ExistingObject.Geometry = brep;
      return true;
    }

    public bool UpdateToLeader(Geometry.Leader leader, ObjectAttributes attributes)
    {
      if (ExistingObject == null || leader == null)
        return false;
      ExistingObject.Geometry = leader;
      return true;
    }
  }
}
