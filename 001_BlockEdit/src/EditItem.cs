/*
 * A node in a tree of block instances shown in an Eto tree grid, holding one instance reference,
 * its definition, the ids of its parents, uniform-scale and link-style flags, and its own and
 * accumulated parent transforms. Nested instances live in the child list, which the grid reads
 * through Count, the indexer, Text and Image. The Rebuild methods refill that list from the
 * definition's nested instance objects through the Editor for the same document serial number.
 * Edit and EditLinked combine the item's own flags with its parent's to decide whether in-place or
 * external editing may start. WriteDocument and ReadDocument save and load the whole subtree
 * recursively in nested 3dm chunks.
 */
using Eto.Drawing;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.UI;
using System;
using System.Collections.Generic;

namespace BlockEdit
{
  internal class EditItem : Eto.Forms.ITreeGridItem<Eto.Forms.ITreeGridItem>, Eto.Forms.ITreeItem<Eto.Forms.ITreeGridItem>
  {
    /// <summary>
    /// Each value except Invalid indexes the 10-slot image cache, so Invalid (value 10) must stay
    /// last and must never be used as an index.
    /// </summary>
    public enum ImageId
    {
      HasNestedListExpanded,
      HasNestedCollapsed,
      NonUniformScale,
      SingleInstance,
      LinkedExpanded,
      LinkedCollapsed,
      Linked,
      LinkedAndEmbedExpanded,
      LinkedAndEmbedCollapsed,
      LinkedAndEmbed,
      Invalid
    };

    /// <summary>
    /// Chunk typecodes for the item record and its child table. WriteDocument and ReadDocument must
    /// use the same values, or saved trees cannot be read back.
    /// </summary>
    const uint ItemChunkTypecode = 0x40008000;
    const uint AnonymousTableTypecode = 0x10000000;
    const uint RecordTypecode = 0x20000000;
    const uint EndOfTableTypecode = 0xFFFFFFFF;
    const uint ShortEndOfTableTypecode = 0x7FFF;

    /// <summary>
    /// Expanded starts true only in this constructor. The copy constructor leaves it at the default
    /// false.
    /// </summary>
    public EditItem(uint docSerialNumber)
    {
      DocSerialNumber = docSerialNumber;
      Expanded = true;
      Construct();
    }

    /// <summary>
    /// Construct assigns a fresh Id, but CopyFrom then overwrites it with the source's Id, so a
    /// copy shares its Id and Key with the original.
    /// </summary>
    public EditItem(EditItem source)
    {
      Construct();
      DocSerialNumber = source.DocSerialNumber;
      CopyFrom(source);
    }

    /// <summary>
    /// The defaults make a new item editable: uniform scale, updatable link style, not
    /// linked-and-embedded, identity transforms. ReadDocument relies on them when an archive with
    /// minor version 0 lacks the link flags.
    /// </summary>
    private void Construct()
    {
      Id = System.Guid.NewGuid();
      ParentId = System.Guid.Empty;
      DefinitionId = System.Guid.Empty;
      ReferenceParentId = System.Guid.Empty;
      DefinitionParentId = System.Guid.Empty;
      ReferenceIsUniformScale = true;
      LinkStyleAllowsUpdating = true;
      LinkedAndEmbedded = false;
      ParentLinkedAndEmbedded = false;
      ReferenceParentIsUniformScale = true;
      ParentLinkStyleAllowsUpdating = true;
      XForm = Transform.Identity;
      XFormParent = Transform.Identity;
    }

    /// <summary>
    /// A per-instance lazy cache filled by GetImage. Ten slots cover every ImageId before Invalid.
    /// </summary>
    readonly Eto.Drawing.Image[] m_image_list = new Eto.Drawing.Image[10];

    /// <summary>
    /// The getter falls back to a localized placeholder when the name is blank.
    /// </summary>
    public System.String Text
    {
      get
      {
        if (string.IsNullOrWhiteSpace(DefinitionName))
        {
          return Localization.LocalizeString("UnNamed block reference", this, 6);
        }
        return DefinitionName;
      }
      // A rename reaches the document before the cached name changes. Blank input, an unchanged
      // name after trimming, a missing document or definition, or a failed Modify all leave
      // DefinitionName as it was.
      set
      {
        if (string.IsNullOrWhiteSpace(value))
          return;
        value = value.Trim();
        if (value.Equals(DefinitionName, System.StringComparison.Ordinal))
          return;

        var doc = Doc;
        if (doc == null)
          return;

        var idef = doc.InstanceDefinitions.Find(this.DefinitionId, true);
        if (idef == null)
          return;

        if (!doc.InstanceDefinitions.Modify(idef, value, idef.Description, false))
          return;

        this.DefinitionName = value;
      }
    }

