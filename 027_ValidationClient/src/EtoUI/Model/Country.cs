/*
 * Supplies a fixed list of selectable countries. Each one pairs a numeric Id with a display name
 * taken from Rhino's Localization.LocalizeString, plus three per-country flags. GetCountries is a
 * lazy iterator: every enumeration builds fresh Country objects and localizes each name again as
 * it is reached, starting with a prompt entry whose Id is 0. ToString and CompareTo both work only
 * on Name. Anything that shows a Country as text therefore sees the localized name, and any sort
 * that relies on IComparable orders by that name, with Id and the flags playing no part.
 */
using Newtonsoft.Json;
using Rhino.UI;
using System;
using System.Collections.Generic;
namespace EtoUI.Model {
    /// <summary>
    /// Instances are plain mutable holders with public setters. No Equals or GetHashCode override
    /// is declared, so two Country objects with the same Id and Name are still unequal under the
    /// default reference comparison. Code that matches an earlier selection against a new
    /// GetCountries result has to compare Id (or Name) rather than the objects themselves.
    /// </summary>
    public class Country : IComparable {
        /// <summary>
        /// Numeric key for the entry, independent of list position. Ids mostly rise with the
        /// English alphabetical order, but several entries carry values out of sequence, such as
        /// 262 for Congo, Republic of the, 9 for Netherlands Antilles (NL) and 346 for Palestine.
        /// Lookups therefore have to go by Id, not by index.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Display text that GetCountries fills from LocalizeString, so its contents are whatever
        /// that call returns when the entry is enumerated. ToString returns it and CompareTo orders
        /// by it.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// In GetCountries this is true only for Canada (Id 42) and United States (Id 246). Every
        /// other entry, the prompt included, leaves it at the default false.
        /// </summary>
        public bool RequireState { get; set; }
        /// <summary>
        /// Set true only for Japan (Id 113); all other entries in GetCountries keep the default
        /// false.
        /// </summary>
        public bool ShowPhoneticName { get; set; }
        /// <summary>
        /// Like ShowPhoneticName, this is true only for Japan, so in the shown list the two flags
        /// are always set together and never apart.
        /// </summary>
        public bool ShowZip2 { get; set; }
        /// <summary>
        /// Returns Name unchanged, so any control or string formatting that calls ToString on a
        /// Country shows the localized name. If Name is null, this returns null rather than the
        /// type name.
        /// </summary>
        public override string ToString() {
            return Name;
        }
        /// <summary>
        /// Because this is an iterator (yield return), no Country exists until enumeration reaches
        /// it. Taking only the first element runs a single LocalizeString call. Enumerating twice
        /// creates two separate sets of objects and localizes every name again. Callers that need
        /// stable instances, for example to recognize a selected item later, have to materialize
        /// the sequence once (such as with ToList) and reuse it. A full enumeration yields 272
        /// entries: the prompt plus 271 named places.
        /// </summary>
        public static IEnumerable<Country> GetCountries() {
            // The prompt entry comes first, with Id 0 and no flags set. Its Name is localized like
            // the others, so a "nothing chosen" check that tests Id == 0 works in every language,
            // while a check on the text would not.
            yield return new Country() { Name = Localization.LocalizeString("(Select Country)", 151), Id = 0 };
            // Named entries start here. The second LocalizeString argument rises by one per line,
            // from 151 on the prompt to 419 on Zimbabwe, so each English string gets its own
            // value.
            yield return new Country() { Name = Localization.LocalizeString("Afghanistan", 152), Id = 1 };
            yield return new Country() { Name = Localization.LocalizeString("Albania", 153), Id = 2 };
            yield return new Country() { Name = Localization.LocalizeString("Algeria", 154), Id = 3 };
            yield return new Country() { Name = Localization.LocalizeString("American Samoa (US)", 155), Id = 4 };
            yield return new Country() { Name = Localization.LocalizeString("Andorra", 156), Id = 5 };
            yield return new Country() { Name = Localization.LocalizeString("Angola", 157), Id = 6 };
            yield return new Country() { Name = Localization.LocalizeString("Anguilla (UK)", 158), Id = 7 };
            yield return new Country() { Name = Localization.LocalizeString("Antigua and Barbuda", 159), Id = 8 };
            // Id and position part ways here. Argentina is the tenth entry (index 9) but has Id
            // 10, because Id 9 belongs to Netherlands Antilles (NL) much further down. From here
            // on, index and Id differ by one until the next out-of-sequence entry shifts them
            // again.
            yield return new Country() { Name = Localization.LocalizeString("Argentina", 160), Id = 10 };
            yield return new Country() { Name = Localization.LocalizeString("Armenia", 161), Id = 11 };
            yield return new Country() { Name = Localization.LocalizeString("Aruba", 162), Id = 12 };
            yield return new Country() { Name = Localization.LocalizeString("Ascension", 163), Id = 13 };
            yield return new Country() { Name = Localization.LocalizeString("Australia", 164), Id = 14 };
            yield return new Country() { Name = Localization.LocalizeString("Austria", 165), Id = 15 };
            yield return new Country() { Name = Localization.LocalizeString("Azerbaijan", 166), Id = 16 };
            yield return new Country() { Name = Localization.LocalizeString("Azores", 167), Id = 17 };
            yield return new Country() { Name = Localization.LocalizeString("Bahamas", 168), Id = 18 };
            yield return new Country() { Name = Localization.LocalizeString("Bahrain", 169), Id = 19 };
            yield return new Country() { Name = Localization.LocalizeString("Bangladesh", 170), Id = 20 };
            yield return new Country() { Name = Localization.LocalizeString("Barbados", 171), Id = 21 };
            yield return new Country() { Name = Localization.LocalizeString("Barbuda (Antigua)", 172), Id = 22 };
            yield return new Country() { Name = Localization.LocalizeString("Belarus", 173), Id = 23 };
            yield return new Country() { Name = Localization.LocalizeString("Belgium", 174), Id = 24 };
            yield return new Country() { Name = Localization.LocalizeString("Belize", 175), Id = 25 };
            yield return new Country() { Name = Localization.LocalizeString("Benin", 176), Id = 26 };
            yield return new Country() { Name = Localization.LocalizeString("Bermuda (UK)", 177), Id = 27 };
            yield return new Country() { Name = Localization.LocalizeString("Bhutan", 178), Id = 28 };
            yield return new Country() { Name = Localization.LocalizeString("Bolivia", 179), Id = 29 };
            yield return new Country() { Name = Localization.LocalizeString("Bonaire", 180), Id = 30 };
            yield return new Country() { Name = Localization.LocalizeString("Bosnia and Herzegovina", 181), Id = 31 };
            yield return new Country() { Name = Localization.LocalizeString("Botswana", 182), Id = 32 };
            yield return new Country() { Name = Localization.LocalizeString("Brazil", 183), Id = 33 };
            yield return new Country() { Name = Localization.LocalizeString("British Virgin Islands (UK)", 184), Id = 34 };
            yield return new Country() { Name = Localization.LocalizeString("Brunei Darussalam", 185), Id = 35 };
            yield return new Country() { Name = Localization.LocalizeString("Bulgaria", 186), Id = 36 };
            yield return new Country() { Name = Localization.LocalizeString("Burkina faso", 187), Id = 37 };
            yield return new Country() { Name = Localization.LocalizeString("Burma", 188), Id = 38 };
            yield return new Country() { Name = Localization.LocalizeString("Burundi", 189), Id = 39 };
            yield return new Country() { Name = Localization.LocalizeString("Cambodia", 190), Id = 40 };
            yield return new Country() { Name = Localization.LocalizeString("Cameroon", 191), Id = 41 };
            // Canada is one of only two entries that set RequireState = true; the other is United
            // States.
            yield return new Country() { Name = Localization.LocalizeString("Canada", 192), Id = 42, RequireState = true };
            yield return new Country() { Name = Localization.LocalizeString("Cape Verde", 193), Id = 43 };
            yield return new Country() { Name = Localization.LocalizeString("Cayman Islands", 194), Id = 44 };
            yield return new Country() { Name = Localization.LocalizeString("Central African Republic", 195), Id = 45 };
            yield return new Country() { Name = Localization.LocalizeString("Chad", 196), Id = 46 };
            yield return new Country() { Name = Localization.LocalizeString("Channel Islands", 197), Id = 47 };
            yield return new Country() { Name = Localization.LocalizeString("Chile", 198), Id = 48 };
            yield return new Country() { Name = Localization.LocalizeString("China", 199), Id = 49 };
            yield return new Country() { Name = Localization.LocalizeString("Colombia", 200), Id = 50 };
            yield return new Country() { Name = Localization.LocalizeString("Comoros", 201), Id = 51 };
            yield return new Country() { Name = Localization.LocalizeString("Congo, Democratic Republic of the", 202), Id = 52 };
            // Congo, Republic of the, sits in alphabetical place right after the Democratic
            // Republic (Id 52) but carries Id 262. The next entry, Cook Islands, resumes the run
            // at 53.
            yield return new Country() { Name = Localization.LocalizeString("Congo, Republic of the", 203), Id = 262 };
            yield return new Country() { Name = Localization.LocalizeString("Cook Islands (NZ)", 204), Id = 53 };
            yield return new Country() { Name = Localization.LocalizeString("Corsica", 205), Id = 54 };
            yield return new Country() { Name = Localization.LocalizeString("Costa Rica", 206), Id = 55 };
            // Côte d'Ivoire (Id 56) and Ivory Coast (Id 111) are separate entries. The list holds
            // several such pairs, for example Burma (38) and Myanmar (Burma) (155), so one place
            // can appear under more than one Name and Id.
            yield return new Country() { Name = Localization.LocalizeString("Côte d'Ivoire", 207), Id = 56 };
            yield return new Country() { Name = Localization.LocalizeString("Croatia", 208), Id = 57 };
            yield return new Country() { Name = Localization.LocalizeString("Cuba", 209), Id = 58 };
            yield return new Country() { Name = Localization.LocalizeString("Curacao (Neth Antilles)", 210), Id = 59 };
            yield return new Country() { Name = Localization.LocalizeString("Cyprus", 211), Id = 60 };
            yield return new Country() { Name = Localization.LocalizeString("Czechia", 212), Id = 61 };
            yield return new Country() { Name = Localization.LocalizeString("Denmark", 213), Id = 62 };
            yield return new Country() { Name = Localization.LocalizeString("Djibouti", 214), Id = 63 };
            yield return new Country() { Name = Localization.LocalizeString("Dominica", 215), Id = 64 };
            yield return new Country() { Name = Localization.LocalizeString("Dominican Republic", 216), Id = 65 };
            yield return new Country() { Name = Localization.LocalizeString("East Timor", 217), Id = 66 };
            yield return new Country() { Name = Localization.LocalizeString("Ecuador", 218), Id = 67 };
            yield return new Country() { Name = Localization.LocalizeString("Egypt", 219), Id = 68 };
            yield return new Country() { Name = Localization.LocalizeString("El Salvador", 220), Id = 69 };
            yield return new Country() { Name = Localization.LocalizeString("England (UK)", 221), Id = 70 };
            yield return new Country() { Name = Localization.LocalizeString("Equatorial Guinea", 222), Id = 71 };
            yield return new Country() { Name = Localization.LocalizeString("Eritrea", 223), Id = 72 };
            yield return new Country() { Name = Localization.LocalizeString("Estonia", 224), Id = 73 };
            yield return new Country() { Name = Localization.LocalizeString("Ethiopia", 225), Id = 74 };
            // Falkland Islands is listed before Faroe Islands but has the higher Id (76 against
            // 75), another spot where list order and Id order disagree.
            yield return new Country() { Name = Localization.LocalizeString("Falkland Islands (Malvinas)", 226), Id = 76 };
            yield return new Country() { Name = Localization.LocalizeString("Faroe Islands", 227), Id = 75 };
            yield return new Country() { Name = Localization.LocalizeString("Fiji", 228), Id = 77 };
            yield return new Country() { Name = Localization.LocalizeString("Finland", 229), Id = 78 };
            yield return new Country() { Name = Localization.LocalizeString("France", 230), Id = 79 };
            yield return new Country() { Name = Localization.LocalizeString("French Guiana (FR)", 231), Id = 80 };
            yield return new Country() { Name = Localization.LocalizeString("French Polynesia (FR)", 232), Id = 81 };
            yield return new Country() { Name = Localization.LocalizeString("Gabon", 233), Id = 82 };
            yield return new Country() { Name = Localization.LocalizeString("Gambia", 234), Id = 83 };
            yield return new Country() { Name = Localization.LocalizeString("Georgia", 235), Id = 84 };
            yield return new Country() { Name = Localization.LocalizeString("Germany", 236), Id = 85 };
            yield return new Country() { Name = Localization.LocalizeString("Ghana", 237), Id = 86 };
            yield return new Country() { Name = Localization.LocalizeString("Gibraltar (UK)", 238), Id = 87 };
            yield return new Country() { Name = Localization.LocalizeString("Great Britain", 239), Id = 88 };
            yield return new Country() { Name = Localization.LocalizeString("Greece", 240), Id = 89 };
            yield return new Country() { Name = Localization.LocalizeString("Greenland (DK)", 241), Id = 90 };
            yield return new Country() { Name = Localization.LocalizeString("Grenada", 242), Id = 91 };
            yield return new Country() { Name = Localization.LocalizeString("Guadeloupe (FR)", 243), Id = 92 };
            yield return new Country() { Name = Localization.LocalizeString("Guam (US)", 244), Id = 93 };
            yield return new Country() { Name = Localization.LocalizeString("Guatemala", 245), Id = 94 };
            yield return new Country() { Name = Localization.LocalizeString("Guinea", 246), Id = 95 };
            yield return new Country() { Name = Localization.LocalizeString("Guinea-Bissau", 247), Id = 96 };
            yield return new Country() { Name = Localization.LocalizeString("Guyana", 248), Id = 97 };
            yield return new Country() { Name = Localization.LocalizeString("Haiti", 249), Id = 98 };
            yield return new Country() { Name = Localization.LocalizeString("Holland", 250), Id = 99 };
            // Holy See (Vatican City) carries Id 250 in the middle of the H entries. Honduras then
            // continues the run at 100, right after Holland's 99.
            yield return new Country() { Name = Localization.LocalizeString("Holy See (Vatican City)", 251), Id = 250 };
            yield return new Country() { Name = Localization.LocalizeString("Honduras", 252), Id = 100 };
            yield return new Country() { Name = Localization.LocalizeString("Hong Kong (CN)", 253), Id = 101 };
            yield return new Country() { Name = Localization.LocalizeString("Hungary", 254), Id = 102 };
            yield return new Country() { Name = Localization.LocalizeString("Iceland", 255), Id = 103 };
            yield return new Country() { Name = Localization.LocalizeString("India", 256), Id = 104 };
            yield return new Country() { Name = Localization.LocalizeString("Indonesia", 257), Id = 105 };
            yield return new Country() { Name = Localization.LocalizeString("Iran", 258), Id = 106 };
            yield return new Country() { Name = Localization.LocalizeString("Iraq", 259), Id = 107 };
            yield return new Country() { Name = Localization.LocalizeString("Ireland", 260), Id = 108 };
            yield return new Country() { Name = Localization.LocalizeString("Israel", 261), Id = 109 };
            yield return new Country() { Name = Localization.LocalizeString("Italy", 262), Id = 110 };
            yield return new Country() { Name = Localization.LocalizeString("Ivory Coast", 263), Id = 111 };
            yield return new Country() { Name = Localization.LocalizeString("Jamaica", 264), Id = 112 };
            // Japan is the only entry that sets ShowPhoneticName and ShowZip2; both stay false
            // everywhere else.
            yield return new Country() { Name = Localization.LocalizeString("Japan", 265), Id = 113, ShowPhoneticName = true, ShowZip2 = true };
            yield return new Country() { Name = Localization.LocalizeString("Jordan", 266), Id = 114 };
            yield return new Country() { Name = Localization.LocalizeString("Kampuchea (Cambodia)", 267), Id = 115 };
            yield return new Country() { Name = Localization.LocalizeString("Kazakhstan", 268), Id = 116 };
            yield return new Country() { Name = Localization.LocalizeString("Kenya", 269), Id = 117 };
            yield return new Country() { Name = Localization.LocalizeString("Kiribati", 270), Id = 118 };
            yield return new Country() { Name = Localization.LocalizeString("Korea, Democratic People's Republic (North)", 271), Id = 119 };
            yield return new Country() { Name = Localization.LocalizeString("Korea, Republic of (South)", 272), Id = 120 };
            yield return new Country() { Name = Localization.LocalizeString("Kosrae", 273), Id = 121 };
            yield return new Country() { Name = Localization.LocalizeString("Kuwait", 274), Id = 122 };
            yield return new Country() { Name = Localization.LocalizeString("Kyrgyzstan", 275), Id = 123 };
            yield return new Country() { Name = Localization.LocalizeString("Laos", 276), Id = 124 };
            yield return new Country() { Name = Localization.LocalizeString("Latvia", 277), Id = 125 };
            yield return new Country() { Name = Localization.LocalizeString("Lebanon", 278), Id = 126 };
            yield return new Country() { Name = Localization.LocalizeString("Lesotho", 279), Id = 127 };
            yield return new Country() { Name = Localization.LocalizeString("Liberia", 280), Id = 128 };
            yield return new Country() { Name = Localization.LocalizeString("Libya", 281), Id = 129 };
            yield return new Country() { Name = Localization.LocalizeString("Liechtenstein", 282), Id = 130 };
            yield return new Country() { Name = Localization.LocalizeString("Lithuania", 283), Id = 131 };
            yield return new Country() { Name = Localization.LocalizeString("Luxembourg", 284), Id = 132 };
            yield return new Country() { Name = Localization.LocalizeString("Macau (cn)", 285), Id = 133 };
            yield return new Country() { Name = Localization.LocalizeString("Macedonia", 286), Id = 134 };
            yield return new Country() { Name = Localization.LocalizeString("Madagascar", 287), Id = 135 };
            yield return new Country() { Name = Localization.LocalizeString("Madeira islands", 288), Id = 136 };
            yield return new Country() { Name = Localization.LocalizeString("Malawi", 289), Id = 137 };
            yield return new Country() { Name = Localization.LocalizeString("Malaysia", 290), Id = 138 };
            yield return new Country() { Name = Localization.LocalizeString("Maldives", 291), Id = 139 };
            yield return new Country() { Name = Localization.LocalizeString("Mali", 292), Id = 140 };
            yield return new Country() { Name = Localization.LocalizeString("Malta", 293), Id = 141 };
            yield return new Country() { Name = Localization.LocalizeString("Marshall Islands", 294), Id = 142 };
            yield return new Country() { Name = Localization.LocalizeString("Martinique (FR)", 295), Id = 143 };
            yield return new Country() { Name = Localization.LocalizeString("Mauritania", 296), Id = 144 };
            yield return new Country() { Name = Localization.LocalizeString("Mauritius", 297), Id = 145 };
            // Mayotte takes Id 263, outside the surrounding run. Mexico picks up at 146, right
            // after Mauritius at 145.
            yield return new Country() { Name = Localization.LocalizeString("Mayotte (fr)", 298), Id = 263 };
            yield return new Country() { Name = Localization.LocalizeString("Mexico", 299), Id = 146 };
            yield return new Country() { Name = Localization.LocalizeString("Micronesia, Federated States Of", 300), Id = 147 };
            yield return new Country() { Name = Localization.LocalizeString("Moldova republic of", 301), Id = 148 };
            yield return new Country() { Name = Localization.LocalizeString("Monaco", 302), Id = 149 };
            yield return new Country() { Name = Localization.LocalizeString("Mongolia", 303), Id = 150 };
            yield return new Country() { Name = Localization.LocalizeString("Montenegro", 304), Id = 151 };
            yield return new Country() { Name = Localization.LocalizeString("Montserrat (UK)", 305), Id = 152 };
            yield return new Country() { Name = Localization.LocalizeString("Morocco", 306), Id = 153 };
            yield return new Country() { Name = Localization.LocalizeString("Mozambique", 307), Id = 154 };
            yield return new Country() { Name = Localization.LocalizeString("Myanmar (Burma)", 308), Id = 155 };
            yield return new Country() { Name = Localization.LocalizeString("Namibia", 309), Id = 156 };
            yield return new Country() { Name = Localization.LocalizeString("Nauru", 310), Id = 157 };
            yield return new Country() { Name = Localization.LocalizeString("Nepal", 311), Id = 158 };
            yield return new Country() { Name = Localization.LocalizeString("Netherlands", 312), Id = 159 };
            yield return new Country() { Name = Localization.LocalizeString("Netherlands Antilles", 313), Id = 160 };
            // Netherlands Antilles (NL) holds Id 9, the value skipped between Antigua and Barbuda
            // (8) and Argentina (10). The neighbouring Netherlands Antilles entry has 160.
            yield return new Country() { Name = Localization.LocalizeString("Netherlands Antilles (NL)", 314), Id = 9 };
            yield return new Country() { Name = Localization.LocalizeString("New Caledonia (FR)", 315), Id = 161 };
            yield return new Country() { Name = Localization.LocalizeString("New Zealand", 316), Id = 162 };
            yield return new Country() { Name = Localization.LocalizeString("Nicaragua", 317), Id = 163 };
            yield return new Country() { Name = Localization.LocalizeString("Niger", 318), Id = 164 };
            yield return new Country() { Name = Localization.LocalizeString("Nigeria", 319), Id = 165 };
            yield return new Country() { Name = Localization.LocalizeString("Niue", 320), Id = 264 };
            yield return new Country() { Name = Localization.LocalizeString("Norfolk Island (AU)", 321), Id = 166 };
            yield return new Country() { Name = Localization.LocalizeString("North Ireland (UK)", 322), Id = 167 };
            yield return new Country() { Name = Localization.LocalizeString("Northern Nariana Islands (US)", 323), Id = 168 };
            yield return new Country() { Name = Localization.LocalizeString("Norway", 324), Id = 169 };
            yield return new Country() { Name = Localization.LocalizeString("Oman", 325), Id = 170 };
            yield return new Country() { Name = Localization.LocalizeString("Pakistan", 326), Id = 171 };
            yield return new Country() { Name = Localization.LocalizeString("Palau", 327), Id = 172 };
            yield return new Country() { Name = Localization.LocalizeString("Panama", 328), Id = 173 };
            yield return new Country() { Name = Localization.LocalizeString("Papua New Guinea", 329), Id = 174 };
            yield return new Country() { Name = Localization.LocalizeString("Paraguay", 330), Id = 175 };
            yield return new Country() { Name = Localization.LocalizeString("Peru", 331), Id = 176 };
            yield return new Country() { Name = Localization.LocalizeString("Philippines", 332), Id = 177 };
            yield return new Country() { Name = Localization.LocalizeString("Pitcairn Islands (UK)", 333), Id = 178 };
            yield return new Country() { Name = Localization.LocalizeString("Poland", 334), Id = 179 };
            yield return new Country() { Name = Localization.LocalizeString("Ponape (US Territory)", 335), Id = 180 };
            yield return new Country() { Name = Localization.LocalizeString("Portugal", 336), Id = 181 };
            yield return new Country() { Name = Localization.LocalizeString("Puerto Rico (US)", 337), Id = 182 };
            yield return new Country() { Name = Localization.LocalizeString("Qatar", 338), Id = 183 };
            yield return new Country() { Name = Localization.LocalizeString("Reunion (FR)", 339), Id = 184 };
            yield return new Country() { Name = Localization.LocalizeString("Romania", 340), Id = 185 };
            yield return new Country() { Name = Localization.LocalizeString("Rota (US Territory)", 341), Id = 186 };
            yield return new Country() { Name = Localization.LocalizeString("Russia", 342), Id = 187 };
            yield return new Country() { Name = Localization.LocalizeString("Rwanda", 343), Id = 188 };
            yield return new Country() { Name = Localization.LocalizeString("Saba", 344), Id = 189 };
            yield return new Country() { Name = Localization.LocalizeString("Saint Barthelemy", 345), Id = 190 };
            yield return new Country() { Name = Localization.LocalizeString("Saint Crois (US Territory)", 346), Id = 191 };
            yield return new Country() { Name = Localization.LocalizeString("Saint Eustatius", 347), Id = 192 };
            yield return new Country() { Name = Localization.LocalizeString("Saint Helena (UK)", 348), Id = 193 };
            yield return new Country() { Name = Localization.LocalizeString("Saint Kitts and Nevis", 349), Id = 194 };
            yield return new Country() { Name = Localization.LocalizeString("Saint Lucia", 350), Id = 195 };
            yield return new Country() { Name = Localization.LocalizeString("Saint Maarten", 351), Id = 196 };
            yield return new Country() { Name = Localization.LocalizeString("Saint Martin", 352), Id = 197 };
            yield return new Country() { Name = Localization.LocalizeString("Saint Pierre & Miquelon (FR)", 353), Id = 198 };
            yield return new Country() { Name = Localization.LocalizeString("Saint Thomas (US Territory)", 354), Id = 199 };
            yield return new Country() { Name = Localization.LocalizeString("Saint Vincent and the Grenadines", 355), Id = 200 };
            yield return new Country() { Name = Localization.LocalizeString("Saipan (US Territory)", 356), Id = 201 };
            yield return new Country() { Name = Localization.LocalizeString("Samoa", 357), Id = 265 };
            yield return new Country() { Name = Localization.LocalizeString("San Marino", 358), Id = 202 };
            yield return new Country() { Name = Localization.LocalizeString("Sao Tome and Principe", 359), Id = 203 };
            yield return new Country() { Name = Localization.LocalizeString("Saudi Arabia", 360), Id = 204 };
            yield return new Country() { Name = Localization.LocalizeString("Scotland", 361), Id = 205 };
            yield return new Country() { Name = Localization.LocalizeString("Senegal", 362), Id = 206 };
            yield return new Country() { Name = Localization.LocalizeString("Serbia", 363), Id = 207 };
            yield return new Country() { Name = Localization.LocalizeString("Seychelles", 364), Id = 208 };
            yield return new Country() { Name = Localization.LocalizeString("Sierra Leone", 365), Id = 209 };
            yield return new Country() { Name = Localization.LocalizeString("Singapore", 366), Id = 210 };
            yield return new Country() { Name = Localization.LocalizeString("Slovakia", 367), Id = 211 };
            yield return new Country() { Name = Localization.LocalizeString("Slovenia", 368), Id = 212 };
            yield return new Country() { Name = Localization.LocalizeString("Solomon Islands", 369), Id = 213 };
            yield return new Country() { Name = Localization.LocalizeString("Somalia", 370), Id = 214 };
            yield return new Country() { Name = Localization.LocalizeString("South Africa", 371), Id = 215 };
            // South Georgia & South Sandwich Islands (UK) has Id 266. Spain continues at 216,
            // right after South Africa at 215.
            yield return new Country() { Name = Localization.LocalizeString("South Georgia & South Sandwich Islands (UK)", 372), Id = 266 };
            yield return new Country() { Name = Localization.LocalizeString("Spain", 373), Id = 216 };
            yield return new Country() { Name = Localization.LocalizeString("Sri Lanka", 374), Id = 217 };
            yield return new Country() { Name = Localization.LocalizeString("Sudan", 375), Id = 218 };
            yield return new Country() { Name = Localization.LocalizeString("Suriname", 376), Id = 219 };
            yield return new Country() { Name = Localization.LocalizeString("Swaziland", 377), Id = 220 };
            yield return new Country() { Name = Localization.LocalizeString("Sweden", 378), Id = 221 };
            yield return new Country() { Name = Localization.LocalizeString("Switzerland", 379), Id = 222 };
            yield return new Country() { Name = Localization.LocalizeString("Syria", 380), Id = 223 };
            yield return new Country() { Name = Localization.LocalizeString("Tahiti (French Polynesia)", 381), Id = 224 };
            yield return new Country() { Name = Localization.LocalizeString("Taiwan", 382), Id = 225 };
            yield return new Country() { Name = Localization.LocalizeString("Tajikistan", 383), Id = 226 };
            yield return new Country() { Name = Localization.LocalizeString("Tanzania", 384), Id = 227 };
            yield return new Country() { Name = Localization.LocalizeString("Thailand", 385), Id = 228 };
            yield return new Country() { Name = Localization.LocalizeString("Tinian", 386), Id = 229 };
            yield return new Country() { Name = Localization.LocalizeString("Togo", 387), Id = 230 };
            yield return new Country() { Name = Localization.LocalizeString("Tokelau", 388), Id = 267 };
            yield return new Country() { Name = Localization.LocalizeString("Tonga", 389), Id = 231 };
            yield return new Country() { Name = Localization.LocalizeString("Tortola", 390), Id = 232 };
            yield return new Country() { Name = Localization.LocalizeString("Trinidad and Tobago", 391), Id = 233 };
            yield return new Country() { Name = Localization.LocalizeString("Tristan da Cunha", 392), Id = 234 };
            yield return new Country() { Name = Localization.LocalizeString("Truk (US Territory)", 393), Id = 235 };
            yield return new Country() { Name = Localization.LocalizeString("Tunisia", 394), Id = 236 };
            yield return new Country() { Name = Localization.LocalizeString("Turkey", 395), Id = 237 };
            yield return new Country() { Name = Localization.LocalizeString("Turkmenistan", 396), Id = 238 };
            yield return new Country() { Name = Localization.LocalizeString("Turks and Caicos Islands (UK)", 397), Id = 239 };
            yield return new Country() { Name = Localization.LocalizeString("Tuvalu", 398), Id = 240 };
            yield return new Country() { Name = Localization.LocalizeString("Uganda", 399), Id = 242 };
            yield return new Country() { Name = Localization.LocalizeString("Ukraine", 400), Id = 243 };
            yield return new Country() { Name = Localization.LocalizeString("Union Island", 401), Id = 244 };
            yield return new Country() { Name = Localization.LocalizeString("United Arab Emirates", 402), Id = 245 };
            yield return new Country() { Name = Localization.LocalizeString("United Kingdom", 403), Id = 268 };
            // United States is the second entry with RequireState = true, alongside Canada. It has
            // Id 246, while United Kingdom just above it has 268.
            yield return new Country() { Name = Localization.LocalizeString("United States", 404), Id = 246, RequireState = true };
            yield return new Country() { Name = Localization.LocalizeString("Uruguay", 405), Id = 247 };
            // US Virgin Islands (Id 241) and Virgin Islands (US) (Id 269) are two separate
            // entries. Id 241 fits numerically between Tuvalu (240) and Uganda (242), not by its
            // position in the list.
            yield return new Country() { Name = Localization.LocalizeString("US Virgin Islands", 406), Id = 241 };
            yield return new Country() { Name = Localization.LocalizeString("Uzbekistan", 407), Id = 248 };
            yield return new Country() { Name = Localization.LocalizeString("Vanuatu", 408), Id = 249 };
            yield return new Country() { Name = Localization.LocalizeString("Venezuela", 409), Id = 251 };
            yield return new Country() { Name = Localization.LocalizeString("Vietnam", 410), Id = 252 };
            yield return new Country() { Name = Localization.LocalizeString("Virgin Islands (US)", 411), Id = 269 };
            yield return new Country() { Name = Localization.LocalizeString("Wales", 412), Id = 253 };
            yield return new Country() { Name = Localization.LocalizeString("Wallis and Futuna (fr)", 413), Id = 254 };
            yield return new Country() { Name = Localization.LocalizeString("Western Sahara", 414), Id = 255 };
            yield return new Country() { Name = Localization.LocalizeString("Yap (US Territory)", 415), Id = 256 };
            yield return new Country() { Name = Localization.LocalizeString("Yemen", 416), Id = 257 };
            // Zaire has Id 259, one past the next value after Yemen's 257, so this stretch of the
            // run skips 258.
            yield return new Country() { Name = Localization.LocalizeString("Zaire", 417), Id = 259 };
            yield return new Country() { Name = Localization.LocalizeString("Zambia", 418), Id = 260 };
            yield return new Country() { Name = Localization.LocalizeString("Zimbabwe", 419), Id = 261 };
            // The last three entries, Palestine, Kosovo and Sark, fall outside the English
            // alphabetical order. Their LocalizeString arguments are 456, 457 and 495, and their
            // Ids are 346, 334 and 338. In the raw order they come after Zimbabwe and only move
            // into place if the sequence is sorted through CompareTo.
            yield return new Country() { Name = Localization.LocalizeString("Palestine", 456), Id = 346 };
            yield return new Country() { Name = Localization.LocalizeString("Kosovo", 457), Id = 334 };
            // Sark is the final yield. After it the iterator ends, so a full enumeration stops at
            // 272 items.
            yield return new Country() { Name = Localization.LocalizeString("Sark", 495), Id = 338 };
        }

        /// <summary>
        /// Implements the non-generic IComparable that default sorts such as
        /// List&lt;Country&gt;.Sort() and Array.Sort fall back on. It orders by Name alone, so Id
        /// and the flags are ignored, and two entries with equal Names compare as 0. Because Names
        /// are localized, the sorted order can change with the language. The prompt entry also
        /// moves to wherever its text falls rather than staying first.
        /// </summary>
        public int CompareTo(object obj) {
            // When obj is null or is not a Country, the as cast leaves c null, and reading c.Name
            // on the next line then throws NullReferenceException instead of returning a result.
            Country c = obj as Country;
            // string.CompareTo(string) is culture-sensitive and uses the current culture. For
            // example, "Côte d'Ivoire" is placed against "Costa Rica" and "Croatia" by that
            // culture's rules rather than by raw character codes. A null c.Name gives a positive
            // result, since any string sorts after null. A null Name on this instance throws
            // instead.
            return Name.CompareTo(c.Name);
        }
    }

}
