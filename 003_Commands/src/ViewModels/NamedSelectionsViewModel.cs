/*
 * Keeps a tree of named selections for one Rhino document and keeps it in step with changes to
 * that document. The document event handlers only record object ids in the added, modified,
 * replaced or imported lists and hook a one-shot Idle handler. RhinoApp_Idle then works through
 * those lists with ProcessAddedObjects, ReadSavedNamedSelectionArray and ProcessDocumentUpdates,
 * which flag members as deleted or present, rebuild child rows with CreateChildObjects, and move
 * empty selections into DeletedTreeItems through ValidateSelections. Selections persist as
 * BinaryFormatter bytes in ArchiveBytes, and each member object carries NamedSelectionsUserData
 * listing its selections, so copied or imported objects can spawn copy selections. The button
 * handlers create, delete, rename and select selections; selecting loads a merged NamedSelection
 * into a command and runs that command by script.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Commands.Commands;
using Commands.Commands.TestCommands;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.DocObjects.Custom;
using Rhino.Geometry;
using Rhino.Runtime;
using Rhino.UI;
using Mesh = Rhino.Geometry.Mesh;
using RhinoApp = Rhino.RhinoApp;
using RhinoDoc = Rhino.RhinoDoc;
using UserData = Rhino.DocObjects.Custom.UserData;
using Rhino.UI.Forms;
using Rhino.Input.Custom;

namespace Commands.ViewModels
{
  /// <summary>
  /// Instances are tied to one document through DocumentRuntimeSerial. The Delete, Undelete,
  /// Replace, BeginOpen and EndOpen handlers compare against it. NewDocument, AddRhinoObject and
  /// BeginSaveDocument do not.
  /// </summary>
  public class NamedSelectionsViewModel : ViewModel
  {
    /// <summary>
    /// Row indices pushed in by the view. Setting them through SelectedRows also selects the
    /// matching objects in the document.
    /// </summary>
    private IEnumerable<int> m_selected_rows;
    /// <summary>
    /// Single focused row, read when suggesting a name in CreateNamedSectionButtonClick and by
    /// NameEditable.
    /// </summary>
    private object m_selected_item;

    /// <summary>
    /// The document's file bytes for serialization.
    /// </summary>
    public byte[] ArchiveBytes { get; set; }
    /// <summary>
    /// The document serial number.
    /// </summary>
    public uint DocumentRuntimeSerial { get; set; }

    /// <summary>
    /// Named selections object treegridcollection for binding UI.
    /// </summary>
    public TreeGridItemCollection TreeGridCollection
    {
      get
      {
        return m_tree_grid_collection;
      }
      set
      {
        // The reference is replaced through the base SetProperty. Methods that change the
        // collection in place keep the same reference, so they raise "TreeGridCollection" by name
        // themselves.
        SetProperty(value, ref m_tree_grid_collection);
      }
    }

    /// <summary>
    /// List of objects that are modified but undeleted.
    /// </summary>
    private readonly List<Guid> m_modified_objects_list = new List<Guid>();
    /// <summary>
    /// List of objects replaced with a new object.
    /// </summary>
    private readonly List<Guid> m_replaced_objects_list = new List<Guid>();
    /// <summary>
    /// List of all added objects.
    /// </summary>
    private readonly List<Guid> m_added_objects_list = new List<Guid>();
    /// <summary>
    /// List of grid items no longer listed in the UI because their objects
    /// were deleted or modified. Such an item is added back to the
    /// TreeGridItemCollection when its objects are restored.
    /// </summary>
    private List<NsGridItem> DeletedTreeItems { get; } = new List<NsGridItem>();
    /// <summary>
    /// List of tree views before change.
    /// </summary>
    private List<TreeGridItemCollection> TreeGridUndoList = new List<TreeGridItemCollection>();
    /// <summary>
    /// Named selections object treegridcollection for binding UI.
    /// </summary>
    private TreeGridItemCollection m_tree_grid_collection = new TreeGridItemCollection();
    /// <summary>
    /// Group of guids that represent imported objects. 
    /// Used to apply usertext when idle.
    /// </summary>
    private static readonly List<Guid> g_imported_objects = new List<Guid>();
    /// <summary>
    /// Set from BeginOpenDocument until the one-shot NewDoc_Idle runs. While it is true,
    /// AddRhinoObject files ids as imports instead of as added objects.
    /// </summary>
    private bool m_reading_doc;
    /// <summary>
    /// Set while RhinoApp_Idle is hooked, so each event handler subscribes it at most once. Each
    /// extra += would run the whole idle pass again.
    /// </summary>
    private bool m_idle;
    /// <summary>
    /// Items currently selected in the tree, read by the delete and select handlers.
    /// SelectNamedSelections also sets it before pushing rows.
    /// </summary>
    private IEnumerable<object> m_selected_items;

    /// <summary>
    /// The parameterless constructor leaves the serial at 0, which CreateNamedSectionButtonClick
    /// treats as a request to use the active document.
    /// </summary>
    public NamedSelectionsViewModel(uint documentRuntimeSerial) { DocumentRuntimeSerial = documentRuntimeSerial; }
    public NamedSelectionsViewModel() { }

    /// <summary>
    /// Monitor document for added and deleted objects by NamedSelections.
    /// </summary>
    private bool IsDocumentEventWatchingEnabled { get; set; }

    /// <summary>
    /// Watch for document changes that may require updates to the UI.
    /// </summary>
    /// <param name="enabled"></param>
    public void WatchDocumentObjects(bool enabled)
    {
      if (enabled)
      {
        // Returns early because a second round of += would make every handler run twice per event.
        if (IsDocumentEventWatchingEnabled) { return; }

        RhinoDoc.DeleteRhinoObject += RhinoDoc_DeleteRhinoObject;
        RhinoDoc.UndeleteRhinoObject += RhinoDoc_UndeleteRhinoObject;
        RhinoDoc.BeginSaveDocument += RhinoDoc_BeginSaveDocument;
        RhinoDoc.NewDocument += RhinoDoc_NewDocument;
        RhinoDoc.AddRhinoObject += RhinoDoc_AddRhinoObject;
        RhinoDoc.ReplaceRhinoObject += RhinoDoc_ReplaceRhinoObject;
        RhinoDoc.EndOpenDocument += RhinoDoc_EndOpenDocument;
        RhinoDoc.BeginOpenDocument += RhinoDoc_BeginOpenDocument;

        // The idle pass is queued once here so that pending ArchiveBytes or imports are handled
        // even before any object event arrives.
        if (!m_idle)
        {
          m_idle = true;
          RhinoApp.Idle += RhinoApp_Idle;
        }
      }
      else
      {
        RhinoDoc.DeleteRhinoObject -= RhinoDoc_DeleteRhinoObject;
        RhinoDoc.UndeleteRhinoObject -= RhinoDoc_UndeleteRhinoObject;
        RhinoDoc.BeginOpenDocument -= RhinoDoc_BeginOpenDocument;
        RhinoDoc.BeginSaveDocument -= RhinoDoc_BeginSaveDocument;
        RhinoDoc.NewDocument -= RhinoDoc_NewDocument;
        RhinoDoc.AddRhinoObject -= RhinoDoc_AddRhinoObject;
        RhinoDoc.ReplaceRhinoObject -= RhinoDoc_ReplaceRhinoObject;
        RhinoDoc.EndOpenDocument -= RhinoDoc_EndOpenDocument;
        RhinoApp.Idle -= RhinoApp_Idle;
      }
      // Recorded last so that a later enable call can tell handlers are already attached.
      IsDocumentEventWatchingEnabled = enabled;
    }

    private void RhinoDoc_NewDocument(object sender, DocumentEventArgs e)
    {
      // On macOS a new document leaves the tree untouched. Elsewhere any new document resets it,
      // because this handler does not check the serial.
      if (HostUtils.RunningOnOSX) { return; }
      TreeGridCollection = new TreeGridItemCollection();
      // Deleted items are dropped too, so a later undelete cannot bring back selections from the
      // previous document.
      DeletedTreeItems.Clear();
      RaisePropertyChanged("TreeGridCollection");
    }

    /// <summary>
    /// RhinoDoc BeginOpenDocument event handler.
    /// Clears current NamedSelections if necessary.
    /// </summary>
    private void RhinoDoc_BeginOpenDocument(object sender, DocumentOpenEventArgs e)
    {
      // Events for other documents are ignored, so each instance reacts only to its own document.
      if (e.DocumentSerialNumber != DocumentRuntimeSerial) { return; }
      // A merge (import) keeps the current selections. A plain open replaces them with an empty
      // tree.
      if (!e.Merge)
      {
        TreeGridCollection = new TreeGridItemCollection();
        DeletedTreeItems.Clear();
        RaisePropertyChanged("TreeGridCollection");
      }
      // Imports are collected from here on: AddRhinoObject puts every new id into
      // g_imported_objects until NewDoc_Idle clears m_reading_doc.
      g_imported_objects.Clear();
      m_reading_doc = true;
    }

    /// <summary>
    /// RhinoDoc EndOpenDocument event handler.
    /// Watches for new additions after to document open event.
    /// Clears NamedSelections if document opened / imported does not
    /// contains any items yet current grid items exist.
    /// </summary>
    private void RhinoDoc_EndOpenDocument(object sender, DocumentOpenEventArgs e)
    {
      if (e.DocumentSerialNumber != DocumentRuntimeSerial) { return; }
      // Only a plain open can reset state here. Reference loads and imports keep their selections.
      if (!e.Reference && !e.Merge)
      {
        var active_doc = RhinoDoc.FromRuntimeSerialNumber(DocumentRuntimeSerial);
        if (active_doc != null) 
        {
          var enumerable = active_doc.Objects.GetObjectList(
            new ObjectEnumeratorSettings
            {
              NormalObjects = true,
              IncludeGrips = true,
              ReferenceObjects = true
            });
          // IsSelected(true) > 0 counts whole-object and sub-object selection alike.
          var selected = enumerable.Where(i => i.IsSelected(true) > 0).ToList();
          var normal_objects = selected.ToList();

          // When no object of the opened document is selected, the tree and all three pending id
          // lists are reset. This discards anything queued during the open.
          if (!normal_objects.Any())
          {
            TreeGridCollection = new TreeGridItemCollection();
            DeletedTreeItems.Clear();
            m_added_objects_list.Clear();
            m_modified_objects_list.Clear();
            m_replaced_objects_list.Clear();
            RaisePropertyChanged("TreeGridCollection");
          }
        }
      }

      // Reading is deferred to idle time so that objects added after EndOpenDocument are still
      // caught.
      RhinoApp.Idle += NewDoc_Idle;
    }

    /// <summary>
    /// RhinoDoc BeginSaveDocument event handler.
    /// Calls SaveSelections to immediately serialize data to ArchiveBytes.
    /// </summary>
    private void RhinoDoc_BeginSaveDocument(object sender, DocumentSaveEventArgs e)
    {
      // Temporary files and nameless saves skip serialization, so ArchiveBytes keeps whatever it
      // held before.
      if (e.FileName.EndsWith(".tmp") || string.IsNullOrEmpty(e.FileName)) { return; }
      SaveSelections();
    }

    /// <summary>
    /// One time on idle event handler. Called at end of Document Open event to handle
    /// possible objects added to the document after the open event.
    /// </summary>
    private void NewDoc_Idle(object sender, EventArgs e)
    {
      // The tree is replaced when the read finds new selections, so the change is raised again for
      // the UI.
      ReadSavedNamedSelectionArray(); // we need to do this once more to make sure we've received all new import objects 
      RaisePropertyChanged("TreeGridCollection");
      // Unhooks itself so it runs exactly once per open.
      RhinoApp.Idle -= NewDoc_Idle;
      // Cleared after the read, so objects added from now on are treated as copies rather than
      // imports.
      m_reading_doc = false;
    }

    /// <summary>
    /// Process objects that were replaced in the document.
    /// </summary>
    private void RhinoDoc_ReplaceRhinoObject(object sender, RhinoReplaceObjectEventArgs e)
    {
      if (e.Document.RuntimeSerialNumber != DocumentRuntimeSerial) { return; }
      // Only ProcessAddedObjects consults this list, and it runs only when the added list is
      // non-empty in the same idle pass.
      m_replaced_objects_list.Add(e.ObjectId);
      if (m_idle) { return; }
      m_idle = true;
      RhinoApp.Idle += RhinoApp_Idle;
    }

    /// <summary>
    /// Process objects that were added to the document.
    /// </summary>
    private void RhinoDoc_AddRhinoObject(object sender, RhinoObjectEventArgs e)
    {
      // No serial check here. During a read each id is stored once in the shared static list.
      // Otherwise ids go to m_added_objects_list, where duplicates are removed later by Distinct.
      if (m_reading_doc)
      {
        if (!g_imported_objects.Contains(e.ObjectId))
        {
          g_imported_objects.Add(e.ObjectId);
        }
      }
      else
      {
        m_added_objects_list.Add(e.ObjectId);
      }
      if (m_idle) { return; }
      m_idle = true;
      RhinoApp.Idle += RhinoApp_Idle;
    }

    /// <summary>
    /// Proess objects that were undeleted.
    /// </summary>
    private void RhinoDoc_UndeleteRhinoObject(object sender, RhinoObjectEventArgs e)
    {
      if (e.TheObject.Document.RuntimeSerialNumber != DocumentRuntimeSerial) { return; }
      // Undeleted ids join the modified list so that ProcessDocumentUpdates can restore selections
      // that were moved to DeletedTreeItems.
      m_modified_objects_list.Add(e.ObjectId);
      if (m_idle) { return; }
      m_idle = true;
      RhinoApp.Idle += RhinoApp_Idle;
    }

    /// <summary>
    /// Process objects that were deleted.
    /// </summary>
    private void RhinoDoc_DeleteRhinoObject(object sender, RhinoObjectEventArgs e)
    {
      if (e.TheObject.Document.RuntimeSerialNumber != DocumentRuntimeSerial) { return; }
      // With no selections nothing can reference the object, so the id is not queued.
      if (!TreeGridCollection.Any()) { return; }
      m_modified_objects_list.Add(e.ObjectId);
      if (m_idle) { return; }
      m_idle = true;
      RhinoApp.Idle += RhinoApp_Idle;
    }

    /// <summary>
    /// RhinoApp Idle event handler.
    /// Updates Named Selections grid lists.
    /// </summary>
    private void RhinoApp_Idle(object sender, EventArgs e)
    {
      m_idle = true;
      // The last command decides how pending ids are treated, because block commands add and
      // delete objects in bulk.
      var command_id = Rhino.Commands.Command.LastCommandId;
      var command_name = Rhino.Commands.Command.LookupCommandName(command_id, true);
      // Any command whose name contains "blockedit" discards the added and modified ids and only
      // revalidates. The replaced ids are left in place.
      if (command_name != null && command_name.ToLower().Contains("blockedit"))
      {
        m_added_objects_list.Clear();
        m_modified_objects_list.Clear();
        ValidateSelections();
        RhinoApp.Idle -= RhinoApp_Idle;
        m_idle = false;
        return;
      }
      // An exact "block" command applies deletions and undeletions but skips copy handling of
      // added objects. All lists are then cleared.
      if (command_name != null && command_name.ToLower().Equals("block"))
      {
        ProcessDocumentUpdates();
        ReadNamedSelectionsBool = false;
        RaisePropertyChanged("TreeGridCollection");

        m_added_objects_list.Clear();
        m_modified_objects_list.Clear();
        m_replaced_objects_list.Clear();
        RhinoApp.Idle -= RhinoApp_Idle;
        m_idle = false;
        return;
      }

      // Order matters. ProcessAddedObjects also handles the modified ids and clears all three
      // lists, so when objects were added the modified check below finds an empty list.
      if (m_added_objects_list.Any())
      {
        ProcessAddedObjects();
      }
      // Imports collected during an open or merge are matched against the stored selections and
      // their user data.
      if (g_imported_objects.Any())
      {
        ReadSavedNamedSelectionArray();   
      }
      if (m_modified_objects_list.Any())
      {
        ProcessDocumentUpdates();
      }

      // An empty tree with pending bytes is loaded from those bytes.
      if (!TreeGridCollection.Any() && ArchiveBytes != null)
      {
        ReadSavedNamedSelectionArray();
      }

      ReadNamedSelectionsBool = false;
      RaisePropertyChanged("TreeGridCollection");

      // All lists are emptied and the handler is unhooked. Resetting m_idle lets the next document
      // event hook it again.
      m_added_objects_list.Clear();
      m_modified_objects_list.Clear();
      m_replaced_objects_list.Clear();
      RhinoApp.Idle -= RhinoApp_Idle;
      m_idle = false;
    }

    /// <summary>
    /// Serialize Named Selections to a ArchiveBytes.
    /// </summary>
    public void SaveSelections()
    {
      // With no selections the archive is cleared, so an empty tree is not written back as the old
      // data.
      if (!TreeGridCollection.Any())
      {
        ArchiveBytes = null;
        return;
      }

      using (var ms = new MemoryStream())
      {
        var ns_list = new List<NamedSelection>();
        // Only top-level rows are stored, and child rows are rebuilt on read. Items flagged
        // IsDeleted are left out.
        foreach (var item in TreeGridCollection)
        {
          var gridItem = item as NsGridItem;
          if (gridItem?.NamedSelection != null  && !gridItem.NamedSelection.IsDeleted)
          {
            ns_list.Add(gridItem.NamedSelection);
          }
        }
        // When every item is flagged deleted, the method returns and ArchiveBytes keeps its
        // previous value.
        if (!ns_list.Any()) { return; }
        var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        // Writes a List<NamedSelection>, the root type that ReadSavedNamedSelectionArray casts
        // back to.
        formatter.Serialize(ms, ns_list);
        ArchiveBytes = ms.ToArray();
      }
    }

    /// <summary>
    /// Reset to false after each read and each idle pass.
    /// </summary>
    public bool ReadNamedSelectionsBool { get; set; }

    /// <summary>
    /// Binds only the types SaveSelections writes, so ArchiveBytes can name no other type to create.
    /// </summary>
    private class NamedSelectionsBinder : System.Runtime.Serialization.SerializationBinder
    {
      /// <summary>
      /// Every type that may appear in the serialized graph of List&lt;NamedSelection&gt;: the
      /// collections, their element types, Guid and the enums the members use.
      /// </summary>
      private static readonly Type[] g_types =
      {
        typeof(List<NamedSelection>), typeof(NamedSelection), typeof(List<NsStandardObject>), typeof(NsStandardObject),
        typeof(List<NsSubObject>), typeof(NsSubObject), typeof(NsGrips), typeof(List<NsGridChildObject>),
        typeof(NsGridChildObject), typeof(Guid), typeof(ObjectType), typeof(ComponentIndexType), typeof(GripType)
      };

      public override Type BindToType(string assemblyName, string typeName)
      {
        // The assembly resolver only returns one of the assemblies that define the allowed types,
        // matched by simple name. A name from any other assembly resolves to null.
        var type = Type.GetType(typeName + ", " + assemblyName, name => g_types.Select(t => t.Assembly).FirstOrDefault(a => a.GetName().Name == name.Name), null);
        // Any type outside the list, including a null from a failed resolve, throws
        // SerializationException with the type name. This aborts Deserialize.
        if (!g_types.Contains(type))
          throw new System.Runtime.Serialization.SerializationException(typeName);
        return type;
      }
    }

    /// <summary>
    /// Deserialize ArchiveBytes to read Named Selections object array.
    /// </summary>
    public void ReadSavedNamedSelectionArray()
    {
      // Nothing is read, and watching is not re-enabled, when the document no longer exists.
      var active_doc = RhinoDoc.FromRuntimeSerialNumber(DocumentRuntimeSerial);
      if (active_doc == null) { return; }

      if (ArchiveBytes != null && ArchiveBytes.Any())
      {
        var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter { Binder = new NamedSelectionsBinder() };
        var ms = new MemoryStream(ArchiveBytes);
        var list = formatter.Deserialize(ms);
        var ns_list = list as List<NamedSelection>;
        // A stream whose root is not a List<NamedSelection> leaves the tree unchanged.
        if (ns_list == null) { return; }

        var bitmap = Rhino.Resources.Assets.Rhino.Eto.Bitmaps.TryGet(Rhino.Resources.ResourceIds.NamedSelectionsObjectPng);

        foreach (var ns in ns_list)
        {
          var gridItem = new NsGridItem
          {
            NamedSelection = ns,
            Bitmap = bitmap
          };

          // Matching by NamedSelection.Id means re-reading the same bytes adds no duplicate rows.
          var existing_grid_item = TreeGridCollection.OfType<NsGridItem>().FirstOrDefault(c => c.NamedSelection.Id == ns.Id);

          if (existing_grid_item == null)
          {
            // Children and ItemCount are rebuilt from the stored IsDeleted flags before the item
            // is shown.
            CreateChildObjects(gridItem);         
            TreeGridCollection.Add(gridItem);
          }
          else
          {
            // Need to check imported objects for new user text.
            foreach (var guid in g_imported_objects)
            {
              var imported_rhinoObject = active_doc.Objects.FindId(guid);
              if (HasUserData(imported_rhinoObject))
              {
                var data = imported_rhinoObject.Attributes.UserData.Find(typeof(NamedSelectionsUserData)) as NamedSelectionsUserData;
                if (data != null)
                {
                  SetSelectionCopy(imported_rhinoObject, data);
                }
              }
            }

            // The imports are used up by the first stored selection that already exists, so later
            // matches find the list empty.
            g_imported_objects.Clear();
          }
        }
        g_imported_objects.Clear();
        // The bytes are consumed, so the empty-tree check in RhinoApp_Idle does not load them
        // again.
        ArchiveBytes = null;
      }
      else // Need to check imported objects for new user text.
      {
        foreach (var guid in g_imported_objects)
        {
          var imported_rhinoObject = active_doc.Objects.FindId(guid);
          if (HasUserData(imported_rhinoObject))
          {
            var data = imported_rhinoObject.Attributes.UserData.Find(typeof(NamedSelectionsUserData)) as NamedSelectionsUserData;
            if (data != null)
            {
              SetSelectionCopy(imported_rhinoObject, data);
            }
          }
        }

        g_imported_objects.Clear();
      }

      // Watching is switched on after each read. If it is already on, the guard in
      // WatchDocumentObjects makes this a no-op.
      WatchDocumentObjects(true);
      ReadNamedSelectionsBool = false;
    }

    /// <summary>
    /// Process added objects to determine if they should be watched.
    /// Only added objects that have existing ids will be tracked.
    /// </summary>
    private void ProcessAddedObjects()
    {
      var active_doc = RhinoDoc.FromRuntimeSerialNumber(DocumentRuntimeSerial);
      if (active_doc == null) { return; }

      var concatenated_list = new List<Guid>();
      // Each list is deduplicated separately, so an id that is both added and modified is visited
      // twice.
      concatenated_list.AddRange(m_added_objects_list.Distinct());
      concatenated_list.AddRange(m_modified_objects_list.Distinct());

      foreach (var guid in concatenated_list)
      {
        var rhinoObject = active_doc.Objects.FindId(guid);
        // Ids whose object is gone, for example one added and then deleted before idle, are
        // skipped.
        if (rhinoObject == null) { continue; }

        // A replaced object keeps its id, so selections holding it are refreshed in place instead
        // of being treated as a copy. The same item may come back more than once, which only
        // repeats the refresh.
        if (m_replaced_objects_list.Contains(guid))
        {
          var contain = NamedSelectionContainsGuid(guid);
          foreach (var item in contain)
          {
            RemovePortionOfSelection(item, guid);
            CreateChildObjects(item);
          }
          continue;
        }

        // Other added objects count as copies only if they carry NamedSelectionsUserData, for
        // example after Copy/Paste or Duplicate.
        if (!HasUserData(rhinoObject)) { continue; }
        var data = rhinoObject.Attributes.UserData.Find(typeof(NamedSelectionsUserData)) as NamedSelectionsUserData;
        if (data == null) { continue; }
        SetSelectionCopy(rhinoObject, data);
      }

      // Fresh ParentIds end the matching in SetSelectionCopy. Copies from one pass append to one
      // copy selection, while a paste in a later pass creates a new one.
      foreach (var ns in TreeGridCollection.OfType<NsGridItem>())
      {
        ns.NamedSelection.ParentId = Guid.NewGuid();
      }

      ValidateSelections();
      m_added_objects_list.Clear();
      m_replaced_objects_list.Clear();
      m_modified_objects_list.Clear();
      // Saved at once so that ArchiveBytes reflects the new copy selections.
      SaveSelections();
    }

    /// <summary>
    /// Returns grid items that contain the modified object guid.
    /// The removed guid needs to be checked to remove grips, objects, and subobjects.
    /// </summary>
    private List<NsGridItem> NamedSelectionContainsGuid(Guid guid)
    {
      var ns_items = new List<NsGridItem>();
      // An item is added once for a standard match, once for a grip match and once for each
      // matching sub-object group, so the result can hold the same item several times.
      var list = TreeGridCollection.OfType<NsGridItem>().ToList();
    foreach (var ns in list)
    {
      var stdObjTypes = ns.NamedSelection.StandardObjectTypes;
      if (stdObjTypes.Select(s => s.Objects.Where(c => c.Id == guid)).Any(matches => matches.Any()))
      {
        ns_items.Add(ns);
      }
      var grips = ns.NamedSelection.Grips.GripList;
      if (grips.Any(g => g.Id == guid))
      {
        ns_items.Add(ns);
      }

      var subObjectTypes = ns.NamedSelection.SubObjects;
      ns_items.AddRange(subObjectTypes.Where(soo => soo.SubObjectChildren.Any(s => s.Id == guid)).Select(soo => ns));
    }
    return ns_items;
    }

    /// <summary>
    /// Adds copies of the named selections referenced by the user data of
    /// a copied or imported object.
    /// </summary>
    private void SetSelectionCopy(RhinoObject ro, NamedSelectionsUserData userData)
    {
      // The user data lists the ids of the selections the source object belonged to, plus the id
      // of the object it was written for. That id identifies the source member inside each
      // selection.
      var all_original_ids = userData.NamedSelectionReferences;
      var original_object_id = userData.NamedSelectionObjectId;
      var unsupported_subobjects = false;
      foreach (var id in all_original_ids)
      {
        var item = TreeGridCollection.OfType<NsGridItem>().FirstOrDefault(c => c.NamedSelection.Id == id);
        // Selections that were emptied and moved to DeletedTreeItems are searched as well, so
        // copying a member of such a selection still produces a copy.
        if (item == null && DeletedTreeItems.Any())
        {
          var data = DeletedTreeItems.FirstOrDefault(c => c.NamedSelection.Id == id);
          if (data != null)
          {
            item = data;
          }
        }
        if (item == null) continue;
        var found_exact_match = false;
        // A copy made earlier in the same idle pass is reused through its ParentId, so several
        // pasted objects gather in one copy selection.
        var nsParentItem = TreeGridCollection.OfType<NsGridItem>().FirstOrDefault(c => c.NamedSelection.ParentId == id);
        NsGridItem nsParentItemCopy;
        if (nsParentItem == null)
        {
          // The new copy is not in the tree yet. It is added only if some member matched the
          // source object.
          var name = AutoGenerateSelectionName(item.NamedSelection.Name);
          nsParentItemCopy = new NsGridItem
          {
            Bitmap = item.Bitmap,
            NamedSelection = new NamedSelection
            {
              Name = name,
              ParentId = item.NamedSelection.Id
            }
          };
        }
        else
        {
          nsParentItemCopy = nsParentItem;
        }
        var objectTypes = nsParentItemCopy.NamedSelection.StandardObjectTypes;
        foreach (var objType in item.NamedSelection.StandardObjectTypes)
        {
          // For each standard group that held the source object, a one-object group with the same
          // LocalName and type is appended for the new object. Repeated copies into a reused copy
          // therefore add several groups with the same name.
          var object_match = objType.Objects.FirstOrDefault(c => c.Id == original_object_id);
          if (object_match == null) continue;
          var newObj = new NsGridChildObject
          {
            Id = ro.Id,
            ObjectType = ro.ObjectType,
            IsDeleted = ro.IsDeleted
          };
          var newObjType = new NsStandardObject
          {
            LocalName = objType.LocalName,
            ObjectType = objType.ObjectType
          };
          newObjType.Objects.Add(newObj);
          objectTypes.Add(newObjType);
          found_exact_match = true;
        }

        foreach (var objType in item.NamedSelection.SubObjects)
        {
          var object_match = objType.SubObjectChildren.Where(c => c.Id == original_object_id).ToList();
          if (!object_match.Any()) continue;

          // Sub-object members are copied only when the new object is a point. Other object types
          // set a flag, which produces one message after the loop.
          if (ro.ObjectType != ObjectType.Point)
          {
            unsupported_subobjects = true;
          }
          else
          {
            var newObjType = new NsSubObject
            {
              LocalName = objType.LocalName,
              ComponentIndexType = objType.ComponentIndexType
            };
            foreach (var sub_object_id in object_match)
            {
              var newObj = new NsGridChildObject
              {
                Id = ro.Id,
                ObjectType = ro.ObjectType,
                IsDeleted = ro.IsDeleted,
                ComponentIndex = sub_object_id.ComponentIndex,
                ComponentIndexType = sub_object_id.ComponentIndexType
              };

              var componentIndexType = newObj.ComponentIndex.ComponentIndexType;
              // For SubD components, the copied member is flagged deleted when its component index
              // does not resolve in the new geometry.
              if ((componentIndexType == ComponentIndexType.SubdFace) ||
                  (componentIndexType == ComponentIndexType.SubdEdge) ||
                  (componentIndexType == ComponentIndexType.SubdVertex))
              {
                using (var subD = ro.Geometry as SubD)
                {
                  // Geometry that is not a SubD skips this sub-object entry. The using block still
                  // disposes the cast result.
                  if (subD == null) continue;
                  var component = subD.ComponentFromComponentIndex(newObj.ComponentIndex);
                  newObj.IsDeleted = component == null || component.IsDeleted;
                }
              }
              // If the copy already has a group for this component type, the child joins it.
              // Otherwise it goes into the new group.
              var subObj = nsParentItemCopy.NamedSelection.SubObjects
                .FirstOrDefault(c => c.ComponentIndexType == sub_object_id.ComponentIndex.ComponentIndexType);
              if (subObj == null)
                newObjType.SubObjectChildren.Add(newObj);
              else
                subObj.SubObjectChildren.Add(newObj);

            }
            // The new group is added even when every child went into an existing group, so it may
            // be empty.
            nsParentItemCopy.NamedSelection.SubObjects.Add(newObjType);
            found_exact_match = true;
          }
        }

        if (found_exact_match)
        {
          CreateChildObjects(nsParentItemCopy);
          // The new object's user data now points at the copy selection, so copying it again
          // copies from the copy.
          SetNamedSelectionUserDataOnObject(ro, ref nsParentItemCopy);
          if (nsParentItem == null)
            TreeGridCollection.Add(nsParentItemCopy);
        }
      }
      // Copies whose members are all deleted reach ItemCount 0 and move to DeletedTreeItems.
      ValidateSelections();

      if (unsupported_subobjects)
      {
        RhinoApp.WriteLine(
          Localization.LocalizeString("Named Selection sub object copy not supported by one or more selected object types", 2117));
      }

    }

    /// <summary>
    /// Returns auto-generated selection name.
    /// </summary>
    private string AutoGenerateSelectionName()
    {
      var name_str = Localization.LocalizeString("Selection", 2101);
      // The number is one more than the count of names starting with the localized word. With
      // "Selection 01" and "Selection 02" present, the result is "Selection 03".
      var number = TreeGridCollection.OfType<NsGridItem>().Count(i => i.NamedSelection.Name.StartsWith(name_str)) + 1;
      return $"{name_str} {number:D2}";
    }

    /// <summary>
    /// Returns auto-generated selection name.
    /// </summary>
    private string AutoGenerateSelectionName(string originalName)
    {
      // Only exact, case-sensitive matches count as a clash.
      var sameNameList = TreeGridCollection.OfType<NsGridItem>().Where(c => c.NamedSelection.Name == originalName).ToList();

      if (!sameNameList.Any())
      {
        // A name not yet used is kept as it is.
        return originalName;
      }

      var copyStr = Localization.LocalizeString("Copy", 2128);
      // On a clash the localized copy word is appended, so "Walls" becomes "Walls - Copy".
      var next_available = $"{originalName } - {copyStr}";

      if (sameNameList.Count(c => c.NamedSelection.Name == next_available) == 0)
      {
        return next_available;
      }

      var copyCount = 2;
      do
      {
        next_available = $"{originalName } - {copyStr} ({copyCount})";
        var condition = sameNameList.Count(c => c.NamedSelection.Name == next_available) > 0;
        if (!condition)
        {
          return next_available;
        }

        copyCount++;

      } while (true);
    }

    /// <summary>
    /// Check if RhinoObject has user data for NamedSelections.
    /// </summary>
    private static bool HasUserData(RhinoObject ro)
    {
      // A null object, an object with no user data at all, or user data of another type all give
      // false.
      if (ro == null) { return false; }
      if (!ro.Attributes.HasUserData) { return false; }
      using (var data = ro.Attributes.UserData.Find(typeof(NamedSelectionsUserData)) as NamedSelectionsUserData)
      {
        if (data == null) { return false; }
      }
      return true;
    }


    /// <summary>
    /// This method processes RhinoDoc updated objects to determine if the 
    /// set of objects in the Named Selections list including grips, subobjects
    /// and normal objects are effected by the changes in the document.
    /// </summary>
    private void ProcessDocumentUpdates()
    {
      var rDoc = RhinoDoc.FromRuntimeSerialNumber(DocumentRuntimeSerial);

      if (rDoc == null) return;

      // Each modified id is checked against every top-level item, so the cost grows with ids times
      // items.
      foreach (var guid in m_modified_objects_list)
      {
        // Deleted parents are restored first, so the flag refresh below also reaches them.
        RestoreDeletedParentItems(guid);
        foreach (var gridItem in TreeGridCollection)
        {
          var item = gridItem as NsGridItem;
          if (item == null) { continue; }

          // Recomputes each member's deleted flag from the document, then rebuilds rows and counts
          // from those flags.
          RemovePortionOfSelection(item, guid);
          CreateChildObjects(item);
        }
      }
      // Selections whose count is now zero leave the tree but are kept for a later undelete.
      ValidateSelections();
      m_modified_objects_list.Clear();
      // Deletions and restorations are written back to ArchiveBytes at once.
      SaveSelections();
    }

    /// <summary>
    /// Validate the curring selection list to determine if selection items containing objects should be removed from the UI.
    /// </summary>
    private void ValidateSelections()
    {
      var items_to_remove = new List<NsGridItem>();
      foreach (var gridItem in TreeGridCollection)
      {
        var item = gridItem as NsGridItem;
        // ItemCount comes from CreateChildObjects, so a selection whose members are all flagged
        // deleted has 0 here.
        if (item != null && item.NamedSelection.ItemCount == 0)
        {
          items_to_remove.Add(item);
        }
      }

      foreach (var item in items_to_remove)
      {
        // Emptied items are kept rather than dropped, so RestoreDeletedParentItems can put them
        // back when their objects are undeleted.
        DeletedTreeItems.Add(item);
        TreeGridCollection.Remove(item);
      }

      if (TreeGridCollection.Any())
      {
        TreeGridCollection.Move(0, 0); // update the treeview.
      }

      RaisePropertyChanged("TreeGridCollection");
    }

    /// <summary>
    /// Restore missing parent selection items if user text is undeleted.
    /// </summary>
    private void RestoreDeletedParentItems(Guid id)
    {
      // Only DeletedTreeItems are searched. Selections removed by the delete button or by name are
      // not kept there and cannot come back.
      if (!DeletedTreeItems.Any()) return;

      List<NsGridItem> items_to_restore = new List<NsGridItem>();
      // Standard Selections
      var deleted_standard_object_filter = DeletedTreeItems.ToList();
      // Deleted items are grouped by name and the first of each group is kept. Those with a
      // standard member whose id equals the undeleted id are restored.
      var deleted_standard_object_parents =
        deleted_standard_object_filter
          .GroupBy(c => c.NamedSelection.Name)
          .Select(c => c.FirstOrDefault())
          .Where(c => c.NamedSelection.StandardObjectTypes
            .Exists(i => i.Objects.Any(j => j.Id == id))).ToList();

      foreach (var itemToRestore in deleted_standard_object_parents)
      {
        itemToRestore.NamedSelection.IsDeleted = false;
        items_to_restore.Add(itemToRestore);
      }

      // For sub-objects, the last item of each name group that has any sub-object groups is
      // examined.
      var deleted_standard_object_children =
        deleted_standard_object_filter
          .GroupBy(c => c.NamedSelection.Name)
          .Select(c => c.LastOrDefault())
          .Where(c => c.NamedSelection.SubObjects.Any()).ToList();

      if (deleted_standard_object_children.Any())
      {
        var rObject = RhinoDoc.FromRuntimeSerialNumber(this.DocumentRuntimeSerial).Objects.FindId(id);
        RhinoObject[] subObjects = null;
        if (rObject != null)
        {
          // The restored object's sub-objects are gathered so that children whose ids match one of
          // them are revived too.
          subObjects = rObject.GetSubObjects();
        }

        foreach (var itemToRestore in deleted_standard_object_children)
        {
          var non_matching_parent = false;
          foreach (var subObject in itemToRestore.NamedSelection.SubObjects)
          {
            foreach (var child in subObject.SubObjectChildren)
            {
              // A child is revived when it is the undeleted object itself or matches one of that
              // object's sub-objects.
              if (child.Id == id)
              {
                child.IsDeleted = false;
                non_matching_parent = true;
              }

              if (subObjects != null)
              {
                var obj = subObjects.Where(c => c.Id == child.Id);
                if (obj.Any())
                {
                  child.IsDeleted = false;
                  non_matching_parent = true;
                }

              }
            }
          }

          if (non_matching_parent)
          {
            itemToRestore.NamedSelection.IsDeleted = false;
            items_to_restore.Add(itemToRestore);
          }
        }
      }

      // Grip owners are matched the same way as standard objects, taking the first deleted item of
      // each name.
      var deleted_grip_parents = DeletedTreeItems.ToList()
        .GroupBy(c => c.NamedSelection.Name).Select(c => c.FirstOrDefault())
        .Where(c => c.NamedSelection.Grips.GripList.Exists(i => i.Id == id)).ToList();

      // Grips
      foreach (var resObject in deleted_grip_parents)
      {
        resObject.NamedSelection.IsDeleted = false;
        items_to_restore.Add(resObject);
      }

      // Member flags of standard objects and grips are not reset here. The
      // RemovePortionOfSelection call that follows in ProcessDocumentUpdates recomputes them.
      foreach (var itemToRestore in items_to_restore)
      {
        if (DeletedTreeItems.Contains(itemToRestore))
        {
          DeletedTreeItems.Remove(itemToRestore);
        }

        // Items return near their recorded position, clamped to the current count. A TreeIndex of
        // 5 with two rows present inserts at index 2, the end.
        if (!TreeGridCollection.Contains(itemToRestore))
          TreeGridCollection.Insert(Math.Min(itemToRestore.NamedSelection.TreeIndex, TreeGridCollection.Count), itemToRestore);
      }
    }

    /// <summary>
    /// Called from idle actions to process document updates.
    /// Removes portion(s) of selection if object has been modified.
    /// Does not remove parent selection until according ids have been removed.
    /// </summary>
    private void RemovePortionOfSelection(NsGridItem parent, Guid id)
    {
      try
      {
        var activeDoc = RhinoDoc.FromRuntimeSerialNumber(DocumentRuntimeSerial);
        if (activeDoc == null) { return; }

        var ro = activeDoc.Objects.FindId(id);
        // A member counts as deleted when its object cannot be found or is flagged deleted.
        // Nothing is removed from the selection; only flags change.
        var deleted = ro == null || ro.IsDeleted;

        if (parent == null) { return; }
        var ok = parent.NamedSelection.StandardObjectTypes != null && parent.NamedSelection.StandardObjectTypes.Any();
        if (ok)
        {
          if (parent.NamedSelection.StandardObjectTypes.Any())
          {
            var objs = parent.NamedSelection.StandardObjectTypes.SelectMany(c => c.Objects.Where(i => i.Id == id))
              .ToList();
            if (objs.Any())
            {
              foreach (var obj in objs)
              {
                if (obj.Id == id)
                {
                  // Standard members take the object's deleted state directly, so an undelete
                  // clears the flag again.
                  obj.IsDeleted = deleted;
                }
              }
            }
          }
        }
        if (parent.NamedSelection.Grips?.GripList != null && parent.NamedSelection.Grips.GripList.Any())
        {
          var grips = parent.NamedSelection.Grips.GripList.Where(i => i.Id.Equals(id));
          var gripsFiltered = grips.ToList();
          if (gripsFiltered.Any())
          {
            var gripCount = 0;
            if (!deleted)
            {
              // Grip objects are fetched only for a live object, because ro is null when it was
              // not found.
              var gripList = ro.GetGrips().ToList();
              gripCount = gripList.Count;
            }

            foreach (var grip in gripsFiltered)
            {
              if (deleted)
              {
                grip.IsDeleted = true;
              }
              else
              {
                // Grips beyond the object's current grip count are flagged deleted. If a curve
                // drops from 6 to 4 control points, stored indexes 4 and 5 are flagged and 0 to 3
                // stay.
                grip.IsDeleted = grip.GripIndex >= gripCount;
              }
            }
          }
        }

        if (parent.NamedSelection.SubObjects != null && parent.NamedSelection.SubObjects.Any())
        {
          // Sub-objects are fetched once per call, and the result is null when the object is gone.
          var subObjects = ro?.GetSubObjects();
          var subObjWithMatches = parent.NamedSelection.SubObjects
            .Where(i => i.SubObjectChildren.Exists(c => c.Id.Equals(id))).ToArray();

          if (subObjWithMatches.Any())
          {
            foreach (var km in subObjWithMatches)
            {
              var matches = km.SubObjectChildren.Where(i => i.Id.Equals(id)).ToArray();
              foreach (var subObj in matches)
              {
                if (deleted)
                {
                  subObj.IsDeleted = true;
                }
                else
                {
                  var componentIndexType = subObj.ComponentIndex.ComponentIndexType;
                  if ((componentIndexType == ComponentIndexType.SubdFace) ||
                      (componentIndexType == ComponentIndexType.SubdEdge) ||
                      (componentIndexType == ComponentIndexType.SubdVertex))
                  {
                    using (var subD = ro.Geometry as SubD)
                    {
                      if (subD == null) continue;
                      var component = subD.ComponentFromComponentIndex(subObj.ComponentIndex);
                      // For SubD components, the flag follows whether the stored component index
                      // still resolves to a live component.
                      subObj.IsDeleted = component == null || component.IsDeleted;
                    }
                  }
                  else if (componentIndexType == ComponentIndexType.BrepFace)
                  {
                    if (subObjects == null)
                    {
                      subObj.IsDeleted = true;
                    }
                    else
                    {
                      // A Brep face is flagged when its index is at or beyond the sub-object
                      // count. With 6 sub-objects, face index 6 is flagged and 5 is kept. Other
                      // component types keep their current flag.
                      subObj.IsDeleted = subObj.ComponentIndex.Index >= subObjects.Length;
                    }
                  }
                }
              }
            }
          }
        }
      }
      catch (Exception e)
      {
        // The exception is reported and swallowed, so one failing item does not stop the rest of
        // the update pass.
        HostUtils.DebugString("Exception caught during NamedSelectionViewModel RemovePortionOfSelection");
        HostUtils.ExceptionReport(e);
      }
    }

    /// <summary>
    /// Arranges the NamedSelection.StandardObjectTypes objects
    /// based on dictionary objects so they are organized 
    /// by ObjectType.
    /// </summary>
    private void SortStandardObjectsByType(NamedSelection nsParent)
    {
      var activeDoc = RhinoDoc.FromRuntimeSerialNumber(DocumentRuntimeSerial);
      if (activeDoc == null) { return; }

      var objList = nsParent.StandardObjectTypes;
      // Flattens every member id before clearing, because the groups are rebuilt from those ids.
      var stdIds = objList.SelectMany(object_type => object_type.Objects, (object_type, obj) => obj.Id).ToList();

      nsParent.StandardObjectTypes.Clear();

      foreach (var guid in stdIds)
      {
        RhinoObject ro = activeDoc.Objects.FindId(guid);
        if (ro == null) { continue; }

        // Groups are keyed by ObjectType only, so objects of one type share the first object's
        // ShortDescription as the group name. Ids no longer in the document are dropped.
        var name = nsParent.StandardObjectTypes.FirstOrDefault(i => i.ObjectType == ro.ObjectType);

        if (name == null)
        {
          var newObjType = new NsStandardObject
          {
            LocalName = ro.ShortDescription(false),
            ObjectType = ro.ObjectType
          };
          newObjType.Objects.Add(new NsGridChildObject(ro.Id));
          nsParent.StandardObjectTypes.Add(newObjType);
        }
        else
        {
          name.Objects.Add(new NsGridChildObject(ro.Id));
        }
      }
    }

    /// <summary>
    /// Rebuilds the child grid items of a named selection and its item count.
    /// </summary>
    internal void CreateChildObjects(NsGridItem nsParent)
    {
      // Rows and count are rebuilt from scratch each call, so repeated calls do not accumulate.
      nsParent.Children.Clear();
      nsParent.NamedSelection.ItemCount = 0;

      if (nsParent.NamedSelection.StandardObjectTypes.Any())
      {
        // Groups whose members are all deleted get no row. Each row wraps a one-group
        // NamedSelection holding the same group object, so flags changed through a row show in the
        // parent.
        foreach (var nsObj in nsParent.NamedSelection.StandardObjectTypes.Where(c => c.Objects.Any(j => !j.IsDeleted)))
        {
          var standardObjectList = new List<NsStandardObject>() { nsObj };
          nsParent.Children.Add(new NsGridItem()
          {
            NamedSelection = new NamedSelection()
            {
              Name = nsObj.LocalName,
              ItemCount = nsObj.Objects.Count(c => !c.IsDeleted),
              StandardObjectTypes = standardObjectList
            }
          });
          // ItemCount is the sum of undeleted members over standard groups, grips and sub-object
          // groups. Three curves with one deleted plus two grips give rows of 2 and 2 and a total
          // of 4.
          nsParent.NamedSelection.ItemCount += nsObj.Objects.Count(c => !c.IsDeleted);
        }
      }

      if (nsParent.NamedSelection.Grips.GripList.Any(c => !c.IsDeleted))
      {
        nsParent.Children.Add(new NsGridItem()
        {
          NamedSelection = new NamedSelection()
          {
            Name = nsParent.NamedSelection.Grips.LocalName,
            Grips = nsParent.NamedSelection.Grips,
            ItemCount = nsParent.NamedSelection.Grips.GripList.Count(c => !c.IsDeleted)
          }
        });
        nsParent.NamedSelection.ItemCount += nsParent.NamedSelection.Grips.GripList.Count(c => !c.IsDeleted);
      }

      if (nsParent.NamedSelection.SubObjects.Any())
      {
        foreach (var subObj in nsParent.NamedSelection.SubObjects.Where(c => c.SubObjectChildren.Any(i => !i.IsDeleted)))
        {
          var subObjList = new List<NsSubObject>() { subObj };
          nsParent.Children.Add(new NsGridItem()
          {
            NamedSelection = new NamedSelection()
            {
              Name = subObj.LocalName,
              SubObjects = subObjList,
              ItemCount = subObj.SubObjectChildren.Count(i => !i.IsDeleted)
            }
          });
          nsParent.NamedSelection.ItemCount += subObj.SubObjectChildren.Count(c => !c.IsDeleted);
        }

      }
      // The collection reference is unchanged, so the change is raised by name.
      RaisePropertyChanged("TreeGridCollection");
    }

    /// <summary>
    /// Set or overwrite Named Selection user text on object.
    /// The text is populated with the object Guid and the names of the parent tree selections.
    /// Previous user text "NamedSelections_" is removed.
    /// </summary>
    private void SetNamedSelectionUserDataOnObject(RhinoObject ro, ref NsGridItem nsGridItem)
    {
      var guid = ro.Id;
      var data = new NamedSelectionsUserData
      {
        NamedSelectionObjectId = guid
      };
      // The references list every top-level selection that already contains the object, plus this
      // one. Distinct removes the repeats that GetNamedSelectionObjectReferences can return.
      var all_selection_refs = GetNamedSelectionObjectReferences(guid);
      all_selection_refs.Add(nsGridItem.NamedSelection.Id);
      IEnumerable<Guid> ienum = all_selection_refs.Distinct();
      data.NamedSelectionReferences = ienum;
      var existing_data =
        ro.Attributes.UserData.Find(typeof(NamedSelectionsUserData)) as NamedSelectionsUserData;

      // Old data is removed and committed before the new data is added, so the object carries a
      // single NamedSelectionsUserData.
      if (existing_data != null)
      {
        ro.Attributes.UserData.Remove(existing_data);
        ro.CommitChanges();
      }

      ro.Attributes.UserData.Add(data);
    }

    public void CreateNamedSectionButtonClick(string selectionName, RunMode mode, bool replaceExisting, Control parent = null)
    {
      var rdoc = RhinoDoc.FromRuntimeSerialNumber(DocumentRuntimeSerial);
      // A serial of 0 means the view model was built without a document, so the active document is
      // used.
      if (DocumentRuntimeSerial == 0)
      {
        rdoc = RhinoDoc.ActiveDoc;
      }
      if (rdoc == null) { return; }

      var enumerable = rdoc.Objects.GetObjectList(
        new ObjectEnumeratorSettings
        {
          NormalObjects = true,
          IncludeGrips = true,
          ReferenceObjects = true,
          IncludeLights = true
        });
      // Selected objects include grips, reference objects and lights. Objects with only
      // sub-objects selected are included too.
      var normal_objects = enumerable.Where(i => i.IsSelected(true) > 0).ToList();

      if (!normal_objects.Any())
      {
        RhinoApp.WriteLine(Localization.LocalizeString("No selected objects found", 2156));
        return;
      }

      // Check if we are in Block Editing mode.
      if (normal_objects.Select(ro => ro.Attributes.GetUserStrings().AllKeys
          .Where(c => c.Contains("$temp_object$"))).Any(strings => strings.Any()))
      {
        RhinoApp.WriteLine(Localization.LocalizeString("Please exit Block Edit before recording selections", 2216));
        return;
      }

      StringBoxDialog nameNewDialog;
      ReplaceSelectionDialog replaceSelectionDialog;
      // With no name given, the dialog suggests an auto name. When exactly one row is selected,
      // the suggestion is that row's name, or its parent's name for a child row, which leads
      // toward appending.
      if (string.IsNullOrEmpty(selectionName))
      {
        var autoName = AutoGenerateSelectionName();
        if (SelectedRows != null && SelectedRows.Count() == 1)
        {
          if (SelectedItem != null)
          {
            var nsItem = SelectedItem as NsGridItem;
            if (nsItem != null)
            {
              if (nsItem.Parent != null)
              {
                var nsParent = nsItem.Parent as NsGridItem;
                if (nsParent != null) { autoName = nsParent.NamedSelection.Name; }
              }
              else
              {
                autoName = nsItem.NamedSelection.Name;
              }
            }
          }
        }

        nameNewDialog = new StringBoxDialog(Localization.LocalizeString("Save Named Selection", 2102),
          Localization.LocalizeString("Save named selection as:", 2103), false)
        {
          Value = autoName,
        };

        // allow for pretty results..
        var tableLayout = nameNewDialog.Controls.OfType<TableLayout>().FirstOrDefault();
        if (tableLayout != null)
        {
          var labels = tableLayout.Controls.OfType<Label>().ToList();
          foreach (var label in labels)
          {
            label.TextAlignment = TextAlignment.Left;
          }
        }

        // Cancelling the dialog leaves everything unchanged.
        var result = nameNewDialog.ShowModal(parent ?? RhinoEtoApp.MainWindow);
        if (!result) return;
        // Empty input falls back to the suggested name.
        if (string.IsNullOrEmpty(nameNewDialog.Value))
        {
          nameNewDialog.Value = autoName;
        }

        selectionName = nameNewDialog.Value;
      }

      replaceSelectionDialog = new ReplaceSelectionDialog(selectionName);

      // Matching ignores case, so "walls" finds an existing "Walls".
      var ns_grid_item = TreeGridCollection.OfType<NsGridItem>().FirstOrDefault(c =>
        String.Equals(c.NamedSelection.Name, selectionName, StringComparison.InvariantCultureIgnoreCase));

      if (ns_grid_item != null)
      {
        NsDialogResult result;
        // Interactive runs ask the user. Scripted runs choose Replace or Append from
        // replaceExisting.
        if (mode == RunMode.Interactive)
        {
          replaceSelectionDialog.ShowModal(RhinoEtoApp.MainWindow);
          result = replaceSelectionDialog.Result;
        }
        else
        {
          result = replaceExisting ? NsDialogResult.Replace : NsDialogResult.Append;
        }

        switch (result)
        {
          case NsDialogResult.Cancel:
            return;
          case NsDialogResult.Append:
            {
              // Appending skips members already present, because AddObjectsToNamedSelection checks
              // ids and component indexes.
              AddObjectsToNamedSelection(normal_objects, ref ns_grid_item);
              CreateChildObjects(ns_grid_item);
              break;
            }
          case NsDialogResult.Replace:
            {
              // Replace clears the three member collections but keeps the item, so its Id, name
              // and tree position survive.
              ns_grid_item.NamedSelection.StandardObjectTypes.Clear();
              ns_grid_item.NamedSelection.Grips.GripList.Clear();
              ns_grid_item.NamedSelection.SubObjects.Clear();
              AddObjectsToNamedSelection(normal_objects, ref ns_grid_item);
              CreateChildObjects(ns_grid_item);
              break;
            }
        }
      }
      else
      {
        var newItem = new NsGridItem
        {
          NamedSelection = new NamedSelection() { Name = selectionName },
          Bitmap = Rhino.Resources.Assets.Rhino.Eto.Bitmaps.TryGet(Rhino.Resources.ResourceIds.NamedSelectionsObjectPng)
        };
        // Members are added before the item joins the tree. The SaveSelections calls inside
        // therefore do not include it yet; BeginSaveDocument serializes again at save time.
        AddObjectsToNamedSelection(normal_objects, ref newItem);
        CreateChildObjects(newItem);
        TreeGridCollection.Add(newItem);
        // The position is recorded so that RestoreDeletedParentItems can reinsert the item there.
        newItem.NamedSelection.TreeIndex = TreeGridCollection.IndexOf(newItem);
      }

      
      RaisePropertyChanged("TreeGridCollection");
      // Marks the document modified so that a save, and with it BeginSaveDocument, follows.
      rdoc.Modified = true;
      rdoc.Dispose(); // dispose our RhinoDoc wrapper
    }

    /// <summary>
    /// Adds a new NamedSelection item.
    /// </summary>
    private void AddObjectsToNamedSelection(List<RhinoObject> normalObjects, ref NsGridItem nsGridItem)
    {
      var rhinoObjects = normalObjects.ToArray();
      foreach (var ro in rhinoObjects)
      {
        var selected = ro.IsSelected(true);
        // RhinoCommon reports 1 and 2 for whole-object selection and 3 when only some sub-objects
        // are selected.
        switch (selected)
        {
          case 1:
          case 2:
            {
              if (ro.ObjectType == ObjectType.Grip)
              {
                if (!(ro is GripObject grip)) continue;
                // A grip is stored under its owner's id and grip index, and an existing
                // owner-and-index pair is not added twice.
                var matchingGrips = nsGridItem.NamedSelection.Grips.GripList.Where(c => c.Id == grip.OwnerId && c.GripIndex == grip.Index);
                if (!matchingGrips.Any())
                {
                  nsGridItem.NamedSelection.Grips.LocalName = Localization.LocalizeString("Grips", 2180);
                  nsGridItem.NamedSelection.Grips.GripList.Add(
                    new NsGridChildObject(grip.OwnerId, grip.Index, grip.GetGripType(), grip.Id));
                }

              }
              else
              {
                // Groups are keyed by object type and short description, and an object id already
                // in its group is not added again.
                var objType = nsGridItem.NamedSelection.StandardObjectTypes.FirstOrDefault(i =>
                  i.ObjectType == ro.ObjectType && i.LocalName == ro.ShortDescription(false));
                if (objType == null)
                {
                  var newObjType = new NsStandardObject
                  {
                    LocalName = ro.ShortDescription(false),
                    ObjectType = ro.ObjectType
                  };
                  newObjType.Objects.Add(new NsGridChildObject(ro.Id));
                  nsGridItem.NamedSelection.StandardObjectTypes.Add(newObjType);
                }
                else
                {
                  var objPresent = objType.Objects.Where(c => c.Id == ro.Id);
                  if (!objPresent.Any())
                  {
                    objType.Objects.Add(new NsGridChildObject(ro.Id));
                  }
                }
              }
              break;
            }
          case 3:
            {
              var subObjs = ro.GetSelectedSubObjects();
              // A null result skips the object entirely, including the user data step below.
              if (subObjs == null) { continue; }
              foreach (var subObj in subObjs)
              {
                var subObjType = nsGridItem.NamedSelection.SubObjects
                  .FirstOrDefault(i => i.ComponentIndexType == subObj.ComponentIndexType);
                if (subObjType == null)
                {
                  // A new group per component type is named after the enum value, such as
                  // BrepFace.
                  var newObjType = new NsSubObject
                  {
                    ComponentIndexType = subObj.ComponentIndexType,
                    LocalName = subObj.ComponentIndexType.ToString()
                  };
                  newObjType.SubObjectChildren.Add(new NsGridChildObject(ro.Id, subObj));
                  nsGridItem.NamedSelection.SubObjects.Add(newObjType);
                }
                else
                {
                  // A component is a duplicate only when the object id, component type and index
                  // all match.
                  var matches = subObjType.SubObjectChildren.Where(c =>
                  {
                    if (c.Id != ro.Id) return false;
                    if (c.ComponentIndex.ComponentIndexType == subObj.ComponentIndexType)
                    {
                      return c.ComponentIndex.Index == subObj.Index;
                    }
                    return false;
                  }).ToList();

                  if (!matches.Any())
                  {
                    subObjType.SubObjectChildren.Add(new NsGridChildObject(ro.Id, subObj));
                  }
                }
              }
              break;
            }
        }

        // Every processed object gets user data naming this selection, which lets copies of it be
        // recognised later.
        SetNamedSelectionUserDataOnObject(ro, ref nsGridItem);
        // Serializes after each object, so the cost grows with the number of selected objects
        // times the tree size.
        SaveSelections();
      }
    }

    /// <summary>
    /// Returns a list of Guids that are associated with the NamedSelection objectId
    /// This method is used here to add the list of NamedSelection parent guids to the
    /// UserText of added or updated objects.
    /// </summary>
    private List<Guid> GetNamedSelectionObjectReferences(Guid objectId)
    {
      var guids = new List<Guid>();
      var ns_list = TreeGridCollection.OfType<NsGridItem>();
      foreach (var item in ns_list)
      {
        // The checks are exclusive: a standard match adds the id once and skips the others. The
        // sub-object branch adds the id once per matching child, so callers deduplicate.
        if (item.NamedSelection.StandardObjectTypes.Select(p => p.Objects
              .FirstOrDefault(c => c.Id == objectId)).Any(c => c != null))
        {
          guids.Add(item.NamedSelection.Id);
        }
        else if (item.NamedSelection.Grips.GripList.Any(grip => grip.Id == objectId))
        {
          guids.Add(item.NamedSelection.Id);
        }
        else
        {
          foreach (var subObj in item.NamedSelection.SubObjects)
          {
            foreach (var unused in subObj.SubObjectChildren.Where(sso => sso.Id == objectId))
            {
              guids.Add(item.NamedSelection.Id);
            }
          }
        }
      }
      return guids;
    }

    /// <summary>
    /// Dialog Button Event Handlers.
    /// </summary>
    public void DeleteNamedSelectionButtonClick()
    {
      if (SelectedItems == null) { return; }

      var selectedItems = new List<object>();
      // The selection is copied before rows are removed, since removing rows may change
      // SelectedItems.
      selectedItems.AddRange(SelectedItems);

      if (!selectedItems.Any()) { return; }

      var doc = RhinoDoc.FromRuntimeSerialNumber(DocumentRuntimeSerial);
      if (doc == null) return;
      // The grid edits below are wrapped in a document undo record named NamedSelectionDelete.
      doc.UndoRecordingEnabled = true;
      var undoRecord = doc.BeginUndoRecord("NamedSelectionDelete");
      TreeGridUndoList.Add(TreeGridCollection);

      foreach (var gridItem in selectedItems)
      {
        var tgi = gridItem as NsGridItem;
        if (tgi == null) { continue; }
        // A top-level row is flagged and removed outright. It is not kept in DeletedTreeItems, so
        // an undelete will not bring it back.
        if (tgi.Parent == null)
        {
          tgi.NamedSelection.IsDeleted = true;
          TreeGridCollection.Remove(tgi);
          continue;
        }

        var parent = tgi.Parent as NsGridItem;
        // Child rows hold the same group objects as their parent (see CreateChildObjects), so the
        // Remove calls below find them by reference.
        var child = parent?.Children.FirstOrDefault(i => i.Equals(tgi));

        if (child == null) { continue; }
        var item = child as NsGridItem;
        if (item == null) { continue; }
        item.NamedSelection.IsDeleted = true;
        // Sub-object members are flagged deleted before their group leaves the parent.
        if (item.NamedSelection.SubObjects.Any())
        {
          var removeSubObjects = item.NamedSelection.SubObjects.ToList();
          foreach (var subObj in removeSubObjects)
          {
            foreach (var sObj in subObj.SubObjectChildren)
            {
              sObj.IsDeleted = true;
            }
            parent.NamedSelection.SubObjects.Remove(subObj);
          }
        }

        if (item.NamedSelection.StandardObjectTypes.Any())
        {
          var removeStandard = item.NamedSelection.StandardObjectTypes.ToList();
          foreach (var std in removeStandard)
          {
            // Standard groups are removed without flagging their members.
            parent.NamedSelection.StandardObjectTypes.Remove(std);
          }
        }

        if (item.NamedSelection.Grips.GripList.Any())
        {
          var removeGrips = item.NamedSelection.Grips.GripList.ToList();
          foreach (var grip in removeGrips)
          {
            grip.IsDeleted = true;
            parent.NamedSelection.Grips.GripList.Remove(grip);
          }
        }
        parent.Children.Remove(child);
        // Rows and count are rebuilt after the removal. If nothing with undeleted members remains,
        // the parent has no rows and is removed below.
        CreateChildObjects(parent);

        if (parent?.Children.Count == 0)
        {
          parent.NamedSelection.IsDeleted = true;
          TreeGridCollection.Remove(parent);
        }
      }

      if (TreeGridCollection.Any())
      {
        TreeGridCollection.Move(0, 0); // update the data model in TreeGridItem
      }
      // Changes are written to ArchiveBytes inside the undo record, before it is closed.
      SaveSelections();
      doc.EndUndoRecord(undoRecord);
      RaisePropertyChanged("TreeGridCollection");
    }

    /// <summary>
    /// Delete Named Selection called from core plugin code.
    /// </summary>
    /// <param name="selectionName"></param>
    public void DeleteNamedSelection(string selectionName)
    {
      // Every top-level selection whose name matches, ignoring case, is removed. For two matches
      // the output reads "(2)" followed by the localized text. ArchiveBytes is not rewritten here.
      var itemsToRemove = TreeGridCollection.OfType<NsGridItem>().Where(c => c.NamedSelection.Name.ToLowerInvariant().Equals(selectionName.ToLowerInvariant())).ToList();
      if (!itemsToRemove.Any()) { return; }

      foreach (var item in itemsToRemove)
      {
        TreeGridCollection.Remove(item);
      }
      var countStr = Localization.LocalizeString("selections were removed", 2157);
      RhinoApp.WriteLine($"({itemsToRemove.Count}) {countStr}");
      RaisePropertyChanged("TreeGridCollection");
    }

    /// <summary>
    /// Select Named Selection.
    /// The properly selected tree view row item is passed to the
    /// SelectNamedSelection command.
    /// </summary>
    public void SelectNamedSelectionButtonClick()
    {
      if (SelectedItems == null) { return; }
      var testCmd = TestSelectNamedSelectionSet.Instance;
      var nsCmd = SelNamedSelection.Instance;
      // The chosen rows are merged into one temporary NamedSelection, which is handed to the
      // selection commands.
      var namedSelection = new NamedSelection();

      foreach (var gridItem in SelectedItems)
      {
        var ns_grid_item = gridItem as NsGridItem;
        if (ns_grid_item == null) continue;

        // Expandable rows are parents and contribute all their members.
        if (ns_grid_item.Expandable)
        {
          namedSelection.StandardObjectTypes.AddRange(ns_grid_item.NamedSelection.StandardObjectTypes);
          namedSelection.Grips.GripList.AddRange(ns_grid_item.NamedSelection.Grips.GripList);
          namedSelection.SubObjects.AddRange(ns_grid_item.NamedSelection.SubObjects);
        }
        else
        {
          // Child rows contribute only the group that carries the row's own name. The continue
          // statements make the first matching category win.
          if (!(ns_grid_item.Parent is NsGridItem)) continue;

          var standardArray = ns_grid_item.NamedSelection.StandardObjectTypes
            .Where(i => i.LocalName.Equals(ns_grid_item.NamedSelection.Name)).ToArray();

          if (standardArray.Any())
          {
            namedSelection.StandardObjectTypes.AddRange(standardArray);
            continue;
          }

          if (ns_grid_item.NamedSelection.Grips.GripList.Any())
          {
            namedSelection.Grips.GripList.AddRange(ns_grid_item.NamedSelection.Grips.GripList);
            continue;
          }

          var subObjectArray = ns_grid_item.NamedSelection.SubObjects
            .Where(i => i.LocalName.Equals(ns_grid_item.NamedSelection.Name)).ToArray();

          if (!subObjectArray.Any()) continue;
          namedSelection.SubObjects.AddRange(subObjectArray);
        }
      }

      var rdoc = RhinoDoc.FromRuntimeSerialNumber(DocumentRuntimeSerial);
      // The document selection is cleared first, so afterwards only the set's members are
      // selected.
      rdoc?.Objects?.UnselectAll();
      rdoc?.Views?.Redraw();

      // When grips are present, the grip-test command runs first with the same set. The main
      // selection command always runs afterwards.
      if (namedSelection.Grips.GripList.Any())
      {
        testCmd.SelectionSetItem = namedSelection;
        RhinoApp.RunScript(testCmd.EnglishName, false);
      }

      nsCmd.SelectionSetItem = namedSelection;
      RhinoApp.RunScript(nsCmd.EnglishName, false);
    }

    /// <summary>
    /// Named Selection object names renamed in NamedSelectionsDialog.
    /// </summary>
    /// <param name="existingName"></param>
    /// <param name="newName"></param>
    public void RenamedNamedSelection(string existingName, string newName)
    {
      if (!TreeGridCollection.Any()) return;

      // Every top-level selection whose name matches, ignoring case, is renamed. Renaming "walls"
      // also renames "Walls" and "WALLS".
      var itemsToRename = TreeGridCollection.OfType<NsGridItem>()
        .Where(c =>
          c.NamedSelection.Name.ToLowerInvariant().Equals(
            existingName.ToLowerInvariant())).ToList();

      foreach (var item in itemsToRename)
      {
        item.NamedSelection.Name = newName;
      }
      RaisePropertyChanged("TreeGridCollection");
      var countStr = Localization.LocalizeString("named selections were renamed", 2158);
      RhinoApp.WriteLine($"({itemsToRename.Count}) {countStr}");
    }

    public IEnumerable<object> SelectedItems
    {
      get => m_selected_items;
      set => m_selected_items = value;
    }

    /// <summary>
    /// Selects the named selections with the given name, or a child group
    /// given in the form "parent::child".
    /// </summary>
    public void SelectNamedSelections(string selectionName)
    {
      // A plain name selects matching top-level rows. The actual document selection happens when
      // SelectedRows runs SelectNamedSelectionButtonClick.
      if (!selectionName.Contains("::"))
      {
        var nsItems =
          TreeGridCollection.OfType<NsGridItem>().Where(c =>
              c.NamedSelection.Name.ToLowerInvariant().Equals(selectionName.ToLowerInvariant())).ToList();

        // Positions are counted among NsGridItem rows, in the same order the view lists them.
        var itemIndex = nsItems.Select(ns => TreeGridCollection.OfType<NsGridItem>().ToList().IndexOf(ns)).Where(index => index >= 0).ToList();
        if (!itemIndex.Any())  return;

        // SelectedItems must be set before SelectedRows, because the SelectedRows setter reads
        // them at once.
        SelectedItems = nsItems;
        SelectedRows = itemIndex;

        var str = Localization.LocalizeString("named selections were selected", 2159);
        RhinoApp.WriteLine($"({itemIndex.Count}) {str}");
        return;
      }
      else
      {
        // "Walls::Curve" gives parent "Walls" and child "Curve". With more parts, only the first
        // and last are used.
        var nsParsed = selectionName.Split(new[] { "::" }, StringSplitOptions.None);
        if (!nsParsed.Any()) return;

        var parentSelectionStr = nsParsed.FirstOrDefault();

        var parentSelection =
          TreeGridCollection.OfType<NsGridItem>().Where(c =>
            c.NamedSelection.Name.ToLowerInvariant().Equals(parentSelectionStr?.ToLowerInvariant()));

        var childSelectionStr = nsParsed.LastOrDefault();
        // A trailing "::", as in "Walls::", leaves no child name and ends the call.
        if (string.IsNullOrEmpty(childSelectionStr)) return;

        var namedSelectionItem = new NsGridItem
        {
          NamedSelection = new NamedSelection()
        };

        // Groups named like the child, ignoring case, are collected from every parent with a
        // matching name into one merged set.
        foreach (var item in parentSelection)
        {
          var standardArray = item.NamedSelection.StandardObjectTypes
            .Where(i => String.Equals(i.LocalName, childSelectionStr, StringComparison.InvariantCultureIgnoreCase)).ToList();

          if (standardArray.Any())
          {
            if (namedSelectionItem.NamedSelection.StandardObjectTypes == null)
            {
              namedSelectionItem.NamedSelection.StandardObjectTypes = new List<NsStandardObject>();
            }
            namedSelectionItem.NamedSelection.StandardObjectTypes.AddRange(standardArray);
          }

          if (string.Equals(item.NamedSelection.Grips.LocalName, childSelectionStr,
            StringComparison.InvariantCultureIgnoreCase))
          {
            namedSelectionItem.NamedSelection.Grips.GripList.AddRange(item.NamedSelection.Grips.GripList);
          }

          var subObjectArray = item.NamedSelection.SubObjects
            .Where(i => String.Equals(i.LocalName, childSelectionStr, StringComparison.InvariantCultureIgnoreCase)).ToList();

          if (subObjectArray.Any())
          {
            if (namedSelectionItem.NamedSelection.SubObjects == null)
            {
              namedSelectionItem.NamedSelection.SubObjects = new List<NsSubObject>();
            }
            namedSelectionItem.NamedSelection.SubObjects.AddRange(subObjectArray);
          }
        }

        var rdoc = RhinoDoc.FromRuntimeSerialNumber(DocumentRuntimeSerial);
        rdoc?.Objects?.UnselectAll();
        rdoc?.Views?.Redraw();

        if (namedSelectionItem.NamedSelection.Grips.GripList.Any())
        {
          TestSelectNamedSelectionSet.Instance.SelectionSetItem = namedSelectionItem.NamedSelection;
          RhinoApp.RunScript(TestSelectNamedSelectionSet.Instance.EnglishName, false);
        }
        SelNamedSelection.Instance.SelectionSetItem = namedSelectionItem.NamedSelection;
      }

      // Only the "::" path reaches this call. The plain-name path returns earlier after its
      // selection ran through SelectedRows.
      RhinoApp.RunScript(SelNamedSelection.Instance.EnglishName, false);
    }

    public IEnumerable<int> SelectedRows
    {
      // The getter is private, so only this class reads the rows.
      private get { return m_selected_rows; }
      set
      {
        m_selected_rows = value;
        // Each assignment selects the chosen sets in the document at once.
        SelectNamedSelectionButtonClick();
      }
    }

    public object SelectedItem
    {
      get => m_selected_item;
      set => SetProperty(value, ref m_selected_item);
    }

    public bool NameEditable
    {
      get
      {
        if (SelectedItem == null) { return false; }
        var gridItem = SelectedItem as NsGridItem;
        if (gridItem == null) { return false; }
        // Only top-level rows can be renamed. Child rows take their names from their groups.
        return gridItem.Parent == null;
      }
    }

  }
}
