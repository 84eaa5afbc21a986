using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;

namespace BlockEdit
{
  /// <summary>
  /// Contains a list of the root level block and block instances that can be edited in place.
  /// </summary>
  class EditItemCollection : ITreeGridStore<ITreeGridItem>
  {
    /// <summary>
    /// One collection per document runtime serial number, created lazily by Get and never removed
    /// here.
    /// </summary>
    private static readonly Dictionary<uint, EditItemCollection> g_collection_dictionary = new Dictionary<uint, EditItemCollection>();
    /// <summary>
    /// Holds a collection read from a file while an in-place edit was running; it is kept apart
    /// from the live collection so the open can hand it to the editor.
    /// </summary>
    private static readonly Dictionary<uint, EditItemCollection> g_read_collection_dictionary = new Dictionary<uint, EditItemCollection>();

    private const uint DocumentUserDataChunkType = 0x40008000u;

    public uint NextRuntimeObjectSerialNumber;
    private readonly uint m_doc_serial_number;
    private Guid m_uuid_ref_item;
    private Guid m_uuid_edit_ref_item;
    private uint m_undo_record_serial_number;
    private readonly EditItem m_edit_item;

    public enum SetEditItemReturnCode {
      /// <summary>
      /// If we were editing an item, and the new item was a nested item that still existed in the edit item (or none)
      /// and the nested iref list was changed and the parent of our editing item was previously sessed, then list is updated.
      /// </summary>
      ChangedPrviousNestedListUpdated = 1,
      /// <summary>
      /// If we were editing a linked item when we did CancelInPlaceEditItem, this says that the archive needs to be recreated
      ///  so that it is no longer a linked item.
      /// </summary>
      ChangedFromLinkedToEmbedded=2,
      SelectedItemWasDeleted,
      Success
    }

    public EditItemCollection(uint docSerialNumber)
    {
      m_doc_serial_number = docSerialNumber;
      m_edit_item = new EditItem(docSerialNumber);
    }


    /// <summary>
    /// Returns the runtime object for document whose Runtime Serial Number is equal to <see cref="m_doc_serial_number"/>.
    /// </summary>
    public RhinoDoc Doc => RhinoDoc.FromRuntimeSerialNumber(m_doc_serial_number);

    /// <summary>
    /// Returns the singleton list for the specified document.
    /// </summary>
    /// <param name="docSerialNumber"></param>
    /// <returns></returns>
    public static EditItemCollection Get(uint docSerialNumber)
    {
      // Zero is never a valid document serial number, so no collection is created for it.
      if (docSerialNumber == 0)
        return null;
      EditItemCollection collection;
      if (g_collection_dictionary.TryGetValue(docSerialNumber, out collection))
        return collection;
      collection = new EditItemCollection(docSerialNumber);
      g_collection_dictionary[docSerialNumber] = collection;
      return collection;
    }

    public static EditItemCollection GetReadCollection(uint docSerialNumber)
    {
      EditItemCollection readCollection;
      g_read_collection_dictionary.TryGetValue(docSerialNumber, out readCollection);
      return readCollection;
    }

    public static void SetReadCollection(uint docSerialNumber, EditItemCollection collection)
    {
      if (docSerialNumber == 0)
        throw new ArgumentException("docSerialNumber can't be zero");
      // Passing null clears the entry; a missing entry and a null collection together leave the
      // dictionary unchanged.
      if (collection == null && g_read_collection_dictionary.ContainsKey(docSerialNumber))
        g_read_collection_dictionary.Remove(docSerialNumber);
      else if (collection != null)
        g_read_collection_dictionary[docSerialNumber] = collection;
    }

    /// <summary>
    /// This is always the root item. We have it to conform to the ITreeGridStoreish interface.
    /// </summary>
    public EditItem RootItem => m_edit_item;

    public Guid TopLevelItem => m_uuid_ref_item;
    public Guid ItemId => m_uuid_ref_item;
    public Guid EditItemId => m_uuid_edit_ref_item;

    public EditItem EditItem => m_uuid_edit_ref_item == Guid.Empty ? null : ItemFromUuid(m_uuid_edit_ref_item);

    public Point3d InsertionPoint
    {
      set;
      get;
    }
    public bool ModelPreparedForEdit
    {
      set;
      get;
    }

