// Stand-in for the host SDK's DecalDataSource: the decals of a set of objects (given as a native object array). The host
// keeps no decals on its objects, so a reader finds none and a writer has nothing to change.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class DecalDataSource
  {
    /// <summary>One decal met while iterating (First/Next): its checksum.</summary>
    public sealed class Item
    {
      readonly int m_crc;
      public Item(int crc) { m_crc = crc; }
      public int CRC() => m_crc;
    }

    /// <summary>The first decal of the objects; null, as there are none.</summary>
    public Item First(IntPtr objects) => null;

    /// <summary>The next decal of the iteration; null at the end.</summary>
    public Item Next() => null;

    /// <summary>The decal with that checksum on the objects, to read; null when there is none.</summary>
    public Decal DecalForRead(Rhino.DocObjects.RhinoObject[] objects, int crc) => null;

    /// <summary>The decal with that checksum on the objects, to change; null when there is none.</summary>
    public WriteDecal DecalForWrite(IntPtr objects, int crc) => null;

    public bool IsPropertiesSupported() => false;

    /// <summary>Whether the decal shows: 0 hidden, 1 shown, 2 varies between the objects; 0 for no decal.</summary>
    public int GetDecalVisiblity(IntPtr objects, int crc) => 0;

    /// <summary>Fills the checksums of the decals whose widgets show; none.</summary>
    public void GetDecalsWithShownWidgets(IntPtr objects, ref Rhino.Runtime.InteropWrappers.SimpleArrayInt array) { array?.Clear(); }

    /// <summary>The transparency of the decal widgets' textures; nil, as no widget shows.</summary>
    public Variant WidgetTextureTransparency(IntPtr objects) => new Variant();
    public void SetWidgetTextureTransparency(double transparency, IntPtr objects) { }

    public void ToggleDecalVisible(IntPtr objects, int crc) { }
    public bool ToggleDecalWidget(IntPtr objects, int crc) => false;
    public void DeactivateWidgets(IntPtr objects) { }
    public void ShowProperties(IntPtr objects, ref int crc) { }

    /// <summary>Adds a decal to the objects (asking which texture); false: the host has no decal support to add one.</summary>
    public bool AddDecal(IntPtr objects) => false;
    public bool AddDecal(IntPtr objects, Guid textureInstanceId) => false;
    public void MoveDecal(IntPtr objects, int crcFrom, int crcTo) { }
    public void DuplicateDecal(IntPtr objects, int crc) { }
    public void DeleteDecal(IntPtr objects, int crc) { }
  }
}
