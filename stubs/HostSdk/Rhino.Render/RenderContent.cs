// Stand-in for the host SDK's RenderContent: a material, environment or texture with its fields, child slots and
// children. Types come from the plug-ins that register them; instances live in the document's content tables.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Render.Fields;

namespace Rhino.Render
{
  public class RenderContent : IDisposable
  {
    public enum ChangeContexts
    {
      UI,
      Drop,
      AutoUI,
      Program,
      Ignore,
      Tree,
      Undo,
      FieldInit,
      Serialize,
      RealTimeUI,
    }

    public enum MatchDataResult
    {
      None,
      Some,
      All,
    }

    /// <summary>The content types registered by plug-ins (classes marked with CustomRenderContentAttribute).</summary>
    internal static readonly List<Type> Registered = new List<Type>();

    public static void RegisterContent(PlugIns.PlugIn plugin)
    {
      foreach (var type in plugin.Assembly.GetExportedTypes())
        if (!type.IsAbstract && typeof(RenderContent).IsAssignableFrom(type) && type.IsDefined(typeof(CustomRenderContentAttribute), false) && !Registered.Contains(type))
          Registered.Add(type);
    }

    /// <summary>The content types the host itself provides.</summary>
    static readonly Type[] BuiltIn = { typeof(BitmapTexture) };

    /// <summary>A new content of a registered type (or one the host provides: a class of its own, else a content of one
    /// of its ContentUuids types, which keeps the parameters set on it); null for a type nobody registered.</summary>
    public static RenderContent NewRenderContent(Guid typeId, Type type = null)
    {
      type = type ?? Registered.Concat(BuiltIn).FirstOrDefault(t => t.GUID == typeId);
      if (type != null)
        return WithTextureAdjustment((RenderContent)Activator.CreateInstance(type));
      var builtIn = typeof(ContentUuids).GetFields().FirstOrDefault(f => f.Name.EndsWith("Type") && typeId != Guid.Empty && typeId.Equals(f.GetValue(null)));
      if (builtIn == null)
        return null;
      var name = builtIn.Name.Substring(0, builtIn.Name.Length - 4);
      var content = name.EndsWith("Material") ? new RenderMaterial() : name.EndsWith("Environment") ? new RenderEnvironment() : (RenderContent)new RenderTexture();
      content.BuiltInType = (typeId, name);
      // The host's basic environment starts with its projection set (the first of its "BasicEnvironmentProjection" list).
      if (typeId == ContentUuids.BasicEnvironmentType)
        content.SetParameter("background-projection", "planar");
      // The host's HDR texture starts with its rotation and intensity (the "azimuth" and "multiplier" its section shows).
      if (typeId == ContentUuids.HDRTextureType)
      {
        content.SetParameter("azimuth", 0.0);
        content.SetParameter("multiplier", 1.0);
      }
      return WithTextureAdjustment(content);
    }

    /// <summary>A texture of the host's own starts with its texture adjustment ("rdk-texture-adjust-…", which the texture
    /// adjustment section reads and edits) at the values that leave its colours as they are.</summary>
    static RenderContent WithTextureAdjustment(RenderContent content)
    {
      if (content is RenderTexture && (content.BuiltInType != null || BuiltIn.Contains(content.GetType())))
        foreach (var (name, value) in new (string, object)[] { ("scale-to-clamp", false), ("invert", false), ("clamp", false), ("grayscale", false),
          ("clamp-min", 0.0), ("clamp-max", 1.0), ("gamma", 1.0), ("multiplier", 1.0), ("gain", 0.5), ("saturation", 1.0), ("hue-shift", 0.0) })
          content.SetParameter("rdk-texture-adjust-" + name, value);
      return content;
    }

    /// <summary>A new content of a registered type, added to the document's table of its kind.</summary>
    public static RenderContent Create(RhinoDoc doc, Guid typeId)
    {
      var content = NewRenderContent(typeId);
      if (content != null)
        doc?.ContentTable(content).Add(content);
      return content;
    }

    /// <summary>The content a file holds, read by the serializer registered for its extension; null when none reads it.</summary>
    public static RenderContent LoadFromFile(string filename)
    {
      var extension = System.IO.Path.GetExtension(filename ?? "").TrimStart('.');
      var serializer = RenderContentSerializer.Registered.FirstOrDefault(r => r.FileExtension.Equals(extension, StringComparison.OrdinalIgnoreCase));
      return serializer != null && System.IO.File.Exists(filename) ? serializer.Read(filename) : null;
    }

