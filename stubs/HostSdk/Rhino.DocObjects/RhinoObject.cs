// Stand-in for the host SDK's document object: its geometry, attributes and id, its document and its
// hidden/locked state (kept in its attributes' mode).
using System;
using System.Linq;

namespace Rhino.DocObjects
{
  public class RhinoObject
  {
    static uint g_next_runtime_serial_number = 1;

    internal RhinoObject(Geometry.GeometryBase geometry, ObjectAttributes attributes)
    {
      Geometry = geometry;
      Attributes = attributes ?? new ObjectAttributes();
    }

    public Guid Id { get; internal set; } = Guid.NewGuid();

    public Geometry.GeometryBase Geometry { get; internal set; }

    /// <summary>The texture mapping on each mapping channel.</summary>
    internal System.Collections.Generic.Dictionary<int, Render.TextureMapping> TextureMappings { get; } = new System.Collections.Generic.Dictionary<int, Render.TextureMapping>();

    /// <summary>Where each channel's mapping is placed on the object (identity when not given).</summary>
    readonly System.Collections.Generic.Dictionary<int, Geometry.Transform> m_textureMappingTransforms = new System.Collections.Generic.Dictionary<int, Geometry.Transform>();

    public ObjectAttributes Attributes { get; internal set; }

    public ObjectType ObjectType => this is GripObject ? ObjectType.Grip : Geometry?.ObjectType ?? ObjectType.None;

    public RhinoDoc Document { get; internal set; }

    public uint RuntimeSerialNumber { get; } = g_next_runtime_serial_number++;

    /// <summary>The object of an open document with that runtime serial number; null when none has it.</summary>
    public static RhinoObject FromRuntimeSerialNumber(uint serialNumber) =>
      RhinoDoc.OpenDocuments().SelectMany(d => d.Objects).FirstOrDefault(o => o.RuntimeSerialNumber == serialNumber);

    /// <summary>The runtime serial number the next object made will get.</summary>
    public static uint NextRuntimeSerialNumber => g_next_runtime_serial_number;

    public bool IsHidden => Attributes.Mode == ObjectMode.Hidden;

    public bool IsLocked => Attributes.Mode == ObjectMode.Locked;

    public bool IsNormal => Attributes.Mode == ObjectMode.Normal;

    public bool Visible => Attributes.Visible;

    /// <summary>Objects the document holds are not deleted (deleting removes them from it).</summary>
    public bool IsDeleted => Document != null && !Document.Objects.Contains(this) && !IsInstanceDefinitionGeometry;

    /// <summary>What the object is, in a word or two (plural when asked): "curve", "meshes", …</summary>
    public string ShortDescription(bool plural)
    {
      var name = ObjectType == ObjectType.Annotation ? "annotation" : ObjectType == ObjectType.TextDot ? "text dot" : ObjectType == ObjectType.InstanceReference ? "block instance"
        : ObjectType == ObjectType.PointSet ? "point cloud" : ObjectType.ToString().ToLowerInvariant();
      return plural ? (name.EndsWith("h") ? name + "es" : name + "s") : name;
    }

    GripObject[] m_grips;

    /// <summary>The object's grips while they are on, one at each of its control points (none while off).</summary>
    public GripObject[] GetGrips() => m_grips ?? new GripObject[0];

    /// <summary>The object's parts as objects (a polysurface's faces); kernel work here: none.</summary>
    public RhinoObject[] GetSubObjects() => null;

    /// <summary>Whether the object can be selected: shown and unlocked and, unless the selection state is ignored, not selected yet.</summary>
    public bool IsSelectable(bool ignoreSelectionState, bool ignoreGripsState, bool ignoreLayerLocking, bool ignoreLayerVisibility) =>
      IsNormal && (ignoreSelectionState || !Selected);

    /// <summary>Whether the object has geometry.</summary>
    public bool IsValid => Geometry != null;

    /// <summary>Whether the whole object is selected.</summary>
    internal bool Selected { get; set; }

    /// <summary>0: not selected; 2: selected (persistently, as this host keeps every selection); 3: only parts of it selected (when asked).</summary>
    public int IsSelected(bool checkSubObjects) => Selected ? 2 : checkSubObjects && SelectedSubObjects.Count > 0 ? 3 : 0;

