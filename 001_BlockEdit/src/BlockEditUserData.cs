using System;
using Rhino.DocObjects;
using Rhino.DocObjects.Custom;
using Rhino.FileIO;

namespace BlockEdit
{
  /// <summary>
  /// Tags an object while a block is edited in place: whether it is the instance being edited, a temporary copy of
  /// the definition's objects, context locked by the editor or removed from the block, and whether it was hidden
  /// or locked before, so the model can be put back as it was.
  /// </summary>
  public class BlockEditUserData : UserData
  {
    public bool SelectedIRef { get; set; }
    public bool TempObject { get; set; }
    public bool LockedObject { get; set; }
    public bool ItemWasRemoved { get; set; }
    public bool WasHidden { get; set; }
    public bool WasLocked { get; set; }

    public static BlockEditUserData Get(RhinoObject obj)
    {
      return obj == null ? null : obj.Attributes.UserData.Find(typeof(BlockEditUserData)) as BlockEditUserData;
    }

    /// <summary>
    /// Sets the flags on the object's tag, adding the tag when there is none; a new tag records whether the object
    /// is hidden or locked now.
    /// </summary>
    public static void Attach(RhinoObject obj, bool selectedIRef, bool tempObject, bool lockedObject, bool itemWasRemoved)
    {
      if (obj == null)
        return;
      var ud = Get(obj);
      if (ud == null)
      {
        ud = new BlockEditUserData { WasHidden = obj.IsHidden, WasLocked = obj.IsLocked };
        obj.Attributes.UserData.Add(ud);
      }
      ud.SelectedIRef = selectedIRef;
      ud.TempObject = tempObject;
      ud.LockedObject = lockedObject;
      ud.ItemWasRemoved = itemWasRemoved;
    }

    public static void Delete(RhinoObject obj)
    {
      if (obj != null)
        Delete(obj.Attributes);
    }

    public static void Delete(ObjectAttributes attributes)
    {
      var ud = attributes?.UserData.Find(typeof(BlockEditUserData));
      if (ud != null)
        attributes.UserData.Remove(ud);
    }

    public void From(BlockEditUserData source)
    {
      SelectedIRef = source.SelectedIRef;
      TempObject = source.TempObject;
      LockedObject = source.LockedObject;
      ItemWasRemoved = source.ItemWasRemoved;
      WasHidden = source.WasHidden;
      WasLocked = source.WasLocked;
    }

    protected override void OnDuplicate(UserData source)
    {
      var ud = source as BlockEditUserData;
      if (ud != null)
        From(ud);
    }

    protected override bool Write(BinaryArchiveWriter archive)
    {
      archive.WriteInt(1);
      foreach (var flag in new[] { SelectedIRef, TempObject, LockedObject, ItemWasRemoved, WasHidden, WasLocked })
        archive.WriteBool(flag);
      return !archive.WriteErrorOccured;
    }

    protected override bool Read(BinaryArchiveReader archive)
    {
      if (archive.ReadInt() != 1)
        return false;
      SelectedIRef = archive.ReadBool();
      TempObject = archive.ReadBool();
      LockedObject = archive.ReadBool();
      ItemWasRemoved = archive.ReadBool();
      WasHidden = archive.ReadBool();
      WasLocked = archive.ReadBool();
      return !archive.ReadErrorOccured;
    }
  }
}
