// Stand-in for the host SDK's user data: a plug-in's own data carried by an object's attributes.
namespace Rhino.DocObjects.Custom
{
  public abstract class UserData : System.IDisposable
  {
    public void Dispose() { }

    /// <summary>Called on a new instance when the attributes holding <paramref name="source"/> are copied.</summary>
    protected virtual void OnDuplicate(UserData source) { }

    internal void DuplicateFrom(UserData source) => OnDuplicate(source);

    protected virtual bool Write(FileIO.BinaryArchiveWriter archive) => false;

    protected virtual bool Read(FileIO.BinaryArchiveReader archive) => false;

    internal bool WriteTo(FileIO.BinaryArchiveWriter archive) => Write(archive);

    internal bool ReadFrom(FileIO.BinaryArchiveReader archive) => Read(archive);
  }
}