    /// <summary>The document's content (top level, or a child of one) with that instance id; null when there is none.</summary>
    public static RenderContent FromId(RhinoDoc doc, Guid instanceId)
    {
      if (doc == null)
        return null;
      foreach (var top in doc.RenderMaterials.Concat<RenderContent>(doc.RenderEnvironments).Concat(doc.RenderTextures))
        foreach (var content in top.SelfAndDescendants())
          if (content.Id == instanceId)
            return content;
      return null;
    }

    /// <summary>The content a pointer of this host points to (its CppPointer); null for none.</summary>
    public static RenderContent FromPointer(IntPtr pContent) => pContent == IntPtr.Zero ? null : System.Runtime.InteropServices.GCHandle.FromIntPtr(pContent).Target as RenderContent;

    public static RenderContent FromPointer(IntPtr pContent, RenderContent parent) => FromPointer(pContent);

    public static System.Drawing.Bitmap GenerateRenderContentPreview(LinearWorkflow linearWorkflow, RenderContent content, int width, int height, bool suppressLocalMapping, PreviewJobSignature signature, PreviewAppearance appearance, ref Utilities.PreviewRenderResult result)
    {
      result = Utilities.PreviewRenderResult.DoNotTryAgain;
      return null;
    }

    public static System.Drawing.Bitmap GenerateQuickContentPreview(LinearWorkflow linearWorkflow, RenderContent content, int width, int height, PreviewSceneServer sceneServer, bool suppressLocalMapping, int reason, ref Commands.Result result)
    {
      result = Commands.Result.Failure;
      return null;
    }

    public static System.Drawing.Bitmap GenerateQuickContentPreview(RenderContent content, int width, int height, PreviewSceneServer sceneServer, bool suppressLocalMapping, int reason, ref Commands.Result result)
      => GenerateQuickContentPreview(null, content, width, height, sceneServer, suppressLocalMapping, reason, ref result);

    readonly Dictionary<string, bool> m_slot_on = new Dictionary<string, bool>();
    readonly Dictionary<string, double> m_slot_amount = new Dictionary<string, double>();
    readonly List<RenderContent> m_children = new List<RenderContent>();

    public RenderContent()
    {
      Fields.Changed += name => ContentChanged?.Invoke(this, new RenderContentChangedEventArgs(this, ChangeContexts.Program));
    }

    public Guid Id { get; set; } = Guid.NewGuid();

    public virtual Guid TypeId => BuiltInType?.Id ?? GetType().GUID;

    public virtual string TypeName => BuiltInType?.Name ?? GetType().Name;

    /// <summary>The host's own content type (one of ContentUuids) that a content of the host's making is; null for a plug-in's type.</summary>
    internal (Guid Id, string Name)? BuiltInType { get; set; }

    public virtual string TypeDescription => TypeName;

    public string Name { get; set; }

    public string DisplayName => string.IsNullOrEmpty(Name) ? TypeName : Name;

    public string Category { get; set; }

    public string Notes { get; set; }

    /// <summary>The content's tags, each ended by a semicolon; a change is marked for the next commit of a content lookup.</summary>
    public string Tags
    {
      get => m_tags;
      set
      {
        TagsChanged |= m_tags != value;
        m_tags = value;
      }
    }

    string m_tags;

    /// <summary>Whether a content's tags changed since a view model last committed its content lookup.</summary>
    internal static bool TagsChanged;

    public string Filename { get; set; }

    public string Xml { get; set; }

    public Guid GroupId { get; set; }

    public bool IsDefaultInstance { get; set; }

    public bool AutoDelete { get; set; }

    public RenderContentStyles Styles { get; private set; }

    // The hash of every parameter: none is excluded (an empty list, as the host hands it).
    public uint RenderHash => CalculateRenderHash2(CrcRenderHashFlags.Normal, new string[0]);

    public FieldDictionary Fields { get; } = new FieldDictionary();

    public RenderContentKind Kind => this is RenderMaterial ? RenderContentKind.Material : this is RenderEnvironment ? RenderContentKind.Environment : this is RenderTexture ? RenderContentKind.Texture : RenderContentKind.None;