    /// <summary>
    /// Locates the EditItem at any level whose referenceID equals the specified guid.
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public EditItem ItemFromUuid(Guid id)
    {
      if (id == Guid.Empty)
        return null;
      return ItemFromUuid(id, m_edit_item);
    }

    /// <summary>
    /// Locates the EditItem at any level whose referenceID equals the specified guid.
    /// </summary>
    /// <param name="id"></param>
    /// <param name="item"></param>
    /// <returns></returns>
    public EditItem ItemFromUuid(Guid id, EditItem item)
    {
      if (item.Id == id)
        return item;
      // Depth-first search: the first match in child order wins, and null is returned when no item
      // at any level has the id.
      return item.Children.Select(child => ItemFromUuid(id, child)).FirstOrDefault(found=>found!=null);
    }


    /// <summary>
    /// Locates the EditItem at any level whose ReferenceId equals the specified guid.
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public EditItem ItemFromIRefUuid(Guid id)
    {
      if (id == Guid.Empty)
        return null;
      return ItemFromIRefUuid(id, m_edit_item);
    }

    /// <summary>
    /// Locates the EditItem at any level whose ReferenceId equals the specified guid.
    /// </summary>
    /// <param name="id"></param>
    /// <param name="item"></param>
    /// <returns></returns>
    private static EditItem ItemFromIRefUuid(Guid id, EditItem item)
    {
      if (item.ReferenceId == id)
        return item;
      return item.Children.Select(child => ItemFromIRefUuid(id, child)).FirstOrDefault(found=>found!=null);
    }


