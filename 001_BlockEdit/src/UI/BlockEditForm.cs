/*
 * Shows the block-edit controls for one document, as a floating Eto window on Windows and as a
 * Rhino panel through BlockEditPanel elsewhere. Each form is registered in a static dictionary by
 * document runtime serial number, so ShowForm keeps one visible form per document and CloseForm
 * can find it from an Editor. The form's content is a BlockEditPanel. Closing is refused unless
 * that panel allows a button action or the document is closing, and the closing and closed events
 * are passed to the document's Editor along with whether OK closed the form.
 */
using System;
using System.Collections.Generic;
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
using Eto.Forms;
using Eto.Drawing;

namespace BlockEdit.UI
{
  class BlockEditForm : Form
  {
    readonly uint m_doc_serial_number;
    /// <summary>
    /// Filled in the constructor and emptied in BlockEditFormClosed; a new form for the same
    /// document overwrites the entry.
    /// </summary>
    readonly static Dictionary<uint, BlockEditForm> g_form_dictionary = new Dictionary<uint, BlockEditForm>();
    public static bool UseForm
    {
      get
      {
        return Rhino.Runtime.HostUtils.RunningOnWindows;
      }
    }
    public static void ShowForm(RhinoDoc doc)
    {
      if (UseForm)
      {
        var form = TryGet(doc);
        // A visible form is left alone; a hidden or closed one is replaced by a new form.
        if (form != null && form.Visible)
          return;
        form = new BlockEditForm(doc.RuntimeSerialNumber);
        form.Owner = RhinoEtoApp.MainWindow;
        // On OSX the title gets the document name, or a localized "Untitled" when the name is
        // blank.
        if (Rhino.Runtime.HostUtils.RunningOnOSX)
        {
          // convert for localization
          string name = doc.Name;
          if (string.IsNullOrWhiteSpace(name))
            name = Localization.LocalizeString("Untitled", 45);
          form.Title += " - " + name;
        }
        // The captured flag ties the WindowsRhinoActivated subscription to this form: it is added
        // on the first Shown only and removed on Closed only if it was added, so repeated events
        // neither stack nor unbalance the handler.
        bool hooked = false;
        form.Shown += (sender, args) =>
        {
          BlockEditForm bef = hooked ? null : sender as BlockEditForm;
          if (bef != null)
          {
            hooked = true;
            Rhino.UI.Runtime.HostUtils.WindowsRhinoActivated += bef.OnWindowsRhinoActivated;
          }
        };
        form.Closed += (sender, args) =>
        {
          BlockEditForm bef = hooked ? sender as BlockEditForm : null;
          if (bef != null)
          {
            hooked = false;
            Rhino.UI.Runtime.HostUtils.WindowsRhinoActivated -= bef.OnWindowsRhinoActivated;
          }
        };
        form.Show();
        RhinoApp.SetFocusToMainWindow(); // set focus back to rhino
      }
      else
        BlockEditPanel.ShowAsPanel(doc);
    }
    void OnWindowsRhinoActivated(bool activated)
    {
      // Keeps the form above other windows only while Rhino itself is the active application.
      Topmost = activated;
    }
    bool DocumentIsClosing { get; set; }
    internal static void CloseForm(Editor editor, bool documentIsClosing)
    {
      if (UseForm)
      {
        var form = editor == null ? null : TryGet(editor.DocSerialNumber);
        if (form == null)
          return;
        // The flag is true only around Close, so BlockEditFormClosing skips its veto for a closing
        // document; it is then reset.
        form.DocumentIsClosing = documentIsClosing;
        if (form.Visible)
          form.Close();
        form.DocumentIsClosing = false;
      }
      else
        BlockEditPanel.ClosePanel();
    }
    static BlockEditForm TryGet(RhinoDoc doc)
    {
      return doc == null ? null : TryGet(doc.RuntimeSerialNumber);
    }
    static BlockEditForm TryGet(uint docSerialNumber)
    {
      BlockEditForm form;
      g_form_dictionary.TryGetValue(docSerialNumber, out form);
      return form;
    }
    private BlockEditForm(uint docSerialNumber)
    {
      m_doc_serial_number = docSerialNumber;
      g_form_dictionary[docSerialNumber] = this;
      Topmost = true;
      InitializeComponent();
      Closing += BlockEditFormClosing;
      Closed += BlockEditFormClosed;
      LoadComplete += (sender, args) =>
      {
        this.LocalizeAndRestore();
        var editor = CurrentEditor;
        if (editor != null)
          editor.BlockFormLoadComplete();
      };
    }
    Editor CurrentEditor
    {
      get { return Editor.Get(m_doc_serial_number); }
    }
    void BlockEditFormClosing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      // Cancels the close when the panel refuses, for example because another command is running,
      // unless the document is closing.
      if (!FormPanel.OkayToDoButton() && !DocumentIsClosing)
      {
        e.Cancel = true;
        return;
      }

      this.SavePosition();
      var editor = CurrentEditor;
      if (editor != null)
        editor.BlockEditFormClosing(FormPanel.OkButtonClosed);
    }
    void BlockEditFormClosed(object sender, EventArgs e)
    {
      // Removing the entry first means CloseForm and TryGet no longer find this closed form.
      if (g_form_dictionary.ContainsKey(m_doc_serial_number))
        g_form_dictionary.Remove(m_doc_serial_number);
      // The editor gets the closed event together with whether OK was used; with no editor and no
      // command running, the command prompt is cleared instead.
      var editor = Editor.Get(m_doc_serial_number);
      if (editor != null)
        editor.BlockEditFormClosed(FormPanel.OkButtonClosed);
      else if (!Rhino.Commands.Command.InCommand())
        RhinoApp.SetCommandPrompt("");
      FormPanel.PanelClosed();
    }
    /// <summary>
    /// The panel supplies the content, and the window's minimum height is the panel's minimum
    /// height plus 40.
    /// </summary>
    private void InitializeComponent()
    {
      Title = Localization.LocalizeString("Block Edit", this, 46);
      Maximizable = false;
      Minimizable = false;
      FormPanel = new BlockEditPanel(m_doc_serial_number, this);
      MinimumSize = new Size(FormPanel.MinimumSize.Width, FormPanel.MinimumSize.Height + 40);
      ShowInTaskbar = false;
      Content = FormPanel;
    }
    public BlockEditPanel FormPanel { get; private set; }
  }
}
