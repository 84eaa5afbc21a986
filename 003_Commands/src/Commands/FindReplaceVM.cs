/*
 * Holds the state and actions behind the find/replace dialog, handing the matching itself to a
 * StringFinder built for one document serial number. Each button handler saves the current find
 * string, and for replacements the replace string, to static history lists shared by every
 * instance. It then drives Finder.Find or Finder.Replace, selects, pans or zooms to the matched
 * object, and prints the outcome to the command line. MatchCase and WholeWord persist in the
 * plug-in settings under the FindText key, while Locate and Zoom live only on this instance.
 * Setting the find string, match case or whole word clears the finder's position so the next
 * search starts over.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.UI;
using Rhino.Geometry;
using System.Text.RegularExpressions;

namespace Commands.Commands
{
  /// <summary>
  /// The FindReplaceVM is the ViewModel for the FindReplaceDialog.
  /// It has no direct reference to the dialog box.
  /// </summary>
  class FindReplaceVM : ViewModel
  {
    // User search strings
    static ObservableCollection<string> m_find_strings = new ObservableCollection<string>();
    /// <summary>
    /// Static, so the history lists outlive each dialog and are shared by every instance.
    /// </summary>
    static ObservableCollection<string> m_repl_strings = new ObservableCollection<string>();
    public ObservableCollection<string> FindStrings => m_find_strings;
    public ObservableCollection<string> ReplaceStrings => m_repl_strings;

    StringFinder.FindPositions FindPositions { get; set; }
    StringFinder Finder { get; }

    /// <summary>
    /// Create a new FindReplaceVM
    /// </summary>
    public FindReplaceVM(uint doc_sn)
    {
      // Every handler works through this finder; its DocSn is used to look the document up again
      // for selection and redraw.
      Finder = new StringFinder(doc_sn);

    }

    public void SetSelectedObjects(List<Rhino.DocObjects.ObjRef> orefs)
    {
      Finder?.SetSelectedObjects(orefs);
    }

    public bool MatchCase
    {
      get => GetSetting(nameof(MatchCase), false);
      set
      {
        var prop_name = nameof(MatchCase);
        // SetSetting returns true only when the stored value changes, so the change events fire
        // only then.
        if (SetSetting(prop_name, value))
        {
          RaisePropertyChanged(prop_name);
          RaisePropertyChanged(nameof(CanFind));
        }
        // The finder's object index, match and positions are cleared even when the value is
        // unchanged, so the next search starts from object 0.
        Finder.CurrentObjIdx = 0;
        Finder.CurrentMatch = null;
        Finder.CurrentPositions = null;
      }
    }
  
    public bool WholeWord
    {
      get => GetSetting(nameof(WholeWord), false);
      set
      {
        var prop_name = nameof(WholeWord);
        if (SetSetting(prop_name, value))
        {
          RaisePropertyChanged(prop_name);
          RaisePropertyChanged(nameof(CanFind));
        }
        // Cleared the same way as for MatchCase, since whole-word matching changes which matches
        // exist.
        Finder.CurrentObjIdx = 0;
        Finder.CurrentMatch = null;
        Finder.CurrentPositions = null;
      }
    }

    #region command settings support

    static string Key => "FindText";

    static bool GetSetting(string propertyName, bool defaultValue)
    {
      // Reads from the FindText child of the plug-in settings; a null property name is read as the
      // empty name.
      return CommandsPlugIn.Instance.Settings
        .AddChild(Key)
        .GetBool(propertyName ?? "", defaultValue);
    }

    public static bool SetSetting(string propertyName, bool value)
    {
      var rc = false;
      // Compares with the stored value, defaulting to false, and writes only on a change; the
      // return value tells callers whether to raise change events.
      var val = GetSetting(propertyName, false);
      if (val != value)
      {
        CommandsPlugIn.Instance.Settings
          .AddChild(Key)
          .SetBool(propertyName ?? "", value);
        rc = true;
      }

      return rc;
    }

    #endregion

    private bool m_bLocate;
    public bool Locate
    {
      get => m_bLocate;
      set => SetProperty(value, ref m_bLocate);
    }

    private bool m_bZoom;
    public bool Zoom
    {
      get => m_bZoom;
      set => SetProperty(value, ref m_bZoom);
    }

    /// <summary>
    /// Link to the search text. Changing it restarts the search.
    /// </summary>
    private string m_find_string = "";
    public string FindString
    {
      get => m_find_string;
      set
      {
        // ResetFind runs on every assignment, changed or not, so each keystroke in the find box
        // restarts the search.
        if (SetProperty(value, ref m_find_string))
        {
          RaisePropertyChanged(nameof(CanFind));
        }
        Finder.ResetFind();
      }
    }

    /// <summary>
    /// Link to the replacement text
    /// </summary>
    private string m_repl_string = "";
    public string ReplString
    {
      get => m_repl_string;
      set => SetProperty(value, ref m_repl_string);
    }

    /// <summary>
    /// CanFind is a required function for binding the SearchNextButton. The Enabled
    /// property of the button is bound to this function. This just checks to see if 
    /// the search edit box isn't empty
    /// </summary>
    public bool CanFind => FindString?.Length > 0;

    /// <summary>
    /// CanReplace reports whether there is a current match that can be replaced.
    /// </summary>
    public bool CanReplace => Finder.CurrentMatch?.Success ?? false;

    /// <summary>
    /// Clears the selection, records the find string and advances to the next match; only a
    /// successful Find selects or locates the object.
    /// </summary>
    public void FindNextClicked()
    {
      var rdoc = RhinoDoc.FromRuntimeSerialNumber(Finder.DocSn);
      rdoc?.Objects.UnselectAll();

      SaveFindString();
      var result = Find();
      if (result)
      {
        SelectOrLocate();
      }

      rdoc?.Views.Redraw();
      // A match may now exist or have ended, so listeners re-read CanReplace.
      RaisePropertyChanged(nameof(CanReplace));
    }

    /// <summary>
    /// Handler for the "Select All" button
    /// </summary>
    public void SelectAllClicked()
    {
      var num_matched = 0;  // Keep track of the number of matches
      var rdoc = RhinoDoc.FromRuntimeSerialNumber(Finder.DocSn);
      rdoc?.Objects.UnselectAll();
      SaveFindString();

      // Calls Find until the current match is null or unsuccessful, selecting each matched object;
      // num_matched counts successful Find calls, not distinct objects.
      do
      {
        var find_result = Find();
        if (find_result)
        {
          ++num_matched;

          // Select the object
          var rhobj = Finder.ObjectAt(Finder.CurrentObjIdx);
          rhobj?.Select(true);
        }
      } while (Finder.CurrentMatch != null && Finder.CurrentMatch.Success);
      rdoc?.Views.Redraw();
      // Printed even when nothing matched, as "Found 0 occurrences.".
      RhinoApp.WriteLine(Localization.LocalizeString("Found {0} occurrences.", 1309), num_matched);
    }

    /// <summary>
    /// Handler for "Replace" button
    /// </summary>
    public void ReplaceNextClicked()
    {
      if (Finder == null)
        return;

      SaveFindString();
      SaveReplaceString();

      // With no current match, a search runs first so Replace acts on the first hit.
      if (Finder.CurrentMatch == null)
        Find();

      // Nothing is replaced when that search also leaves no current match.
      if (Finder.CurrentMatch == null) 
        return;

      var rdoc = RhinoDoc.FromRuntimeSerialNumber(Finder.DocSn);
      rdoc?.Objects.UnselectAll();

      var result = Finder.Replace(FindString, ReplString);
      if (result)
      {
        // Reports the matched text and what it became after the replacement.
        RhinoApp.WriteLine(Localization.LocalizeString("Replace '{0}' with '{1}'.", 1310), Finder.LastMatch?.Value, Finder.LastMatch?.Result(ReplString));
      }

      // Find the next match
      Find();
      // After the replacement the next match is sought and, if found, selected or located, so
      // repeated clicks walk through the hits.
      SelectOrLocate();

      rdoc?.Views.Redraw();
      RaisePropertyChanged(nameof(CanReplace));
    }

    /// <summary>
    /// Handler for "Replace All" button
    /// </summary>
    public void ReplaceAllClicked()
    {
      if (Finder == null)
        return;

      SaveFindString();
      SaveReplaceString();

      if (Finder.CurrentMatch == null)
        Find();

      if (Finder.CurrentMatch == null) 
        return;

      var rdoc = RhinoDoc.FromRuntimeSerialNumber(Finder.DocSn);
      rdoc?.Objects.UnselectAll();

      var num_replaced = 0;
      // Replaces, then searches again, until no successful match remains; num_replaced counts only
      // the Replace calls that returned true.
      do
      {
        var result = Finder.Replace(FindString, ReplString);
        if (result)
        {
          ++num_replaced;
        }
        // Find the next match
        Find();
      } while (Finder.CurrentMatch != null && Finder.CurrentMatch.Success);

      RhinoApp.WriteLine(Localization.LocalizeString("Replaced {0} occurrences.", 1311), num_replaced);

      rdoc?.Views.Redraw();
      RaisePropertyChanged(nameof(CanReplace));
    }

    /// <summary>
    /// Adds the string at the front of the shared history unless it is empty or already listed;
    /// existing entries keep their place rather than moving to the front.
    /// </summary>
    void SaveFindString()
    {
      var findStr = FindString;
      if (findStr != null && findStr.Length > 0 && !FindStrings.Contains(findStr))
      {
        (FindStrings).Insert(0, findStr);
      }
    }

    void SaveReplaceString()
    {
      var replStr = ReplString;
      if (replStr != null && replStr.Length > 0 && !ReplaceStrings.Contains(replStr))
      {
        (ReplaceStrings).Insert(0, replStr);
      }
    }

    /// <summary>
    /// Does nothing unless the current match succeeded; Locate moves the view first, then the
    /// object is selected either way.
    /// </summary>
    void SelectOrLocate()
    {
      if (Finder.CurrentMatch != null && Finder.CurrentMatch.Success)
      {
        if (Locate)
        {
          // Locate the object
          LocateObject(Finder.ObjectAt(Finder.CurrentObjIdx));
        }

        // Select the object
        var rhobj = Finder.ObjectAt(Finder.CurrentObjIdx);
        rhobj?.Select(true);

        RaisePropertyChanged(nameof(CanReplace));
      }
    }

    bool Find()
    {
      if (Finder == null)
        return false;

      // Matching ignores case unless MatchCase is set.
      var regex_opts = MatchCase ? RegexOptions.None : RegexOptions.IgnoreCase;

      var result = Finder.Find(FindString, regex_opts, WholeWord);
      if (result)
      {
        RhinoApp.WriteLine(Localization.LocalizeString("Matched '{0}' in object {1}, position {2}.", 1312),
          Finder.CurrentMatch.Value, 
          Finder.CurrentObjIdx, 
          Finder.CurrentMatch.Index);
      }
      else
      {
        // After the end is reported, ResetFind runs, the same call the FindString setter uses to
        // restart a search.
        RhinoApp.WriteLine(Localization.LocalizeString("Reached the end of the selected annotations.", 1365));
        Finder.ResetFind();
      }

      return result;
    }

    public string InfoString { get; set; }


    /// <summary>
    /// Set the view to show the text via Locate
    /// </summary>
    /// <param name="obj">RhinoObject to locate</param>
    void LocateObject(RhinoObject obj)
    {
      // Null objects or geometry are skipped; otherwise Zoom fits the view to the bounding box,
      // and pan only moves the camera target to its center.
      var geom = obj?.Geometry;
      if (geom != null)
      {
        // Zoom to display the object
        var box = geom.GetBoundingBox(false);

        var rdoc = RhinoDoc.FromRuntimeSerialNumber(Finder.DocSn);
        if (Zoom)
          rdoc?.Views.ActiveView?.ActiveViewport.ZoomBoundingBox(box);
        else
          rdoc?.Views.ActiveView?.ActiveViewport.SetCameraTarget(box.Center,true);
        rdoc?.Views.Redraw();

      }

    }

  }
}
