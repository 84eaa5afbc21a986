using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects.Custom;
using Rhino.FileIO;

namespace Commands.ViewModels
{
  /// <summary>
  /// The named selections an object is in, written from the named selections view model's calls: kept on the object's
  /// attributes, so a copy of the object knows the selections (and the object) it was copied from.
  /// </summary>
  [System.Runtime.InteropServices.Guid("1C7A3A3E-2C5C-4E5B-9B7A-3D2E9E61F0A4")]
  public class NamedSelectionsUserData : UserData
  {
    /// <summary>The id of the object the data was put on (a copy keeps its original's).</summary>
    public Guid NamedSelectionObjectId { get; set; }

    /// <summary>The ids of the named selections the object is in.</summary>
    public IEnumerable<Guid> NamedSelectionReferences { get; set; } = new Guid[0];

    protected override void OnDuplicate(UserData source)
    {
      if (source is NamedSelectionsUserData data)
      {
        NamedSelectionObjectId = data.NamedSelectionObjectId;
        NamedSelectionReferences = data.NamedSelectionReferences.ToArray();
      }
    }

    protected override bool Write(BinaryArchiveWriter archive)
    {
      archive.WriteGuid(NamedSelectionObjectId);
      var references = NamedSelectionReferences.ToArray();
      archive.WriteInt(references.Length);
      foreach (var id in references)
        archive.WriteGuid(id);
      return true;
    }

    protected override bool Read(BinaryArchiveReader archive)
    {
      NamedSelectionObjectId = archive.ReadGuid();
      var references = new Guid[archive.ReadInt()];
      for (var i = 0; i < references.Length; i++)
        references[i] = archive.ReadGuid();
      NamedSelectionReferences = references;
      return true;
    }
  }
}
