// Stand-in for the host's native content editor back end (the materials, environments and textures editors): it gives the
// editor's view models, as one controller, the document's contents of the editor's kind to list, the selection they edit,
// the lookup of the document's contents, the preview and editor settings and the content UIs; it tells them when a
// content is added to or removed from the document's table of that kind, when one it lists is renamed, and when one of
// them commits the selection.
// The selection's content UI: the sections the content UI agent of the first selected content's type adds (as the host's
// editor asks it; none: the holder is empty), in a section holder the plug-in makes, registered with the plug-in for the editor (its named callback).
// Its tasks (the menus of the editor's controls): at a new-content button, one for each content type of the editor's kind
// (a new content of that type, named after it, added to the document and selected); at a sub-node control's add button,
// one for each texture type (a new texture in the parent's slot); elsewhere Delete (the selected contents out of the
// document; disabled with nothing selected).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Rhino.UI.Controls;

namespace Rhino.Render.DataSources
{
  internal sealed class ContentEditorBackEnd : IDisposable
  {
    readonly RhinoDoc m_doc;
    readonly RenderContentKind m_kind;
    readonly List<InternalRdkViewModel> m_view_models;
    readonly RenderContentCollection m_display = new RenderContentCollection();
    readonly RenderContentCollection m_selection = new RenderContentCollection();
    readonly UI.RdkContentUIs m_content_uis = new UI.RdkContentUIs();
    readonly Guid m_editor_id;
    readonly Dictionary<RenderContent, string> m_names = new Dictionary<RenderContent, string>();

    /// <summary>The host's task that deletes the selected contents, by the id the host's task list knows it by.</summary>
    static readonly Guid DeleteTaskId = new Guid("5232cab3-fcff-432c-9d03-16612c9e615c");

    static readonly List<ContentEditorBackEnd> g_back_ends = new List<ContentEditorBackEnd>();

    ContentEditorBackEnd(RhinoDoc doc, RenderContentKind kind, Guid editorId, IEnumerable<InternalRdkViewModel> viewModels)
    {
      m_doc = doc;
      m_kind = kind;
      m_view_models = viewModels.Where(vm => vm != null).ToList();
      m_editor_id = editorId;
      foreach (var content in Table())
      {
        m_display.Append(content);
        m_names[content] = content.Name;
      }
      var data = new Dictionary<Guid, object>
      {
        [DataSource.ProviderIds.ContentDisplayCollection] = m_display,
        [DataSource.ProviderIds.ContentSelection] = m_selection,
        [DataSource.ProviderIds.ContentSelectionForPreview] = m_selection,
        [DataSource.ProviderIds.ContentSelectionForSetParams] = m_selection,
        [DataSource.ProviderIds.ContentSelectionForChangeType] = m_selection,
        [DataSource.ProviderIds.ContentLookup] = new RdkContentLookup(doc),
        [DataSource.ProviderIds.PreviewSettings] = new PreviewSettings(),
        [DataSource.ProviderIds.ContentEditorSettings] = new ContentEditorSettings(kind, editorId),
        [DataSource.ProviderIds.ContentUIs] = m_content_uis,
      };
      foreach (var viewModel in m_view_models)
        foreach (var item in data)
          viewModel.Data[item.Key] = item.Value;
      RenderContentTable.ContentTableChanged += OnTableChanged;
      RenderContent.ContentChanged += OnContentChanged;
      InternalRdkViewModel.Committed += OnCommitted;
      g_back_ends.Add(this);
    }

    /// <summary>The back end of a content editor of the document (none: the active one): the editor's id comes back.</summary>
    internal static IntPtr Initialize(uint docSerialNumber, ref Guid editorId, uint kind, params object[] viewModelPointers)
    {
      var doc = RhinoDoc.FromRuntimeSerialNumber(docSerialNumber) ?? RhinoDoc.ActiveDoc;
      if (doc == null)
        return IntPtr.Zero;
      editorId = Guid.NewGuid();
      var viewModels = viewModelPointers.Select(p => p is IntPtr pointer ? InternalRdkViewModel.Find(pointer) : null);
      return GCHandle.ToIntPtr(GCHandle.Alloc(new ContentEditorBackEnd(doc, (RenderContentKind)kind, editorId, viewModels)));
    }