    /// <summary>The document whose table holds this content (or its top-level parent); null when it is in none.</summary>
    public RhinoDoc DocumentAssoc { get; internal set; }

    public RhinoDoc DocumentOwner => TopLevelParent.DocumentAssoc;

    System.Runtime.InteropServices.GCHandle m_handle;

    /// <summary>The pointer the host's native side knows the content by.</summary>
    public IntPtr CppPointer => System.Runtime.InteropServices.GCHandle.ToIntPtr(m_handle.IsAllocated ? m_handle : (m_handle = System.Runtime.InteropServices.GCHandle.Alloc(this, System.Runtime.InteropServices.GCHandleType.Weak)));

    public IntPtr ConstPointer() => CppPointer;

    public RenderContent Parent { get; private set; }

    public RenderContent TopLevelParent => Parent == null ? this : Parent.TopLevelParent;

    public bool TopLevel => Parent == null;

    public RenderContent FirstChild => m_children.FirstOrDefault();

    public RenderContent NextSibling
    {
      get
      {
        if (Parent == null)
          return null;
        var i = Parent.m_children.IndexOf(this);
        return i + 1 < Parent.m_children.Count ? Parent.m_children[i + 1] : null;
      }
    }

    /// <summary>The child slot this content fills in its parent.</summary>
    public string ChildSlotName { get; private set; }

    public string ChildSlotDisplayName => ChildSlotName;

    internal IEnumerable<RenderContent> SelfAndDescendants() => new[] { this }.Concat(m_children.SelectMany(c => c.SelfAndDescendants()));

    public RenderContent FindChild(string childSlotName) => m_children.FirstOrDefault(c => c.ChildSlotName == childSlotName);

    public bool SetChild(RenderContent renderContent, string childSlotName)
    {
      var old = FindChild(childSlotName);
      if (old != null)
      {
        m_children.Remove(old);
        old.Parent = null;
      }
      if (renderContent != null)
      {
        renderContent.Parent?.m_children.Remove(renderContent);
        renderContent.Parent = this;
        renderContent.ChildSlotName = childSlotName;
        m_children.Add(renderContent);
      }
      ContentChanged?.Invoke(this, new RenderContentChangedEventArgs(this, ChangeContexts.Program));
      return true;
    }

    public bool ChildSlotOn(string childSlotName) => m_slot_on.TryGetValue(childSlotName, out var on) && on;

    public bool SetChildSlotOn(string childSlotName, bool on, ChangeContexts cc = ChangeContexts.Program)
    {
      m_slot_on[childSlotName] = on;
      return true;
    }

    public double ChildSlotAmount(string childSlotName) => m_slot_amount.TryGetValue(childSlotName, out var amount) ? amount : 100.0;

    public bool SetChildSlotAmount(string childSlotName, double amount, ChangeContexts cc = ChangeContexts.Program)
    {
      m_slot_amount[childSlotName] = amount;
      return true;
    }

    /// <summary>The value of a field; null when the content has no field of that name.</summary>
    public virtual object GetParameter(string parameterName) => Fields.GetField(parameterName)?.ValueAsObject();

    /// <summary>Sets a field's value; false when the content has no field of that name. A content of the host's own
    /// type (or class) keeps each parameter it is given as a field (the host defines their names; the callers name them).</summary>
    public virtual bool SetParameter(string parameterName, object value)
    {
      if ((BuiltInType != null || BuiltIn.Contains(GetType())) && !Fields.ContainsField(parameterName))
        Fields.Add(parameterName, null, parameterName, false);
      return Fields.Set(parameterName, value);
    }

    /// <summary>Renames the content. A unique name asked for: a name another content of its document's table has gets a
    /// number ("Gold (1)"). With rename events, the content tells of its change.</summary>
    public void SetName(string name, bool renameEvents, bool ensureNameUnique)
    {
      var table = DocumentOwner?.ContentTable(TopLevelParent);
      var unique = name;
      for (var n = 1; ensureNameUnique && table != null && table.Any(c => c != this && c.Name == unique); n++)
        unique = $"{name} ({n})";
      Name = unique;
      if (renameEvents)
        ContentChanged?.Invoke(this, new RenderContentChangedEventArgs(this, ChangeContexts.Program));
    }

