/*
 * Lists the tags known to the displayed content collection and edits the semicolon-separated tag
 * string of chosen render contents. Reads go through lookup and collection data sources fetched
 * with GetData with both flags false. Writes fetch the content lookup with both flags true, change
 * a content's Tags, then call Commit for that lookup, or Discard when nothing is written. Each
 * edit method wraps its whole loop over content ids in one undo helper, so every content change
 * happens inside that scope.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Rhino;
using Rhino.UI;

using Rhino.Render;

namespace RDK.Panels.TagsWindow
{
  using RenderContent = Rhino.Render.RenderContent;
  class TagsWindowViewModel : RDK.Controls.GenericController
  {
    private RdkContentLookup RenderContentLookupWriter
    {
      get { return GetData(Rhino.UI.Controls.DataSource.ProviderIds.ContentLookup, true, true) as RdkContentLookup; }
    }

    private RdkContentLookup RenderContentLookupReader
    {
      get { return GetData(Rhino.UI.Controls.DataSource.ProviderIds.ContentLookup, false, false) as RdkContentLookup; }
    }

    public RenderContentCollection RenderContentCollectionReader
    {
      get { return GetData(Rhino.UI.Controls.DataSource.ProviderIds.ContentDisplayCollection, false, false) as RenderContentCollection; }
    }

    /// <summary>
    /// Walks the collection's tag cursor from FirstTag through NextTag until it returns null. If
    /// the collection data source is unavailable, the result is an empty list.
    /// </summary>
    public List<string> AvailableTags()
    {
      List<string> ret = new List<string>();
      
      RenderContentCollection render_content_collection_reader = RenderContentCollectionReader;
      if (null != render_content_collection_reader)
      {
        string str = render_content_collection_reader.FirstTag();
        while (null != str)
        {
          ret.Add(str);
          str = render_content_collection_reader.NextTag();
        }
      }
      return ret;
    }

    /// <summary>
    /// Appends new_tag and a trailing semicolon to each content's existing tag string without
    /// splitting it, so Tags "a;b;" with new_tag "c" becomes "a;b;c;". With the default empty tag,
    /// only ";" is appended. Ids that do not resolve to a content are skipped.
    /// </summary>
    public void WriteTags(List<Guid> content_id_array, string new_tag = "")
    {
      using (NewUndoHelper(Localization.LocalizeString("Content tags changed", 2082)))
      {
        foreach (Guid content_id in content_id_array)
        {
          // The current tags come from the reader lookup; the writer lookup is fetched afterwards,
          // and only for contents that exist.
          var render_content_lookup_reader = RenderContentLookupReader;
          RenderContent content = render_content_lookup_reader.LookUpContent(content_id);
          if (null != content)
          {
            string tags_to_parse = "";
            if (null != content.Tags)
              tags_to_parse += content.Tags;

            tags_to_parse = tags_to_parse + new_tag + ";";

            var render_content_lookup_writer = RenderContentLookupWriter;
            RenderContent content_writer = render_content_lookup_writer.LookUpContent(content_id);
            content_writer.Tags = tags_to_parse;
            Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentLookup);
          }
        }
      }//Undo record
    }

    /// <summary>
    /// Rebuilds each content's tag list, dropping empty entries and putting tag_to_add in place of
    /// each exact, case-sensitive match of tag_to_remove. For example, "a;;b;" with "b" replaced by
    /// "c" gives "a;c;".
    /// </summary>
    public void ReplaceTags(List<Guid> content_id_array, string tag_to_remove, string tag_to_add)
    {
      using (NewUndoHelper(Localization.LocalizeString("Content tags changed", 2083)))
      {
        foreach (Guid content_id in content_id_array)
        {
          var render_content_lookup_writer = RenderContentLookupWriter;
          RenderContent content = render_content_lookup_writer.LookUpContent(content_id);
          if (null != content)
          {
            // A content with no tags has nothing to replace, so the writer lookup is discarded
            // rather than committed.
            if (null == content.Tags)
            {
              Discard(Rhino.UI.Controls.DataSource.ProviderIds.ContentLookup);
              continue;
            }

            string tags_to_parse = "";
            string[] tag_array = content.Tags.Split(';');
            foreach (string tag in tag_array)
            {
              if (tag.Equals(string.Empty)) continue;
              if (!tag.Equals(tag_to_remove))
                tags_to_parse = tags_to_parse + tag + ";";
              else
                tags_to_parse = tags_to_parse + tag_to_add + ";";
            }
            content.Tags = tags_to_parse;
            Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentLookup);
          }
        }
      }//Undo record
    }

    /// <summary>
    /// Keeps every non-empty tag that differs from tag_to_remove, so "a;b;a;" minus "a" yields
    /// "b;". With the default empty tag nothing matches, and the call only normalizes the string,
    /// e.g. "a;;b" becomes "a;b;".
    /// </summary>
    public void RemoveTags(List<Guid> content_id_array, string tag_to_remove = "")
    {
      using (NewUndoHelper(Localization.LocalizeString("Content tags changed", 2084)))
      {
        foreach (Guid content_id in content_id_array)
        {
          var render_content_lookup_writer = RenderContentLookupWriter;
          RenderContent content = render_content_lookup_writer.LookUpContent(content_id);
          // When the id resolves to no content, or the content has no tags, the writer lookup is
          // discarded instead of committed.
          if (null != content && null != content.Tags)
          {
            string tags_to_parse = "";
            string[] tag_array = content.Tags.Split(';');

            foreach (string tag in tag_array)
            {
              if (tag == "") continue;
              if (tag != tag_to_remove)
                tags_to_parse = tags_to_parse + tag + ";";
            }
            content.Tags = tags_to_parse;
            Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentLookup);
          }
          else
            Discard(Rhino.UI.Controls.DataSource.ProviderIds.ContentLookup);
        }
      }//Undo record
    }
  }
}