    public System.String Key
    {
      get
      {
        // Key comes from Id, so items copied with CopyFrom share a key with their source.
        return Id.ToString();
      }
    }

    public Eto.Drawing.Image Image
    {
      // Non-uniform scale takes priority over link state. For example, a linked reference whose
      // parent is non-uniformly scaled shows the NonUniformScale image. The expanded variants
      // apply only when the item is expanded and has at least one child.
      get
      {
        bool expanded = Expanded && (Children.Count > 0);
        ImageId imageIndex = expanded ? ImageId.HasNestedListExpanded : ImageId.SingleInstance;
        if (!ReferenceIsUniformScale || !ReferenceParentIsUniformScale)
          imageIndex = ImageId.NonUniformScale;
        else if (!LinkStyleAllowsUpdating || !ParentLinkStyleAllowsUpdating)
        {
          if (LinkedAndEmbedded)
            imageIndex = expanded ? ImageId.LinkedAndEmbedExpanded : ImageId.LinkedAndEmbed;
          else
            imageIndex = expanded ? ImageId.LinkedExpanded : ImageId.Linked;
        }
        return GetImage(imageIndex);
      }
    }
    /// <summary>
    /// Each image is loaded from embedded resources on first request and reused afterwards. Invalid
    /// returns null before the array is touched, because its value 10 is past the last slot.
    /// </summary>
    Eto.Drawing.Image GetImage(ImageId id)
    {
      if (id == ImageId.Invalid)
        return null;
      var rc = m_image_list[(int)id];
      if (rc != null)
        return rc;

      switch (id)
      {
        case ImageId.HasNestedListExpanded:
          m_image_list[(int)id] = BlockEditPlugIn.GetImage("BlockEdit.resources.HasNestedListExpanded.png");
          break;
        case ImageId.HasNestedCollapsed:
          m_image_list[(int)id] = BlockEditPlugIn.GetImage("BlockEdit.resources.HasNestedCollapsed.png");
          break;
        case ImageId.NonUniformScale:
          m_image_list[(int)id] = BlockEditPlugIn.GetImage("BlockEdit.resources.NonUniformScale.png");
          break;
        case ImageId.SingleInstance:
          m_image_list[(int)id] = BlockEditPlugIn.GetImage("BlockEdit.resources.SingleInstance.png");
          break;
        case ImageId.LinkedExpanded:
          m_image_list[(int)id] = BlockEditPlugIn.GetImage("BlockEdit.resources.LinkedExpanded.png");
          break;
        case ImageId.LinkedCollapsed:
          m_image_list[(int)id] = BlockEditPlugIn.GetImage("BlockEdit.resources.LinkedCollapsed.png");
          break;
        case ImageId.Linked:
          m_image_list[(int)id] = BlockEditPlugIn.GetImage("BlockEdit.resources.Linked.png");
          break;
        case ImageId.LinkedAndEmbedExpanded:
          m_image_list[(int)id] = BlockEditPlugIn.GetImage("BlockEdit.resources.LinkedAndEmbedExpanded.png");
          break;
        case ImageId.LinkedAndEmbedCollapsed:
          m_image_list[(int)id] = BlockEditPlugIn.GetImage("BlockEdit.resources.LinkedAndEmbedCollapsed.png");
          break;
        case ImageId.LinkedAndEmbed:
          m_image_list[(int)id] = BlockEditPlugIn.GetImage("BlockEdit.resources.LinkedAndEmbed.png");
          break;
      }
      return m_image_list[(int)id];
    }

    public int Count
    {
      get
      {
        return m_child_items.Count;
      }
    }

    /// <summary>
    /// An out-of-range index returns null instead of throwing.
    /// </summary>
    public Eto.Forms.ITreeGridItem this[int index]
    {
      get
      {
        if (index < 0 || index >= m_child_items.Count)
          return null;
        return m_child_items[index];
      }
    }

