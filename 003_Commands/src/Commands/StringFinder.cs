/*
 * Holds the state of a find/replace pass over the text of annotation and text dot objects in one
 * document, keyed by runtime serial numbers. SetSelectedObjects records the candidates and
 * ResetFind rewinds. Find runs a regex object by object, starting after the previous match.
 * Replace edits the current match and commits the object. CurrentObjIdx, CurrentMatch, LastMatch
 * and LastReplaceLength carry the position between calls, so Find must succeed before Replace, and
 * the next Find resumes after the replaced text.
 */
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Commands.Commands
{
  class StringFinder
  {
    public StringFinder(uint doc_sn)
    {
      DocSn = doc_sn;
    }

    public uint DocSn { get; set; }

    /// <summary>
    /// A 0 entry marks an annotation or dot from another document or of the wrong class. Objects of
    /// any other type get no entry, so positions here need not match the selection list.
    /// </summary>
    List<uint> m_obj_ids;

    public void ResetFind()
    {
      CurrentObjIdx = 0;
      CurrentMatch = null;
      CurrentPositions = null;
    }

    public void SetSelectedObjects(List<ObjRef> orefs)
    {
      m_obj_ids = new List<uint>(orefs.Count);
      foreach (var oref in orefs)
      {
        var rhinoObj = oref.Object();
        if (rhinoObj == null)
        {
          continue;
        }
        else if (rhinoObj.ObjectType == ObjectType.Annotation)
        {
          var anno = rhinoObj as AnnotationObjectBase;
          var obj_doc = anno != null ? anno.Document : null;
          var doc_sn = obj_doc != null ? obj_doc.RuntimeSerialNumber : 0;
          if (anno != null && doc_sn == DocSn)
          {
            m_obj_ids.Add(anno.RuntimeSerialNumber);
          }
          else
          {
            m_obj_ids.Add(0);
          }
        }
        else if (rhinoObj.ObjectType == ObjectType.TextDot)
        {
          var dot = rhinoObj as TextDotObject;
          var obj_doc = dot != null ? dot.Document : null;
          var doc_sn = obj_doc != null ? obj_doc.RuntimeSerialNumber : 0;
          if (dot != null && doc_sn == DocSn)
          {
            m_obj_ids.Add(dot.RuntimeSerialNumber);
          }
          else
          {
            m_obj_ids.Add(0);
          }
        }
      }
    }

    public int ObjCount
    {
      get
      {
        var count = 0;
        if (m_obj_ids != null)
        {
          count = m_obj_ids.Count;
        }
        return count;
      }
    }
    /// <summary>
    /// Position in the serial number list of the object that holds the current match; Find resumes
    /// scanning from here.
    /// </summary>
    public int CurrentObjIdx { get; set; }
    public Match CurrentMatch { get; set; }
    public Match LastMatch { get; set; }

    /// <summary>
    /// Locates the first and last characters of a match as a run index plus an offset within that
    /// run, for RunReplace.
    /// </summary>
    public class FindPositions
    {
      public int m_start_run_idx;
      public int m_start_run_pos;
      public int m_end_run_idx;
      public int m_end_run_pos;
    }
    public FindPositions CurrentPositions { get; set; }

    public RhinoObject ObjectAt(int i)
    {
      RhinoObject robj = null;
      if (i >= 0 && i < ObjCount)
      {
        robj = RhinoObject.FromRuntimeSerialNumber(m_obj_ids[i]);
      }
      return robj;
    }

    public int LastReplaceLength { get; set; }

    /// <summary>
    /// Flat triples filled by GetPlainTextWithRunMap: run index, that run's start in the plain
    /// text, and its length.
    /// </summary>
    int[] m_runmap;

    /// <summary>
    /// Scans the triples for the run covering pos. For example, with the map {0,0,5, 1,5,4}, pos 7
    /// falls in the second triple and gives run 1, offset 2. It returns false when no run covers
    /// pos.
    /// </summary>
    private bool FindPositionInMap(int pos, ref int run_i, ref int run_pos)
    {
      var count = m_runmap != null ? m_runmap.Length : 0;
      var found = false;
      for (var i = 0; i + 2 < count; i += 3)
      {
        run_i = m_runmap[i];
        var run_map_start = m_runmap[i + 1];
        var run_map_length = m_runmap[i + 2];
        if (pos >= run_map_start && pos < run_map_start + run_map_length)
        {
          run_pos = pos - run_map_start;
          found = true;
          break;
        }
      }
      return found;
    }

    public bool Find(string find_string, RegexOptions options, bool whole_word)
    {
      var found = false;
      LastMatch = CurrentMatch;
      var start_pos = 0;
      if (LastMatch != null)
      {
        // Resumes after the previous match. A match at index 4 of length 3 starts the next search
        // at 7; after a replacement of length 5 it starts at 9.
        start_pos = LastMatch.Index + LastReplaceLength;
      }
      // Only the first object scanned uses start_pos; every later object is searched from 0.
      for (var i = CurrentObjIdx; i < ObjCount; i++, start_pos = 0)
      {
        string text = null;
        var obj = ObjectAt(i);
        if (obj == null)
        {
          continue;
        }
        if (obj.ObjectType == ObjectType.Annotation)
        {
          var anno = obj as AnnotationObjectBase;
          if (anno == null)
          {
            continue;
          }
          var geom = anno.AnnotationGeometry;
          if (geom != null)
          {
            if (geom.AnnotationType == AnnotationType.Leader || geom.AnnotationType == AnnotationType.Text)
            {
              // Leaders and text also yield a run map so a match can be traced back to formatted
              // runs. Dimensions search only their user text.
              text = geom.GetPlainTextWithRunMap(ref m_runmap);
            }
            else
            {
              var dim = geom as Dimension;
              if (dim != null)
              {
                text = dim.PlainUserText;
              }
            }
          }
        }
        else if (obj.ObjectType == ObjectType.TextDot)
        {
          var dot_obj = obj as TextDotObject;
          if (dot_obj == null)
          {
            continue;
          }
          var dot = dot_obj.Geometry as TextDot;
          if (dot != null)
          {
            text = dot.Text;
          }
        }
        if (text != null)
        {
          string pattern;
          if (whole_word)
          {
            // The find string is itself the regex pattern. Whole-word mode wraps it in word
            // boundaries, so "cat" matches in "a cat" but not in "concat".
            pattern = "\\b" + find_string + "\\b";
          }
          else
          {
            pattern = find_string;
          }
          // When no characters remain after start_pos, the current match and positions are cleared
          // and the loop moves on to the next object.
          var count = text.Length - start_pos;
          if (text != null && pattern != null && count > 0)
          {
            try
            {
              // An invalid pattern throws, which ends the search with false and leaves the earlier
              // state as it was.
              var regex = new Regex(pattern, options);
              CurrentMatch = regex.Match(text, start_pos, count);
            }
            catch (System.ArgumentException)
            {
              return false;
            }
            if (CurrentMatch != null && CurrentMatch.Success)
            {
              var pos = new FindPositions();
              // CurrentPositions is updated only when both ends map to runs; otherwise it keeps
              // its previous value.
              if (FindPositionInMap(CurrentMatch.Index, ref pos.m_start_run_idx, ref pos.m_start_run_pos) &&
                  FindPositionInMap(CurrentMatch.Index + CurrentMatch.Length - 1, ref pos.m_end_run_idx, ref pos.m_end_run_pos))
              {
                CurrentPositions = pos;
              }
              CurrentObjIdx = i;
              LastReplaceLength = CurrentMatch.Length;
              break;
            }
          }
          else
          {
            CurrentMatch = null;
            CurrentPositions = null;
          }
        }
      }
      if (CurrentMatch != null && CurrentMatch.Success)
      {
        found = true;
      }
      return found;
    }

    /// <summary>
    /// Returns false when there is no successful match, when the object or its geometry is gone, or
    /// when the replacement equals the matched text.
    /// </summary>
    public bool Replace(string find_string, string repl_string)
    {
      var made_change = false;
      if (CurrentMatch != null && CurrentMatch.Success)
      {
        var obj = ObjectAt(CurrentObjIdx);
        if (obj == null)
        {
          return made_change;
        }
        if (obj.ObjectType == ObjectType.Annotation)
        {
          var geom = obj != null ? obj.Geometry : null;
          var geom_anno = geom as AnnotationBase;
          if (geom_anno == null)
          {
            return made_change;
          }
          // Result expands substitutions such as $1 in repl_string against the current match.
          var repl_text = CurrentMatch.Result(repl_string);
          var orig_text = CurrentMatch.Value;
          if (repl_text == orig_text)
          {
            return false;
          }
          var text_changed = false;
          // Formatted leaders and text are edited run by run, using the positions from Find. All
          // other annotations have their plain text rebuilt.
          if ((geom_anno.AnnotationType == AnnotationType.Leader || geom_anno.AnnotationType == AnnotationType.Text) &&
              geom_anno.TextHasRtfFormatting && CurrentPositions != null)
          {
            // runmaps are only present on TextBlock formatted type of text
            text_changed = geom_anno.RunReplace(repl_text, CurrentPositions.m_start_run_idx, CurrentPositions.m_start_run_pos, CurrentPositions.m_end_run_idx, CurrentPositions.m_end_run_pos);
          }
          else
          {
            var dim = geom_anno as Dimension;
            string text = null;
            if (dim != null)
            {
              text = dim.PlainUserText;
            }
            else if (geom_anno != null)
            {
              text = geom_anno.PlainTextWithFields;
            }
            if (text != null)
            {
              // Splices the replacement in. For "abcdef" with a match at 2 of length 2 and the
              // replacement "XY", the result is "ab" + "XY" + "ef".
              var before = text.Substring(0, CurrentMatch.Index);
              before += repl_text;
              if (CurrentMatch.Index + CurrentMatch.Length < text.Length)
              {
                before += text.Substring(CurrentMatch.Index + CurrentMatch.Length);
              }
              geom_anno.PlainText = before;
              text_changed = true;
            }
          }
          if (text_changed)
          {
            var result = CurrentMatch.Value;
            var repl = CurrentMatch.Result(repl_string);
            if (result != repl)
            {
              if (obj.CommitChanges())
              {
                // runtime serial number changes only after commit changes!
                m_obj_ids[CurrentObjIdx] = obj.RuntimeSerialNumber;
                LastMatch = CurrentMatch;
                // This uses the expanded replacement length, so the next search start shifts past
                // the inserted text.
                LastReplaceLength = repl_text.Length;
                made_change = true;
              }
            }
          }
        }
        else if (obj.ObjectType == ObjectType.TextDot)
        {
          var geom = obj != null ? obj.Geometry : null;
          var text_dot = geom as TextDot;
          if (text_dot == null)
          {
            return made_change;
          }
          var repl_text = CurrentMatch.Result(repl_string);
          var orig_text = CurrentMatch.Value;
          if (repl_text == orig_text)
          {
            return false;
          }
          var text_changed = false;
          // A dot with null or empty text is left alone and reports no change.
          if (!string.IsNullOrEmpty(text_dot.Text))
          {
            var text = text_dot.Text;
            var before = text.Substring(0, CurrentMatch.Index);
            before += repl_text;
            if (CurrentMatch.Index + CurrentMatch.Length < text.Length)
            {
              before += text.Substring(CurrentMatch.Index + CurrentMatch.Length);
            }
            text_dot.Text = before;
            text_changed = true;
          }
          if (text_changed)
          {
            var result = CurrentMatch.Value;
            var repl = CurrentMatch.Result(repl_string);
            if (result != repl)
            {
              if (obj.CommitChanges())
              {
                // runtime serial number changes only after commit changes!
                m_obj_ids[CurrentObjIdx] = obj.RuntimeSerialNumber;
                LastMatch = CurrentMatch;
                LastReplaceLength = repl_text.Length;
                made_change = true;
              }
            }
          }
        }
      }
      return made_change;
    }
  }
}