    public SetEditItemReturnCode SetEditItem(Guid uuid, bool queitly, bool startEdit, Control parent, out Guid selectedItem)
    {
      var newEditItem = ItemFromUuid(uuid);
      selectedItem = m_uuid_edit_ref_item;
      // Nothing to do when the target is already being edited, or when neither a new item nor a
      // current edit exists.
      if (uuid == m_uuid_edit_ref_item || (newEditItem == null && m_uuid_edit_ref_item == Guid.Empty))
        return SetEditItemReturnCode.Success;

      // if this is a nested IRef that we want to edit, we have to end any edit of the parent block in case
      //   what we are editing is not in the item we are editing. The problem is that we can't automatically
      //   determine this so we have to force an end edit and if one gets started again we'll get the proper remapping

      // It doesn't matter to the editing of the new level if a higher level is being edited. What matters is whether the new iref is nested in the
      // list of old selected irefs. If the new iref is not nested within that list, then we must write out the archive. However, after we write out
      // the parent (if necessary) we must rebuild to make sure the ID's are still right.
      var returnCode = SetEditItemReturnCode.Success;
      bool redraw = false;
      var doc = Doc;
      // The reference id is captured before the current edit is applied or cancelled, because
      // ending the edit can rebuild items and change their ids.
      Guid irefBefore = (newEditItem != null) ? newEditItem.ReferenceId : Guid.Empty;
      var currentEditItem = ItemFromUuid(m_uuid_edit_ref_item);
      Guid irefCurrent = (currentEditItem != null) ? currentEditItem.ReferenceId : Guid.Empty;
      var editor = Editor.Get(m_doc_serial_number);
      if (editor != null)
      {
        // A changed editor or a moved insertion point means there are edits to keep; they are
        // applied only when both the item and its parent are uniformly scaled, and otherwise the
        // edit is cancelled.
        if (editor.Modified || InsertionPoint != Point3d.Origin)
        {
          if (currentEditItem != null && currentEditItem.ReferenceIsUniformScale && currentEditItem.ReferenceParentIsUniformScale)
          {
            if (editor.ApplyInPlaceEditItemChanges(false) == Rhino.Commands.Result.Success)
            {
              redraw = true;
              if (doc != null)
              {
                doc.Views.Redraw();
                var instanceObject = doc.Objects.Find(currentEditItem.ReferenceId) as InstanceObject;
                if (instanceObject != null && instanceObject.InstanceDefinition != null)
                {
                  var editItem = currentEditItem;
                  editItem.RebuildNestedRefList(instanceObject.InstanceDefinition);
                  // editItem is the same object as currentEditItem, so this compares the item with
                  // itself after the rebuild.
                  if (currentEditItem.NestedIRefsDifferent(editItem))
                  {
                    currentEditItem.ModifyNestedIRefsList(editItem);
                    returnCode = SetEditItemReturnCode.ChangedPrviousNestedListUpdated;
                  }
                }
              }
            }
          }
          else
          {
            Rhino.Commands.Result rc = editor.CancelInPlaceEditItem(true, false, queitly);
            if (rc == Rhino.Commands.Result.Success)
              redraw = true;
          }
        }
        else
        {
          if (editor.CancelInPlaceEditItem(true, false, queitly) == Rhino.Commands.Result.Success)
            redraw = true;
        }
      }
      var startEditItemId = m_uuid_edit_ref_item;
      // if EditItem ID becomes invalid then select the item that has the same reference id
      var irefItem = ItemFromIRefUuid(irefBefore);
      // Item ids can be stale after the edit ended; remaps from the editor are tried first by
      // reference id, then by item id, before falling back to earlier items.
      if (irefItem == null && uuid != Guid.Empty)
      {
        RemapInstanceRef remap = (editor != null) ? editor.GetTopRemap(irefBefore, false) : null;
        if (remap != null)
          irefItem = ItemFromIRefUuid(remap.Remap);
        if ((irefItem == null) && (editor != null))
        {
          remap = editor.GetTopRemap(uuid, false);
          if (remap != null)
            irefItem = ItemFromUuid(remap.Remap);
        }
        if (irefItem == null)
        {
          // first try to use the original start edit item, then the last edited item
          irefItem = ItemFromUuid(startEditItemId) ?? ItemFromIRefUuid(irefCurrent);
          // Reached only when the lookup by irefCurrent just above already returned null, so this
          // repeats the same lookup.
          if ((irefItem == null) && (editor != null) && (editor.GetTopRemap(irefCurrent, false) != null))
            irefItem = ItemFromIRefUuid(irefCurrent);
        }
      }
      // Without a match the requested uuid is kept, which is then replaced by the root in the
      // select-mode branch below.
      m_uuid_edit_ref_item = irefItem != null ? irefItem.Id : uuid;
      bool bInPlaceEdit = false;
      // The requested item no longer exists, so editing falls back to the root and the caller is
      // told the selection was deleted.
      if (irefItem == null && uuid != Guid.Empty) // Start in select mode
      {
        m_uuid_edit_ref_item = RootItem.Id;
        if (startEdit && RootItem.Edit(ref bInPlaceEdit))
          redraw = true;
        returnCode = SetEditItemReturnCode.SelectedItemWasDeleted;
      }
      else
      {
        // Start in the new selected item.
        if (irefItem != null && startEdit && irefItem.Edit(ref bInPlaceEdit))
          redraw = true;
        // if this is a linked iref that we are no longer editing, the parent
        // has just been written over as an embedded
        bool linked;
        // Only when an in-place edit started on a linked item and the source archive was removed
        // is the caller told the item became embedded.
        if (bInPlaceEdit && irefItem.EditLinked(true, out linked) && newEditItem != null && newEditItem.DestroySourceArchive()) 
          returnCode = SetEditItemReturnCode.ChangedFromLinkedToEmbedded;
      }
      if (redraw && doc != null)
      {
        doc.Views.Redraw();
      }
      // selectedItem was set at entry to the old edit id; it is refreshed so callers see the id
      // that is now being edited.
      selectedItem = m_uuid_edit_ref_item;
      return returnCode;
    }

    /// <summary>
    /// Copies the full state, including the item tree, while keeping this collection's own document
    /// serial number.
    /// </summary>
    public void CopyFrom(EditItemCollection source)
    {
      InsertionPoint = source.InsertionPoint;
      ModelPreparedForEdit = source.ModelPreparedForEdit;
      NextRuntimeObjectSerialNumber = source.NextRuntimeObjectSerialNumber;
      m_undo_record_serial_number = source.m_undo_record_serial_number;
      m_uuid_edit_ref_item = source.m_uuid_edit_ref_item;
      m_uuid_ref_item = source.m_uuid_ref_item;
      m_edit_item.CopyFrom(source.m_edit_item);
    }

