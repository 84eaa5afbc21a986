/*
 * Drives in-place editing of block (instance definition) geometry, one Editor per Rhino document,
 * kept in a static dictionary keyed by the document's runtime serial number. InPlaceEdit picks an
 * instance, checks its link style and uniform scale, and records the root EditItem in the
 * per-document collection; the form is then shown. PrepareModelForInPlaceEdit and
 * CreateTempInstanceObjects tag, lock or hide model objects and add temporary copies marked with
 * BlockEditUserData. Sub-commands run as scripted commands to add, remove or re-base objects, and
 * UpdateBlock turns the collected objects into new definition geometry.
 * RestoreModelToPreviousState undoes the tagging, while document, undo and object events keep the
 * Modified flag and the hidden edited instance in step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using BlockEdit.UI;

namespace BlockEdit
{
  class Editor
  {
    /// <summary>
    /// Maps a document runtime serial number to its single Editor; entries are added by the
    /// constructor and removed by RemoveEditor and BlockEditFormClosed.
    /// </summary>
    private static readonly Dictionary<uint, Editor> g_editor_dictionary = new Dictionary<uint, Editor>();
    /// <summary>
    /// Static close handler, subscribed to RhinoDoc.CloseDocument only once no matter how many
    /// editors are created; nothing here unsubscribes it.
    /// </summary>
    private static EventHandler<DocumentEventArgs> g_close_document;
    /// <summary>
    /// Guards EnableEventWatchers so the instance handlers are added only once;
    /// DisableEventWatchers clears it.
    /// </summary>
    private bool m_event_watchers_enabled;
    /// <summary>
    /// Written by ApplyInPlaceEditItemChangesCommand and read back by ApplyInPlaceEditItemChanges
    /// after the scripted command returns.
    /// </summary>
    private Result m_apply_in_place_edit_item_changes_command_result = Result.Cancel;
    private EditLinkedBlock m_linded_block_editor;
    /// <summary>
    /// True while an edit session is active; InPlaceEdit returns Success at once when set, and
    /// OnEndOpenDocument sets it when a staged session is resumed.
    /// </summary>
    private bool m_in_place_edit;
    /// <summary>
    /// Set only while InPlaceEdit runs, through InPlaceEditHelper, so IsCommandRunning does not
    /// count that command as a blocking one.
    /// </summary>
    private bool m_in_in_place_edit_run_command;
    /// <summary>
    /// Last write times of the linked file before and after an external edit, filled by
    /// SetLastWriteTime and compared by LastLinkedEditFileModified.
    /// </summary>
    private DateTime m_edit_linked_instance_object_last_write_time_start = DateTime.MinValue;
    private DateTime m_edit_linked_instance_object_last_write_time_end = DateTime.MinValue;
    /// <summary>
    /// The document is held by serial number and looked up on each use through Doc, which gives
    /// null once the document is gone.
    /// </summary>
    private readonly uint m_doc_serial_number;

    /// <summary>
    /// Original-to-copy instance id pairs recorded by CreateTempInstanceObjects; cleared at the
    /// start of each InPlaceEdit by InPlaceEditHelper.
    /// </summary>
    private readonly List<RemapInstanceRef> m_remap_array = new List<RemapInstanceRef>();

    /// <summary>
    /// Private so editors are created only through Get, which checks the dictionary first.
    /// Registers itself, turns on the instance event handlers, and hooks the static close handler
    /// the first time any editor is built.
    /// </summary>
    private Editor(RhinoDoc doc)
    {
      g_editor_dictionary[doc.RuntimeSerialNumber] = this;
      m_doc_serial_number = doc.RuntimeSerialNumber;
      EnableEventWatchers();
      if (g_close_document != null)
        return;
      g_close_document = RhinoDocCloseDocumentRemoveEditor;
      RhinoDoc.CloseDocument += g_close_document;

    }

    public RhinoDoc Doc
    {
      get { return RhinoDoc.FromRuntimeSerialNumber(m_doc_serial_number); }
    }

    public uint DocSerialNumber
    {
      get { return m_doc_serial_number; }
    }

    /// <summary>
    /// Drops the editor of any document that closes, alongside the per-instance
    /// OnCloseDocumentEvent handler.
    /// </summary>
    static void RhinoDocCloseDocumentRemoveEditor(object sender, DocumentEventArgs e)
    {
      if (e.Document!=null)
        RemoveEditor(e.Document.RuntimeSerialNumber);
    }

    /// <summary>
    /// Tears down an editor: unhooks its events, closes its form, drops the linked-block editor and
    /// removes the dictionary entry. An unknown serial number does nothing.
    /// </summary>
    internal static void RemoveEditor(uint docSerialNumber)
    {
      Editor editor;
      if (!g_editor_dictionary.TryGetValue(docSerialNumber, out editor))
        return;
      editor?.DisableEventWatchers();
      BlockEditForm.CloseForm(editor, true);
      if (editor != null)
        editor.m_linded_block_editor = null;
      g_editor_dictionary.Remove(docSerialNumber);
    }

    /// <summary>
    /// If an editor exists for the document, it will be returned, otherwise return null
    /// </summary>
    public static Editor TryGet(RhinoDoc doc)
    {
      return doc == null ? null : TryGet(doc.RuntimeSerialNumber);
    }

    /// <summary>
    /// If an editor exists for the document, it will be returned, otherwise return null
    /// </summary>
    public static Editor TryGet(uint docSerialNumber)
    {
      // Zero is treated as no document and gives null without a lookup.
      if (docSerialNumber == 0)
        return null;

      Editor editor;
      return g_editor_dictionary.TryGetValue(docSerialNumber, out editor) ? editor : null;
    }
    /// <summary>
    /// An editor will be created for the specified document if one does not exist
    /// </summary>
    public static Editor Get(RhinoDoc doc)
    {
      return doc == null ? null : Get(doc.RuntimeSerialNumber);
    }

    /// <summary>
    /// An editor will be created for the specified document if one does not exist
    /// </summary>
    public static Editor Get(uint docSerialNumber)
    {
      // Serial number 0 gives null; otherwise an existing editor is reused, and a new one
      // registers itself in the dictionary through the constructor.
      if (docSerialNumber < 1)
        return null;

      var editor = TryGet(docSerialNumber);
      if (editor != null)
        return editor;

      var doc = RhinoDoc.FromRuntimeSerialNumber(docSerialNumber);
      return editor = new Editor(doc);
    }

    internal void BlockFormLoadComplete()
    {
    }

    /// <summary>
    /// Runs as the form closes. With Cancel the temporary objects are destroyed, with OK they are
    /// kept. forcefully is false, so while another command blocks, CancelInPlaceEditItem shows a
    /// message and restores nothing, though the collection is still cleared next.
    /// </summary>
    internal void BlockEditFormClosing(bool okButtonClosed)
    {
      CancelInPlaceEditItem(!okButtonClosed, false, false);
      ClearInPlaceEditCollection();
      if (Doc != null)
        Doc.Views.Redraw();
    }

    /// <summary>
    /// Removing the dictionary entry means the next Get for this document builds a fresh Editor.
    /// The command prompt is reset only when no command is active, so a running command keeps its
    /// own prompt.
    /// </summary>
    internal void BlockEditFormClosed(bool okButtonClosed)
    {
      DisableEventWatchers();
      g_editor_dictionary.Remove(m_doc_serial_number);
      if (!Command.InCommand())
        RhinoApp.SetCommandPrompt("");
    }

    #region editor events

    /// <summary>
    /// Add event delegates to RhinoCommon
    /// </summary>
    public void EnableEventWatchers()
    {
      // Prevents double subscription, which would make each handler run twice per event.
      if (m_event_watchers_enabled)
        return;

      RhinoDoc.CloseDocument += OnCloseDocumentEvent;
      RhinoDoc.EndOpenDocument += OnEndOpenDocument;
      Command.UndoRedo += OnUndoRedo;
      RhinoDoc.AddRhinoObject += OnAddRhinoObject;
      RhinoDoc.DeleteRhinoObject += OnDeleteRhinoObject;
      RhinoDoc.ReplaceRhinoObject += OnReplaceRhinoObject;
      RhinoDoc.ModifyObjectAttributes += OnModifyObjectAttributes;

      m_event_watchers_enabled = true;
    }

    /// <summary>
    /// Remove event delegates from RhinoCommon
    /// </summary>
    public void DisableEventWatchers()
    {
      // Removing a delegate that was never added has no effect on a .NET event, so this can run
      // whether or not the handlers are attached.
      RhinoDoc.CloseDocument -= OnCloseDocumentEvent;
      RhinoDoc.EndOpenDocument -= OnEndOpenDocument;
      Command.UndoRedo -= OnUndoRedo;
      RhinoDoc.AddRhinoObject -= OnAddRhinoObject;
      RhinoDoc.DeleteRhinoObject -= OnDeleteRhinoObject;
      RhinoDoc.ReplaceRhinoObject -= OnReplaceRhinoObject;
      RhinoDoc.ModifyObjectAttributes -= OnModifyObjectAttributes;
      m_event_watchers_enabled = false;
    }

    /// <summary>
    /// The RhinoDoc events are static and fire for every open document, so each handler filters
    /// with this or EventFromThisDoc and ignores other documents.
    /// </summary>
    bool EventFromThisRhinoObject(RhinoObject obj)
    {
      return (obj != null && EventFromThisDoc(obj.Document));
    }

    bool EventFromThisDoc(RhinoDoc doc)
    {
      return (doc != null && doc.RuntimeSerialNumber == DocSerialNumber);
    }

    /// <summary>
    /// On close of this document the form is closed, and both the live collection and the staged
    /// read collection are emptied.
    /// </summary>
    void OnCloseDocumentEvent(object sender, DocumentEventArgs e)
    {
      if (!EventFromThisDoc(e.Document))
        return;
      BlockEditForm.CloseForm(this, true);
      ClearInPlaceEditCollection();
      ReadCollection = null;
    }

    /// <summary>
    /// After this document finishes opening (not a merge or a reference import), a collection
    /// staged in ReadCollection is resumed when its root instance still exists in the model.
    /// Otherwise any leftover edit state is cancelled forcefully and quietly, destroying temporary
    /// objects. Either way the staged collection is discarded.
    /// </summary>
    void OnEndOpenDocument(object sender, DocumentOpenEventArgs e)
    {
      if (!EventFromThisDoc(e.Document) || e.Merge || e.Reference)
        return;

      var instanceObject = ReadCollection?.RootItem!=null ? (e.Document.Objects.FindId(ReadCollection.RootItem.ReferenceId) as InstanceObject) : null;
      if (instanceObject != null)
      {
        Collection.CopyFrom(ReadCollection);
        m_in_place_edit = true;
        BlockEditForm.ShowForm(Doc);
      }
      else
      {
        CancelInPlaceEditItem(true, true, true);
        ClearInPlaceEditCollection();
      }
      ReadCollection = null;
    }

    /// <summary>
    /// The active document is the filter here. Only the start of an undo is acted on, and only when
    /// the record being undone is older than the one captured in InPlaceEdit: with
    /// StartingUndoRecordSerialNumber 40, undoing record 39 aborts the session while undoing 41
    /// passes through.
    /// </summary>
    void OnUndoRedo(object sender, UndoRedoEventArgs e)
    {
      if (!EventFromThisDoc(RhinoDoc.ActiveDoc))
        return;
      if (!e.IsBeginUndo)
        return;
      if (e.UndoSerialNumber >= StartingUndoRecordSerialNumber)
        return;

      Dialogs.ShowMessage(
        Localization.LocalizeString("Aborting BlockEdit, undoing past the initial BlockEdit command.\n", this, 17),
          Localization.LocalizeString("BlockEdit Warning", this, 18), ShowMessageButton.OK, ShowMessageIcon.Exclamation);
      // let's clean everything up first
      if (Doc != null)
        RestoreModelToPreviousState(true, false);

      // The prepared flag is cleared after the restore, and the form is closed without the OK
      // result.
      Collection.ModelPreparedForEdit = false;
      m_in_place_edit = false;
      BlockEditForm.CloseForm(this, false);
    }

    /// <summary>
    /// Any object added to this document marks the session as modified.
    /// </summary>
    void OnAddRhinoObject(object sender, RhinoObjectEventArgs e)
    {
      if (!EventFromThisRhinoObject(e.TheObject))
        return;
      Modified = true;
    }

    /// <summary>
    /// Any object deleted from this document marks the session as modified.
    /// </summary>
    void OnDeleteRhinoObject(object sender, RhinoObjectEventArgs e)
    {
      if (!EventFromThisRhinoObject(e.TheObject))
        return;
      Modified = true;
    }

    /// <summary>
    /// Any object replaced in this document marks the session as modified.
    /// </summary>
    void OnReplaceRhinoObject(object sender, RhinoReplaceObjectEventArgs e)
    {
      if (!EventFromThisDoc(e.Document))
        return;
      Modified = true;
    }

    /// <summary>
    /// Besides marking the session modified, keeps the edited instance hidden: if the watched
    /// instance is made visible during an edit, it is hidden again at once.
    /// RestoreModelToPreviousState clears InstanceRefToEventWatch before showing it again, so this
    /// handler does not undo the restore.
    /// </summary>
    void OnModifyObjectAttributes(object sender, RhinoModifyObjectAttributesEventArgs e)
    {
      if (!EventFromThisDoc(e.Document))
        return;
      Modified = true;
      if (e.RhinoObject == null)
        return;
      if (InstanceRefToEventWatch == Guid.Empty)
        return;
      if (e.RhinoObject.Id != InstanceRefToEventWatch)
        return;
      if (!e.RhinoObject.Attributes.Visible)
        return;
      e.RhinoObject.CommitChanges();
      e.Document.Objects.Hide(e.RhinoObject, true);
    }

    #endregion

    #region edit actions
    /// <summary>
    /// Set by the object event handlers; CancelInPlaceEditItem clears it, and
    /// RestoreObjectToPreviousState saves and restores it around its own show, hide and unlock
    /// calls.
    /// </summary>
    public bool Modified { get; set; }

    /// <summary>
    /// Id of the instance being edited, watched by OnModifyObjectAttributes; Guid.Empty turns the
    /// watch off.
    /// </summary>
    public Guid InstanceRefToEventWatch { get; set; }

    /// <summary>
    /// Kicks off the editing process
    /// </summary>
    /// <param name="mode">Determines whether or not messages are displayed with RhinoApp.WriteLine or via message boxes</param>
    /// <returns></returns>
    public Result InPlaceEdit(RunMode mode)
    {
      var doc = Doc;
      if (doc == null)
        return Result.Failure;

      if (m_in_place_edit)
        return Result.Success;

      // Both undo counters start at the document's next record number, so OnUndoRedo can detect
      // undo steps that reach past the start of this session.
      StartingUndoRecordSerialNumber = NextUndoRecordSerialNumber = doc.NextUndoRecordSerialNumber;
      // InPlaceEditHelper resets the remap list and collection and marks the session active;
      // unless Success is set before disposal, every early return below rolls that back.
      using (var helper = new InPlaceEditHelper(this))
      {
        EnableEventWatchers();
        InstanceObject instanceObject;
        var result = GetBlockToEdit(mode, out instanceObject);
        if (result != Result.Success)
          return result;

        instanceObject.Select(false);
        doc.Views.Redraw();

        // Embedded and static definitions are edited in place. Linked ones go through the
        // external-file path, which either finishes the command there (linkedBlockEdited) or, for
        // a linked-and-embedded block the user converts to embedded, falls through to an in-place
        // edit.
        bool linkedAndEmbedded;
        if (!LinkStyleAllowsUpdating(instanceObject, out linkedAndEmbedded))
        {
          bool linkedBlockEdited;
          result = PromptToEditLinedAndEmbeddedBlock(linkedAndEmbedded, instanceObject, out linkedBlockEdited);
          if (linkedBlockEdited || result != Result.Success)
            return result;
        }

        // Non-uniformly scaled instances are rejected; ProcessIObj stores the same test on each
        // EditItem it creates.
        if (!InstanceObjectIsUniformlyScaled(instanceObject))
          return ReturnMessage(
            Localization.LocalizeString("Unable to edit non-uniformly scaled block instances", 19), 
            mode, Result.Failure);

        // There was a bug that could create bad UserData between Rhino5 SR0 and SR1
        // Make sure we do not have any of this bad UserData
        CleanUpBogusUserData();

        // process the selected object
        var items = new List<EditItem>();
        // The root has no parent, so the parent ids are empty, the parent counts as uniformly
        // scaled and updatable, and the parent transform is identity.
        var identity_transform = Transform.Identity;
        ProcessIObj(Guid.Empty, Guid.Empty, Guid.Empty, true, true, false, identity_transform, instanceObject, ref items);
        // ProcessIObj adds one item, or adds none and returns -1 when the instance has no
        // definition, so zero items means a missing definition.
        if (items.Count < 1)
          return ReturnMessage(
            Localization.LocalizeString("Unable to locate block definition", 20),
            mode, Result.Failure);

        if (items.Count != 1)
          return ReturnMessage(
            Localization.LocalizeString("There can only be one root definition", 21), 
            mode, Result.Failure);

        // The root is copied into the collection's existing RootItem rather than replacing it.
        Collection.RootItem.CopyFrom(items[0]);

        // From here on, the edited instance is hidden again whenever it becomes visible.
        InstanceRefToEventWatch = instanceObject.Id;
        BlockEditForm.ShowForm(Doc);
        helper.Success = true;
        return Result.Success;
      }
    }

    /// <summary>
    /// Returns with linkedBlockEdited true when the linked source file was handed off for external
    /// editing, and the caller then stops. For a linked-and-embedded block a form first asks
    /// whether to keep the link; choosing not to removes the source archive inside one undo record
    /// and returns Success with linkedBlockEdited false, so the caller goes on with an in-place
    /// edit.
    /// </summary>
    Result PromptToEditLinedAndEmbeddedBlock(bool linkedAndEmbedded, InstanceObject instanceObject, out bool linkedBlockEdited)
    {
      linkedBlockEdited = false;

      var idef = instanceObject.InstanceDefinition;
      if (idef == null)
        return Result.Cancel;

      var shouldBeLinkedFile = true;
      var promptToShellExecute = BlockEditPlugIn.PromptToPromptToShellExecute;
      if (linkedAndEmbedded)
      {
        var result = EditLinkedAndEmbeddedForm.ShowForm(null, Doc, idef, out shouldBeLinkedFile);
        if (result != Result.Success)
          return result;

        // Once the user has answered the linked-and-embedded form, the shell-execute confirmation
        // is skipped.
        promptToShellExecute = false;
        if (!shouldBeLinkedFile)
        {
          var undo = Doc.BeginUndoRecord(Localization.LocalizeString("BlockEdit - Convert linked and embedded block to embedded block", this, 22));
          var ok = Doc.InstanceDefinitions.DestroySourceArchive(idef, false);
          // An undo record serial of 0 means no record was started, so it is closed only when
          // positive.
          if (undo>0) Doc.EndUndoRecord(undo);
          if (!ok)
            return Result.Failure;

          return Result.Success;
        }
      }

      if (!shouldBeLinkedFile)
        return Result.Cancel;

      linkedBlockEdited = true;
      string foundSourceArchive;
      if (!EditLinkedInstanceObject(idef, promptToShellExecute, out foundSourceArchive))
        return Result.Cancel;

      // For a plain linked block, if the file was not written during the edit and the found path
      // matches the stored one, there is nothing to refresh. A differing path still goes on, so
      // RefreshLinkedBlock points the definition at the file that was found.
      if (!LastLinkedEditFileModified && !linkedAndEmbedded)
      {
        if (string.IsNullOrEmpty(foundSourceArchive))
          return Result.Cancel;
        if (foundSourceArchive.Equals(idef.SourceArchive, StringComparison.OrdinalIgnoreCase))
          return Result.Cancel;
      }

      if (!RefreshLinkedBlock(idef, foundSourceArchive, null))
        return Result.Cancel;

      return Result.Success;
    }

    /// <summary>
    /// True only when the end time is strictly later than the start time: an end 500 ms after the
    /// start gives 500 and true, while equal times give 0 and false.
    /// </summary>
    public bool LastLinkedEditFileModified
    {
      get { return (m_edit_linked_instance_object_last_write_time_end - m_edit_linked_instance_object_last_write_time_start).TotalMilliseconds > 0; }
    }
    /// <summary>
    /// Prompts for one block instance, accepts a preselected one and excludes reference objects.
    /// </summary>
    Result GetBlockToEdit(RunMode mode, out InstanceObject instanceObject)
    {
      instanceObject = null;
      var go = new GetObject();
      go.SetCommandPrompt(Localization.LocalizeString("Select block to edit", 23));
      go.GeometryFilter = ObjectType.InstanceReference;
      go.ReferenceObjectSelect = false;
      go.EnablePreSelect(true, true);

      var optionToggle = new OptionToggle(BlockEditPlugIn.PromptToPromptToShellExecute, 
        Localization.LocalizeCommandOptionValue("No",43), 
        Localization.LocalizeCommandOptionValue("Yes",44));

      // Loops until an object is picked; an option result stores the toggle's value in the plug-in
      // setting and asks again, and any non-success command result ends the method with that
      // result.
      var gettingLoop = true;
      while (gettingLoop)
      {
        go.Get();
        if (go.CommandResult() != Result.Success)
          return go.CommandResult();

        var res = go.Result();
        if (res == GetResult.Option)
        {
          BlockEditPlugIn.PromptToPromptToShellExecute = optionToggle.CurrentValue;
          continue;
        }

        if (res == GetResult.Object)
          gettingLoop = false;
      }

      var obj_ref = go.Object(0);
      if (obj_ref == null)
        return ReturnMessage(Localization.LocalizeString("Nothing selected", 24), mode, Result.Failure);

      instanceObject = obj_ref.Object() as InstanceObject;
      return instanceObject != null ? 
        Result.Success : 
        ReturnMessage(Localization.LocalizeString("Selected object is not a block instance", 25), mode, Result.Failure);
    }

    /// <summary>
    /// Builds one EditItem describing iobj within its parent chain and appends it to items; returns
    /// the number added (1), or -1 when the instance has no definition. Nested references of the
    /// definition are gathered by RebuildNestedRefList, not by recursion here, so the parent ids
    /// passed in are only stored.
    /// </summary>
    public int ProcessIObj(Guid parentId, Guid parentRefId, Guid uuidParentIDef,
      bool bIRefParentIsUniformScale, bool bParentLinkStyleAllowsUpdating, bool bParentLinkedAndEmbedded,
      Transform xform, InstanceObject iobj, ref List<EditItem> items)
    {
      var idef = iobj.InstanceDefinition;
      if (idef == null)
        return -1;
      int previousCount = items.Count;
      var item = new EditItem(m_doc_serial_number);
      items.Add(item);
      item.ParentId = parentId;
      item.ReferenceId = iobj.Id;
      // The item's own scale and link style are recorded next to its parent's, so each item
      // carries whether it and its parent can be updated.
      item.ReferenceIsUniformScale = InstanceObjectIsUniformlyScaled(iobj);
      bool linkedAndEmbedded;
      item.LinkStyleAllowsUpdating = LinkStyleAllowsUpdating(iobj, out linkedAndEmbedded);
      item.LinkedAndEmbedded = linkedAndEmbedded;
      item.ReferenceParentIsUniformScale = bIRefParentIsUniformScale;
      item.ParentLinkStyleAllowsUpdating = bParentLinkStyleAllowsUpdating;
      // XForm is the instance's own placement; XFormParent is the accumulated parent transform
      // passed in.
      item.XForm = iobj.InstanceXform;
      item.XFormParent = xform;
      item.DefinitionParentId = uuidParentIDef;
      item.ReferenceParentId = parentRefId;
      item.DefinitionId = idef.Id;
      item.DefinitionName = idef.Name;

      item.RebuildNestedRefList(idef);

      return items.Count - previousCount;
    }

    /// <summary>
    /// When a found path differs, ignoring case, from the stored source archive, the definition is
    /// pointed at it inside one undo record, looked up again by id, and refreshed, and a failure at
    /// any of these steps returns false. Otherwise the definition is refreshed in place and true is
    /// returned whatever the refresh reports.
    /// </summary>
    public bool RefreshLinkedBlock(InstanceDefinition block, string foundSourceArchive, Eto.Forms.Window parent)
    {
      var doc = Doc;
      if (doc == null)
        return false;

      if (!String.IsNullOrEmpty(foundSourceArchive)
          && !foundSourceArchive.Equals(block.SourceArchive, StringComparison.OrdinalIgnoreCase))
      {
        var undo_sn = doc.BeginUndoRecord(Localization.LocalizeString("BlockEdit - file block is linked to", this, 26));
        var block_id = block.Id;
        var file_ref = Rhino.FileIO.FileReference.CreateFromFullPath(foundSourceArchive);
        var modify_ok = doc.InstanceDefinitions.ModifySourceArchive(block.Index, file_ref, block.UpdateType, false);
        doc.EndUndoRecord(undo_sn);
        if (!modify_ok)
          return false;

        var new_block = doc.InstanceDefinitions.Find(block_id, true);
        if (new_block == null)
          return false;

        return doc.InstanceDefinitions.RefreshLinkedBlock(new_block);
      }

      doc.InstanceDefinitions.RefreshLinkedBlock(block);
      return true;
    }


    /// <summary>
    /// Strips any BlockEditUserData from every undeleted object, hidden and locked ones included,
    /// before a new session tags objects.
    /// </summary>
    void CleanUpBogusUserData()
    {
      var doc = Doc;
      if (doc == null)
        return;
      var all_objects = doc.Objects.FindByFilter(UndeletedObjects);
      if (all_objects == null)
        return;
      foreach (var rhinoObject in all_objects)
      {
        var userData = BlockEditUserData.Get(rhinoObject);
        if (userData == null)
          continue;
        // this UserData was improperly serialized
        rhinoObject.Attributes.UserData.Remove(userData);
        rhinoObject.CommitChanges();
      }
    }

    /// <summary>
    /// Counts commands on the command stack: none gives false, two or more give true, and exactly
    /// one is ignored when it is InPlaceEdit's own command or a sub-command flagged through
    /// InPlaceEditSubCommandFlag.
    /// </summary>
    private bool IsCommandRunning
    {
      get 
      {
        // Because Block Edit calls this function inside a _NoEcho, we need to take that
        // into account as well.
        var command_ids = Command.GetCommandStack();
        switch (command_ids == null ? 0 : command_ids.Length)
        {
          case 0: return false;
          case 1:
            {
              // if we're in a script, see if there's a command running other than the NoEcho script
              if (m_in_in_place_edit_run_command)
                return false;
              if (InPlaceEditSubCommandFlag.IsCommandRunning)
                return false;
            }
            break;
        }

        return true;
      }
    }

    /// <summary>
    /// Only embedded and static definitions give true. linkedAndEmbedded is reported separately, so
    /// a linked-and-embedded definition gives false with linkedAndEmbedded true, and a missing
    /// definition gives false for both.
    /// </summary>
    private static bool LinkStyleAllowsUpdating(InstanceObject instanceObject, out bool linkedAndEmbedded)
    {
      var idef = instanceObject.InstanceDefinition;
      linkedAndEmbedded = idef!=null && idef.UpdateType == InstanceDefinitionUpdateType.LinkedAndEmbedded;

      if (idef == null)
        return false;
      switch(idef.UpdateType)
      {
        case InstanceDefinitionUpdateType.Embedded:
        case InstanceDefinitionUpdateType.Static:
          // these link styles won't get updated without us knowing
          return true;
      }
      return false;
    }

    /// <summary>
    /// Transforms the three unit axes by the instance transform and compares their lengths;
    /// translation does not change vectors. Uniform scale 2 gives lengths 2, 2, 2 and passes; scale
    /// (1, 1, 3) gives 1, 1, 3 and fails.
    /// </summary>
    private static bool InstanceObjectIsUniformlyScaled(InstanceObject iobj)
    {
      var xform = iobj.InstanceXform;

      var xaxis = Vector3d.XAxis;
      xaxis.Transform(xform);

      var yaxis = Vector3d.YAxis;
      yaxis.Transform(xform);

      var zaxis = Vector3d.ZAxis;
      zaxis.Transform(xform);

      var lx = xaxis.Length;
      var ly = yaxis.Length;
      var lz = zaxis.Length;

      // The tolerance grows with the summed axis lengths plus a fixed floor: for lengths 1, 1, 1
      // it is 3e-10 plus RhinoMath.SqrtEpsilon.
      double tol = 1.0e-10 * (lx + ly + lz) + RhinoMath.SqrtEpsilon;
      return Math.Abs(lx - ly) < tol && Math.Abs(ly - lz) < tol && Math.Abs(lz - lx) < tol;
    }

    /// <summary>
    /// Returns true when a command is blocking and reports errorMessage by message box or on the
    /// command line; an empty message reports nothing.
    /// </summary>
    bool IsACommandRunning(string errorMessage, bool useMessageBox)
    {
      if (!IsCommandRunning)
        return false;

      if (!string.IsNullOrEmpty(errorMessage))
      {
        if (useMessageBox)
          DisplayMessage(errorMessage);
        else
          RhinoApp.WriteLine(errorMessage);
      }
      return true;
    }

    public static ShowMessageResult DisplayMessage(string message)
    {
      return DisplayMessage((object)null, message, ShowMessageButton.OK);
    }

    public static ShowMessageResult DisplayMessage(string message, ShowMessageButton messageButton)
    {
      return DisplayMessage((object)null, message, messageButton);
    }

    /// <summary>
    /// A null parent falls back to the Rhino main window; the dialog is top-most and
    /// application-modal with an exclamation icon.
    /// </summary>
    public static ShowMessageResult DisplayMessage(object parent, string message, ShowMessageButton messageButton)
    {
      if (parent == null)
        parent = RhinoEtoApp.MainWindow;

      var title = Localization.LocalizeString("Block Edit", 27);
      return Dialogs.ShowMessage(parent, message, title, messageButton, ShowMessageIcon.Exclamation, ShowMessageDefaultButton.Button1, ShowMessageOptions.TopMost, ShowMessageMode.ApplicationModal);
    }

    /// <summary>
    /// A non-empty message is always written to the command line and also shown in a box in
    /// interactive mode; the given result is returned either way, so callers can return this call
    /// directly.
    /// </summary>
    static Result ReturnMessage(string message, RunMode mode, Result result = Result.Failure)
    {
      if (String.IsNullOrEmpty(message))
        return result;

      RhinoApp.WriteLine(message);
      if (mode == RunMode.Interactive)
        DisplayMessage(message);
      return result;
    }

    public static void CantExternalEditNon3DmFilesMessage()
    {
      DisplayMessage(Localization.LocalizeString("Only Rhino 3dm files can be edited.", 28));
    }

    /// <summary>
    /// A null definition or null source archive gives an empty extension and false; the .3dm test
    /// ignores case.
    /// </summary>
    public static bool SourceArchiveIsRhinoFile(InstanceDefinition definition)
    {
      var extension = System.IO.Path.GetExtension((definition != null) ? definition.SourceArchive ?? string.Empty : string.Empty);
      return extension.Equals(".3dm", StringComparison.OrdinalIgnoreCase);
    }

    #region "Run Command"
    /// <summary>
    /// Refuses, with a message box, to start a scripted sub-command while any command is active.
    /// </summary>
    private bool CanRunSubCommand
    {
      get
      {
        if (!Command.InCommand())
          return true;

        DisplayMessage(Localization.LocalizeString("You must cancel currently running command first.", 29));

        return false;
      }
    }

    void RunCommandScript(string command)
    {
      if (!CanRunSubCommand)
        return;

      if (string.IsNullOrWhiteSpace(command))
        return;

      // The command name is prefixed with _NoEcho and run through RunScript without echo.
      RhinoApp.RunScript("_NoEcho ! _" + command, false);
    }

    public CommandToRun CommandToRun { get; private set; }

    /// <summary>
    /// CommandToRun holds the requested action only while the script runs and is reset to None
    /// afterwards; a value with no case here runs nothing.
    /// </summary>
    public void RunCommand(CommandToRun command)
    {
      CommandToRun = command;
      switch(command)
      {
        case BlockEdit.CommandToRun.AddObject:
          RunCommandScript("BlockEditAddObjects");
          break;
        case BlockEdit.CommandToRun.RemoveObject:
          RunCommandScript("BlockEditRemoveObjects");
          break;
        case BlockEdit.CommandToRun.BasePoint:
          RunCommandScript("BlockEditPickInsertionPoint");
          break;
        case BlockEdit.CommandToRun.ApplyInPlaceEditItemChanges:
          RunCommandScript("BlockEditApplyInPlaceEditItemChanges");
          break;
      }
      CommandToRun = BlockEdit.CommandToRun.None;
    }
    #endregion

    /// <summary>
    /// Unless forced, refuses while a command is blocking and returns Nothing, with a message box
    /// unless quietly is set. The sub-command flag keeps this restore from counting as a running
    /// command, and Success also clears Modified.
    /// </summary>
    public Result CancelInPlaceEditItem(bool destroyTemporaryObjects, bool forcefully, bool quietly)
    {
      if (!forcefully && IsACommandRunning(Localization.LocalizeString("Cannot cancel assembly edit while a command is running", 30), !quietly))
        return Result.Nothing;

      using (new InPlaceEditSubCommandFlag())
      {
        if (Doc == null)
          return Result.Failure;

        RestoreModelToPreviousState(destroyTemporaryObjects, forcefully);
        Modified = false;

        return Result.Success;
      }
    }

    /// <summary>
    /// Does nothing unless forced or the model was prepared. Each undeleted tagged object is
    /// restored one by one, and untagged ones are deleted when temporary geometry is to be
    /// destroyed. InstanceRefToEventWatch is cleared first so OnModifyObjectAttributes does not
    /// hide the edited instance again as it is shown.
    /// </summary>
    void RestoreModelToPreviousState(bool destroyTemporaryGeometry, bool forceRestore)
    {
      var collection = Collection;
      if (!forceRestore && !collection.ModelPreparedForEdit)
        return;

      InstanceRefToEventWatch = Guid.Empty;
      collection.ModelPreparedForEdit = false;
      var doc = Doc;
      if (doc == null)
        return;

      var all_objects = doc.Objects.FindByFilter(UndeletedObjects);
      if (all_objects == null)
        return;

      foreach (var rhinoObject in all_objects)
      {
        if (rhinoObject == null)
          continue;
        var ud = BlockEditUserData.Get(rhinoObject);
        if (ud != null)
          RestoreObjectToPreviousState(rhinoObject, ud, destroyTemporaryGeometry);
        else if (destroyTemporaryGeometry)
          doc.Objects.Delete(new ObjRef(rhinoObject), true, true);
      }
    }

    /// <summary>
    /// The tag is removed first, then a temporary object is deleted or the object's visibility and
    /// lock state are put back. Modified is saved and restored because the show, hide and unlock
    /// calls fire the attribute handler, which would otherwise mark the session modified.
    /// </summary>
    void RestoreObjectToPreviousState(RhinoObject obj, BlockEditUserData ud, bool bDestroyTemporaryGeometry)
    {
      BlockEditUserData.Delete(obj);

      var modified = Modified;
      if (bDestroyTemporaryGeometry && ud.TempObject)
      {
        obj.Document.Objects.Delete(new ObjRef(obj), true, true);
      }
      else
      {
        // The edited instance is shown again if hidden. Session-locked objects are unlocked only
        // if they were not locked before the session; removed items are unlocked whenever they are
        // locked.
        if (ud.SelectedIRef)
        {
          if (obj.IsHidden)
          {
            obj.CommitChanges();
            obj.Document?.Objects.Show(obj, true);
          }
        }
        else if (ud.LockedObject)
        {
          if (obj.IsLocked && !ud.WasLocked)
          {
            obj.CommitChanges();
            obj.Document?.Objects.Unlock(obj, true);
          }
        }
        else if (ud.ItemWasRemoved)
        {
          if (obj.IsLocked)
          {
            obj.CommitChanges();
            obj.Document?.Objects.Unlock(obj, true);
          }
        }

        // For every object except the edited instance, visibility is set back to WasHidden in both
        // directions.
        if (!ud.SelectedIRef)
        {
          if (!obj.IsHidden)
          {
            if (ud.WasHidden)
            {
              obj.CommitChanges();
              obj.Document?.Objects.Hide(obj, true);
            }
          }
          else
          {
            if (!ud.WasHidden)
            {
              obj.CommitChanges();
              obj.Document?.Objects.Show(obj, true);
            }
          }
        }
      }
      Modified = modified;
    }

    /// <summary>
    /// The shared per-document collection is overwritten in place with an empty one, so every
    /// caller of Collection sees the reset.
    /// </summary>
    public void ClearInPlaceEditCollection()
    {
      Collection.CopyFrom(new EditItemCollection(m_doc_serial_number));
      m_in_place_edit = false;
    }

    /// <summary>
    /// Creates temporary copies of objects in the document
    /// </summary>
    /// <param name="item">The item to instance.
    /// For the first item, this is just <see cref="Collection.RootItem"/>, but it will be recursively called with children items demonstrating
    /// the nested instance definitions
    /// </param>
    /// <param name="itemToEdit">The EditItem that is getting edited. It will not be instanced by CreateTempInstanceObjects
    /// as it has been copied from the document already
    /// </param>
    /// <returns></returns>
    public bool CreateTempInstanceObjects(EditItem item, EditItem itemToEdit)
    {
      var doc = Doc;
      if (doc == null)
        return false;

      var objs = new List<RhinoObject>();
      if (!item.GetIDefObjects(ref objs))
        return false;

      var returnVal = false;

      // DuplicateTransform places the definition's contents where this item sits in the model.
      var xform = item.DuplicateTransform;
      // For the edited item every definition object, nested references included, is copied
      // unlocked so it can be worked on directly.
      if (itemToEdit.ReferenceId == item.ReferenceId)
      {
        // Special case where we are copying the instance reference we are editing - we apply its transformation to its contents
        foreach (var obj in objs)
        {
          var new_object = CreateInstanceObject(doc, obj, xform, false);
          if (new_object == null)
            continue;
          AddObjectToRemapArray(obj, new_object);
          returnVal = true;
        }
      }
      else
      {
        // Normal case, we copy all the objects in this instance definition (only though block instances)
        foreach (var sourceObject in objs)
        {
          // Nested references are skipped here and handled per child below; the remaining copies
          // are locked as context.
          if (sourceObject == null || sourceObject.ObjectType == ObjectType.InstanceReference)
            continue;

          var new_object = CreateInstanceObject(doc, sourceObject, xform, true);
          if (new_object == null)
            continue;

          AddObjectToRemapArray(sourceObject, new_object);
          returnVal = true;
        }

        // and add all the instance objects
        foreach (var nested_item in item.Children)
        {
          // Children on the path to the edited item are expanded recursively. All other children
          // are copied whole as one locked instance placed with the edited item's parent
          // transform, and these copies are not added to the remap list.
          if (itemToEdit.ReferenceId == nested_item.ReferenceId || nested_item.FindRefItem(itemToEdit.ReferenceId) != null)
          {
            if (CreateTempInstanceObjects(nested_item, itemToEdit))
              returnVal = true;
          }
          else
          {
            if (Guid.Empty != nested_item.ReferenceId)
            {
              var source_object = doc.Objects.Find(nested_item.ReferenceId);
              var new_object = CreateInstanceObject(doc, source_object, itemToEdit.XFormParent, true);
              if (new_object != null)
                returnVal = true;
            }
          }
        }
      }

      // True when at least one copy was made at this level or below.
      return returnVal;
    }

    /// <summary>
    /// Duplicates sourceObject into the document under xform: instances are re-added with xform
    /// applied after their own transform, and other objects go through Objects.Transform without
    /// deleting the original. Returns null if the source is null or the copy fails or cannot be
    /// found. The copy is tagged as temporary and is locked when lockObject is set.
    /// </summary>
    private static RhinoObject CreateInstanceObject(RhinoDoc doc, RhinoObject sourceObject, Transform xform, bool lockObject)
    {
      if (sourceObject == null)
        return null;

      Guid new_object;

      var instanceObject = sourceObject as InstanceObject;
      if (instanceObject != null)
      {
        var idef = instanceObject.InstanceDefinition;
        new_object = doc.Objects.AddInstanceObject(idef.Index, xform * instanceObject.InstanceXform, instanceObject.Attributes);
      }
      else
      {
        try
        {
          new_object = doc.Objects.Transform(sourceObject.Id, xform, false);
        }
        catch{ return null; }
      }

      var rhinoObject = doc.Objects.Find(new_object);
      if (rhinoObject == null)
        return null;

      // Hatch pattern scale, base point and rotation are carried through xform explicitly. The
      // rotation becomes a direction in the hatch plane, the plane is transformed, and the angle
      // is read back from that direction; with identity and rotation 0 the direction is the Y
      // axis, giving s = 0, c = 1 and Atan2 = 0 again.
      var hatchObject = rhinoObject as HatchObject;
      if (hatchObject != null)
      {
        var hatch = hatchObject.HatchGeometry;
        if (hatch != null)
        {
          hatch.ScalePattern(xform);
          var pt = hatch.BasePoint;
          pt.Transform(xform);
          hatch.BasePoint = pt;

          var fill_angle = hatch.PatternRotation;
          var c = Math.Cos(fill_angle);
          var s = Math.Sin(fill_angle);
          var plane = hatch.Plane;
          var v = plane.PointAt(s, c) - plane.Origin;
          v.Unitize();
          plane.Transform(xform);
          s = plane.XAxis * v;
          c = plane.YAxis * v;
          fill_angle = Math.Atan2(s, c);
          hatch.PatternRotation = fill_angle;
          hatchObject.CommitChanges();
        }
      }

      // The Attach flags follow the same order as the call in RemoveObjectsHelper: selected
      // reference, temporary, locked, removed.
      BlockEditUserData.Attach(rhinoObject, false, true, lockObject, false);
      if (!lockObject)
        return rhinoObject;

      rhinoObject.CommitChanges();
      doc.Objects.Lock(rhinoObject, true);
      return rhinoObject;
    }

    /// <summary>
    /// Resolves the definition's source file through FindFile or a file dialog, optionally confirms
    /// with the user, rejects a file that cannot be opened for writing, then passes the path to the
    /// lazily created linked-block editor. On a false return foundSourceArchive may hold a path or
    /// be empty.
    /// </summary>
    public bool EditLinkedInstanceObject(InstanceDefinition idef, bool promptToEdit, out string foundSourceArchive)
    {
      foundSourceArchive = String.Empty;

      var doc = Doc;
      if (doc == null)
        return false;

      // Only .3dm sources can be edited; any other extension shows a message and fails.
      if (!SourceArchiveIsRhinoFile(idef))
      {
        CantExternalEditNon3DmFilesMessage();
        return false;
      }

      var sourceArchive = idef.SourceArchive;
      // A stored path that cannot be located leads to an open-file dialog started from it, and
      // cancelling that dialog fails.
      foundSourceArchive = String.IsNullOrEmpty(sourceArchive) ? null : doc.FindFile(sourceArchive);
      if (String.IsNullOrEmpty(foundSourceArchive))
      {
        foundSourceArchive = RhinoGet.GetFileName(GetFileNameMode.OpenRhinoOnly, sourceArchive, Localization.LocalizeString("External File To Edit", this, 31), null);
        if (String.IsNullOrEmpty(foundSourceArchive))
          return false;
      }

      if (promptToEdit && !PromptToShellExecute())
        return false;

      if (FileIsReadonly(foundSourceArchive))
      {
        DisplayMessage(String.Format(Localization.LocalizeString("The linked file is in use by another user or read-only, unable to edit at this time.\n\nFile name:\n\"{0}\"", this, 32), foundSourceArchive));
        return false;
      }

      return LinkedBlockEditor.EditLinkedFile(foundSourceArchive);
    }
    #region Editing of linked file methods
    /// <summary>
    /// Created on first use and dropped by RemoveEditor.
    /// </summary>
    private EditLinkedBlock LinkedBlockEditor
    {
      get { return m_linded_block_editor ?? (m_linded_block_editor = new EditLinkedBlock(this)); }
    }
    

    /// <summary>
    /// startTime picks which of the two stored times is written; false means the file was missing
    /// or its time could not be read.
    /// </summary>
    public bool SetLastWriteTime(string fileName, bool startTime)
    {
      return startTime ? GetLastWriteTime(fileName, out m_edit_linked_instance_object_last_write_time_start) : GetLastWriteTime(fileName, out m_edit_linked_instance_object_last_write_time_end);
    }

    /// <summary>
    /// On failure the out value is the current time, not a file time.
    /// </summary>
    static bool GetLastWriteTime(string fileName, out DateTime dateTime)
    {
      dateTime = DateTime.Now;
      if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
        return false;

      try
      {
        dateTime = File.GetLastWriteTime(fileName);
        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }

    /// <summary>
    /// On OK, the plug-in's prompt setting is turned off when the user ticked do-not-ask-again;
    /// cancelling leaves it unchanged and returns false.
    /// </summary>
    bool PromptToShellExecute()
    {
      bool doNotAskAgain;
      var result = PromptShellExecuteForm.ShowForm(null, out doNotAskAgain);
      if (result == Result.Success)
        BlockEditPlugIn.PromptToPromptToShellExecute = !doNotAskAgain;
      return result == Result.Success;
    }

    /// <summary>
    /// A missing file counts as writable. Otherwise the file is opened for read-write and closed at
    /// once; any exception is logged to the command line and treated as read-only or locked.
    /// </summary>
    private static bool FileIsReadonly(string fileName)
    {
      if (!File.Exists(fileName))
        return false;

      try
      {
        using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite))
          fs.Close();

        return false;
      }
      catch (Exception ex)
      {
        RhinoApp.WriteLine("FileIsReadonly exception caught:");
        RhinoApp.WriteLine(ex.Message);
        RhinoApp.WriteLine(ex.StackTrace);
        // File is readonly or locked
        return true;
      }
    }
    #endregion

    /// <summary>
    /// Prepares the model for editing Collection.EditItem: the edited instance is hidden, and every
    /// other object that is not a temporary copy is tagged as session-locked, recording whether it
    /// was already locked, then locked if it was normal.
    /// </summary>
    public void PrepareModelForInPlaceEdit()
    {
      var doc = Doc;
      if (doc == null)
        return;

      var item_to_edit = Collection.EditItem;
      if (item_to_edit == null)
        return;

      // Set nextRuntimeObjectSerialNumber under here in case someone adds new
      // geometry to the model (for instance, if an IDEF that's in the model
      // is used). By setting this value, we can easily tag new temporary
      // objects that need to be removed.
      Collection.InsertionPoint = Point3d.Origin;
      Collection.ModelPreparedForEdit = true;
      Collection.NextRuntimeObjectSerialNumber = RhinoObject.NextRuntimeSerialNumber;

      var all_objects = doc.Objects.FindByFilter(UndeletedObjects);
      foreach (var rhinoObject in all_objects)
      {
        var userData = BlockEditUserData.Get(rhinoObject);
        // Temporary copies are left untouched.
        if (userData != null && userData.TempObject)
          continue;

        if (item_to_edit.ReferenceId == rhinoObject.Id)
        {
          // keep track of all the instance definition references on this path
          // so we can restore them later.  This way any ON_UniqueTextureMapping
          // information that's stored will be preserved.
          Collection.TagTopLevelInstanceRef(rhinoObject as InstanceObject);

          // this is the instance definition being edited
          // just hide it instead of tracking all its data
          if (rhinoObject.Visible)
          {
            rhinoObject.CommitChanges();
            doc.Objects.Hide(rhinoObject, true);
          }
          continue;
        }

        // anything hidden or locked by the user should remain hidden and locked
        if (userData != null) // we've already tagged this object
        {
          // We tagged this object with this information.
          // Since the object shouldn't have been up-to-date when tagging, let's 
          // at least update it
          userData.SelectedIRef = false;
          userData.LockedObject = true;
          userData.TempObject = false;
        }
        else
        {
          BlockEditUserData.Attach(rhinoObject, false, false, true, false);
          userData = BlockEditUserData.Get(rhinoObject);
        }

        // Only normal objects are locked here; objects already locked or hidden keep their mode,
        // and WasLocked records whether that mode was Locked.
        if (rhinoObject.IsNormal)
        {
          if (userData != null)
            userData.WasLocked = false;
          rhinoObject.CommitChanges();
          doc.Objects.Lock(rhinoObject, true);
        }
        else if (userData != null)
        {
          userData.WasLocked = rhinoObject.Attributes.Mode == ObjectMode.Locked;
        }
      }
    }

    /// <summary>
    /// Appends temporary copies that are hidden, or locked without being marked removed or
    /// session-locked, to the caller's list, and reports whether this call added any; earlier
    /// entries stay.
    /// </summary>
    bool AnyTempObjectsHiddenOrLocked(ref List<RhinoObject> hiddenOrLockedObjects)
    {
      var doc = Doc;
      if (doc == null)
        return false;

      var num_in_array = hiddenOrLockedObjects.Count;
      var all_objects = doc.Objects.FindByFilter(UndeletedObjects);
      foreach (var rhinoObject in all_objects)
      {
        var userData = BlockEditUserData.Get(rhinoObject);
        if (userData == null || !userData.TempObject)
          continue;

        if (rhinoObject.IsHidden)
        {
          hiddenOrLockedObjects.Add(rhinoObject);
        }
        else if (rhinoObject.IsLocked && !userData.ItemWasRemoved && !userData.LockedObject)
        {
          hiddenOrLockedObjects.Add(rhinoObject);
        }
      }
      return (hiddenOrLockedObjects.Count - num_in_array) > 0;
    }

    /// <summary>
    /// Normal, locked and reference objects, but not hidden or deleted ones; used when toggling
    /// locks so hidden objects are left alone.
    /// </summary>
    static ObjectEnumeratorSettings NormalOrLockedObjects
    {
      get
      {
        return new ObjectEnumeratorSettings
        {
          DeletedObjects = false,
          ActiveObjects = true,
          ReferenceObjects = true,
          LockedObjects = true,
          HiddenObjects = false
        };
      }
    }

    /// <summary>
    /// Every undeleted object, hidden and locked ones included.
    /// </summary>
    static ObjectEnumeratorSettings UndeletedObjects
    {
      get
      {
        return new ObjectEnumeratorSettings
        {
          DeletedObjects = false,
          ActiveObjects = true,
          ReferenceObjects = true,
          HiddenObjects = true,
          LockedObjects = true          
        };
      }
    }

    #region "Update Block Definition"
    /// <summary>
    /// Refuses while a command blocks, otherwise runs the apply step as a scripted command and
    /// returns the result field, which stays Nothing unless ApplyInPlaceEditItemChangesCommand
    /// stored Success during that script.
    /// </summary>
    public Result ApplyInPlaceEditItemChanges(bool quietly)
    {
      if (IsACommandRunning(Localization.LocalizeString("Cannot update block definition while a command is running", 33), !quietly))
        return Result.Nothing;

      m_apply_in_place_edit_item_changes_command_result = Result.Nothing;
      RunCommand(BlockEdit.CommandToRun.ApplyInPlaceEditItemChanges);
      return m_apply_in_place_edit_item_changes_command_result;
    }

    /// <summary>
    /// Works on a copy of the current edit item and stores Success in the shared field only when
    /// UpdateBlock succeeds; with no edit item it reports Nothing.
    /// </summary>
    public Result ApplyInPlaceEditItemChangesCommand(RunMode mode)
    {
      m_apply_in_place_edit_item_changes_command_result = Result.Nothing;

      var item_to_update = Collection.EditItem;
      if (item_to_update == null)
        return m_apply_in_place_edit_item_changes_command_result;

      var update_item = new EditItem(item_to_update);
      if (UpdateBlock(update_item, false))
        m_apply_in_place_edit_item_changes_command_result = Result.Success;

      return m_apply_in_place_edit_item_changes_command_result;
    }

    /// <summary>
    /// Rebuilds the edited definition from the model. Each undeleted object is sorted into context
    /// to restore, removed items to release, objects to drop, and objects whose transformed
    /// duplicates become the new geometry, with the kept originals deleted from the model.
    /// Everything runs with event watchers off, and the definition change happens inside
    /// UndoHelper.
    /// </summary>
    bool UpdateBlock(EditItem itemToUpdate, bool quietly)
    {
      var doc = Doc;
      if (doc == null)
        return false;

      var item_to_update = new EditItem(itemToUpdate);

      // Deleted definitions are skipped in the lookup; the index is used for the nested-use test
      // below.
      var idef = doc.InstanceDefinitions.Find(item_to_update.DefinitionId, true);
      if (idef == null)
        return false;

      var block_def_index = idef.Index;

      var hiddenOrLockedObjects = new List<RhinoObject>();
      // With quietly set the answer is taken as Yes, so the objects are left out of the
      // definition. No shows and unlocks them before collecting.
      if (AnyTempObjectsHiddenOrLocked(ref hiddenOrLockedObjects))
      {                 
        var valRet = ShowMessageResult.Yes;
        if (!quietly)
          valRet = Dialogs.ShowMessage(Localization.LocalizeString("This block contains hidden or locked objects, hidden\nor locked objects are not supported in block definitions.\n\nLeave objects hidden or locked and remove them from\nthe block definition?", this, 34), Localization.LocalizeString("Block Edit", this, 35), ShowMessageButton.YesNo, ShowMessageIcon.Question);

        // If the user answers No, the flagged objects are shown and unlocked so they are collected
        // into the definition.
        if (valRet != ShowMessageResult.Yes)
        {
          foreach (var obj in hiddenOrLockedObjects)
          {
            if (obj.IsHidden || obj.IsLocked)
            {
              obj.CommitChanges();
              obj.Document?.Objects.Show(obj, true);
              obj.Document?.Objects.Unlock(obj, true);
            }
          }
          doc.Views.Redraw();
        }
      }

      // duplicate the objects that need to go into the updated instance definition
      var insertion_point_to_origin_transform = item_to_update.DuplicateTransform;
      // The inverse maps model positions back into definition space; a singular transform falls
      // back to identity.
      Transform origin_to_insertion_transform;
      if (!insertion_point_to_origin_transform.TryGetInverse(out origin_to_insertion_transform))
        origin_to_insertion_transform = Transform.Identity;

      insertion_point_to_origin_transform = item_to_update.DuplicateTransform;
      // Breps are flipped below when the placement reverses orientation.
      var mirrored = insertion_point_to_origin_transform.SimilarityType == TransformSimilarityType.OrientationReversing;

      // Compute an appropriate transform for what's going into the IDEF
      // This is a forward transform from the insertion point
      var collection = Collection;
      // The insertion point is stored in definition space, so translating by its negative after
      // the inverse moves that point to the definition origin: an insertion point at (5, 0, 0)
      // shifts every object by (-5, 0, 0). The translation is on the left, so it applies after the
      // inverse.
      if (Collection.InsertionPoint != Point3d.Origin)
      {
        var insert = collection.InsertionPoint;
        origin_to_insertion_transform = Transform.Translation(Point3d.Origin - insert) * origin_to_insertion_transform;
      }

      // Watchers stay off for the deletes and restores below and are turned back on along every
      // exit path, the early return included.
      using (new DisableEventWatcher(this))
      {
        // get all the objects we need to keep from this instance reference and delete the entire instance reference
        var all_objects = doc.Objects.FindByFilter(UndeletedObjects);

        // update some cached visual information so the IDEF will show up correctly
        // when first placed in the model (new UUID will be assigned)
        // Duplication of the objects should be done in a undo record so we can perform
        // the update & refresh in the same undo record
        var new_idef_geom = new List<GeometryBase>();
        var new_idef_attrs = new List<ObjectAttributes>();
        foreach (var rhinoObject in all_objects)
        {
          var userData = BlockEditUserData.Get(rhinoObject);
          var ud_from_temp = new BlockEditUserData();
          var ud_from_temp_valid = false;
          if (userData != null)
          {
            // Objects tagged as the selected reference or as session-locked are restored with
            // destroy on, so temporary ones are deleted, and none of them is collected.
            if (userData.SelectedIRef || userData.LockedObject)
            {
              // This block reference got in here somehow  
              // Restore the IRef object to previous state
              RestoreObjectToPreviousState(rhinoObject, userData, true);
              continue;
            }

            // See if this object was under in-place-edit
            ud_from_temp_valid = true;
            // The tag is copied before it is deleted so ItemWasRemoved can still be checked below.
            ud_from_temp.From(userData);
            if (ud_from_temp.ItemWasRemoved)
            {
              // The user removed this temp object.
              rhinoObject.CommitChanges();
              rhinoObject.Document?.Objects.Show(rhinoObject, true);
              rhinoObject.Document?.Objects.Unlock(rhinoObject, true);
            }
            // Remove the userData
            BlockEditUserData.Delete(rhinoObject);
          }

          // Hidden, locked and light objects are left out of the definition; only an untagged
          // light, still normal here, is deleted from the model.
          if (!rhinoObject.IsNormal || rhinoObject.ObjectType == ObjectType.Light)
          {
            // item is hidden, locked, deleted or a light - leave it out
            if (!ud_from_temp_valid && rhinoObject.IsNormal)
              doc.Objects.Delete(rhinoObject, quietly, true);
            continue;
          }

          // Do not include other copies of the instance definition; doing so
          // would place another copy of the instance definition in the IDEF being updated

          // Allow copies of the instance definition if they're hidden, locked or deleted
          // since those copies won't get carried into the IDEF
          var iref = rhinoObject as InstanceObject;
          // Instances of the edited definition, or of definitions that use it, would put the block
          // inside itself; tagged ones are skipped and untagged ones are deleted.
          if (iref != null)
          {
            var block = iref.InstanceDefinition;
            if (block != null
                && (item_to_update.DefinitionId == block.Id || block.UsesDefinition(block_def_index) != 0))
            {
              if (ud_from_temp_valid || !rhinoObject.IsNormal)
                continue;
              doc.Objects.Delete(rhinoObject, quietly, true);
              continue;
            }
          }

          // This is an object we want to keep - copy it over
          if (!ud_from_temp.ItemWasRemoved)
          {
            var new_geom = rhinoObject.DuplicateGeometry();
            var hatch = new_geom as Hatch;
            if (hatch != null)
            {
              hatch.ScalePattern(origin_to_insertion_transform);
              var pt = hatch.BasePoint;
              pt.Transform(origin_to_insertion_transform);
              hatch.BasePoint = pt;

              // Win32 version uses angle between X axis and hatch direction to set pattern angle
              // (in XyHatch::GetStandardAttributenew method)
              // because this angle changes during transformation of hatch, we need to update hatch's angle
              var fill_angle = hatch.PatternRotation;
              var c = Math.Cos(fill_angle);
              var s = Math.Sin(fill_angle);
              var plane = hatch.Plane;
              var v = plane.PointAt(s, c) - plane.Origin;
              v.Unitize();
              plane.Transform(origin_to_insertion_transform);
              s = plane.XAxis * v;
              c = plane.YAxis * v;
              fill_angle = Math.Atan2(s, c);
              hatch.PatternRotation = fill_angle;
            }

            // Text with a known dimension style is transformed with that style; any other
            // geometry, first flipped if it is a Brep under a mirroring placement, is transformed
            // directly.
            var txt = new_geom as TextEntity;
            var dimstyle = txt == null ? null : doc.DimStyles.Find(txt.DimensionStyleId, true);
            if (dimstyle != null)
              txt.Transform(origin_to_insertion_transform, dimstyle);
            else
            {
              // If the instance has been mirrored, mirror the brep objects also
              var brep_to_flip = new_geom as Brep;
              if (brep_to_flip != null && mirrored)
                brep_to_flip.Flip();
              new_geom.Transform(origin_to_insertion_transform);
            }

            new_idef_geom.Add(new_geom);

            // Attributes are duplicated and transformed with the geometry, and the original object
            // is deleted once collected.
            var obj_atts = rhinoObject.Attributes.Duplicate();
            obj_atts.Transform(origin_to_insertion_transform);
            new_idef_attrs.Add(obj_atts);

            // Delete this object from the list since we need to recreate the block anyway
            doc.Objects.Delete(rhinoObject, quietly, true);
          }
        }

        // With nothing collected the definition is left unchanged; objects already deleted or
        // restored above stay that way.
        if (new_idef_geom.Count < 1)
        {
          DisplayMessage(Localization.LocalizeString("The block was not modified, it must contain at least one object.", this, 36));
          return false;
        }
        using (new UndoHelper(doc, this))
        {
          // Source archive and update type are read before ModifyGeometry and written back after
          // it succeeds, with a null archive passed as an empty path.
          var source_archive = idef.SourceArchive;
          var up_type = idef.UpdateType;
          var modified = doc.InstanceDefinitions.ModifyGeometry(block_def_index, new_idef_geom, new_idef_attrs);
          if (modified)
            doc.InstanceDefinitions.ModifySourceArchive(block_def_index, Rhino.FileIO.FileReference.CreateFromFullPath(source_archive ?? string.Empty), up_type, false);
          return modified;
        }
      }
    }
    #endregion
    #region "In Place Edit Command Helpers"
    /// <summary>
    /// Only instance references are recorded, keyed by the source id.
    /// </summary>
    void AddObjectToRemapArray(RhinoObject sourceObject, RhinoObject newObject)
    {
      if (sourceObject == null || newObject == null)
        return;
      if (sourceObject.ObjectType != ObjectType.InstanceReference)
        return;
      AddObjectToRemapArray(sourceObject.Id, newObject.Id);
    }

    /// <summary>
    /// An existing entry for the same original is reused, so each original id maps to its latest
    /// copy.
    /// </summary>
    void AddObjectToRemapArray(Guid sourceObject, Guid newObject)
    {
      var cur = GetRemap(sourceObject, false);
      var remap = cur ?? new RemapInstanceRef();
      remap.Original = sourceObject;
      remap.Remap = newObject;
      if (remap != cur)
        m_remap_array.Add(remap);
    }

    RemapInstanceRef GetRemap(Guid uuid, bool isRemapId)
    {
      // isRemapId chooses whether uuid is matched against the copy id or the original id; the
      // first match wins.
      return m_remap_array.FirstOrDefault(map => (isRemapId && uuid == map.Remap) || (!isRemapId && uuid == map.Original));
    }

    /// <summary>
    /// Follows the chain from original to copy to copy of that copy and returns the last link
    /// found, or null. With entries A to B and B to C, starting from A returns the B to C entry.
    /// </summary>
    public RemapInstanceRef GetTopRemap(Guid uuid, bool isRemapId)
    {
      RemapInstanceRef returnVal = null;
      for (var remap = GetRemap(uuid, isRemapId); remap != null; remap = GetRemap(remap.Remap, false))
        returnVal = remap;
      return returnVal;
    }
    #endregion

    /// <summary>
    /// Wraps each sub-command. The sub-command flag keeps the current command from counting as
    /// blocking, an optional running-command check returns Nothing, and a missing edit item is
    /// reported and returns Nothing before proc runs.
    /// </summary>
    private Result RunSubCommand(RunMode mode, bool checkForRunningCommand, RunSubCommandDelegate proc)
    {
      using (new InPlaceEditSubCommandFlag())
      {
        if (checkForRunningCommand)
        {
          if (IsACommandRunning(Localization.LocalizeString("Cannot add objects while a command is running", this, 37),
            mode == RunMode.Interactive))
            return Result.Nothing;
        }

        var item = Collection.EditItem;
        if (item == null)
        {
          var message = Localization.LocalizeString("Not currently editing a block\n", this, 38);
          if (mode == RunMode.Interactive)
            DisplayMessage(message);
          else
            RhinoApp.WriteLine(message);
          return Result.Nothing;
        }

        return proc(mode, item);
      }
    }

    public Result PickInsertionPoint(RunMode mode)
    {
      return RunSubCommand(mode, false, PickInsertionPointHelper);
    }

    /// <summary>
    /// The insertion point is kept in definition space, so it is shown in the model through
    /// DuplicateTransform and the picked point is mapped back through its inverse. If the item sits
    /// at a translation of (10, 0, 0) and the user picks (12, 0, 0), then (2, 0, 0) is stored.
    /// Pressing Enter keeps the old point and returns Nothing.
    /// </summary>
    private Result PickInsertionPointHelper(RunMode mode, EditItem currentItem)
    {
      var gp = new GetPoint();
      gp.SetCommandPrompt(Localization.LocalizeString("Insertion point", this, 39));
      gp.AcceptNothing(true);

      var pt = Collection.InsertionPoint;
      pt.Transform(currentItem.DuplicateTransform);
      gp.DrawLineFromPoint(pt, true);
      gp.EnableDrawLineFromPoint(true);
      gp.Get();

      if (gp.Result() == GetResult.Nothing)
        return Result.Nothing;

      if (gp.CommandResult() != Result.Success)
        return gp.CommandResult();

      pt = gp.Point();
      Transform xform;
      if (!currentItem.DuplicateTransform.TryGetInverse(out xform))
        xform = Transform.Identity;

      pt.Transform(xform);
      Collection.InsertionPoint = pt;
      return Result.Success;
    }

    public Result AddObjects(RunMode mode)
    {
      return RunSubCommand(mode, true, AddObjectsHelper);
    }
    /// <summary>
    /// Before selection, temporary copies are locked, session-locked objects other than the edited
    /// instance and instances of its definition are shown and unlocked, and untagged objects are
    /// locked, so only surrounding model objects can be picked. Picked objects are duplicated
    /// untagged and in normal mode, and the helper puts the locks back afterwards.
    /// </summary>
    Result AddObjectsHelper(RunMode mode, EditItem currentItem)
    {
      var doc = Doc;
      var idef = doc.InstanceDefinitions.Find(currentItem.DefinitionId, true);
      // -1 when the definition is missing, and UsesDefinition is then called with -1.
      var definitonIndex = (idef == null) ? -1 : idef.Index;

      // We need to restore our temp objects to be locked, and
      // we don't want the user trying to select those
      foreach (var obj in doc.Objects.FindByFilter(NormalOrLockedObjects))
      {
        var ud = BlockEditUserData.Get(obj);
        if (ud != null)
        {
          // see if we need to restore the locked/hidden state of the object
          if (!obj.IsLocked && ud.TempObject)
          {
            obj.CommitChanges();
            doc.Objects.Lock(obj, true);
          }
          else if (obj.IsLocked && !ud.TempObject && !ud.SelectedIRef && obj.Id!=currentItem.ReferenceId) // no need to unlock the instance being edited
          {
            // make sure we don't unlock instances of the instance being edited
            var iref = obj as InstanceObject;
            if (iref != null)
            {
              var block = iref.InstanceDefinition;
              if ((block != null && currentItem.DefinitionId == block.Id)
                  || (block != null && block.UsesDefinition(definitonIndex) != 0))
                continue;
            }
            obj.CommitChanges();
            obj.Document?.Objects.Show(obj, true);
            obj.Document?.Objects.Unlock(obj, true);
          }
        }
        else if (!obj.IsLocked)
        {
          obj.CommitChanges();
          obj.Document?.Objects.Lock(obj, true);
        }
      }
      doc.Views.Redraw();

      using (new AddObjectesDisposableHelper(doc))
      {
        var go = new GetObject();
        go.SetCommandPrompt(Localization.LocalizeString("Select objects to add to block", this, 40));
        go.AcceptNothing(true);
        // Repeats on options; Enter with nothing picked returns Nothing, and a cancel returns the
        // command result.
        do
        {
          go.GetMultiple(1, 0);
          if (go.Result() == GetResult.Nothing)
            return Result.Nothing;
          if (go.CommandResult() != Result.Success)
            return go.CommandResult();
        } while (go.Result() == GetResult.Option);

        foreach (var obj_ref in go.Objects())
        {
          var rhinoObject = obj_ref.Object();
          if (rhinoObject == null)
            continue;

          // Instances of the edited definition, or of one that uses it, are skipped so the block
          // cannot contain itself.
          if (rhinoObject.ObjectType == ObjectType.InstanceReference)
          {
            var iref = rhinoObject as InstanceObject;
            if (iref != null)
            {
              var block = iref.InstanceDefinition;
              if ((block != null && currentItem.DefinitionId == block.Id)
                  || (block != null && block.UsesDefinition(definitonIndex) != 0))
                continue;
            }
          }

          var geom = rhinoObject.DuplicateGeometry();
          if (geom != null)
          {
            var attribs = rhinoObject.Attributes.Duplicate();
            // The copy's attributes lose the session tag and are forced to normal mode, so
            // UpdateBlock treats the duplicate as an untagged object of the edit.
            BlockEditUserData.Delete(attribs);
            attribs.Mode = ObjectMode.Normal;

            var iref_existing = rhinoObject as InstanceObject;
            try
            {
              if (iref_existing == null)
              {
                doc.Objects.Add(geom, attribs);
              }
              else
              {
                var block = iref_existing.InstanceDefinition;
                doc.Objects.AddInstanceObject(block.Index, iref_existing.InstanceXform, attribs);
              }
            }
            catch (Exception)
            {
              // If adding throws, the duplicated geometry is disposed and the loop goes on.
              geom.Dispose();
            }
          }

          rhinoObject.Select(false);
        }
        doc.Views.Redraw();
      }
      return Result.Success;
    }

    public Result RemoveObjects(RunMode mode)
    {
      return RunSubCommand(mode, true, RemoveObjectsHelper);
    }
    /// <summary>
    /// Marks each picked object as removed while keeping its other tag flags, then locks it;
    /// UpdateBlock later shows and unlocks removed temporary copies and leaves them out of the
    /// definition.
    /// </summary>
    private Result RemoveObjectsHelper(RunMode mode, EditItem currentItem)
    {
      var go = new GetObject();
      go.SetCommandPrompt(Localization.LocalizeString("Select objects to remove from block", this, 41));
      go.AcceptNothing(true);
      do
      {
        go.GetMultiple(1, 0);
        if (go.Result() == GetResult.Nothing)
          return Result.Nothing;
        if (go.CommandResult() != Result.Success)
          return go.CommandResult();
      } while (go.Result() == GetResult.Option);

      foreach (var obj_ref in go.Objects())
      {
        var rhinoObject = obj_ref.Object();
        if (rhinoObject == null)
          continue;

        var ud = BlockEditUserData.Get(rhinoObject);
        var selectedIRef = false;
        var tempObject = false;
        var lockedObject = false;
        if (ud != null)
        {
          selectedIRef = ud.SelectedIRef;
          tempObject = ud.TempObject;
          lockedObject = ud.LockedObject;
        }

        BlockEditUserData.Attach(rhinoObject, selectedIRef, tempObject, lockedObject, true);
        rhinoObject.CommitChanges();
        rhinoObject.Document?.Objects.Lock(rhinoObject, true);
      }

      Doc.Views.Redraw();
      return Result.Success;
    }

    /// <summary>
    /// Turns the instance event handlers off for its lifetime and back on at disposal only if they
    /// were on at construction.
    /// </summary>
    class DisableEventWatcher : IDisposable
    {
      private readonly bool m_was_enabled;
      private readonly Editor m_editor;

      public DisableEventWatcher(Editor editor)
      {
        m_editor = editor;
        m_was_enabled = editor.m_event_watchers_enabled;
        m_editor.DisableEventWatchers();
      }

      public void Dispose()
      {
        if (m_was_enabled)
          m_editor.EnableEventWatchers();
      }
    }

    /// <summary>
    /// Scope for InPlaceEdit: construction resets the remap list and collection and marks the
    /// session and its command as running; disposal always clears the command flag and, unless
    /// Success was set, ends the session, empties the collection and redraws.
    /// </summary>
    class InPlaceEditHelper : IDisposable
    {
      private readonly Editor m_editor;

      public InPlaceEditHelper(Editor editor)
      {
        m_editor = editor;
        m_editor.m_remap_array.Clear();
        m_editor.Collection.CopyFrom(new EditItemCollection(m_editor.DocSerialNumber));
        m_editor.m_in_place_edit = true;
        m_editor.m_in_in_place_edit_run_command = true;
      }

      public void Dispose()
      {
        if (!Success)
        {
          m_editor.m_in_place_edit = false;
          m_editor.ClearInPlaceEditCollection();
          var doc = Doc;
          doc?.Views.Redraw();
        }
        m_editor.m_in_in_place_edit_run_command = false;
      }

      private RhinoDoc Doc
      {
        get { return m_editor.Doc; }
      }

      public bool Success { private get; set; }
    }

    /// <summary>
    /// On disposal after AddObjects, re-locks session-locked objects that were unlocked, and shows
    /// and unlocks every other locked non-hidden object, then redraws. The document is held by
    /// serial number and looked up again at disposal.
    /// </summary>
    class AddObjectesDisposableHelper : IDisposable
    {
      private uint m_doc_sn;
      public AddObjectesDisposableHelper(RhinoDoc doc)
      {
        Doc = doc;
      }

      public void Dispose()
      {
        foreach (var obj in Doc.Objects.FindByFilter(NormalOrLockedObjects))
        {
          var ud = BlockEditUserData.Get(obj);
          if (ud != null && ud.LockedObject)
          {
            if (!obj.IsLocked)
            {
              obj.CommitChanges();
              obj.Document?.Objects.Lock(obj, true);
            }
          }
          else if (obj.IsLocked)
          {
            obj.CommitChanges();
            obj.Document?.Objects.Show(obj, true);
            obj.Document?.Objects.Unlock(obj, true);
          }
        }
        Doc.Views.Redraw();
      }

      private RhinoDoc Doc
      {
        get { return m_doc_sn == 0 ? null : RhinoDoc.FromRuntimeSerialNumber(m_doc_sn); }
        set { m_doc_sn = (value == null) ? 0 : value.RuntimeSerialNumber; }
      }
    }
    #region save editItem collections
    /// <summary>
    /// Both undo counters are set from the document when InPlaceEdit starts; OnUndoRedo compares
    /// undo steps against the starting one.
    /// </summary>
    public uint NextUndoRecordSerialNumber { get; set; }
    public uint StartingUndoRecordSerialNumber { get; set; }
    #endregion
    private delegate Result RunSubCommandDelegate(RunMode mode, EditItem currentItem);

    public bool InPlaceEditIsRunning { get { return m_in_place_edit; } }

    /// <summary>
    /// Staged collection per document, consumed and cleared by OnEndOpenDocument and cleared by
    /// OnCloseDocumentEvent.
    /// </summary>
    public EditItemCollection ReadCollection
    {
      get { return EditItemCollection.GetReadCollection(m_doc_serial_number); }
      set { EditItemCollection.SetReadCollection(m_doc_serial_number, value); }
    }

    /// <summary>
    /// The live collection is looked up per document on each access rather than stored in the
    /// editor.
    /// </summary>
    public EditItemCollection Collection => EditItemCollection.Get(m_doc_serial_number);


    #endregion
  }
}
