/*
 * Holds the display state of one thumbnail entry in a content list or tree: its image, name, tags,
 * selection and visibility flags, plus the RenderContent and preview objects behind it. Entries
 * link into a tree through Parent and Children. SetHidden is the filtering entry point; it
 * combines a usage filter with a text search through FilterByContentUsage and
 * FilterByStringPattern, which read the content and Tags and write only Hidden. Name,
 * NameDecoration, ChildSelected, Intensity, InUse and Tags raise PropertyChanged so bound views
 * can refresh, and DisposePreviewData releases preview resources down the whole subtree.
 */
using System;
using System.Collections.Generic;
using Rhino.Render;
using Rhino;
using Rhino.UI.Controls;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Rhino.Render.DataSources;
using RDK.DataSources;

namespace RDK.Controls.ThumbnailUI
{
  using RenderContent = Rhino.Render.RenderContent;
  /// <summary>
  /// One node of the thumbnail tree. It starts with empty strings for name, type and intensity and
  /// an empty tiny-icon list; children, tags, content and preview objects stay null until assigned.
  /// </summary>
  internal class InternalThumbData
  {
    private Eto.Drawing.Bitmap m_image;
    private Eto.Drawing.Bitmap m_dynamic_icon_image;
    private string m_name;
    private string m_type;
    private string m_intensity;
    private Guid m_id;
    private List<string> m_tags;
    private bool m_in_use;
    private List<InternalThumbData> m_child;
    private InternalThumbData m_parent;
    private bool m_selected;
    private bool m_child_selected;
    /// <summary>
    /// The preview appearance and the content hash are released by DisposePreviewData, which
    /// disposes them and clears these fields.
    /// </summary>
    private PreviewAppearance m_pa;
    private RenderContent m_content;
    private ContentHash m_hash;
    private bool m_hidden;
    private List<TinyIcon> m_tinyIcons;
    private List<Eto.Drawing.Icon> m_tiny_icon_image_list;
    private bool m_is_dirty;
    private string m_name_decoration;

    public event PropertyChangedEventHandler PropertyChanged;

    public Eto.Drawing.Bitmap DynamicIcon
    {
      get { return m_dynamic_icon_image; }
      set { m_dynamic_icon_image = value; }
    }
    public List<Eto.Drawing.Icon> TinyIconImageList
    {
      get { return m_tiny_icon_image_list; }
      set { m_tiny_icon_image_list = value; }
    }
    public List<TinyIcon> TinyIcons
    {
      get { return m_tinyIcons; }
      set { m_tinyIcons = value; }
    }
    public bool Expanded { get; set; }
    public bool Hidden
    {
      get { return m_hidden; }
      set { m_hidden = value; }
    }

    public bool IsDirty
    {
      get { return m_is_dirty; }
      set { m_is_dirty = value; }
    }
    public bool TopLevel
    {
      // An entry without content counts as top level; otherwise the content's own TopLevel
      // decides.
      get { return m_content == null ? true : m_content.TopLevel; }
    }
    public ContentHash Hash
    {
      get { return m_hash; }
      set { m_hash = value; }
    }
    public RenderContent Content
    {
      get { return m_content; }
      set { m_content = value; }
    }
    public PreviewAppearance PreviewAppearance
    {
      get { return m_pa; }
      set { m_pa = value; }
    }
    public Eto.Drawing.Bitmap Image
    {
      get { return m_image; }
      // Image, Children and Parent store the new value without raising PropertyChanged.
      set
      {
        if (value != m_image)
          m_image = value;
      }
    }
    public List<InternalThumbData> Children
    {
      get { return m_child; }
      set
      {
        if (value != m_child)
          m_child = value;
      }
    }
    public InternalThumbData Parent
    {
      get { return m_parent; }
      set
      {
        if (value != m_parent)
          m_parent = value;
      }
    }
    public string Name
    {
      get { return m_name; }
      // Raises PropertyChanged only on a real change. A null current name is handled separately so
      // Equals is never called on null; null to null does nothing, while a non-null name set to
      // null is stored and notified.
      set
      {
        if (m_name != null)
        {
          if (m_name.Equals(value) == false)
          {
            m_name = value;
            OnPropertyChanged();
          }
        }
        else if (value != null)
        {
          m_name = value;
          OnPropertyChanged();
        }
      }
    }
    public string NameDecoration
    {
      get { return m_name_decoration; }
      // Same change test as Name.
      set
      {
        if (m_name_decoration != null)
        {
          if (m_name_decoration.Equals(value) == false)
          {
            m_name_decoration = value;
            OnPropertyChanged();
          }
        }
        else if (value != null)
        {
          m_name_decoration = value;
          OnPropertyChanged();
        }
      }
    }
    public bool ChildSelected
    {
      get { return m_child_selected; }
      set
      {
        if (value != m_child_selected)
        {
          m_child_selected = value;
          OnPropertyChanged();
        }
      }
    }