    public void TagTopLevelInstanceRef(InstanceObject topLevelObject)
    {
      if (topLevelObject == null)
        return;
      // Existing user data is reset to a selected, unlocked, non-temporary state rather than
      // attached a second time.
      var udata = BlockEditUserData.Get(topLevelObject);
      if (udata != null)
      {
        udata.SelectedIRef = true;
        udata.LockedObject = false;
        udata.TempObject = false;
        return;
      }
      BlockEditUserData.Attach(topLevelObject, true, false, false, false);
    }




    #region ITreeGridStore implementation
    /// <summary>
    /// The store exposes a single root row, so only index 0 returns an item.
    /// </summary>
    public int Count => (m_edit_item != null) ? 1 : 0;

    public ITreeGridItem this[int index] => (index == 0) ? m_edit_item : null;

    public bool WriteDocument(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions fileWriteOptions)
    {
      // Chunk version 1.0; ReadDocument accepts major version 1 with any minor version, so new
      // fields must be appended and only the minor version raised.
      bool rc = archive.BeginWrite3dmChunk(DocumentUserDataChunkType, 1, 0);
      if (!rc)
        return false;
      try
      {
        Editor e = Editor.Get(doc.RuntimeSerialNumber);
        // The field order here must match ReadDocument exactly: running flag, prepared flag, edit
        // id, insertion point, undo serial, next runtime serial, root id, then the item tree.
        archive.WriteBool(e!=null && e.InPlaceEditIsRunning);
        archive.WriteBool(ModelPreparedForEdit);
        archive.WriteGuid(m_uuid_edit_ref_item);
        archive.WritePoint3d(InsertionPoint);
        archive.WriteUInt(m_undo_record_serial_number);
        archive.WriteUInt(NextRuntimeObjectSerialNumber);
        archive.WriteGuid(RootItem.Id);
        rc = !archive.WriteErrorOccured;
        if (rc)
          rc = RootItem.WriteDocument(doc, archive, fileWriteOptions);
      }
      catch (Exception)
      {
        rc = false;
      }
      // The chunk is always ended, even after a failure, so the archive stays positioned for the
      // next chunk.
      if (!archive.EndWrite3dmChunk())
        rc = false;
      return rc;
    }

    public bool ReadDocument(RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions fileReadOptions)
    {
      int major_version;
      int minor_version;
      bool rc = archive.BeginRead3dmChunk(DocumentUserDataChunkType, out major_version, out minor_version);
      if (!rc)
        return false;
      if (1 == major_version && 0 <= minor_version)
      {
        try
        {
          // Values are read into a new collection and never into this one, so a failed read leaves
          // the live state untouched.
          var editItem = new EditItemCollection(doc.RuntimeSerialNumber);
          bool inPlaceEdit = archive.ReadBool();
          editItem.ModelPreparedForEdit = archive.ReadBool();
          editItem.m_uuid_edit_ref_item = archive.ReadGuid();
          editItem.InsertionPoint = archive.ReadPoint3d();
          editItem.m_undo_record_serial_number = archive.ReadUInt();
          editItem.NextRuntimeObjectSerialNumber = archive.ReadUInt();
          editItem.m_uuid_ref_item = archive.ReadGuid();
          rc = !archive.ReadErrorOccured;
          if (rc)
          {
            rc = editItem.m_edit_item.ReadDocument(doc, archive, fileReadOptions);
          }

          var editor = Editor.TryGet(doc);
          var newEditor = Editor.Get(doc.RuntimeSerialNumber);
          // The read state is handed on only when a file is opened while an edit was running;
          // imports and merges drop it.
          if (rc && fileReadOptions.OpenMode && inPlaceEdit)
            newEditor.ReadCollection = editItem;
          // This is draconian, but if the document is re-opening, we need to clean the slate
          if (!fileReadOptions.OpenMode && editor==null)
          {
            Editor.RemoveEditor(doc.RuntimeSerialNumber);
            EditItemCollection.SetReadCollection(doc.RuntimeSerialNumber, null);
          }
        }
        catch (Exception)
        {
          rc = false;
        }
      }
      // Ending with true skips any unread bytes, so data from a newer minor version is tolerated.
      if (!archive.EndRead3dmChunk(true))
        rc = false;
      return rc;
    }
    #endregion
  }
}
