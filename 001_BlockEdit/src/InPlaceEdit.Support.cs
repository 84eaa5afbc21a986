/*
 * Wraps a block-edit session in a single undo record. The constructor clears the document's undo
 * records from the editor's saved serial number, then begins a record named "Block edit". Dispose
 * ends that record and stores the document's next undo serial number back into the editor for the
 * next session.
 */
using System;
using System.Xml.Serialization;
using System.Security.Cryptography;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Collections;
using Rhino.UI;
using Rhino.Input;
using Rhino.Input.Custom;
  
namespace BlockEdit
{
  class UndoHelper : IDisposable
  {
    uint m_doc_sn = 0;
    readonly Editor m_editor;
    public UndoHelper(RhinoDoc doc, Editor editor)
    {
      Doc = doc;
      m_editor = editor;
      RecordUndo = 0;
      Doc.ClearUndoRecords(editor.NextUndoRecordSerialNumber, false);

      RecordUndo = Doc.BeginUndoRecord(Localization.LocalizeString("Block edit", this, 42));
    }

    public void Dispose()
    {
      // Ends the record only if BeginUndoRecord returned a nonzero serial.
      if (RecordUndo > 0)
        Doc.EndUndoRecord(RecordUndo);
      m_editor.NextUndoRecordSerialNumber = Doc.NextUndoRecordSerialNumber;
    }

    public RhinoDoc Doc
    {
      // The document is held by runtime serial number and looked up again on each read, so a
      // serial of 0 yields null.
      get { return m_doc_sn == 0 ? null : RhinoDoc.FromRuntimeSerialNumber(m_doc_sn); }
      private set
      {
        m_doc_sn = value == null ? 0 : value.RuntimeSerialNumber;
      }
    }

    public uint RecordUndo { get; set; }

  }  
}