    /// <summary>The parts of the object that are selected; null when none is.</summary>
    public Geometry.ComponentIndex[] GetSelectedSubObjects() => SelectedSubObjects.Count > 0 ? SelectedSubObjects.ToArray() : null;

    /// <summary>Whether the object belongs to a block definition (not to the model).</summary>
    public bool IsInstanceDefinitionGeometry => Document?.InstanceDefinitions.FindObject(Id) == this && !Document.Objects.Contains(this);

    /// <summary>This host keeps no groups.</summary>
    public int GroupCount => 0;

    /// <summary>Selects or unselects; returns 1 when the object is selectable, else 0. Unselecting drops its parts' selection too.</summary>
    public int Select(bool on)
    {
      if (on && !IsNormal)
        return 0;
      var changed = Selected != on;
      Selected = on;
      if (!on)
        SelectedSubObjects.Clear();
      if (changed && Document?.Objects.Contains(this) == true)
        Document.OnSelectObjects(on, this);
      return 1;
    }

    /// <summary>Selects or unselects; this host highlights nothing apart from the selection.</summary>
    public int Select(bool on, bool syncHighlight) => Select(on);

    /// <summary>Selects or unselects: this host's selections persist, and objects on locked or hidden layers are not normal, so the flags change nothing.</summary>
    public int Select(bool on, bool syncHighlight, bool persistentSelect, bool ignoreGripsState, bool ignoreLayerLocking, bool ignoreLayerVisibility) => Select(on);

    readonly System.Collections.Generic.HashSet<Guid> m_analysis_modes = new System.Collections.Generic.HashSet<Guid>();

    /// <summary>Whether the object is shown in that analysis mode.</summary>
    public bool InVisualAnalysisMode(Display.VisualAnalysisMode mode) => mode != null && m_analysis_modes.Contains(mode.Id);

    /// <summary>Turns the analysis mode on or off for the object; false when the mode does not take objects of its kind.</summary>
    public bool EnableVisualAnalysisMode(Display.VisualAnalysisMode mode, bool enable)
    {
      if (mode == null || !mode.ObjectSupportsAnalysisMode(this))
        return false;
      if (enable)
        m_analysis_modes.Add(mode.Id);
      else
        m_analysis_modes.Remove(mode.Id);
      return true;
    }

    /// <summary>The parts of the object selected (mesh faces, edges, vertices), in the order they were.</summary>
    internal System.Collections.Generic.List<Geometry.ComponentIndex> SelectedSubObjects { get; } = new System.Collections.Generic.List<Geometry.ComponentIndex>();

    /// <summary>
    /// Selects or unselects a part of the object: 2 when it is then selected (persistently, as this host keeps every
    /// selection), 0 when not; a part the object lacks (or a hidden or locked object) gives 0 and nothing changes.
    /// </summary>
    public int SelectSubObject(Geometry.ComponentIndex componentIndex, bool select, bool syncHighlight, bool persistentSelect)
    {
      var mesh = Geometry as Geometry.Mesh;
      var count = mesh == null ? 0 : componentIndex.ComponentIndexType == Rhino.Geometry.ComponentIndexType.MeshFace ? mesh.Faces.Count
        : componentIndex.ComponentIndexType == Rhino.Geometry.ComponentIndexType.MeshTopologyEdge ? mesh.TopologyEdges.Count
        : componentIndex.ComponentIndexType == Rhino.Geometry.ComponentIndexType.MeshTopologyVertex ? mesh.TopologyVertices.Count
        : componentIndex.ComponentIndexType == Rhino.Geometry.ComponentIndexType.MeshVertex ? mesh.Vertices.Count : 0;
      if (!IsNormal || componentIndex.Index < 0 || componentIndex.Index >= count)
        return 0;
      SelectedSubObjects.Remove(componentIndex);
      if (!select)
        return 0;
      SelectedSubObjects.Add(componentIndex);
      return 2;
    }

    /// <summary>Writes what the object is (its kind, name and id) to the log.</summary>
    public void Description(FileIO.TextLog textLog) => textLog?.Print($"{ObjectType} \"{Attributes.Name}\" {Id}");