    /// <summary>
    /// Unlike ChildSelected, changing Selected does not raise PropertyChanged; Type and Id behave
    /// the same way.
    /// </summary>
    public bool Selected
    {
      get { return m_selected; }
      set
      {
        if (value != m_selected)
        {
          m_selected = value;
        }
      }
    }

    public string Type
    {
      get { return m_type; }
      set
      {
        // Calls Equals on the current value, so m_type must not be null; the constructor starts it
        // as an empty string, as it does m_intensity.
        if (m_type.Equals(value) == false)
          m_type = value;
      }
    }


    public string Intensity
    {
      get { return m_intensity; }
      set
      {
        if (m_intensity.Equals(value) == false)
        {
          m_intensity = value;
          OnPropertyChanged();
        }
      }
    }

    public Guid Id
    {
      get { return m_id; }
      set
      {
        if (value != m_id)
        {
          m_id = value;
        }
      }
    }

    public bool InUse
    {
      get { return m_in_use; }
      set
      {
        if (value != m_in_use)
        {
          m_in_use = value;
          OnPropertyChanged();
        }
      }
    }

    public List<string> Tags
    {
      get { return m_tags; }
      // Assigns and notifies on every set, even when the same list is passed again.
      set
      {
        m_tags = value;
        OnPropertyChanged();
      }
    }

