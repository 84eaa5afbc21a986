/*
 * Drop-down for choosing a dimension style's zero suppression. It shows a localized description
 * for each value instead of the enum name, in the enum's own order rather than sorted by that
 * text.
 */
using System.Collections.Generic;
using Rhino.DocObjects;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Annotations;
using Eto.Forms;

namespace Commands.UI.AnnotationStyles
{
  class ZeroSuppressControl: EnumDropDown<DimensionStyle.ZeroSuppression>
  {
    public ZeroSuppressControl()
    {
      var zero_suppress_labels = new Dictionary<DimensionStyle.ZeroSuppression, string>
        {
          {DimensionStyle.ZeroSuppression.SuppressNone, Localization.LocalizeString("No zero suppression", 449)},
          {DimensionStyle.ZeroSuppression.SuppressLeadingZeros, Localization.LocalizeString("Suppress leading zeros", 450)},
          {DimensionStyle.ZeroSuppression.SuppressTrailingZeros, Localization.LocalizeString("Suppress trailing zeros", 584)},
          {DimensionStyle.ZeroSuppression.SuppressLeadingAndTrailingZeros, Localization.LocalizeString("Suppress leading and trailing zeros", 585)},
          {DimensionStyle.ZeroSuppression.SuppressZeroFeet, Localization.LocalizeString("Suppress zero feet", 586)},
          {DimensionStyle.ZeroSuppression.SuppressZeroInches, Localization.LocalizeString("Suppress zero inches", 587)},
          {DimensionStyle.ZeroSuppression.SuppressFeetAndInches, Localization.LocalizeString("Suppress zero feet and zero inches", 588)}
        };

      // The lambda captures the dictionary, and every value the drop-down lists needs an entry,
      // since the indexer throws KeyNotFoundException for a missing key.
      GetText = (v) => zero_suppress_labels[v];
      SortAlphabetically = false;
    }
  }
}