    /// <summary>Objects are from this document (no linked or worksession files here).</summary>
    public bool IsReference => false;

    /// <summary>Whether the object shows its control-point grips: only objects whose control points this host holds (points, lines, polylines, NURBS curves) have them.</summary>
    public bool GripsOn
    {
      get => m_grips != null;
      set => m_grips = value ? m_grips ?? GripObject.ControlPoints(Geometry)?.Select((p, i) => new GripObject(this, i, p)).ToArray() : null;
    }

    /// <summary>Changes to the object's geometry and attributes are live here, so there is nothing left to commit.</summary>
    public bool CommitChanges() => Document != null;

    /// <summary>This host keeps no construction history: a replace has none to copy.</summary>
    public void SetCopyHistoryOnReplace(bool bCopy) { }

    public Geometry.GeometryBase DuplicateGeometry() => Geometry?.Duplicate();

    /// <summary>A mesh object's meshes are a copy of its mesh; meshes of surfaces and breps are the host kernel's work: none are kept or made here.</summary>
    public Rhino.Geometry.Mesh[] GetMeshes(Rhino.Geometry.MeshType meshType) =>
      Geometry is Rhino.Geometry.Mesh mesh ? new[] { mesh.DuplicateMesh() } : new Rhino.Geometry.Mesh[0];

    public int CreateMeshes(Rhino.Geometry.MeshType meshType, Rhino.Geometry.MeshingParameters parameters, bool ignoreCustomParameters) => 0;

    public Rhino.Geometry.MeshingParameters GetRenderMeshParameters() => Rhino.Geometry.MeshingParameters.Default;

    public void Highlight(bool arg0) { }

    public void SelectSubObject(object geometryComponentIndex, bool arg1, bool arg2) { }

    /// <summary>The object's texture mapping on the channel (null when it has none there) and where it is placed on the object.</summary>
    public Rhino.Render.TextureMapping GetTextureMapping(int channel, out Rhino.Geometry.Transform loc)
    {
      lock (TextureMappings)
        loc = m_textureMappingTransforms.TryGetValue(channel, out var placed) ? placed : Rhino.Geometry.Transform.Identity;
      return GetTextureMapping(channel);
    }

    /// <summary>Sets the mapping on the channel, placed on the object by the transform; false for no mapping.</summary>
    public bool SetTextureMapping(int channel, Rhino.Render.TextureMapping tm, Rhino.Geometry.Transform objectTransform)
    {
      if (tm == null)
        return false;
      lock (TextureMappings)
      {
        TextureMappings[channel] = tm;
        m_textureMappingTransforms[channel] = objectTransform;
      }
      return true;
    }

    /// <summary>The object's texture mapping on the channel; null when it has none there.</summary>
    public Rhino.Render.TextureMapping GetTextureMapping(int channel)
    {
      lock (TextureMappings)
        return TextureMappings.TryGetValue(channel, out var mapping) ? mapping : null;
    }

    /// <summary>The render material assigned to the object; null for none.</summary>
    public Rhino.Render.RenderMaterial RenderMaterial { get; set; }

    public Rhino.Render.RenderMaterial GetRenderMaterial(bool arg0) => RenderMaterial;

    public Rhino.Render.RenderMaterial GetRenderMaterial(Rhino.Geometry.ComponentIndex ci) => default;

    public Rhino.DocObjects.Material GetMaterial(Rhino.Geometry.ComponentIndex arg0) => default;

    /// <summary>The material the object is drawn with: its render material's (named after it, tied by its id), else the default material.</summary>
    public Rhino.DocObjects.Material GetMaterial(bool frontMaterial) => RenderMaterial == null ? new Material { IsSystemComponent = true }
      : new Material { Name = RenderMaterial.Name, RenderMaterialInstanceId = RenderMaterial.Id };

    public Rhino.Geometry.ComponentIndex[] SubobjectMaterialComponents { get; set; }

    public bool HasSubobjectMaterials { get; set; }

    /// <summary>The object's native pointer: here the object itself, which the native stand-ins read.</summary>
    public object _InternalGetConstPointer() => this;

    public object ConstPointer() => this;
  }
}
