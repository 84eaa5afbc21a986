/*
 * Holds the user's registration details. It loads them from Rhino's persistent app settings as
 * soon as it is constructed and writes them back with Save. Discipline and product choices are
 * lists of Ids, changed through SetDiscipline and SetProduct so that no Id repeats, and stored as
 * comma-separated text that GetSavedIntArray parses back. GetPostData turns the license details,
 * plus these fields unless registration is skipped, into a URL-encoded key=value string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Mail;
using System.Reflection;
using Rhino;
using Rhino.ApplicationSettings;
using static Rhino.PersistentSettings;
using Rhino.Runtime;
using Rhino.UI;
using ValidationClient.UI.Models;

namespace EtoUI.Model
{
  public class Registration
  {
    public Registration()
    {
      // Load catches every exception, so constructing an instance never throws from reading
      // settings. Any field not reached before a failure stays null or 0.
      Load();
    }

    public string Name { get; set; }
    public string PhoneticName { get; set; }
    public string Organization { get; set; }
    public string Address1 { get; set; }
    public string Address2 { get; set; }
    public string City { get; set; }
    public string State { get; set; }
    public string Zip2 { get; set; }
    public string Zip { get; set; }
    public int CountryId { get; set; }
    public string Phone { get; set; }
    public string Fax { get; set; }

    /// <summary>
    /// The list is created once and exposed only by reference, so callers change it in place, and
    /// Load, Save and GetPostData all see the same instance.
    /// </summary>
    readonly List<int> disciplineIds = new List<int>();
    public List<int> DisciplineIds
    {
      get { return disciplineIds; }
    }

    public int ProfessionId { get; set; }

    readonly List<int> productIds = new List<int>();
    public List<int> ProductIds
    {
      get { return productIds; }
    }

    public string EmailAddress { get; set; }
    public string ConfirmEmailAddress { get; set; }

    public string UpgradeCDKey { get; set; }

    /// <summary>
    /// Each address must parse as a MailAddress, whose constructor throws on null, empty or
    /// malformed input; any such failure becomes the matching prompt. The checks run in order and
    /// the first failure is the one reported.
    /// </summary>
    public bool EmailAddressesMatchAndAreNotEmpty( out string errorMessage )
    {
      try {
        new MailAddress( EmailAddress );
      } catch {
        errorMessage = Localization.LocalizeString( "Please enter your email address", 1 );
        return false;
      }

      try {
        new MailAddress( ConfirmEmailAddress );
      } catch {
        errorMessage = Localization.LocalizeString( "Please confirm your email address", 2 );
        return false;
      }

      if ( EmailAddress.ToLower() != ConfirmEmailAddress.ToLower() ) {
        errorMessage = Localization.LocalizeString( "The email addresses you entered do not match.", 3 );
        return false;
      }

      errorMessage = "";
      return true;
    }

    /// <summary>
    /// Missing text keys fall back to empty strings. Country and profession are stored as text and
    /// applied only if they parse, so a bad value leaves the current Id in place. Saved Ids pass
    /// through SetProduct and SetDiscipline, which add to the existing lists rather than replacing
    /// them.
    /// </summary>
    public void Load()
    {
      try {
        Name = RhinoAppSettings.GetString( "name", string.Empty );
        EmailAddress = RhinoAppSettings.GetString( "email", string.Empty );
        ConfirmEmailAddress = RhinoAppSettings.GetString( "confirmEmail", string.Empty );
        Organization = RhinoAppSettings.GetString( "company", string.Empty );
        Address1 = RhinoAppSettings.GetString( "address1", string.Empty );
        Address2 = RhinoAppSettings.GetString( "address2", string.Empty );
        City = RhinoAppSettings.GetString( "city", string.Empty );
        Zip = RhinoAppSettings.GetString( "zip", string.Empty );
        Zip2 = RhinoAppSettings.GetString( "zip2", string.Empty );
        State = RhinoAppSettings.GetString( "state", string.Empty );
        Phone = RhinoAppSettings.GetString( "phone", string.Empty );
        Fax = RhinoAppSettings.GetString( "fax", string.Empty );

        // Saved country ID
        int countryId;
        var countryIdStr = RhinoAppSettings.GetString( "country", string.Empty );

        if ( int.TryParse( countryIdStr, out countryId ) ) {
          CountryId = countryId;
        }

        // Saved products IDs
        var productIds = GetSavedIntArray( "products" );

        foreach ( var productId in productIds ) {
          SetProduct( productId, true );
        }

        // Saved disciplines IDs
        var disciplineIds = GetSavedIntArray( "disciplines" );

        foreach ( var disciplineId in disciplineIds ) {
          SetDiscipline( disciplineId, true );
        }

        // Profession ID
        int professionId;
        var professionIdStr = RhinoAppSettings.GetString( "profession", string.Empty );

        if ( int.TryParse( professionIdStr, out professionId ) ) {
          ProfessionId = professionId;
        }
      } catch ( Exception ex ) {
        // updating registration will fail just fine if data is not retrieved.
        // no need to report it as an exception anywhere
      }
    }

    /// <summary>
    /// Splits the stored text on commas and keeps each piece that parses as an int, so "12, 7,x,,3"
    /// yields 12, 7 and 3. A missing or blank setting gives an empty list.
    /// </summary>
    static IEnumerable<int> GetSavedIntArray( string name )
    {
      var arr = new List<int>();
      var arrStr = RhinoAppSettings.GetString( name, string.Empty );

      if ( string.IsNullOrWhiteSpace( arrStr ) ) {
        return arr;
      }

      try {
        foreach ( var idStr in arrStr.Split( ',' ) ) {
          int id;
          if ( int.TryParse( idStr, out id ) ) {
            arr.Add( id );
          }
        }
      } catch {}

      return arr;
    }

    /// <summary>
    /// Blank email fields are not written, so a cleared field leaves the stored address as it was.
    /// Id lists are comma-joined (ProductIds 5 and 12 become "5,12"), which is the form Load reads
    /// back.
    /// </summary>
    public void Save()
    {
      try {
        RhinoAppSettings.SetString( "name", Name );

        if ( !string.IsNullOrWhiteSpace( EmailAddress ) ) {
          RhinoAppSettings.SetString( "email", EmailAddress );
        }

        if ( !string.IsNullOrWhiteSpace( ConfirmEmailAddress ) ) {
          RhinoAppSettings.SetString( "confirmEmail", ConfirmEmailAddress );
        }

        RhinoAppSettings.SetString( "company", Organization );
        RhinoAppSettings.SetString( "address1", Address1 );
        RhinoAppSettings.SetString( "address2", Address2 );
        RhinoAppSettings.SetString( "city", City );
        RhinoAppSettings.SetString( "zip", Zip );
        RhinoAppSettings.SetString( "zip2", Zip2 );
        RhinoAppSettings.SetString( "state", State );
        RhinoAppSettings.SetString( "phone", Phone );
        RhinoAppSettings.SetString( "fax", Fax );
        RhinoAppSettings.SetString( "country", string.Format( "{0}", CountryId ) );

        RhinoAppSettings.SetString( "products", string.Join( ",", ProductIds ) );
        RhinoAppSettings.SetString( "disciplines", string.Join( ",", DisciplineIds ) );

        RhinoAppSettings.SetString( "profession", ProfessionId.ToString() );
      } catch ( Exception ex ) {
        // updating registration will fail just fine if data is not retrieved.
        // no need to report it as an exception anywhere
      }
    }

    /// <summary>
    /// Adds the Id when val is true and it is absent, and removes it when val is false and it is
    /// present. Otherwise nothing changes, so repeated calls leave at most one copy. SetProduct
    /// follows the same rule for ProductIds.
    /// </summary>
    public void SetDiscipline( int id, bool val )
    {
      var listContainsId = DisciplineIds.Contains( id );

      if ( val && !listContainsId ) {
        DisciplineIds.Add( id );
      } else {
        if ( !val && listContainsId ) {
          DisciplineIds.Remove( id );
        }
      }
    }

    public void SetProduct( int id, bool val )
    {
      var listContainsId = ProductIds.Contains( id );

      if ( val && !listContainsId ) {
        ProductIds.Add( id );
      } else {
        if ( !val && listContainsId ) {
          ProductIds.Remove( id );
        }
      }
    }

    /// <summary>
    /// Collects key/value pairs and joins them as key=value separated by '&amp;', escaping only the
    /// values. Pairs whose value is null or empty are left out, so a blank Fax sends no fax key at
    /// all.
    /// </summary>
    public string GetPostData( LicenseUiModel licenseUiModel )
    {
      var vals = new Dictionary<string, string>();
      var sb = new System.Text.StringBuilder();

      // For validation
      vals.Add( "cdkey", licenseUiModel.License.Data.ProductLicense );
      vals.Add( "email", licenseUiModel.License.Data.RegisteredEmail );

      // For update registration
      vals.Add( "user_id", Analytics.UserId.ToString() );
      vals.Add( "upgrade_key", UpgradeCDKey );

      if ( licenseUiModel.CalledFromZoo ) {
        vals.Add( "called_from_zoo", "1" );
      }

      vals.Add( "client_version", Assembly.GetExecutingAssembly().GetName().Version.ToString() );
      vals.Add( "device_id", HostUtils.DeviceId.ToString() );
      vals.Add( "device_name", HostUtils.DeviceName );
      vals.Add( "license_id", licenseUiModel.ZooClientParameters.LicenseGuid.ToString() );

      // When SkipRegistration is set, only the license, user and device fields above are sent.
      if ( !licenseUiModel.SkipRegistration ) {
        vals.Add( "locale", Rhino.ApplicationSettings.AppearanceSettings.LanguageIdentifier.ToString() );
        vals.Add( "name", Name );
        vals.Add( "name_pronounce", PhoneticName );
        vals.Add( "organization", Organization );
        vals.Add( "address1", Address1 );
        vals.Add( "address2", Address2 );
        vals.Add( "city", City );
        vals.Add( "state", State );

        // With Zip 12345 and Zip2 6789 the pair sent is zip=12345-6789; without Zip2, Zip is sent
        // alone.
        if ( !string.IsNullOrWhiteSpace( Zip2 ) ) {
          vals.Add( "zip", Zip + "-" + Zip2 );
        } else {
          vals.Add( "zip", Zip );
        }

        vals.Add( "country", CountryId.ToString( CultureInfo.InvariantCulture ) );
        vals.Add( "phone", Phone );
        vals.Add( "fax", Fax );

        // Disciplines go under key p and products under key s. EscapeDataString turns each comma
        // into %2C, so Ids 1 and 3 are sent as p=1%2C3.
        vals.Add( "p", string.Join( ",", DisciplineIds ) );
        vals.Add( "profession", ProfessionId.ToString( CultureInfo.InvariantCulture ) );
        vals.Add( "s", string.Join( ",", ProductIds ) );
      }

      foreach ( string key in vals.Keys ) {
        var val = vals[key];
        if ( !string.IsNullOrEmpty( val ) ) {
          if ( sb.Length > 0 ) {
            sb.Append( "&" );
          }
          sb.Append( key ).Append( "=" ).Append( Uri.EscapeDataString( val ) );
        }
      }
      
      return sb.ToString();
    }
  }
}
