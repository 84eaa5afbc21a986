/*
 * Lists the state and province choices for the address section of the registration form, each a
 * display name with a two-letter code. The 67 entries mix US states, the District of Columbia,
 * three US territories, and Canadian provinces and territories. Unlike the other lookup lists, the
 * names are not localized. DbContext.States caches one copy without sorting it, so entries appear
 * in the order written here.
 */
using System.Collections.Generic;

namespace EtoUI.Model
{
  public class State
  {
    public string Name { get; set; }
    /// <summary>
    /// The two-letter code for each entry. Each code appears once in this list, so it can identify
    /// an entry on its own.
    /// </summary>
    public string Code { get; set; }

    /// <summary>
    /// The iterator creates new State objects on every enumeration. Entries are ordered by name
    /// across both countries, so Canadian provinces such as Alberta sit among US states rather than
    /// in a separate group.
    /// </summary>
    public static IEnumerable<State> GetStates()
    {
      yield return new State { Name = "Alabama", Code = "AL" };
      yield return new State { Name = "Alaska", Code = "AK" };
      yield return new State { Name = "Alberta", Code = "AB" };
      yield return new State { Name = "Arizona", Code = "AZ" };
      yield return new State { Name = "Arkansas", Code = "AR" };
      yield return new State { Name = "British Columbia", Code = "BC" };
      yield return new State { Name = "California", Code = "CA" };
      yield return new State { Name = "Colorado", Code = "CO" };
      yield return new State { Name = "Connecticut", Code = "CT" };
      yield return new State { Name = "Delaware", Code = "DE" };
      // The District of Columbia is listed alongside the states with the code DC, placed where its
      // name falls alphabetically.
      yield return new State { Name = "District of Columbia", Code = "DC" };
      yield return new State { Name = "Florida", Code = "FL" };
      yield return new State { Name = "Georgia", Code = "GA" };
      yield return new State { Name = "Guam", Code = "GU" };
      yield return new State { Name = "Hawaii", Code = "HI" };
      yield return new State { Name = "Idaho", Code = "ID" };
      yield return new State { Name = "Illinois", Code = "IL" };
      yield return new State { Name = "Indiana", Code = "IN" };
      yield return new State { Name = "Iowa", Code = "IA" };
      yield return new State { Name = "Kansas", Code = "KS" };
      yield return new State { Name = "Kentucky", Code = "KY" };
      // Labrador has its own entry with code LB, separate from Newfoundland with code NF further
      // down.
      yield return new State { Name = "Labrador", Code = "LB" };
      yield return new State { Name = "Louisiana", Code = "LA" };
      yield return new State { Name = "Maine", Code = "ME" };
      yield return new State { Name = "Manitoba", Code = "MB" };
      yield return new State { Name = "Maryland", Code = "MD" };
      yield return new State { Name = "Massachusetts", Code = "MA" };
      yield return new State { Name = "Michigan", Code = "MI" };
      yield return new State { Name = "Minnesota", Code = "MN" };
      yield return new State { Name = "Mississippi", Code = "MS" };
      yield return new State { Name = "Missouri", Code = "MO" };
      yield return new State { Name = "Montana", Code = "MT" };
      yield return new State { Name = "Nebraska", Code = "NE" };
      yield return new State { Name = "Nevada", Code = "NV" };
      yield return new State { Name = "New Brunswick", Code = "NB" };
      yield return new State { Name = "New Hampshire", Code = "NH" };
      yield return new State { Name = "New Jersey", Code = "NJ" };
      yield return new State { Name = "New Mexico", Code = "NM" };
      yield return new State { Name = "New York", Code = "NY" };
      // Newfoundland comes after New York because, with the space sorting before letters, every
      // "New " name comes ahead of it.
      yield return new State { Name = "Newfoundland", Code = "NF" };
      yield return new State { Name = "North Carolina", Code = "NC" };
      yield return new State { Name = "North Dakota", Code = "ND" };
      yield return new State { Name = "Northwest Territories", Code = "NT" };
      yield return new State { Name = "Nova Scotia", Code = "NS" };
      yield return new State { Name = "Ohio", Code = "OH" };
      yield return new State { Name = "Oklahoma", Code = "OK" };
      yield return new State { Name = "Ontario", Code = "ON" };
      yield return new State { Name = "Oregon", Code = "OR" };
      yield return new State { Name = "Pennsylvania", Code = "PA" };
      yield return new State { Name = "Prince Edward Island", Code = "PE" };
      yield return new State { Name = "Puerto Rico", Code = "PR" };
      yield return new State { Name = "Quebec", Code = "QC" };
      yield return new State { Name = "Rhode Island", Code = "RI" };
      yield return new State { Name = "Saskatchewan", Code = "SK" };
      yield return new State { Name = "South Carolina", Code = "SC" };
      yield return new State { Name = "South Dakota", Code = "SD" };
      yield return new State { Name = "Tennessee", Code = "TN" };
      yield return new State { Name = "Texas", Code = "TX" };
      yield return new State { Name = "Utah", Code = "UT" };
      yield return new State { Name = "Vermont", Code = "VT" };
      // Virgin Islands comes before Virginia for the same reason: the space after "Virgin" sorts
      // ahead of the letter i.
      yield return new State { Name = "Virgin Islands", Code = "VI" };
      yield return new State { Name = "Virginia", Code = "VA" };
      yield return new State { Name = "Washington", Code = "WA" };
      yield return new State { Name = "West Virginia", Code = "WV" };
      yield return new State { Name = "Wisconsin", Code = "WI" };
      yield return new State { Name = "Wyoming", Code = "WY" };
      // Yukon Territory closes the list with code YT, so new entries must be inserted at their
      // alphabetical position rather than simply appended here.
      yield return new State { Name = "Yukon Territory", Code = "YT" };
    }
  }
}
