// Stand-in for the host SDK's document: its object and block tables in memory, its undo records and events.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Rhino
{
  public class RhinoDoc
  {
    static uint g_next_serial_number = 1;
    static readonly Dictionary<uint, RhinoDoc> g_open = new Dictionary<uint, RhinoDoc>();
    static RhinoDoc g_active;

    public RhinoDoc(bool headless = false)
    {
      IsHeadless = headless;
      RuntimeSerialNumber = g_next_serial_number++;
      g_open[RuntimeSerialNumber] = this;
      Objects = new DocObjects.Tables.ObjectTable(this);
      InstanceDefinitions = new DocObjects.Tables.InstanceDefinitionTable(this);
      Views = new DocObjects.Tables.ViewTable(this);
      DimStyles = new DocObjects.Tables.DimStyleTable(this);
      Linetypes = new DocObjects.Tables.LinetypeTable(this);
      RuntimeData = new RuntimeDocumentDataTable(this);
      NamedLayerStates = new DocObjects.Tables.NamedLayerStateTable(this);
      Lights = new DocObjects.Tables.LightTable(this);
      NamedPositions = new DocObjects.Tables.NamedPositionTable(this);
      Snapshots = new DocObjects.Tables.SnapshotTable(this);
    }

    public DocObjects.Tables.LayerTable Layers { get; } = new DocObjects.Tables.LayerTable();

    public static RhinoDoc ActiveDoc
    {
      get => g_active;
      internal set
      {
        if (g_active == value)
          return;
        g_active = value;
        ActiveDocumentChanged?.Invoke(null, new DocumentEventArgs(value));
      }
    }

    public bool IsHeadless { get; }

    public DocObjects.Tables.ObjectTable Objects { get; }

    public DocObjects.Tables.InstanceDefinitionTable InstanceDefinitions { get; }

    public DocObjects.Tables.ViewTable Views { get; }

    public DocObjects.Tables.DimStyleTable DimStyles { get; }

    /// <summary>Raised when a document's annotation style table changes (a style added, deleted, modified or made current).</summary>
    public static event EventHandler<DocObjects.Tables.DimStyleTableEventArgs> DimensionStyleTableEvent;

    internal void OnDimensionStyleTableEvent(DocObjects.Tables.DimStyleTableEventArgs e) => DimensionStyleTableEvent?.Invoke(this, e);

    /// <summary>Whether model-space annotations are scaled by the view's scale.</summary>
    public bool ModelSpaceAnnotationScalingEnabled { get; set; } = true;

    /// <summary>Whether annotations in layout details are scaled by the detail's scale.</summary>
    public bool LayoutSpaceAnnotationScalingEnabled { get; set; } = true;

    public DocObjects.Tables.HatchPatternTable HatchPatterns { get; } = new DocObjects.Tables.HatchPatternTable();

    public DocObjects.Tables.GroupTable Groups { get; } = new DocObjects.Tables.GroupTable();

    public DocObjects.Tables.LinetypeTable Linetypes { get; }

    /// <summary>The document's render settings (kept as set).</summary>
    public Render.RenderSettings RenderSettings { get; } = new Render.RenderSettings();

    /// <summary>The document's lights and sun.</summary>
    public DocObjects.Tables.LightTable Lights { get; }

    /// <summary>The document's animation: what RecordAnimation records (none set in a new document).</summary>
    public DocObjects.AnimationProperties AnimationProperties { get; set; } = new DocObjects.AnimationProperties();

    public DocObjects.Tables.NamedLayerStateTable NamedLayerStates { get; }

    /// <summary>Data plug-ins keep with the document while it is open (not saved with it).</summary>
    public RuntimeDocumentDataTable RuntimeData { get; }

    /// <summary>Whether the document has changes not saved; the host clears it when it saves.</summary>
    public bool Modified { get; set; }

    /// <summary>The document stays open: a caller's wrapper of it has nothing to let go of here.</summary>
    public void Dispose() { }

    /// <summary>Whether hatches in model space are scaled by the page views' scales; kept as set.</summary>
    public bool ModelSpaceHatchScalingEnabled { get; set; }

    /// <summary>The unit of layout pages.</summary>
    public UnitSystem PageUnitSystem { get; set; } = UnitSystem.Millimeters;

    /// <summary>The units of the model's lengths.</summary>
    public UnitSystem ModelUnitSystem { get; set; } = UnitSystem.Millimeters;

    public double ModelSpaceHatchScale { get; set; } = 1;

    /// <summary>Changes are kept in undo records while this is on (the host's commands always record here).</summary>
    public bool UndoRecordingEnabled { get; set; } = true;

    /// <summary>Whether an undo record is open (between BeginUndoRecord and EndUndoRecord).</summary>
    public bool UndoRecordingIsActive => m_open_undo_record != 0;

    DocObjects.EarthAnchorPoint m_earth_anchor_point = new DocObjects.EarthAnchorPoint();

    /// <summary>A copy of the document's earth anchor point; setting it keeps a copy.</summary>
    public DocObjects.EarthAnchorPoint EarthAnchorPoint
    {
      get => m_earth_anchor_point.Duplicate();
      set
      {
        if (value == null)
          return;
        m_earth_anchor_point = value.Duplicate();
        OnChanged();
      }
    }

    /// <summary>The document's user text: keys with their values.</summary>
    public DocObjects.Tables.StringTable Strings { get; } = new DocObjects.Tables.StringTable();

    public DocObjects.Tables.NamedViewTable NamedViews { get; } = new DocObjects.Tables.NamedViewTable();

    /// <summary>The document's named positions and snapshots (the host's named item panels list them).</summary>
    internal DocObjects.Tables.NamedPositionTable NamedPositions { get; }

    internal DocObjects.Tables.SnapshotTable Snapshots { get; }

    public uint RuntimeSerialNumber { get; }

    /// <summary>The document's file name without its folder; null while it is untitled.</summary>
    public string Name { get; internal set; }

    /// <summary>Whether the document is open for work (this host has no documents that are being loaded or closed).</summary>
    public bool IsAvailable => true;

    /// <summary>The documents open in this session.</summary>
    public static RhinoDoc[] OpenDocuments() => g_open.Values.ToArray();

    public static RhinoDoc FromRuntimeSerialNumber(uint serialNumber) => g_open.TryGetValue(serialNumber, out var doc) ? doc : null;

    /// <summary>Reads a file into a new document; the host sets it (null: no reader).</summary>
    internal static System.Func<string, RhinoDoc> OpenFile;

    /// <summary>The document of the file: an open one, or one read through the host; null when it can't be read.</summary>
    public static RhinoDoc Open(string filePath, out bool wasAlreadyOpen)
    {
      var open = System.Linq.Enumerable.FirstOrDefault(g_open.Values, d => d.Path != null && string.Equals(System.IO.Path.GetFullPath(d.Path), System.IO.Path.GetFullPath(filePath), System.StringComparison.OrdinalIgnoreCase));
      wasAlreadyOpen = open != null;
      return open ?? OpenFile?.Invoke(filePath);
    }

    /// <summary>The file the document was read from or saved to; null while it is untitled.</summary>
    public string Path { get; internal set; }

    /// <summary>The full path of a file that exists, else null.</summary>
    public string FindFile(string fileName) => !string.IsNullOrEmpty(fileName) && File.Exists(fileName) ? System.IO.Path.GetFullPath(fileName) : null;

    #region undo records
    /// <summary>A record: the document as it was when the record began, put back by undo.</summary>
    sealed class UndoRecord
    {
      public uint SerialNumber;
      public string Description;
      public int ChangeCount;
      public List<(DocObjects.RhinoObject Object, Geometry.GeometryBase Geometry, DocObjects.ObjectAttributes Attributes)> Objects;
      public List<(DocObjects.InstanceDefinition Definition, string Name, string Description, DocObjects.InstanceDefinitionUpdateType UpdateType, string SourceArchive, DocObjects.RhinoObject[] Objects)> Definitions;
      public List<(string Description, EventHandler<Commands.CustomUndoEventArgs> Handler, object Tag)> CustomEvents = new List<(string, EventHandler<Commands.CustomUndoEventArgs>, object)>();
    }

    uint m_next_undo_serial_number = 1;
    uint m_open_undo_record;
    int m_change_count;
    readonly List<UndoRecord> m_undo_records = new List<UndoRecord>();

    /// <summary>Counts every change of the document's tables, so a record that saw none is dropped.</summary>
    internal void OnChanged() => m_change_count++;

    /// <summary>Raises DocumentPropertiesChanged: a change of the document's properties (e.g. its named layer states).</summary>
    internal void OnDocumentPropertiesChanged() => DocumentPropertiesChanged?.Invoke(this, new DocumentEventArgs(this));

    public uint NextUndoRecordSerialNumber => m_next_undo_serial_number;

    /// <summary>Opens a record and returns its serial number; 0 while another record (e.g. the running command's) is open.</summary>
    public uint BeginUndoRecord(string description)
    {
      if (m_open_undo_record != 0)
        return 0;
      m_open_undo_record = m_next_undo_serial_number++;
      m_undo_records.Add(new UndoRecord
      {
        SerialNumber = m_open_undo_record,
        Description = description,
        ChangeCount = m_change_count,
        Objects = Objects.Select(o => (o, o.DuplicateGeometry(), o.Attributes.Duplicate())).ToList(),
        Definitions = InstanceDefinitions.All.Select(d => (d, d.Name, d.Description, d.UpdateType, d.SourceArchive, d.GetObjects())).ToList()
      });
      return m_open_undo_record;
    }

    /// <summary>Adds an undo of a plug-in's own change to the open record (the running command's); false when none is open.</summary>
    public bool AddCustomUndoEvent(string description, EventHandler<Commands.CustomUndoEventArgs> handler, object tag = null)
    {
      var record = m_undo_records.LastOrDefault(r => r.SerialNumber == m_open_undo_record);
      if (m_open_undo_record == 0 || record == null || handler == null)
        return false;
      record.CustomEvents.Add((description, handler, tag));
      OnChanged();
      return true;
    }

    /// <summary>Closes the open record; a record that saw no change is dropped.</summary>
    public bool EndUndoRecord(uint undoRecordSerialNumber)
    {
      if (undoRecordSerialNumber == 0 || undoRecordSerialNumber != m_open_undo_record)
        return false;
      m_open_undo_record = 0;
      m_undo_records.RemoveAll(r => r.SerialNumber == undoRecordSerialNumber && r.ChangeCount == m_change_count);
      return true;
    }

    /// <summary>Drops the records from the given serial number on.</summary>
    public bool ClearUndoRecords(uint undoSerialNumber, bool purgeDeletedObjects)
    {
      m_undo_records.RemoveAll(r => r.SerialNumber >= undoSerialNumber);
      return true;
    }

    /// <summary>Undoes the last closed record: the undo event runs, then the document is put back as the record began.</summary>
    internal string Undo()
    {
      var record = m_undo_records.LastOrDefault(r => r.SerialNumber != m_open_undo_record);
      if (record == null)
        return null;
      Commands.Command.OnUndoRedo(new Commands.UndoRedoEventArgs(record.SerialNumber, true));
      m_undo_records.Remove(record);
      foreach (var (obj, geometry, attributes) in record.Objects)
      {
        obj.Geometry = geometry;
        obj.Attributes = attributes;
      }
      Objects.Restore(record.Objects.Select(o => o.Object));
      foreach (var d in record.Definitions)
      {
        d.Definition.Name = d.Name;
        d.Definition.Description = d.Description;
        d.Definition.UpdateType = d.UpdateType;
        d.Definition.SourceArchive = d.SourceArchive;
        d.Definition.Objects.Clear();
        d.Definition.Objects.AddRange(d.Objects);
      }
      InstanceDefinitions.Restore(record.Definitions.Select(d => d.Definition));
      // A plug-in's own changes are undone by the handlers it added to the record, the last added first.
      foreach (var (description, handler, tag) in Enumerable.Reverse(record.CustomEvents))
        handler(this, new Commands.CustomUndoEventArgs(this, description, false, tag));
      OnChanged();
      return record.Description;
    }
    #endregion

    #region events
    public static event EventHandler<DocumentEventArgs> CloseDocument;
    public static event EventHandler<DocumentOpenEventArgs> EndOpenDocument;
    public static event EventHandler<DocumentEventArgs> ActiveDocumentChanged;
    public static event EventHandler<DocumentOpenEventArgs> BeginOpenDocument;
    public static event EventHandler<DocumentSaveEventArgs> BeginSaveDocument;
    public static event EventHandler<DocObjects.RhinoObjectEventArgs> UndeleteRhinoObject;
    /// <summary>Raised when a document's properties change (here: its named layer states).</summary>
    public static event EventHandler<DocumentEventArgs> DocumentPropertiesChanged;
    public static event EventHandler<DocumentEventArgs> NewDocument;
    public static event EventHandler<DocObjects.RhinoObjectEventArgs> AddRhinoObject;
    public static event EventHandler<DocObjects.RhinoObjectEventArgs> DeleteRhinoObject;
    public static event EventHandler<DocObjects.RhinoReplaceObjectEventArgs> ReplaceRhinoObject;
    public static event EventHandler<DocObjects.RhinoModifyObjectAttributesEventArgs> ModifyObjectAttributes;
    /// <summary>Raised when objects are selected or unselected one by one, and when everything is unselected.</summary>
    public static event EventHandler<DocObjects.RhinoObjectSelectionEventArgs> SelectObjects;
    public static event EventHandler<DocObjects.RhinoObjectSelectionEventArgs> DeselectObjects;
    public static event EventHandler<DocObjects.RhinoDeselectAllObjectsEventArgs> DeselectAllObjects;

    internal void OnSelectObjects(bool selected, params DocObjects.RhinoObject[] objects) =>
      (selected ? SelectObjects : DeselectObjects)?.Invoke(this, new DocObjects.RhinoObjectSelectionEventArgs(this, selected, objects));

    internal void OnDeselectAllObjects(int objectCount) => DeselectAllObjects?.Invoke(this, new DocObjects.RhinoDeselectAllObjectsEventArgs(this, objectCount));

    internal void OnAddObject(DocObjects.RhinoObject obj)
    {
      OnChanged();
      AddRhinoObject?.Invoke(this, new DocObjects.RhinoObjectEventArgs(obj));
    }

    internal void OnDeleteObject(DocObjects.RhinoObject obj)
    {
      OnChanged();
      DeleteRhinoObject?.Invoke(this, new DocObjects.RhinoObjectEventArgs(obj));
    }

    internal void OnReplaceObject(DocObjects.RhinoObject obj)
    {
      OnChanged();
      ReplaceRhinoObject?.Invoke(this, new DocObjects.RhinoReplaceObjectEventArgs(this, obj));
    }

    internal void OnModifyAttributes(DocObjects.RhinoObject obj)
    {
      OnChanged();
      ModifyObjectAttributes?.Invoke(this, new DocObjects.RhinoModifyObjectAttributesEventArgs(this, obj));
    }

    /// <summary>The host closes the document: its close event runs and it is no longer found by serial number.</summary>
    internal void Close()
    {
      IsClosing = true;
      CloseDocument?.Invoke(this, new DocumentEventArgs(this));
      // The modeless windows shown for it close with it.
      foreach (var window in UI.EtoExtensions.WindowsFromDocument<Eto.Forms.Window>(this))
        window.Close();
      UI.Panels.OnDocumentClosed(RuntimeSerialNumber);
      g_open.Remove(RuntimeSerialNumber);
      if (g_active == this)
        g_active = null;
    }

    /// <summary>The host made this document new, or to open a file into.</summary>
    internal void OnNewOrBeginOpen(bool opening, string fileName = null)
    {
      IsCreating = opening;
      if (opening)
        BeginOpenDocument?.Invoke(this, new DocumentOpenEventArgs(this, fileName, false, false));
      else
        NewDocument?.Invoke(this, new DocumentEventArgs(this));
    }

    /// <summary>The host is about to save the document to the file.</summary>
    internal void OnBeginSave(string fileName) => BeginSaveDocument?.Invoke(this, new DocumentSaveEventArgs(this, fileName));

    /// <summary>Reads the file as the host's Open (or, in import mode, Import) command does, scripted in batch mode.</summary>
    public static bool ReadFile(string path, FileIO.FileReadOptions options) =>
      RhinoApp.Execute?.Invoke($"{(options.BatchMode ? "-" : "")}{(options.ImportMode ? "Import" : "Open")} \"{path}\"") ?? false;

    /// <summary>How the document's render meshes are made (kept; no meshes are made for display here).</summary>
    public Geometry.MeshingParameterStyle MeshingParameterStyle { get; set; } = Geometry.MeshingParameterStyle.Fast;

    /// <summary>The settings analysis meshes of surfaces are made with (the defaults; surfaces are meshed by the kernel).</summary>
    public Geometry.MeshingParameters GetAnalysisMeshingParameters() => Geometry.MeshingParameters.Default;

    /// <summary>The plane of the gumball shown on the selection; this host shows no gumball, so there is none (false).</summary>
    public bool GetGumballPlane(out Geometry.Plane plane)
    {
      plane = Geometry.Plane.Unset;
      return false;
    }

    /// <summary>True from when the host starts closing the document.</summary>
    public bool IsClosing { get; private set; }

    /// <summary>True while the document is being read (between the start and the end of its opening).</summary>
    public bool IsCreating { get; private set; }

    /// <summary>The host has read a file into this document.</summary>
    internal void OnEndOpen(string fileName, bool merge, bool reference)
    {
      IsCreating = false;
      EndOpenDocument?.Invoke(this, new DocumentOpenEventArgs(this, fileName, merge, reference));
    }
    #endregion

    public double ModelAngleToleranceRadians { get; set; } = System.Math.PI / 180;

    public double ModelAngleToleranceDegrees
    {
      get => RhinoMath.ToDegrees(ModelAngleToleranceRadians);
      set => ModelAngleToleranceRadians = RhinoMath.ToRadians(value);
    }

    public DocObjects.Tables.NamedConstructionPlaneTable NamedConstructionPlanes { get; } = new DocObjects.Tables.NamedConstructionPlaneTable();

    public double ModelAbsoluteTolerance { get; set; } = 0.01;

    /// <summary>How many decimal places lengths are shown with.</summary>
    public int DistanceDisplayPrecision { get; set; } = 3;

    public DocObjects.ObjectAttributes CreateDefaultAttributes() => new DocObjects.ObjectAttributes();

    /// <summary>The files the document embeds: this host embeds none.</summary>
    public string[] GetEmbeddedFilesList(bool bMissingOnly) => new string[0];

    public static event EventHandler<Rhino.DocObjects.Tables.InstanceDefinitionTableEventArgs> InstanceDefinitionTableEvent;

    internal void OnInstanceDefinitionTableEvent(DocObjects.Tables.InstanceDefinitionTableEventType type, DocObjects.InstanceDefinition idef) =>
      InstanceDefinitionTableEvent?.Invoke(this, new DocObjects.Tables.InstanceDefinitionTableEventArgs(this, type, idef, idef));

    /// <summary>The document's model unit, as a length unit.</summary>
    public LengthUnit ModelUnits => new LengthUnit(ModelUnitSystem);

    public int ModelDistanceDisplayPrecision { get; set; }

    public void SelectRenderContentInEditor(Rhino.Render.RenderContentCollection contents, bool arg1) { }

    DocObjects.Tables.MaterialTable m_materials;

    /// <summary>The document's display materials.</summary>
    public DocObjects.Tables.MaterialTable Materials => m_materials ?? (m_materials = new DocObjects.Tables.MaterialTable());

    Render.RenderMaterialTable m_render_materials;
    Render.RenderEnvironmentTable m_render_environments;
    Render.RenderTextureTable m_render_textures;

    /// <summary>The document's materials, environments and textures (top-level render contents).</summary>
    public Render.RenderMaterialTable RenderMaterials => m_render_materials ?? (m_render_materials = new Render.RenderMaterialTable(this));

    public Render.RenderEnvironmentTable RenderEnvironments => m_render_environments ?? (m_render_environments = new Render.RenderEnvironmentTable(this));

    public Render.RenderTextureTable RenderTextures => m_render_textures ?? (m_render_textures = new Render.RenderTextureTable(this));

    /// <summary>The table for a content of that kind.</summary>
    internal Render.RenderContentTable ContentTable(Render.RenderContent content) =>
      content is Render.RenderMaterial ? RenderMaterials : content is Render.RenderEnvironment ? (Render.RenderContentTable)RenderEnvironments : RenderTextures;

    /// <summary>The environments the document uses for its background, lighting and reflections (none chosen yet).</summary>
    public Rhino.Render.ICurrentEnvironment CurrentEnvironment { get; set; } = new CurrentEnvironments();

    sealed class CurrentEnvironments : Render.ICurrentEnvironment
    {
      public Render.RenderEnvironment ForLighting { get; set; }
      public Render.RenderEnvironment ForReflectionAndRefraction { get; set; }
      public Render.RenderEnvironment ForBackground { get; set; }
    }
  }
}
