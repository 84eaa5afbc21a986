/*
 * Copies plugin license data into a license record, translating the host's capability flags into
 * the local capability enum one flag at a time. The copy happens only for non-null data that
 * passes its validity check. When no deadline has been set yet, it also sets a validation deadline
 * six days from network time.
 */
using System;
using Rhino.PlugIns;
using Rhino.Runtime;
using ValidationClient;
using Eto.Drawing;
using Rhino.UI;

namespace ZooCommon
{
  static class ExtensionMethods
  {
    /// <summary>
    /// Maps each of the seven known flags by testing it in the host value and setting the local
    /// flag of the same name, so the names, not the numeric values, tie the two enums together. For
    /// example, CanBePurchased | SupportsStandalone in gives the same two flags out.
    /// </summary>
    internal static LicenseCapabilities ConvertToZooLicenseCapabilities(Rhino.PlugIns.LicenseCapabilities filter)
    {
      var capabilities = LicenseCapabilities.NoCapabilities;
      if ((filter & Rhino.PlugIns.LicenseCapabilities.CanBePurchased) == Rhino.PlugIns.LicenseCapabilities.CanBePurchased)
        capabilities |= LicenseCapabilities.CanBePurchased;
      if ((filter & Rhino.PlugIns.LicenseCapabilities.CanBeSpecified) == Rhino.PlugIns.LicenseCapabilities.CanBeSpecified)
        capabilities |= LicenseCapabilities.CanBeSpecified;
      if ((filter & Rhino.PlugIns.LicenseCapabilities.CanBeEvaluated) == Rhino.PlugIns.LicenseCapabilities.CanBeEvaluated)
        capabilities |= LicenseCapabilities.CanBeEvaluated;
      if ((filter & Rhino.PlugIns.LicenseCapabilities.EvaluationIsExpired) == Rhino.PlugIns.LicenseCapabilities.EvaluationIsExpired)
        capabilities |= LicenseCapabilities.EvaluationIsExpired;
      if ((filter & Rhino.PlugIns.LicenseCapabilities.SupportsStandalone) == Rhino.PlugIns.LicenseCapabilities.SupportsStandalone)
        capabilities |= LicenseCapabilities.SupportsStandalone;
      if ((filter & Rhino.PlugIns.LicenseCapabilities.SupportsZooPerUser) == Rhino.PlugIns.LicenseCapabilities.SupportsZooPerUser)
        capabilities |= LicenseCapabilities.SupportsZooPerUser;
      if ((filter & Rhino.PlugIns.LicenseCapabilities.SupportsZooPerCore) == Rhino.PlugIns.LicenseCapabilities.SupportsZooPerCore)
        capabilities |= LicenseCapabilities.SupportsZooPerCore;
      // The range check runs after the mapping, so any value of 511 or above throws
      // ArgumentException instead of returning a result.
      if ((int)filter >= 511)
        throw new ArgumentException("Unexpected license capability");
      return capabilities;
    }

    public static void CopyPluginLicenseData(this ZooLicense license, LicenseData licenseData, ZooClientParameters parameters)
    {
      // Null or invalid data leaves the license untouched and raises no error.
      if (licenseData != null && licenseData.IsValid(true))
      {
        license.Header.ProductTitle = parameters.ProductTitle;
        license.Data.LicenseTitle = licenseData.LicenseTitle;
        license.Data.ProductIcon = licenseData.ProductIcon;
        license.Data.RequiresOnlineValidation = licenseData.RequiresOnlineValidation;
        license.Data.Capabilities = ConvertToZooLicenseCapabilities(parameters.Capabilities);
        license.Data.DateToExpire = licenseData.DateToExpire;

        license.Data.ProductLicense = licenseData.ProductLicense;

        // DateTime.MinValue marks an unset deadline. An existing deadline is kept, so repeated
        // copies don't push it later.
        if(license.Data.OnlineValidationRequiredBefore == DateTime.MinValue)
          license.Data.OnlineValidationRequiredBefore = ZooCommon.Time.NtpDateTimeNow().AddDays(6);
      }
    }
  }
}