    /// <summary>The host's tasks at a menu's origin: those of the editor whose view model is the origin's controller.</summary>
    internal static List<UICommands.UICommand> Tasks(UICommands.UICommandOrigin origin, bool onItem)
    {
      if (RenderContent.FromPointer(origin?.Parent ?? IntPtr.Zero) is RenderContent parent && origin.ChildSlotName != null)
        return ChildTasks(parent, origin.ChildSlotName);
      var viewModel = InternalRdkViewModel.Find(origin?.Controller ?? IntPtr.Zero);
      var backEnd = g_back_ends.FirstOrDefault(b => b.m_view_models.Contains(viewModel));
      var tasks = new List<UICommands.UICommand>();
      if (backEnd == null)
        return tasks;
      if (origin.NewContentKind != RenderContentKind.None)
      {
        var factories = new ContentFactories();
        for (var factory = factories.FirstFactory(); factory != null; factory = factories.NextFactory())
        {
          var type = factory.NewContent();
          var maker = factory;
          if (factory.Kind() == origin.NewContentKind)
            tasks.Add(new UICommands.UICommand(type.TypeId, type.TypeName, o => true, o => backEnd.New(maker)));
        }
        return tasks;
      }
      tasks.Add(new UICommands.UICommand(DeleteTaskId, "Delete", o => backEnd.m_selection.Count() > 0, o => backEnd.Delete()));
      return tasks;
    }

    /// <summary>The tasks at a sub-node control's add button: one per texture type, a new texture of that type in the parent's
    /// slot; the editors that show the parent show its content UI again.</summary>
    static List<UICommands.UICommand> ChildTasks(RenderContent parent, string childSlotName)
    {
      var tasks = new List<UICommands.UICommand>();
      var factories = new ContentFactories();
      for (var factory = factories.FirstFactory(); factory != null; factory = factories.NextFactory())
      {
        var maker = factory;
        var type = factory.NewContent();
        if (factory.Kind() == RenderContentKind.Texture)
          tasks.Add(new UICommands.UICommand(type.TypeId, type.TypeName, o => true, o =>
          {
            parent.SetChild(maker.NewContent(), childSlotName);
            foreach (var backEnd in g_back_ends.Where(b => b.m_selection.Find_Sel(parent.Id) != null).ToList())
              backEnd.SelectionChanged();
            return Commands.Result.Success;
          }, UICommands.UICommandSubMenus.None));
      }
      return tasks;
    }

    /// <summary>A new content of the factory's type, named after its type (unused in the document), added and selected.</summary>
    Commands.Result New(ContentFactory factory)
    {
      var content = factory.NewContent();
      var names = Table().Select(c => c.Name).ToList();
      var name = content.TypeName;
      for (var n = 1; names.Contains(name); n++)
        name = $"{content.TypeName} ({n})";
      content.Name = name;
      m_doc.ContentTable(content).Add(content);
      m_selection.Clear();
      m_selection.Append(content);
      SelectionChanged();
      return Commands.Result.Success;
    }

    /// <summary>The selected contents out of the document.</summary>
    Commands.Result Delete()
    {
      foreach (var content in m_selection.ToList())
        m_doc.ContentTable(content).Remove(content);
      return Commands.Result.Success;
    }

    /// <summary>The document's contents of the editor's kinds (materials, environments, textures: its kind's bits).</summary>
    IEnumerable<RenderContent> Table() => new IEnumerable<RenderContent>[] { m_doc.RenderMaterials, m_doc.RenderEnvironments, m_doc.RenderTextures }
      .Where((table, i) => ((int)m_kind & (1 << i)) != 0).SelectMany(table => table);

    /// <summary>A content added to the table of the editor's kind is listed; one removed is no longer, nor selected.</summary>
    void OnTableChanged(object sender, RenderContentEventArgs e)
    {
      if (e.Document != m_doc || !Table().Contains(e.Content) && m_display.Find_Sel(e.Content.Id) == null)
        return;
      if (Table().Contains(e.Content))
      {
        m_display.Append(e.Content);
        m_names[e.Content] = e.Content.Name;
        Raise(DataSource.ProviderIds.ContentDatabase, new ContentDatabaseEventInfo(ContentDatabaseEventInfo.Types.Attached, e.Content));
        return;
      }
      Raise(DataSource.ProviderIds.ContentDatabase, new ContentDatabaseEventInfo(ContentDatabaseEventInfo.Types.Detaching, e.Content));
      var display = m_display.Where(c => c != e.Content).ToList();
      m_display.Clear();
      display.ForEach(m_display.Append);
      if (m_selection.Find_Sel(e.Content.Id) != null)
      {
        var selection = m_selection.Where(c => c != e.Content).ToList();
        m_selection.Clear();
        selection.ForEach(m_selection.Append);
        SelectionChanged();
      }
    }

    /// <summary>A content the editor lists that changed its name: the view models are told.</summary>
    void OnContentChanged(object sender, RenderContentChangedEventArgs e)
    {
      var content = e.Content;
      if (content == null || m_display.Find_Sel(content.TopLevelParent.Id) == null)
        return;
      var known = m_names.TryGetValue(content, out var name);
      m_names[content] = content.Name;
      if (known && name != content.Name)
        Raise(DataSource.ProviderIds.ContentParam, new ContentParamEventInfo(ContentParamEventInfo.Types.Name, content));
    }

