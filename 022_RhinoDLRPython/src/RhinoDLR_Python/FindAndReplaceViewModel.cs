/*
 * A view model for a find-and-replace panel that holds no editor text itself and drives the editor
 * through delegates passed to its constructor. FindInAll rebuilds a sorted list of hits, each a
 * start index and matched text, and raises change notifications for the count and for whether
 * replacing is enabled. Changing regex mode, case or whole-word matching reruns the search.
 * SelectNext selects the hit after or before the caret and records it as SelectedHit, which
 * SelectionChangedCallback keeps in step with the editor's own selection. Replace works on either
 * that selected hit or every hit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using Eto.Forms;

using Rhino.Commands;
using Rhino.UI;
using Rhino.Input;

namespace RhinoDLR_Python
{
  class FindAndReplaceViewModel : ViewModel
  {
    /// <summary>
    /// Takes search text, match case, whole word and a flag this class always passes as true, and
    /// returns start indexes of matches.
    /// </summary>
    private Func<string, bool, bool, bool, IList<int>> findInAll;
    private Action<int, int> selectRange;
    private Func<int> caretPosition;
    private Action<string, int, int> replaceTarget;
    private Func<string, bool, bool, IList<Tuple<int, string>>> findAllWithRegex;
    private Action clearAllHits;

    public string SearchText { get; set; } = "";
    private string replacementText = "";
    private int textOrRegex;
    public int SearchDirection { get; set; } = 1;
    private bool matchCase, matchWholeWord, multiline;

    private readonly string hitStr = LOC.STR("hit");
    private readonly string hitsStr = LOC.STR("hits");

    //Tuple contains starting index and value of hit
    private List<Tuple<int, string>> hits = new List<Tuple<int, string>>();
    /// <summary>
    /// A start of -1 marks "no hit selected"; AHitIsSelected tests exactly that.
    /// </summary>
    private readonly Tuple<int, string> unselectedHit = Tuple.Create(-1, "");
    private Tuple<int, string> SelectedHit { get; set; } = Tuple.Create(-1, "");

    public FindAndReplaceViewModel(
      Func<string, bool, bool, bool, IList<int>> findInAll,
      Action<int, int> selectRange,
      Func<int> caretPosition,
      Action<string, int, int> replaceTarget,
      Func<string, bool, bool, IList<Tuple<int, string>>> findAllWithRegex,
      Action clearAllHits)
    {
      this.findInAll = findInAll;
      this.selectRange = selectRange;
      this.caretPosition = caretPosition;
      this.replaceTarget = replaceTarget;
      this.findAllWithRegex = findAllWithRegex;
      this.clearAllHits = clearAllHits;
    }

    #region SearchParams

    public bool SearchTextExists => !string.IsNullOrEmpty(SearchText);

    public string ReplacementText
    {
      get { return replacementText; }
      set
      {
        // The change notification fires only on a real change, because the replace-enabled flag
        // compares this text with SearchText.
        if (!replacementText.Equals(value))
        {
          replacementText = value;
          RaisePropertyChanged(() => HitsExistAndSearchTextNotEqualReplacementText);
        }
      }
    }
    public bool ReplaceAll { get; set; }

    private bool SearchAscending => SearchDirection == 1;

    /// <summary>
    /// 0 = Text, 1 = Regex
    /// </summary>
    public int TextOrRegex
    {
      get { return textOrRegex; }
      set
      {
        if (textOrRegex != value)
        {
          textOrRegex = value;
          RaisePropertyChanged(() => SearchWithoutRegex);
          FindInAll();
        }
      }
    }
    private bool SearchWithRegex => TextOrRegex == 1;
    public bool SearchWithoutRegex => TextOrRegex == 0;

    public bool MatchCase
    {
      get { return matchCase; }
      set
      {
        if (matchCase != value)
        {
          matchCase = value;
          RaisePropertyChanged(() => MatchCase);
          FindInAll();
        }
      }
    }
    public bool MatchWholeWord
    {
      get { return matchWholeWord; }
      set
      {
        if (matchWholeWord != value)
        {
          matchWholeWord = value;
          RaisePropertyChanged(() => MatchWholeWord);
          FindInAll();
        }
      }
    }
    public bool Multiline
    {
      get { return multiline; }
      set
      {
        // Unlike the other options, this does not rerun the search; it only changes the text box
        // height.
        if (multiline != value)
        {
          multiline = value;
          RaisePropertyChanged(() => TextControlHeight);
        }
      }
    }

    public int ButtonHeight { get; set; }

    public int TextControlHeight
    {
      get
      {
        // For example, a ButtonHeight of 24 gives 48 in multiline mode.
        return Multiline ? ButtonHeight * 2 : ButtonHeight;
      }
    }

    #endregion

    #region HitsParams

    public int HitCount => hits.Count;

    public string HitCountText
    {
      get
      {
        // For example, 1 hit gives "1 " plus the singular word, and any other count gives the
        // plural word.
        return string.IsNullOrEmpty(SearchText)
          ? ""
          : HitCount + " " + (HitCount == 1 ? hitStr : hitsStr);
      }
    }

    public void ClearAllHits()
    {
      clearAllHits?.Invoke();
      hits.Clear();
    }

    public void FindInAll()
    {
      // Regex hits keep their own matched text. Plain hits get SearchText as their text, so each
      // hit's length is SearchText.Length. Both lists are sorted by start.
      hits = SearchWithRegex
        ? findAllWithRegex(SearchText, MatchCase, true).OrderBy(t => t.Item1).ToList()
        : findInAll(SearchText, MatchCase, MatchWholeWord, true).OrderBy(i => i).Select(i => Tuple.Create(i, SearchText)).ToList();

      RaisePropertyChanged(() => HitCountText);
      RaisePropertyChanged(() => HitsExist);
      RaisePropertyChanged(() => HitsExistAndSearchTextNotEqualReplacementText);
    }
    public bool HitsExist => HitCount > 0;
    public bool HitsExistAndSearchTextNotEqualReplacementText
      => HitsExist && !SearchText.Equals(ReplacementText);

    public void SelectNext()
    {
      if (!HitsExist)
        return;

      var first = hits.First();
      var last = hits.Last();

      //Compute the indexth value of caret from the hits list
      var position = caretPosition();
      // Ascending picks the first hit starting after the caret and wraps to the first hit. With
      // hits at 5, 20 and 40, caret 20 gives 40 and caret 45 gives 5. Descending picks the last
      // hit whose start is below the caret minus its length, wrapping to the last. With caret 23
      // and length 3, it needs a start below 20, which gives 5.
      var hitToSelect = SearchAscending
        ? hits.Where(h => h.Item1 > position).DefaultIfEmpty(first).First()
        : hits.Where(h => h.Item1 < (position - h.Item2.Length)).DefaultIfEmpty(last).Last();

      selectRange(hitToSelect.Item1, hitToSelect.Item2.Length);
      SelectedHit = hitToSelect;
    }

    public void SelectionChangedCallback(bool empty, int start, int end, string text)
    {
      SelectedHit = empty
        ? unselectedHit
        : hits.FirstOrDefault(h => h.Item1 == start && h.Item2.Equals(text)) ?? unselectedHit;
    }

    private bool AHitIsSelected => SelectedHit.Item1 != -1;

    #endregion

    public void Replace()
    {
      if (ReplaceAll)
      {
        // Hits are consumed from the front. Each replacement shifts the starts of the later hits
        // by the change in length. Replacing "ab" with "xyz" at 0 and 10 moves the second hit to
        // 11.
        while (HitsExist)
        {
          var firstHit = hits.First();
          hits.RemoveAt(0);
          replaceTarget(ReplacementText, firstHit.Item1, firstHit.Item1 + firstHit.Item2.Length);

          //Adjust start indexes if hit was replaced with one of a different lengh
          var charactersAdded = replacementText.Length - firstHit.Item2.Length;
          if (charactersAdded != 0)
            for (var i = 0; i < hits.Count; i++)
              hits[i] = Tuple.Create(hits[i].Item1 + charactersAdded, hits[i].Item2);
        }
        // Regex mode reruns the search to rebuild the list; in text mode the list is left empty
        // after the loop.
        if (SearchWithRegex)
          FindInAll();
      }
      else
      {
        // A single replace acts only when the editor selection matches a hit, then refreshes the
        // hits and moves to the next one.
        if (AHitIsSelected)
          replaceTarget(ReplacementText, SelectedHit.Item1, SelectedHit.Item1 + SelectedHit.Item2.Length);
        FindInAll();
        SelectNext();
      }
    }
  }
}