    public bool Expanded { get; set; }
    /// <summary>
    /// Expandable depends only on having children and ignores the Expanded flag.
    /// </summary>
    public bool Expandable
    {
      get
      {
        return Count > 0;
      }
    }

    public Eto.Forms.ITreeGridItem Parent { get; set; }
    public System.UInt32 DocSerialNumber { get; private set; }
    /// <summary>
    /// The document is looked up again from the serial number on every access and can be null,
    /// which is why callers check it first.
    /// </summary>
    public RhinoDoc Doc
    {
      get { return RhinoDoc.FromRuntimeSerialNumber(DocSerialNumber); }
    }

    public string DefinitionName { get; set; }
    public System.Guid Id { get; protected set; }
    public System.Guid ParentId { get; set; }
    public System.Guid ReferenceId { get; set; }
    public bool ReferenceIsUniformScale { get; set; }
    public bool ReferenceParentIsUniformScale { get; set; }
    public bool LinkStyleAllowsUpdating { get; set; }
    public bool ParentLinkStyleAllowsUpdating { get; set; }
    public bool LinkedAndEmbedded { get; set; }
    public bool ParentLinkedAndEmbedded { get; set; }
    public Guid DefinitionId { get; set; }
    public Guid ReferenceParentId { get; set; }
    public Guid DefinitionParentId { get; set; }
    public Transform XForm { get; set; }
    public Transform XFormParent { get; set; }

    /// <summary>
    /// The live list is returned, not a copy, so callers that change it change this item's tree.
    /// </summary>
    public List<EditItem> Children
    {
      get { return m_child_items; }
    }

    /// <summary>
    /// List of nested child item instances.
    /// </summary>
    List<EditItem> m_child_items = new List<EditItem>();

    /// <summary>
    /// The parent's accumulated transform is applied after the item's own transform.
    /// RebuildNestedRefList passes the same product down to nested items.
    /// </summary>
    public Transform DuplicateTransform
    {
      get { return XFormParent * XForm; }
    }

    /// <summary>
    /// This is a deep copy: each child is rebuilt recursively with new EditItem and CopyFrom, and
    /// keeps its source's Id. DocSerialNumber, Expanded and Parent are not copied onto this item.
    /// </summary>
    public void CopyFrom(EditItem source)
    {
      this.DefinitionName = source.DefinitionName;
      this.Id = source.Id;
      this.ParentId = source.ParentId;
      this.ReferenceId = source.ReferenceId;
      this.ReferenceIsUniformScale = source.ReferenceIsUniformScale;
      this.ReferenceParentIsUniformScale = source.ReferenceParentIsUniformScale;
      this.LinkStyleAllowsUpdating = source.LinkStyleAllowsUpdating;
      this.ParentLinkStyleAllowsUpdating = source.ParentLinkStyleAllowsUpdating;
      this.LinkedAndEmbedded = source.LinkedAndEmbedded;
      this.ParentLinkedAndEmbedded = source.ParentLinkedAndEmbedded;
      this.DefinitionId = source.DefinitionId;
      this.ReferenceParentId = source.ReferenceParentId;
      this.DefinitionParentId = source.DefinitionParentId;
      this.XForm = source.XForm;
      this.XFormParent = source.XFormParent;

      this.m_child_items.Clear();
      foreach (EditItem item in source.m_child_items)
      {
        EditItem new_item = new EditItem(source.DocSerialNumber);
        new_item.CopyFrom(item);
        this.m_child_items.Add(new_item);
      }
    }

    /// <summary>
    /// Objects are appended, not replaced. The result is true only if this call added at least one
    /// object, so an empty definition returns false even when the list already held items.
    /// </summary>
    public bool GetIDefObjects(ref List<RhinoObject> itemObjectsOut)
    {
      var doc = Doc;
      if (doc == null)
        return false;

      var definition = doc.InstanceDefinitions.Find(DefinitionId, true);
      if (definition == null)
        return false;
      int original_count = itemObjectsOut.Count;

      var objs = definition.GetObjects();
      if (objs != null && objs.Length > 0)
        itemObjectsOut.AddRange(objs);

      return itemObjectsOut.Count > original_count;
    }

