/*
 * Defines the discipline choices a user can tick on the registration form, each a localized
 * display name paired with a numeric Id. GetDisciplines is an iterator, so every enumeration
 * builds new objects and calls the localizer again. DbContext.Disciplines materializes it once,
 * and Registration keeps only the Ids of checked entries.
 */
using System.Collections.Generic;
using Rhino.UI;

namespace EtoUI.Model
{
  public class Discipline
  {
    public string Name { get; set; }
    /// <summary>
    /// This Id is what Registration stores in DisciplineIds, saves to settings and posts under key
    /// p. It is independent of list position, so the order below only affects display.
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// Yields 24 entries in alphabetical order of their English names. The Ids cover 1 to 25 with
    /// 19 absent and are not in list order. The second argument to LocalizeString runs from 74 to
    /// 97 in step with the list.
    /// </summary>
    public static IEnumerable<Discipline> GetDisciplines()
    {
      yield return new Discipline { Name = Localization.LocalizeString( "Aircraft/Aerospace", 74 ), Id = 23 };
      yield return new Discipline { Name = Localization.LocalizeString( "Architectural Design", 75 ), Id = 12 };
      yield return new Discipline { Name = Localization.LocalizeString( "Art/Sculpture", 76 ), Id = 22 };
      yield return new Discipline { Name = Localization.LocalizeString( "Automotive/Transportation Design", 77 ), Id = 21 };
      yield return new Discipline { Name = Localization.LocalizeString( "CAM/Manufacturing", 78 ), Id = 11 };
      yield return new Discipline { Name = Localization.LocalizeString( "Civil Engineering", 79 ), Id = 24 };
      yield return new Discipline { Name = Localization.LocalizeString( "Dental", 80 ), Id = 25 };
      yield return new Discipline { Name = Localization.LocalizeString( "Exhibit/Display Design", 81 ), Id = 14 };
      yield return new Discipline { Name = Localization.LocalizeString( "FEA, CFD, Analysis", 82 ), Id = 8 };
      yield return new Discipline { Name = Localization.LocalizeString( "Footwear Design", 83 ), Id = 4 };
      yield return new Discipline { Name = Localization.LocalizeString( "Furniture Design", 84 ), Id = 20 };
      yield return new Discipline { Name = Localization.LocalizeString( "Games Design", 85 ), Id = 18 };
      yield return new Discipline { Name = Localization.LocalizeString( "Graphics/Web Design", 86 ), Id = 17 };
      // Industrial Design has Id 1 although it is the fourteenth entry, so code matching saved
      // selections must compare Ids, not indexes.
      yield return new Discipline { Name = Localization.LocalizeString( "Industrial Design", 87 ), Id = 1 };
      yield return new Discipline { Name = Localization.LocalizeString( "Jewelry Design", 88 ), Id = 3 };
      yield return new Discipline { Name = Localization.LocalizeString( "Marine Design", 89 ), Id = 2 };
      yield return new Discipline { Name = Localization.LocalizeString( "Mechanical Design", 90 ), Id = 7 };
      yield return new Discipline { Name = Localization.LocalizeString( "Mold Design", 91 ), Id = 9 };
      yield return new Discipline { Name = Localization.LocalizeString( "Multimedia", 92 ), Id = 15 };
      yield return new Discipline { Name = Localization.LocalizeString( "Rapid Prototyping", 93 ), Id = 5 };
      yield return new Discipline { Name = Localization.LocalizeString( "Rendering/Animation", 94 ), Id = 16 };
      yield return new Discipline { Name = Localization.LocalizeString( "Reverse Engineering", 95 ), Id = 6 };
      yield return new Discipline { Name = Localization.LocalizeString( "Theater/Set Design", 96 ), Id = 13 };
      // The last entry has Id 10, which shows again that the Ids do not follow the list order.
      yield return new Discipline { Name = Localization.LocalizeString( "Tool and Die Design", 97 ), Id = 10 };
    }
  }
}
