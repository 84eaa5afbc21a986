/*
 * Defines the other software products a user can say they work with on the registration form, each
 * a localized name and a numeric Id. GetProductList is an iterator that rebuilds its objects and
 * calls the localizer on every enumeration. DbContext.ExternalProducts caches a single copy
 * without sorting it, so the order written here is the order shown. Registration keeps the Ids of
 * checked products in ProductIds, saves them as comma-joined text and posts them under key s.
 */
using System.Collections.Generic;
using Rhino.UI;

namespace EtoUI.Model
{
  public class ExternalProduct
  {
    public string Name { get; set; }
    /// <summary>
    /// The Id, not the name or position, is what gets saved and sent, so renaming or reordering an
    /// entry keeps existing selections valid as long as its Id stays the same.
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// Yields 48 entries. Their Ids fall between 1 and 52, with 10, 11, 23 and 24 unused, and no Id
    /// repeats. The second argument to LocalizeString runs from 100 to 147 in list order, one value
    /// per entry.
    /// </summary>
    public static IEnumerable<ExternalProduct> GetExternalProducts()
    {
      yield return new ExternalProduct { Name = Localization.LocalizeString( "3D Studio Max", 100 ), Id = 15 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "AeroHydro", 101 ), Id = 46 };
      // Ids are not sequential along the list: this third entry has Id 3, while the first has 15
      // and the second 46.
      yield return new ExternalProduct { Name = Localization.LocalizeString( "Alias Studio", 102 ), Id = 3 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "Alibre", 103 ), Id = 30 };
      // The entries are ordered alphabetically regardless of case, which is why ALPHACAM follows
      // Alibre and VRay follows Vellum.
      yield return new ExternalProduct { Name = Localization.LocalizeString( "ALPHACAM", 104 ), Id = 42 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "ArchiCAD", 105 ), Id = 32 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "ArtCAM", 106 ), Id = 44 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "AutoCAD or Clone", 107 ), Id = 1 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "Autodesk Inventor", 108 ), Id = 2 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "Autoship", 109 ), Id = 47 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "Blender", 110 ), Id = 35 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "BobCAD", 111 ), Id = 43 };
      // This entry carries the highest Id in the list, 52, even though it sits near the top.
      yield return new ExternalProduct { Name = Localization.LocalizeString( "Brazil", 112 ), Id = 52 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "Bryce", 113 ), Id = 21 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "CADKEY", 114 ), Id = 31 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "CATIA", 115 ), Id = 6 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "Cimatron", 116 ), Id = 39 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "Cinema 4D", 117 ), Id = 36 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "DelCAM", 118 ), Id = 40 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "EdgeCAM", 119 ), Id = 41 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "FastShip/FastYacht", 120 ), Id = 50 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "Form-Z", 121 ), Id = 17 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "Infini-3D", 122 ), Id = 19 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "IntelliCad", 123 ), Id = 29 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "JewelCAD", 124 ), Id = 45 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "Lightwave", 125 ), Id = 16 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "Mastercam", 126 ), Id = 12 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "Maxsurf", 127 ), Id = 48 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "Maya", 128 ), Id = 14 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "Mechanical Desktop", 129 ), Id = 25 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "Microstation", 130 ), Id = 26 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "Poser", 131 ), Id = 37 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "Pro/E", 132 ), Id = 8 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "Revit", 133 ), Id = 34 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "RhinoCAM", 134 ), Id = 38 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "SDRC IDEAS", 135 ), Id = 9 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "ShipConstructor", 136 ), Id = 49 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "Sketchup", 137 ), Id = 33 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "Softimage", 138 ), Id = 18 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "Solid Edge", 139 ), Id = 4 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "SolidWorks", 140 ), Id = 5 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "SurfCAM", 141 ), Id = 13 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "TrueSpace", 142 ), Id = 20 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "TurboCAD", 143 ), Id = 27 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "Unigraphics", 144 ), Id = 7 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "VectorWorks", 145 ), Id = 28 };
      yield return new ExternalProduct { Name = Localization.LocalizeString( "Vellum", 146 ), Id = 22 };
      // The final entry has Id 51, so any new product should take an unused Id rather than simply
      // the next number after this one.
      yield return new ExternalProduct { Name = Localization.LocalizeString( "VRay", 147 ), Id = 51 };
    }
  }
}
