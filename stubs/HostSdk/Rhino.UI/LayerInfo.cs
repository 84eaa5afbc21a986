// Stand-in for the host SDK's LayerInfo: the layers whose material the layer material dialog edits (Native: the layers
// the host hands the dialog, each with the material instance picked for it); OK gives each layer that material.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Rhino.UI
{
  public class LayerInfo
  {
    /// <summary>The host's layer info a pointer points to: the document, its layers and the instance picked for each.</summary>
    internal class Native
    {
      public Native(RhinoDoc doc, IEnumerable<DocObjects.Layer> layers)
      {
        Doc = doc;
        Layers = layers.ToList();
        InstanceIds = Layers.Select(l => l.RenderMaterial?.Id ?? Guid.Empty).ToList();
      }

      public readonly RhinoDoc Doc;
      public readonly List<DocObjects.Layer> Layers;
      public readonly List<Guid> InstanceIds;
      public Guid InterestInstanceId;

      public IntPtr Pointer => GCHandle.ToIntPtr(m_handle.IsAllocated ? m_handle : (m_handle = GCHandle.Alloc(this)));

      GCHandle m_handle;
    }

    readonly Native m_native;

    public LayerInfo(IntPtr pLayerInfo)
    {
      m_native = pLayerInfo == IntPtr.Zero ? null : GCHandle.FromIntPtr(pLayerInfo).Target as Native;
    }

    public int LayerItemsCount() => m_native?.Layers.Count ?? 0;

    /// <summary>The layer's material (its render material's name; the default material where it has none).</summary>
    public DocObjects.Material ItemsLayerMaterial(int i)
    {
      var render_material = m_native.Layers[i].RenderMaterial;
      if (render_material == null)
        return DocObjects.Material.DefaultMaterial;
      var material = render_material.ToMaterial(Render.RenderTexture.TextureGeneration.Allow);
      material.Name = render_material.Name;
      material.RenderMaterialInstanceId = render_material.Id;
      return material;
    }

    public Guid ItemsInstanceId(int i) => m_native.InstanceIds[i];

    public void SetItemsInstanceId(int index, Guid instanceId) => m_native.InstanceIds[index] = instanceId;

    public void SetInterestInstanceId(Guid instanceId) => m_native.InterestInstanceId = instanceId;

    /// <summary>Unless cancelled, gives each layer the document's material of the instance picked for it (none: no material).</summary>
    public void OnOK(IntPtr viewModel, bool cancel, DocObjects.Material plugInMaterial)
    {
      if (cancel || m_native == null)
        return;
      for (int i = 0; i < m_native.Layers.Count; i++)
        m_native.Layers[i].RenderMaterial = m_native.Doc.RenderMaterials.FirstOrDefault(m => m.Id == m_native.InstanceIds[i]) as Render.RenderMaterial;
    }
  }
}