    /// <summary>
    /// The search is depth-first and pre-order over descendants only, and returns the first match.
    /// This item's own ReferenceId is never compared.
    /// </summary>
    public EditItem FindRefItem(Guid id)
    {
      foreach (EditItem item in this.Children)
      {
        if (item.ReferenceId == id)
          return item;
        EditItem rc = item.FindRefItem(id);
        if (rc != null)
          return rc;
      }
      return null;
    }


    /// <summary>
    /// The negative codes tell failures apart: -1 means no document, -2 means the reference is not
    /// an instance object, and -3 means it has no definition. Children are cleared before any
    /// check, so every failure leaves this item with no children.
    /// </summary>
    public int RebuildNestedRefList()
    {
      Children.Clear();
      var doc = Doc;
      if (doc == null)
        return -1;

      InstanceObject instanceObject = doc.Objects.Find(ReferenceId) as InstanceObject;
      if (instanceObject == null)
        return -2;

      InstanceDefinition definition = instanceObject.InstanceDefinition;
      if (definition == null)
        return -3;

      return RebuildNestedRefList(definition);
    }

    /// <summary>
    /// Here 0 means either a null definition or no Editor, which cannot be told apart from a
    /// definition with no nested instances.
    /// </summary>
    public int RebuildNestedRefList(InstanceDefinition definition)
    {
      if (definition == null)
        return 0;
      Editor editor = Editor.Get(DocSerialNumber);
      if (editor == null)
        return 0;

      Children.Clear();

      RhinoObject[] objects = definition.GetObjects();
      // Only nested instance objects produce child items. The flags passed down are combined with
      // AND across this item and its parent, so one non-uniform or non-updatable ancestor marks
      // the whole branch below it.
      foreach (RhinoObject obj in objects)
      {
        if (obj == null)
          continue;

        InstanceObject definitionObj = obj as InstanceObject;
        if (definitionObj == null)
          continue;

        editor.ProcessIObj(Id, ReferenceId, DefinitionId, ReferenceIsUniformScale && ReferenceParentIsUniformScale, LinkStyleAllowsUpdating && ParentLinkStyleAllowsUpdating, ParentLinkedAndEmbedded, XFormParent * XForm, definitionObj, ref m_child_items);
      }
      return Children.Count;
    }


    /// <summary>
    /// Each failing check overwrites the message, so the last failing check decides what is
    /// reported. For example, an item that is non-uniformly scaled and has a linked parent reports
    /// the linked-parent message.
    /// </summary>
    public bool Edit(ref bool needToEditLinkedBlock)
    {
      if (Doc == null)
        return false;

      Editor editor = Editor.Get(DocSerialNumber);
      if (editor == null)
        return false;

      // Top-level items, whose ParentId is empty, use the collection's root as their parent.
      EditItem parent = (ParentId == Guid.Empty) ? editor.Collection.RootItem : editor.Collection.ItemFromUuid(ParentId);
      if (parent == null)
        return false;

      bool can_edit = true;
      string editability_comments = string.Empty;
      if (!ReferenceIsUniformScale)
      {
        can_edit = false;
        editability_comments = string.Format(Localization.LocalizeString("Unable to edit non-uniformly scaled block instance \"{0}\"", 7), this.DefinitionName);
      }
      if (!LinkStyleAllowsUpdating)
      {
        can_edit = false;
        editability_comments = string.Format(Localization.LocalizeString("Unable to edit linked block instance \"{0}\"", 8), this.DefinitionName);
        // Only this item's own link style sets the flag, and it is never reset to false here, so
        // the caller must initialise it.
        needToEditLinkedBlock = true;
      }
      if (!ReferenceParentIsUniformScale || !parent.ReferenceIsUniformScale || !parent.ReferenceParentIsUniformScale)
      {
        can_edit = false;
        editability_comments = string.Format(Localization.LocalizeString("Unable to edit non-uniformly scaled block instance \"{0}\", the parent is not scaled uniformially", 9), this.DefinitionName);
      }
      if (!ParentLinkStyleAllowsUpdating || !parent.LinkStyleAllowsUpdating || !parent.ParentLinkStyleAllowsUpdating)
      {
        can_edit = false;
        editability_comments = string.Format(Localization.LocalizeString("Unable to edit linked block instance \"{0}\", the parent is a linked block", 10), this.DefinitionName);
      }

      // Temporary instance objects are created only when editing is allowed. The model is still
      // prepared below, and true is returned in both cases.
      if (can_edit)
      {
        editability_comments = string.Format(Localization.LocalizeString("Block Editing part \"{0}\"", 11), this.DefinitionName);
        editor.CreateTempInstanceObjects(parent, this);
      }

      if (!string.IsNullOrEmpty(editability_comments))
      {
        RhinoApp.WriteLine(editability_comments);
        RhinoApp.SetCommandPrompt(editability_comments + Localization.LocalizeString("  Command", 12));
      }
      editor.PrepareModelForInPlaceEdit();
      editor.Modified = false;
      return true;
    }

