// Stand-in for the host SDK's object filter: which kinds of object a search returns.
namespace Rhino.DocObjects
{
  public class ObjectEnumeratorSettings
  {
    public bool NormalObjects { get; set; } = true;
    public bool LockedObjects { get; set; } = true;
    public bool HiddenObjects { get; set; }
    public bool DeletedObjects { get; set; }
    public bool ActiveObjects { get; set; } = true;
    public bool ReferenceObjects { get; set; } = true;
    public ObjectType ObjectTypeFilter { get; set; } = ObjectType.AnyObject;
    /// <summary>Grips and lights are listed too when asked; this host has neither.</summary>
    public bool IncludeGrips { get; set; }
    public bool SelectedObjectsFilter { get; set; }
    public bool IncludeLights { get; set; }
    /// <summary>Phantoms are listed too when asked; this host has none.</summary>
    public bool IncludePhantoms { get; set; }
    /// <summary>Objects with only parts selected count as selected too when asked.</summary>
    public bool SubObjectSelected { get; set; }
  }
}