    /// <summary>A view model of the editor committed data (the selection, or the listed contents' search and filter): the editor's view models are told it changed.</summary>
    void OnCommitted(InternalRdkViewModel viewModel, Guid providerId)
    {
      if (m_view_models.Contains(viewModel) && providerId == DataSource.ProviderIds.ContentSelection)
        SelectionChanged();
      else if (m_view_models.Contains(viewModel) && providerId == DataSource.ProviderIds.ContentDisplayCollection)
        Raise(providerId, null);
    }

    /// <summary>The editor's view models are told the selection changed, and the editor shows the selection's content UI.</summary>
    void SelectionChanged()
    {
      Raise(DataSource.ProviderIds.ContentSelection, null);
      m_content_uis.UIs.Clear();
      if (NewContentUI(m_selection, m_editor_id) is ContentUI contentUI)
        m_content_uis.UIs.Add(contentUI);
      Raise(DataSource.ProviderIds.ContentUIs, null);
    }

    /// <summary>The content UI of the contents for the editor: the sections their type's content UI agent adds, in the holder
    /// the plug-in makes for it (empty where no agent adds any), told the contents they edit; null where the plug-in makes no holder.</summary>
    internal static ContentUI NewContentUI(IEnumerable<RenderContent> selection, Guid editorId)
    {
      var first = selection.FirstOrDefault();
      var agents = UnsafeNativeMethods.RdkHooks.TryGetValue("ContentUIAgent", out var procs) ? procs : new Delegate[0];
      var addSections = agents.FirstOrDefault(d => d?.Method.Name == "AddUISections");
      var typeId = agents.FirstOrDefault(d => d?.Method.Name == "ContentTypeId");
      var agent = first == null || typeId == null ? null
        : UnsafeNativeMethods.RdkRegistered.FirstOrDefault(t => t.Kind == "ContentUIAgent" && (Guid)typeId.DynamicInvoke(t.Serial) == first.TypeId);
      // A selection no agent adds sections for (or none) shows an empty holder in place of the last one.
      if (UnsafeNativeMethods.RdkUiHolderHook != null)
      {
        var ui = new ExpandableContentUI.Native(selection);
        var pHolder = UnsafeNativeMethods.RdkUiHolderHook(IntPtr.Zero, ui.Pointer);
        var holder = pHolder == IntPtr.Zero ? null : GCHandle.FromIntPtr(pHolder).Target as EtoCollapsibleSectionHolder;
        if (agent != null && addSections != null)
          addSections.DynamicInvoke(agent.Serial, ui.Pointer);
        // A texture that carries the texture adjustment parameters (the host's own) gets the adjustment section the plug-in's
        // dynamic UI access adds, as the host's editor asks it.
        var access = UnsafeNativeMethods.RdkHooks.TryGetValue("UiDynamicAccess", out var accessProcs) ? accessProcs.FirstOrDefault(d => d?.Method.Name == "AddTextureAdjustmentSection") : null;
        var accessTwin = UnsafeNativeMethods.RdkRegistered.FirstOrDefault(t => t.Kind == "UiDynamicAccess");
        if (first is RenderTexture && first.GetParameter("rdk-texture-adjust-gamma") != null && access != null && accessTwin != null)
          access.DynamicInvoke(accessTwin.Serial, ui.Pointer);
        foreach (var (section, _) in ui.Sections)
          if (section is ICollapsibleSection collapsible)
            holder?.Add(collapsible);
        var id = Guid.NewGuid();
        var args = new Runtime.NamedParametersEventArgs();
        args.Values["id"] = id;
        args.Values["editor_id"] = editorId;
        args.Values["pointer"] = ui.Pointer;
        Runtime.HostUtils.ExecuteNamedCallback("RDK_EtoUI.ContentUI.AddEtoControl", args);
        // Once its sections are in, they are told the contents they edit, as the host's editor does.
        foreach (var (_, viewModel) in ui.Sections)
          (viewModel as InternalRdkViewModel)?.RaiseDataChanged(new DataSource.EventInfoArgs(DataSource.ProviderIds.ContentSelection));
        return new ContentUI(id, editorId, holder);
      }
      return null;
    }

    /// <summary>Tells each of the editor's view models that the data changed (with the event's details, if any).</summary>
    void Raise(Guid providerId, object eventInfo)
    {
      var handle = eventInfo == null ? default : GCHandle.Alloc(eventInfo);
      try
      {
        foreach (var viewModel in m_view_models.ToList())
          viewModel.RaiseDataChanged(new DataSource.EventInfoArgs(providerId, handle.IsAllocated ? GCHandle.ToIntPtr(handle) : IntPtr.Zero));
      }
      finally
      {
        if (handle.IsAllocated)
          handle.Free();
      }
    }

    public void Dispose()
    {
      RenderContentTable.ContentTableChanged -= OnTableChanged;
      RenderContent.ContentChanged -= OnContentChanged;
      InternalRdkViewModel.Committed -= OnCommitted;
      g_back_ends.Remove(this);
    }
  }
}
