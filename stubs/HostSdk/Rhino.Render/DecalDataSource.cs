// Stand-in for the host SDK's DecalDataSource: the decals of a set of objects (given as a native object array), those
// that every object of the set carries (by checksum). The host's decals are kept per object for the session here.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;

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

    // Each object's decals, by the object's id.
    static readonly Dictionary<Guid, List<Decal>> g_decals = new Dictionary<Guid, List<Decal>>();

    static List<Decal> DecalsOf(RhinoObject o) => g_decals.TryGetValue(o.Id, out var decals) ? decals : g_decals[o.Id] = new List<Decal>();

    static List<RhinoObject> ObjectsOf(IntPtr objects) =>
      objects == IntPtr.Zero ? new List<RhinoObject>() : System.Runtime.InteropServices.GCHandle.FromIntPtr(objects).Target as List<RhinoObject> ?? new List<RhinoObject>();

    /// <summary>The decals of the first object that every object carries.</summary>
    static List<Decal> Shared(IList<RhinoObject> objects) =>
      objects.Count == 0 ? new List<Decal>() : DecalsOf(objects[0]).Where(d => objects.All(o => DecalsOf(o).Any(e => e.CRC == d.CRC))).ToList();

    /// <summary>The decal of that checksum on each object.</summary>
    static List<Decal> Each(IntPtr objects, int crc) => ObjectsOf(objects).Select(o => DecalsOf(o).FirstOrDefault(d => d.CRC == crc)).Where(d => d != null).ToList();

    Queue<Decal> m_next = new Queue<Decal>();

    /// <summary>The first decal the objects share; null where they share none.</summary>
    public Item First(IntPtr objects)
    {
      m_next = new Queue<Decal>(Shared(ObjectsOf(objects)));
      return Next();
    }

    /// <summary>The next decal of the iteration; null at the end.</summary>
    public Item Next() => m_next.Count > 0 ? new Item(m_next.Dequeue().CRC) : null;

    /// <summary>The decal with that checksum on the objects, to read; null when there is none.</summary>
    public Decal DecalForRead(RhinoObject[] objects, int crc) => Shared(objects ?? new RhinoObject[0]).FirstOrDefault(d => d.CRC == crc);

    /// <summary>The decal with that checksum on the objects, to change; null when there is none.</summary>
    public WriteDecal DecalForWrite(IntPtr objects, int crc) => Each(objects, crc) is var decals && decals.Count > 0 ? new WriteDecal(decals) : null;

    public bool IsPropertiesSupported() => false;

    /// <summary>Whether the decal shows: 0 hidden, 1 shown, 2 varies between the objects; 0 for no decal.</summary>
    public int GetDecalVisiblity(IntPtr objects, int crc)
    {
      var decals = Each(objects, crc);
      return decals.Count == 0 || decals.All(d => d.m_hidden) ? 0 : decals.Any(d => d.m_hidden) ? 2 : 1;
    }

    /// <summary>Fills the checksums of the decals whose widgets show; none.</summary>
    public void GetDecalsWithShownWidgets(IntPtr objects, ref Rhino.Runtime.InteropWrappers.SimpleArrayInt array) { array?.Clear(); }

    /// <summary>The transparency of the decal widgets' textures; nil, as no widget shows.</summary>
    public Variant WidgetTextureTransparency(IntPtr objects) => new Variant();
    public void SetWidgetTextureTransparency(double transparency, IntPtr objects) { }

    public void ToggleDecalVisible(IntPtr objects, int crc) => Each(objects, crc).ForEach(d => d.m_hidden = !d.m_hidden);
    public bool ToggleDecalWidget(IntPtr objects, int crc) => false;
    public void DeactivateWidgets(IntPtr objects) { }
    public void ShowProperties(IntPtr objects, ref int crc) { }

    /// <summary>Adds a decal to the objects: the host asks which of the document's textures it shows (by name).</summary>
    public bool AddDecal(IntPtr objects)
    {
      var name = RhinoApp.ReadAnswer("Texture of the decal");
      var texture = RhinoDoc.ActiveDoc?.RenderTextures.FirstOrDefault(t => t.DisplayName == name || t.Id.ToString() == name);
      if (texture == null)
        RhinoApp.WriteLine($"No texture \"{name}\".");
      return texture != null && AddDecal(objects, texture.Id);
    }

    /// <summary>Adds a decal of the texture to each object: planar, projected forwards, at the world origin.</summary>
    public bool AddDecal(IntPtr objects, Guid textureInstanceId)
    {
      var decal = new Decal { TextureInstanceId = textureInstanceId, Mapping = DecalMapping.Planar, Projection = DecalProjection.ProjectForwards };
      ObjectsOf(objects).ForEach(o => DecalsOf(o).Add(decal.Copy()));
      return ObjectsOf(objects).Count > 0;
    }

    public void MoveDecal(IntPtr objects, int crcFrom, int crcTo) { }
    public void DuplicateDecal(IntPtr objects, int crc) { }
    public void DeleteDecal(IntPtr objects, int crc) => ObjectsOf(objects).ForEach(o => DecalsOf(o).RemoveAll(d => d.CRC == crc));
  }
}