    /// <summary>
    /// This acts only on linked-and-embedded definitions and is recorded as one undo step.
    /// </summary>
    public bool DestroySourceArchive()
    {
      var doc = Doc;
      if (doc == null)
        return false;

      // Get instance definition
      var instanceObject = doc.Objects.Find(ReferenceId) as InstanceObject;
      if (instanceObject == null)
        return false;

      var instance_definition = instanceObject.InstanceDefinition;
      if (instance_definition == null || instance_definition.UpdateType != InstanceDefinitionUpdateType.LinkedAndEmbedded)
        return false;

      uint undoSerialNumber = doc.BeginUndoRecord(Localization.LocalizeString("BlockEdit - Convert linked and embedded block to embedded block", this, 13));
      bool ok = doc.InstanceDefinitions.DestroySourceArchive(instance_definition, false);
      if (ok)
      {
        // Only direct children get their parent link flag cleared here. Deeper descendants keep
        // their old values until the list is rebuilt.
        this.LinkedAndEmbedded = false;
        this.LinkStyleAllowsUpdating = true;
        foreach (EditItem child_item in Children)
          child_item.ParentLinkStyleAllowsUpdating = true;
      }
      // EndUndoRecord runs only when BeginUndoRecord returned a nonzero serial number.
      if (undoSerialNumber > 0)
        doc.EndUndoRecord(undoSerialNumber);
      return ok;
    }

    public bool EditLinked(bool bPromptToUpdate, out bool editEmbeddedBlock)
    {
      editEmbeddedBlock = false;
      RhinoDoc doc = Doc;
      // The method returns false for items whose link style allows updating, so only linked blocks
      // go on to external editing.
      if (doc == null || LinkStyleAllowsUpdating)
        return false;

      var instanceObject = doc.Objects.Find(ReferenceId) as InstanceObject;
      if (instanceObject == null)
        return false;

      InstanceDefinition instance_definition = instanceObject.InstanceDefinition;

      bool rc = false;

      if (Editor.SourceArchiveIsRhinoFile(instanceObject.InstanceDefinition))
      {
        // Stays Yes unless the Yes/No prompt is shown and declined, so with bPromptToUpdate false a
        // plain linked block is opened externally without asking.
        ShowMessageResult msgResult = ShowMessageResult.Yes;
        if (instance_definition != null && instance_definition.UpdateType == InstanceDefinitionUpdateType.LinkedAndEmbedded)
        {
          // A cancelled form returns false. Choosing the embedded copy returns true with
          // editEmbeddedBlock set, so the caller can edit in place instead of opening the file.
          if (BlockEdit.UI.EditLinkedAndEmbeddedForm.ShowForm(null, doc, instance_definition, out bool linkedFile) != Result.Success)
            return false;
          editEmbeddedBlock = !linkedFile;
          if (editEmbeddedBlock)
            return true;
        }
        else if (bPromptToUpdate)
        {
          msgResult = Dialogs.ShowMessage(
            Localization.LocalizeString("Do you want to launch another copy of Rhino\nto edit the selected, linked block", 14),
            Localization.LocalizeString("Edit Linked Block", 15),
            ShowMessageButton.YesNo, ShowMessageIcon.Question);
        }

        if (msgResult == ShowMessageResult.Yes)
        {
          string cmdString;
          Editor editor = Editor.Get(DocSerialNumber);
          // After the external edit, the block is refreshed and the editor is marked unmodified
          // only if the linked file changed.
          if (editor != null && editor.EditLinkedInstanceObject(instance_definition, false, out cmdString))
          {
            if (instance_definition != null && editor.LastLinkedEditFileModified)
            {
              editor.RefreshLinkedBlock(instance_definition, cmdString, null);
              editor.Modified = false;
            }
            rc = true;
          }
        }
      }
      else if (bPromptToUpdate) // file is not a .3dm file
        Editor.CantExternalEditNon3DmFilesMessage();
      return rc;
    }

