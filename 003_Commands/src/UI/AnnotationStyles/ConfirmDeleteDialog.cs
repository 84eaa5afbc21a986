/*
 * Asks the user, one style at a time, whether to delete each style in referenced and then in
 * unreferenced, and collects the confirmed ones. A single index walks both lists as if they were
 * joined. Yes to all adds the current style and every remaining one, No to all stops asking and
 * keeps earlier picks, and Cancel returns false.
 */
using System;
using System.Collections.Generic;
using Eto.Forms;

namespace Commands.UI.AnnotationStyles
{
  static class ConfirmDeleteDialog
  {
    public static bool Show(Control parent, List<StyleViewModel> referenced, List<StyleViewModel> unreferenced, out List<StyleViewModel> stylesToDelete)
    {
      stylesToDelete = new List<StyleViewModel>();

      int count = referenced.Count + unreferenced.Count;

      var assembly = typeof(ConfirmDeleteDialog).Assembly;

      for (int i = 0; i < count; i++)
      {
        // Index i covers referenced first, then unreferenced: with 2 referenced and 3
        // unreferenced, count is 5 and i = 3 picks unreferenced[1].
        var style = i < referenced.Count ? referenced[i] : unreferenced[i - referenced.Count];

        bool is_referenced = i < referenced.Count;
        // The all-choices are offered only while at least one more style follows; for the last
        // style, count - i is 1.
        bool multiple_choice = count - i > 1;

        // Undecorated original name of the style
        string styleName = style.Name;

        if (string.IsNullOrWhiteSpace(styleName))
          styleName = Rhino.UI.Localization.LocalizeString("Unknown style name", assembly, 1104);

        string nl = System.Environment.NewLine;

        string message =
          is_referenced ? String.Format(Rhino.UI.Localization.LocalizeString("There are annotation objects referencing style \"{0}\".{1}Do you want to delete the objects and annotation style?{1}{1}To delete the objects and annotation style, click Yes.{1}To cancel the request, click No.", assembly, 1105), styleName, nl) :
            String.Format(Rhino.UI.Localization.LocalizeString("Are you sure you want to delete the annotation{1}style {0}?", assembly, 1106), styleName, nl);

        string caption =
          is_referenced ? Rhino.UI.Localization.LocalizeString("Objects Referencing Annotation Style", assembly, 1107) :
          Rhino.UI.Localization.LocalizeString("Confirm Delete", assembly, 1109);

        using (var dlg = new YesNoDialog(
          message,
          caption,
          includeAll: multiple_choice,
          includeCancel: true))
        {
          dlg.ShowModal(parent);
          switch (dlg.Result)
          {
            case YesNoResult.No:
              // Not deleting this one
              break;
            case YesNoResult.Yes:
              stylesToDelete.Add(style);
              break;
            case YesNoResult.YesToAll:
              // No need to ask again.
              for (; i < count; ++i)
              {
                var eachStyle = i < referenced.Count ? referenced[i] : unreferenced[i - referenced.Count];
                stylesToDelete.Add(eachStyle);
              }
              return true;
            case YesNoResult.NoToAll:
              return stylesToDelete.Count > 0;
            // Cancel returns false even if earlier styles were added, so callers must check the
            // return value rather than the list.
            case YesNoResult.Cancel:
              return false;
            default:
              break;
          }
        }
      }

      return stylesToDelete.Count > 0;
    }
  }
}
