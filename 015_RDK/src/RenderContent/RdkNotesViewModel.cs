/*
 * Holds the notes shared by the selected render contents: a single string, or null when there is
 * no selection, no contents or the contents differ. DisplayData reads them through GeNotes and
 * stores the result in Notes, whose setter raises "Notes" only on a real change. OnDataChanged
 * reloads on general data events and on notes parameter events. WriteNotes goes the other way,
 * setting one text on every content of the writer selection and then committing it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Rhino.UI;
using Rhino.UI.Controls;
using static Rhino.UI.Controls.DataSource;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Render;
using Rhino.Runtime;
using Rhino.Render.DataSources;
using Rhino;
using RDK.Utilities;
using Eto.Drawing;
using Eto.Forms;

namespace RDK.RenderContent
{
  /// <summary>
  /// View Model class for the NotesSection, which wraps notes asscociated with a collection of RenderContent.
  /// </summary>
  [System.Runtime.InteropServices.GuidAttribute("08F4CC1B-BD67-46EB-9AC3-AFCF2D80DA4D")]
  class RdkNotesViewModel : RdkSectionViewModel
  {
    string m_notes = null;
    /// <summary>
    /// The setter compares string values, so assigning equal text raises no "Notes" notification.
    /// </summary>
    public string Notes
    {
      get
      {
        return m_notes;
      }
      set
      {
        if (value != m_notes)
        {
          m_notes = value;
          OnPropertyChanged("Notes");
        }
      }
    }

    public RdkNotesViewModel()
    : base()
    {
    }

    /// <summary>
    /// The on data changed callback.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="args">Arguments.</param>
    public override void OnDataChanged(object sender, EventInfoArgs args)
    {
      // A NullGuid event triggers a full reload; a content parameter event reloads only when its
      // type is Notes; all other events are ignored.
      if (args.DataType == ProviderIds.NullGuid)
      {
        DisplayData();
      }
      else if (args.DataType == ProviderIds.ContentParam)
      {
        // The event wrapper is disposed after its type is read.
        using (var ec = new ContentParamEventInfo(args.EventInfoPtr))
        {
          if (ec.Type() == ContentParamEventInfo.Types.Notes)
          {
            DisplayData();
          }
        }
      }
    }

    #region Display data

    public override void DisplayData()
    {
      UnRegisterControlEvents();
      // A failed read is ignored and Notes keeps its previous value; finally always re-registers
      // the events.
      try
      {
        Notes = (string)GeNotes();
      }
      catch
      {
      }
      finally
      {
        RegisterControlEvents();
      }
    }

    ///<summary>
    ///Retrieve notes from selected content
    ///</summary>
    void GetData()
    {
      UnRegisterControlEvents();
      try
      {
        Notes = (string)GeNotes();
      }
      catch
      {
      }
      finally
      {
        RegisterControlEvents();
      }
    }

    object GeNotes()
    {
      var l = new List<object>();
      // A missing reader yields null, shown as "(varies)" by the section.
      var sel_contents = RenderContentCollectionReader;
      if (sel_contents == null)
        return null;

      using (var it = sel_contents.Iterator())
      {
        // The iterator returns contents from First and Next until it returns null.
        Rhino.Render.RenderContent c = it.First();
        while (c != null)
        {
          var n = c.Notes;
          l.Add(Convert.ToString(n));
          c = it.Next();
        }
      }

      if (l.Count > 0)
      {
        // True when there is at most one distinct value: ["a","a"] returns "a", ["a","b"] returns
        // null.
        if (!l.Distinct().Skip(1).Any())
          return l[0];
        return null;
      }
      // Also null when the selection holds no contents.
      return null;
    }

    #endregion

    /// <summary>
    ///  Overriden method to update datasource
    /// </summary>
    protected override void UpdateDataSource(string memberName)
    {
      var sel_contents = ContentSelectionForSetParamsWriter;
      using (var it = sel_contents.Iterator())
      {
      }
    }

    /// <summary>
    ///Write the new notes into the selected content.
    ///</summary>
    public void WriteNotes(string notes)
    {
      var sel_contents = ContentSelectionForSetParamsWriter;
      using (var it = sel_contents.Iterator())
      {
        var c = it.First();
        // On Windows the writes are wrapped in one undo record for the whole selection; other
        // platforms perform the same writes without it.
        if (HostUtils.RunningOnWindows)
        {
          using (NewUndoHelper(Localization.LocalizeString("Content notes changed", 2101)))
          {
            while (c != null)
            {
              c.Notes = notes;
              c = it.Next();
            }
            // Publishes the changes made directly to the contents.
            Commit(ProviderIds.ContentSelectionForSetParams); //Because we've modified the contents directly
          }
        }
        else
        {
          while (c != null)
          {
            c.Notes = notes;
            c = it.Next();
          }
          Commit(ProviderIds.ContentSelectionForSetParams); //Because we've modified the contents directly
        }
      }
    }
  }

}