    public InternalThumbData()
    {
      m_name = "";
      m_type = "";
      m_intensity = "";
      m_id = Guid.Empty;
      m_in_use = false;
      m_selected = false;
      m_hidden = false;
      m_tinyIcons = new List<TinyIcon>();
    }
    /// <summary>
    /// Use this method to change Hidden property on current instance, 
    /// based on the usage filter and the search pattern.
    /// </summary>
    public void SetHidden(FilterContentByUsage filter, string search_pattern)
    {

      // Three cases. An empty pattern applies only the usage filter, where no_filter makes the
      // entry visible. A pattern with no_filter applies only the text search. A pattern plus a
      // usage filter runs the text search only if the usage filter left the entry visible, so both
      // must pass.
      if (search_pattern.Equals(string.Empty))
        FilterByContentUsage(filter);

      if (filter == FilterContentByUsage.no_filter && search_pattern.Equals(string.Empty) == false)
        FilterByStringPattern(search_pattern);

      if (filter != FilterContentByUsage.no_filter && search_pattern.Equals(string.Empty) == false)
      {
        FilterByContentUsage(filter);
        if (Hidden == false)
          FilterByStringPattern(search_pattern);
      }
    }
    private void FilterByStringPattern(string search_pattern)
    {
      // A null pattern leaves Hidden unchanged.
      if (search_pattern == null)
        return;

      // Start hidden; each successful match below makes the entry visible again.
      Hidden = true;
      string search_criteria = "";
      // For example "tags: wood" yields FilterBy.tags with criteria "wood"; without a recognised
      // prefix the result is FilterBy.any and the criteria stays empty.
      var filter_text_by = GetSearchPattern(ref search_criteria, search_pattern);

      switch (filter_text_by)
      {
        case FilterBy.name:
        case FilterBy.tags:
        case FilterBy.notes:
          // Only a recognised prefix replaces the pattern; for FilterBy.any the whole input,
          // colons included, is searched.
          search_pattern = search_criteria;
          break;
      }

      // A leading '^' is stripped and remembered, and the final result is flipped, so "^wood"
      // shows entries that do not match "wood".
      var inverted = IsInvertedSearch(ref search_pattern);
      if (search_pattern.Equals(string.Empty))
      {
        // Nothing is left to search, as with an empty "name:" or a lone "^". The entry is shown
        // and the inversion is not applied.
        Hidden = false;
        return;
      }

      search_pattern = CreateRegularExpression(search_pattern);

      if (filter_text_by == FilterBy.name)
      {
        var hashed_content_name = Content.Name != null ? Content.Name : "";
        // Both the name and the pattern are lowercased, which makes the match case-insensitive; a
        // null name is matched as an empty string.
        System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(hashed_content_name.ToLower(), search_pattern.ToLower());
        if (match.Success)
          Hidden = false;
      }
      if (filter_text_by == FilterBy.tags)
      {
        string tagString = "";
        if (Tags != null)
        {
          foreach (string tag in Tags)
          {
            // Tags are joined with a space after each, so "wood" and "oak" become "wood oak ", and
            // one pattern can match across adjacent tags.
            tagString += tag + " ";
          }
        }
        System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(tagString.ToLower(), search_pattern.ToLower());
        if (match.Success)
          Hidden = false;
      }
      // A null Notes string leaves a notes search hidden.
      if (filter_text_by == FilterBy.notes)
      {
        if (Content.Notes != null)
        {
          System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(Content.Notes.ToLower(), search_pattern.ToLower());
          if (match.Success)
            Hidden = false;
        }
      }
      // An any-field search tries the name first, then notes, then tags, stopping at the first
      // match.
      if (filter_text_by == FilterBy.any)
      {
        var hashed_content_name = Content.Name != null ? Content.Name : "";
        System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(hashed_content_name.ToLower(), search_pattern.ToLower());
        if (match.Success)
        {
          Hidden = false;
        }
        else
        {
          if (Content.Notes != null)
          {
            match = System.Text.RegularExpressions.Regex.Match(Content.Notes.ToLower(), search_pattern.ToLower());
            if (match.Success)
            {
              Hidden = false;
            }

          }
          if (Hidden == true)
          {
            string tagString = "";
            if (Tags != null)
            {
              foreach (string tag in Tags)
              {
                tagString += tag + " ";
              }
            }
            match = System.Text.RegularExpressions.Regex.Match(tagString.ToLower(), search_pattern.ToLower());
            if (match.Success)
            {
              Hidden = false;
            }
          }
        }
      }
      // Inversion is applied after all matching, whichever field was searched.
      if (inverted)
        Hidden = !Hidden;
    }
    /// <summary>
    /// Turns the user's text into a regex that treats most metacharacters literally, with two
    /// wildcards: '#' matches one digit and '?' one word character. The backslash is escaped first
    /// so the backslashes added by later replacements are not doubled. '#' and '?' are replaced
    /// last so their \d and \w keep their meaning. Characters not listed, such as '.', keep their
    /// regex meaning.
    /// </summary>
    private string CreateRegularExpression(string search_pattern)
    {
      search_pattern = search_pattern.Replace(@"\", @"\\");
      search_pattern = search_pattern.Replace("^", @"\^");
      search_pattern = search_pattern.Replace("(", @"\(");
      search_pattern = search_pattern.Replace(")", @"\)");
      search_pattern = search_pattern.Replace("$", @"\$");
      search_pattern = search_pattern.Replace("|", @"\|");
      search_pattern = search_pattern.Replace("*", @"\*");
      search_pattern = search_pattern.Replace("+", @"\+");
      search_pattern = search_pattern.Replace("{", @"\{");
      search_pattern = search_pattern.Replace("[", @"\[");
      search_pattern = search_pattern.Replace("#", @"\d");
      search_pattern = search_pattern.Replace("?", @"\w");
      return search_pattern;
    }

    private bool IsInvertedSearch(ref string search_pattern)
    {
      // Only a '^' at position 0 counts; a '^' elsewhere stays in the pattern and is escaped
      // later.
      var index = search_pattern.IndexOf('^');
      if (index == 0)
      {
        search_pattern = search_pattern.Remove(0, 1);
        return true;
      }
      return false;
    }
    /// <summary>
    /// not_used hides any content with a nonzero use count, used hides content with a zero count,
    /// and used_by_selected_object hides content not used by a selected object. These three cases
    /// read Content, so it must be set. Any other filter value leaves Hidden as it was.
    /// </summary>
    private void FilterByContentUsage(FilterContentByUsage filter)
    {
      switch (filter)
      {
        case FilterContentByUsage.no_filter:
          Hidden = false;
          break;
        case FilterContentByUsage.not_used:
          Hidden = (Content.UseCount() != 0);
          break;
        case FilterContentByUsage.used:
          Hidden = (Content.UseCount() == 0);
          break;
        case FilterContentByUsage.used_by_selected_object:
          Hidden = (Content.IsInUseBySelectedObject() == false);
          break;
      }

    }

    /// <summary>
    /// Splits on ':' and compares the part before the first colon exactly with the localized words
    /// for name, tags and notes, so case and surrounding spaces must match. Only the text between
    /// the first and second colon becomes the criteria, with leading spaces trimmed, so "name: a:b"
    /// gives "a".
    /// </summary>
    private FilterBy GetSearchPattern(ref string search_pattern, string whole_string)
    {
      FilterBy filter_text_by = FilterBy.any;

      var splitted = whole_string.Split(':');

      if (splitted.Length > 1)
      {
        if (splitted[0].Equals(Rhino.UI.Localization.LocalizeString("name", 201)))
        {
          filter_text_by = FilterBy.name;
          search_pattern = splitted[1].TrimStart();
        }
        if (splitted[0].Equals(Rhino.UI.Localization.LocalizeString("tags", 297)))
        {
          filter_text_by = FilterBy.tags;
          search_pattern = splitted[1].TrimStart();

        }
        if (splitted[0].Equals(Rhino.UI.Localization.LocalizeString("notes", 323)))
        {
          filter_text_by = FilterBy.notes;
          search_pattern = splitted[1].TrimStart();

        }
      }
      return filter_text_by;
    }
    /// <summary>
    /// The result depends only on percent: 25 plus 3 per percent step, so 0 gives 25 and 100 gives
    /// 325. GetPreviewWidth uses the same formula.
    /// </summary>
    static public int GetPreviewHeigth(Rhino.Render.DataSources.Sizes thumb_size, Rhino.Render.DataSources.Shapes shape, int percent)
    {
      int ret = 0;
      ret = 25 + (percent * 3);
      return ret;
    }
    static public int GetPreviewWidth(Rhino.Render.DataSources.Sizes thumb_size, Rhino.Render.DataSources.Shapes shape, int percent)
    {
      int ret = 0;
      ret = 25 + (percent * 3);
      return ret;
    }
    /// <summary>
    /// CallerMemberName fills in the calling property's name, so each setter reports itself without
    /// passing a string.
    /// </summary>
    private void OnPropertyChanged([CallerMemberName] string memberName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
    }

    /// <summary>
    /// The inverse of GetPreviewHeigth, using integer division: 175 gives 50, and 176 or 177 also
    /// give 50. Sizes below 25 give 0 or negative values, such as 20 giving -1.
    /// </summary>
    static public int GetPreviewHeigthPercentage(int size)
    {
      float ret = 0;
      ret = ((size - 25)/3);
      return (int)ret;
    }

    /// <summary>
    /// Disposes this entry's preview appearance and the hash's preview data, then recurses into
    /// every child. The fields are set to null, so a second call skips them; the children list
    /// itself is kept.
    /// </summary>
    public void DisposePreviewData()
    {
      m_pa?.Dispose();
      m_pa = null;
      m_hash?.DisposePreviewData();
      m_hash = null;

      if (m_child != null)
      {
        foreach (var item in m_child)
        {
          item?.DisposePreviewData();
        }
      }
    }
  }
}
