/*
 * Shows one multi-line text box holding the notes of the selected render contents, and writes
 * edits back through the view model. When the view model is activated or reports a "Notes" change,
 * SetContentNotes fills the box with control events detached, so the fill is not taken as an edit.
 * A null Notes value shows a localized "(varies)" text instead. Edits reach OnLostFocus, which
 * detaches from view-model notifications while it writes so its own change does not echo back into
 * the box.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Runtime;
using Rhino.UI.Controls;
using Rhino.UI;

namespace RDK.RenderContent
{
  /// <summary>
  /// Notes section Eto based interface
  /// </summary>
  [System.Runtime.InteropServices.GuidAttribute("1E8043BF-CDF8-40DE-A80B-7FA4DD2857F9")]
  class RdkNotesSection : NotesSection
  {
    private TextArea m_name_textbox;

    #region Properties

    public override LocalizeStringPair Caption
    {
      get { return new LocalizeStringPair("Notes", Localization.LocalizeString("Notes", 153)); }
    }

    public override int SectionHeight
    {
      get
      {
        // Content height plus padding above and below, e.g. content 60 and padding 8 gives 60 + 16
        // = 76.
        return Content.Height + 2 * m_table_padding_int_value;
      }
    }

    public RdkNotesSection()
    {
      InitializeComponents();
      InitializeLayout();
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    public override Guid ViewModelId
    {
      get
      {
        return Guid.Empty;
      }
    }

    #endregion

    #region Eto laout and events

    private void InitializeComponents()
    {
      m_name_textbox = new TextArea()
      {
        Height = 50
      };
    }

    private void InitializeLayout()
    {
      var layout = new TableLayout()
      {
        Padding = m_table_padding,
        Spacing = new Eto.Drawing.Size(5, 5)
      };
      layout.Rows.Add(new TableRow(m_name_textbox));
      layout.Rows.Add(null); //filler row
      Content = layout;
    }

    private void OnLoadComplete(object sender, EventArgs e)
    {
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
    }

    public override void RegisterControlEvents()
    {
      // m_control_hook keeps the handler from being attached twice, which would write each edit
      // twice.
      if (!m_control_hook)
      {
        // On Windows the notes are written when the box loses focus; on macOS on every text
        // change; on other platforms no handler is attached.
        if (HostUtils.RunningOnWindows)
        {
          m_name_textbox.LostFocus += OnLostFocus;
        }
        else if (HostUtils.RunningOnOSX)
        {
          m_name_textbox.TextChanged += OnLostFocus;
        }
        m_control_hook = true;
      }
    }

    public override void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        if (HostUtils.RunningOnWindows)
        {
          m_name_textbox.LostFocus -= OnLostFocus;
        }
        else if (HostUtils.RunningOnOSX)
        {
          m_name_textbox.TextChanged -= OnLostFocus;
        }
        m_control_hook = false;
      }
    }
    #endregion
    #region Event handling

    private void OnLostFocus(object sender, EventArgs e)
    {
      // Writes only on the UI thread and only when the selection shares one note; while Notes is
      // null (contents differ) edits in the box are not written.
      if (!RhinoApp.InvokeRequired && ViewModel != null && ViewModel.Notes != null)
      {
        UnHookViewModel(); //Don't want to be notified of the change we're causing :)
        // Skips the write when the text is unchanged, e.g. focus leaving without an edit, so no
        // undo record or commit is made.
        if (!ViewModel.Notes.Equals(m_name_textbox.Text)) //Only update if different
        {
          ViewModel.WriteNotes(m_name_textbox.Text); //Update content
        }
        HookViewModel(); //Re-attach event handlers
      }
    }

    void OnBeginSaveDocument(object sender, Rhino.DocumentSaveEventArgs args)
    {
      OnLostFocus(this, args); //The last update before the document gets saved.
    }
    #endregion
    #region Overriden Section methods

    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      base.OnViewModelActivated(sender, e);
      DisplayData();
    }

    void SetContentNotes()
    {
      // Detached first because setting Text raises TextChanged, which on macOS would write the
      // shown text straight back.
      UnRegisterControlEvents();
      if (ViewModel == null)
      {
        // Events are re-registered even without a view model so the box stays hooked for a later
        // one.
        RegisterControlEvents();
        return;
      }

      if (ViewModel.Notes == null)
      {
        // Shown when the selected contents hold different notes.
        m_name_textbox.Text = Localization.LocalizeString("(varies)", 388);
      }
      else
      {
        m_name_textbox.Text = ViewModel.Notes;
      }
      RegisterControlEvents();
    }
    public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      base.ViewModelChanged(sender, e);
      // Only a "Notes" change refreshes the box.
      if (e.PropertyName.CompareTo("Notes") == 0)
      {
        SetContentNotes();
      }
    }
    public override void CanVaries(bool can)
    {
    }

    public override void DisplayData()
    {
      // The view model reloads from the selection first, which may already refresh the box through
      // a "Notes" change; the following call covers the case where the value did not change.
      ViewModel.DisplayData();
      SetContentNotes();
    }

    #endregion
  }
}