    /// <summary>
    /// Compare this against other to see if the nested ITems differ.
    /// </summary>
    /// <param name="other">other EditItem object</param>
    /// <returns>True is the reference items differ</returns>
    public bool NestedIRefsDifferent(EditItem other)
    {
      // Child counts are compared first. After that only membership by ReferenceId is checked, so
      // order and duplicates are ignored: children [A, A] and [A, B] count as the same.
      bool different = (Children.Count != other.Children.Count);

      for (int i = 0; !different && Children.Count == other.Children.Count && i < Children.Count; i++)
      {
        // To try and find this item in other
        int j;
        // This is a linear search for the i-th child's reference in the other list. Reaching the
        // end means it is missing.
        for (j = 0; j < other.Children.Count && Children[i].ReferenceId != other.Children[j].ReferenceId; j++)
          ;

        different = (j >= other.Children.Count);
      }
      return different;
    }

    /// <summary>
    /// Modify this item against the modify object to make the reference children identical.
    /// </summary>
    /// <param name="modify">Item to copy from</param>
    /// <returns>True is this object was modified</returns>
    public bool ModifyNestedIRefsList(EditItem modify)
    {
      // Nothing happens unless both items share an Id, as they do after the copy constructor or
      // CopyFrom. Matching children are replaced with deep copies of modify's children.
      if (Id == modify.Id)
      {
        Children.Clear();

        foreach (EditItem item in modify.Children)
        {
          EditItem new_item = new EditItem(DocSerialNumber);
          new_item.CopyFrom(item);
          Children.Add(new_item);
        }
      }
      return Id == modify.Id;
    }

    #region debug helpers
    internal void DebugDump()
    {
      DebugDumpHelper("");
    }

    /// <summary>
    /// Each nesting level adds one tab before the definition name.
    /// </summary>
    private void DebugDumpHelper(string tabs)
    {
      RhinoApp.WriteLine(tabs + "Definition name: " + DefinitionName);
      foreach (EditItem item in m_child_items)
      {
        item.DebugDumpHelper(tabs + "\t");
      }
    }
    #endregion

    /// <summary>
    /// Write this item to the archive
    /// </summary>
    /// <param name="archive">Archive to write to</param>
    public bool WriteDocument(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions fileWriteOptions)
    {
      // Layout: an item chunk (version 1.1) holding the scalar fields, a table chunk of record
      // chunks with one per child, then the link flags and the linked-and-embedded flags.
      // ReadDocument reads the same order, so a change here must be made there as well.
      var rc = archive.BeginWrite3dmChunk(ItemChunkTypecode, 1, 1);
      if (!rc)
        return false;
      try
      {
        archive.WriteString(this.DefinitionName);
        archive.WriteGuid(Id);
        archive.WriteGuid(ParentId);
        archive.WriteGuid(ReferenceId);
        archive.WriteBool(ReferenceIsUniformScale);
        archive.WriteBool(ReferenceParentIsUniformScale);
        archive.WriteGuid(this.DefinitionId);
        archive.WriteGuid(this.ReferenceParentId);
        archive.WriteGuid(this.DefinitionParentId);
        archive.WriteTransform(XForm);
        archive.WriteTransform(XFormParent);
        rc = !archive.WriteErrorOccured;
      }
      catch (System.Exception)
      {
        rc = false;
      }
      // The child table is written only if the scalar fields succeeded. Each child writes its own
      // full item chunk inside a record chunk, recursively.
      if (rc)
      {
        rc = archive.BeginWrite3dmChunk(AnonymousTableTypecode, 1, 0);
        if (rc)
        {
          foreach (EditItem child in this.m_child_items)
          {
            rc = archive.BeginWrite3dmChunk(RecordTypecode, 1L);
            if (!rc)
              break;
            rc = child.WriteDocument(doc, archive, fileWriteOptions);
            if (!archive.EndWrite3dmChunk())
              rc = false;
            if (!rc)
              break;
          }

          // Write EOT marker manually
          if (archive.BeginWrite3dmChunk(EndOfTableTypecode, this.m_child_items.Count) && !archive.EndWrite3dmChunk())
            rc = false;

          if (!archive.EndWrite3dmChunk())
            rc = false;
        }
      }
      if (rc)
      {
        try
        {
          archive.WriteBool(LinkStyleAllowsUpdating);
          archive.WriteBool(ParentLinkStyleAllowsUpdating);
          rc = !archive.WriteErrorOccured;
        }
        catch (System.Exception)
        {
          rc = false;
        }
      }

      if (rc)
      {
        try
        {
          archive.WriteBool(LinkedAndEmbedded);
          archive.WriteBool(ParentLinkedAndEmbedded);
          rc = !archive.WriteErrorOccured;
        }
        catch (System.Exception)
        {
          rc = false;
        }
      }

      // The outer chunk is closed whenever it was opened, even after an earlier failure, so the
      // archive's chunk nesting stays balanced.
      if (!archive.EndWrite3dmChunk())
        rc = false;
      return rc;
    }

