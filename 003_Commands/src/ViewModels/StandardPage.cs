/*
 * Describes standard paper sizes by localized display name, width, height and the unit those
 * numbers are in. GetAll builds a new list on every call: ISO A0 to A5 in millimeters, then Legal,
 * Letter, Tabloid and the Arch sizes in inches. Every entry is given in portrait form, with width
 * smaller than height.
 */
using System.Collections.Generic;
using Rhino;
using Rhino.UI;

namespace Commands.ViewModels
{
  internal class StandardPage
  {
    public string Name { get; }
    /// <summary>
    /// Width and Height are in UnitSystem units with no conversion: A4 is 210 by 297 with
    /// Millimeters, and Letter is 8.5 by 11 with Inches.
    /// </summary>
    public double Width { get; }
    public double Height { get; }
    public UnitSystem UnitSystem { get; }

    /// <summary>
    /// The constructor is private, so GetAll is the only way to create instances.
    /// </summary>
    private StandardPage(string name, double width, double height, UnitSystem us)
    {
      Name = name;
      Width = width;
      Height = height;
      UnitSystem = us;
    }

    /// <summary>
    /// Each call returns a fresh mutable list, so callers can reorder or trim it without affecting
    /// other callers.
    /// </summary>
    public static List<StandardPage> GetAll()
    {
      var pages = new List<StandardPage>();
      // The list runs from the largest to the smallest A size and then lists the inch sizes, so
      // anything that selects an entry by index depends on this order.
      pages.Add(new StandardPage(Localization.LocalizeString("A0 (841mm x 1189mm)", 1597), 841.0, 1189.0, UnitSystem.Millimeters));
      pages.Add(new StandardPage(Localization.LocalizeString("A1 (594mm x 841mm)", 1598), 594.0, 841.0, UnitSystem.Millimeters));
      pages.Add(new StandardPage(Localization.LocalizeString("A2 (420mm x 594mm)", 1599), 420.0, 594.0, UnitSystem.Millimeters));
      pages.Add(new StandardPage(Localization.LocalizeString("A3 (297mm x 420mm)", 1600), 297.0, 420.0, UnitSystem.Millimeters));
      pages.Add(new StandardPage(Localization.LocalizeString("A4 (210mm x 297mm)", 1601), 210.0, 297.0, UnitSystem.Millimeters));
      pages.Add(new StandardPage(Localization.LocalizeString("A5 (148mm x 210mm)", 1602), 148.0, 210.0, UnitSystem.Millimeters));
      pages.Add(new StandardPage(Localization.LocalizeString("Legal (8.5\" x 14\")", 1603), 8.5, 14.0, UnitSystem.Inches));
      pages.Add(new StandardPage(Localization.LocalizeString("Letter (8.5\" x 11\")", 1604), 8.5, 11.0, UnitSystem.Inches));
      pages.Add(new StandardPage(Localization.LocalizeString("Tabloid (11\" x 17\")", 1605), 11.0, 17.0, UnitSystem.Inches));
      pages.Add(new StandardPage(Localization.LocalizeString("Arch A (9\" x 12\")", 1606), 9.0, 12.0, UnitSystem.Inches));
      pages.Add(new StandardPage(Localization.LocalizeString("Arch B (12\" x 18\")", 1607), 12.0, 18.0, UnitSystem.Inches));
      pages.Add(new StandardPage(Localization.LocalizeString("Arch C (18\" x 24\")", 1608), 18.0, 24.0, UnitSystem.Inches));
      pages.Add(new StandardPage(Localization.LocalizeString("Arch D (24\" x 36\")", 1609), 24.0, 36.0, UnitSystem.Inches));
      pages.Add(new StandardPage(Localization.LocalizeString("Arch E (36\" x 48\")", 1610), 36.0, 48.0, UnitSystem.Inches));
      pages.Add(new StandardPage(Localization.LocalizeString("Arch E1 (30\" x 42\")", 1611), 30.0, 42.0, UnitSystem.Inches));
      return pages;
    }
  }
}