    /// <summary>Whether a change is being made (between BeginChange and EndChange), and by what.</summary>
    internal ChangeContexts? Changing { get; private set; }

    public bool BeginChange(ChangeContexts changeContext)
    {
      Changing = changeContext;
      return true;
    }

    public bool EndChange()
    {
      var was = Changing != null;
      Changing = null;
      return was;
    }

    public RenderContent Edit() => this;

    public RenderContent ForDisplay() => this;

    protected void ModifyRenderContentStyles(RenderContentStyles stylesToAdd, RenderContentStyles stylesToRemove) => Styles = (Styles | stylesToAdd) & ~stylesToRemove;

    public void AddAutomaticUserInterfaceSection(string caption, int id) { }

    protected virtual void OnAddUserInterfaceSections() { }

    /// <summary>A new content of the same type with the same fields, slots and copies of the children.</summary>
    public RenderContent MakeCopy()
    {
      var copy = (RenderContent)Activator.CreateInstance(GetType());
      copy.Name = Name;
      foreach (var field in Fields.Rows)
        copy.Fields.Set(field.Name, field.ValueAsObject());
      foreach (var slot in m_slot_on)
        copy.m_slot_on[slot.Key] = slot.Value;
      foreach (var slot in m_slot_amount)
        copy.m_slot_amount[slot.Key] = slot.Value;
      foreach (var child in m_children)
        copy.SetChild(child.MakeCopy(), child.ChildSlotName);
      OnMakeCopy(ref copy);
      return copy;
    }

    protected virtual void OnMakeCopy(ref RenderContent newContent) { }

    public virtual MatchDataResult MatchData(RenderContent oldContent) => MatchDataResult.None;

    public virtual void ConvertUnits(UnitSystem from, UnitSystem to) { }

    protected virtual uint CalculateRenderHash2(CrcRenderHashFlags flags, string[] excludeParameterNames)
    {
      uint crc = 0;
      foreach (var field in Fields.Rows)
        if (excludeParameterNames == null || !excludeParameterNames.Contains(field.Name))
          crc = RhinoMath.CRC32(crc, System.Text.Encoding.UTF8.GetBytes(field.Name + "=" + field.ValueAsObject()));
      return crc;
    }

    public virtual bool Icon(System.Drawing.Size size, out System.Drawing.Bitmap bitmap)
    {
      bitmap = null;
      return false;
    }

    public virtual bool VirtualIcon(System.Drawing.Size size, out System.Drawing.Bitmap bitmap)
    {
      bitmap = null;
      return false;
    }

    public virtual bool DynamicIcon(System.Drawing.Size size, out System.Drawing.Bitmap bitmap, UI.DynamicIconUsage usage)
    {
      bitmap = null;
      return false;
    }

    public bool HasId(Guid id) => Id == id;

    public bool IsReference() => false;

    public int UseCount() => 0;

    public bool IsInUseBySelectedObject() => false;

    public bool IsFactoryProductAcceptableAsChild(ContentFactory factory, string childSlotName) => false;

    /// <summary>The instances a reference content stands for: none here, as no content is a reference.</summary>
    public bool GetUnderlyingInstances(RenderContentCollection collection) => false;

    public bool GetUnderlyingInstances(ref RenderContentCollection collection) => false;

    public ContentFactory Factory() => null;

    public PreviewSceneServer NewPreviewSceneServer(SceneServerData sceneData) => null;

    public void SmartUngroupRecursive() { }

    /// <summary>Puts another content where this one is in its document's table.</summary>
    public bool Replace(RenderContent newContent)
    {
      var doc = DocumentAssoc;
      if (doc == null || newContent == null)
        return false;
      var table = doc.ContentTable(this);
      var i = table.IndexOf(this);
      table.Remove(this);
      table.Insert(Math.Max(0, i), newContent);
      return true;
    }

    public void Uninitialize() { }

    public void Dispose() { }

    public event EventHandler<PreviewRenderedEventArgs> PreviewRendered;

    public static event EventHandler<RenderContentChangedEventArgs> ContentChanged;

    public object ProxyType { get; set; }

    public bool Hidden { get; set; }

    public bool Private { get; set; }
  }
}