    public bool ReadDocument(RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions fileReadOptions)
    {
      int major_version, minor_version;
      var rc = archive.BeginRead3dmChunk(ItemChunkTypecode, out major_version, out minor_version);
      if (!rc)
        return false;
      // Only major version 1 is parsed. Other versions skip the chunk's contents through
      // EndRead3dmChunk, leaving this item's fields unchanged.
      if (1 == major_version && minor_version >= 0)
      {
        try
        {
          this.DefinitionName = archive.ReadString();
          Id = archive.ReadGuid();
          ParentId = archive.ReadGuid();
          ReferenceId = archive.ReadGuid();
          ReferenceIsUniformScale = archive.ReadBool();
          ReferenceParentIsUniformScale = archive.ReadBool();
          this.DefinitionId = archive.ReadGuid();
          this.ReferenceParentId = archive.ReadGuid();
          this.DefinitionParentId = archive.ReadGuid();
          this.XForm = archive.ReadTransform();
          this.XFormParent = archive.ReadTransform();
          rc = !archive.ReadErrorOccured;
        }
        catch (System.Exception)
        {
          rc = false;
        }
        if (rc)
        {
          int tid1, tver1;
          // The loop reads chunks until an end-of-table chunk or a failure. Each record chunk
          // holds one child item, and unrecognised typecodes are skipped by EndRead3dmChunk(true).
          rc = archive.BeginRead3dmChunk(AnonymousTableTypecode, out tid1, out tver1);
          if (rc)
          {
            bool reading = true;
            while (rc & reading)
            {
              uint tcode;
              long vlen;
              rc = archive.BeginRead3dmChunk(out tcode, out vlen);
              if (rc)
              {
                switch (tcode)
                {
                  case ShortEndOfTableTypecode:
                    return true;
                  case RecordTypecode:
                    {
                      EditItem child = new EditItem(DocSerialNumber);
                      // The child is added even when its read fails. The failure still sets rc,
                      // which ends the loop.
                      rc = child.ReadDocument(doc, archive, fileReadOptions);
                      m_child_items.Add(child);
                      break;
                    }
                  case EndOfTableTypecode:
                    reading = false;
                    break;
                }
                if (!archive.EndRead3dmChunk(true))
                  rc = false;
              }
            }
            if (!archive.EndRead3dmChunk(true))
              rc = false;
          }
        }
        // Minor version 0 archives have no link flags, so these fields keep the values set when
        // the item was constructed.
        if (rc && minor_version >= 1)
        {
          try
          {
            LinkStyleAllowsUpdating = archive.ReadBool();
            ParentLinkStyleAllowsUpdating = archive.ReadBool();
            rc = !archive.ReadErrorOccured;
          }
          catch (System.Exception)
          {
            rc = false;
          }
        }
        if (rc && minor_version >= 1)
        {
          try
          {
            LinkedAndEmbedded = archive.ReadBool();
            ParentLinkedAndEmbedded = archive.ReadBool();
            rc = !archive.ReadErrorOccured;
          }
          catch (System.Exception)
          {
            rc = false;
          }
        }
      }
      if (!archive.EndRead3dmChunk(true))
        rc = false;
      return rc;
    }

  }
}
