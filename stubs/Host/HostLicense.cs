// The host's licensing: it loads the licence client it finds among the parts (the class that implements the SDK's
// licence client interface), hands it the SDK's licence calls (LicenseUtils, RhinoApp.RefreshRhinoLicense and
// AskUserForRhinoLicense) with the host's own caller object, and asks it for the host's licence only when a user
// asks. The host's product has no key verifier: it refuses every key.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Rhino;
using Rhino.PlugIns;

namespace Host
{
  static class HostLicense
  {
    internal static void Load(IEnumerable<Type> types)
    {
      var type = types.FirstOrDefault(t => !t.IsAbstract && typeof(IZooClientUtilities).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null);
      if (type == null)
        return;
      var client = (IZooClientUtilities)Activator.CreateInstance(type);
      LicenseUtils.ZooClient = client;
      client.Initialize(LicenseUtils.Verify);
      RhinoApp.RefreshLicense = () => client.GetLicense(LicenseUtils.Verify, HostProduct());
      RhinoApp.AskForLicense = () => client.AskUserForLicense(LicenseUtils.Verify, HostProduct());
    }

    /// <summary>The host's own product, as it asks for its licence.</summary>
    static ZooCommon.ZooClientParameters HostProduct() => new ZooCommon.ZooClientParameters
    {
      LicenseGuid = RhinoApp.CurrentRhinoId,
      ProductGuid = RhinoApp.CurrentRhinoId,
      ProductTitle = "Host",
      ProductPath = typeof(HostLicense).Assembly.Location,
      Capabilities = LicenseCapabilities.CanBeSpecified | LicenseCapabilities.SupportsStandalone | LicenseCapabilities.SupportsZooPerUser | LicenseCapabilities.SupportsRhinoAccounts,
      VerifyLicenseKey = RefuseKey,
      VerifyPreviousVersionLicense = RefuseUpgradeKey,
      OnLeaseChanged = (LicenseLeaseChangedEventArgs args, out System.Drawing.Icon icon) => icon = null,
    };

    static ValidateResult RefuseKey(string licenseKey, string validationCode, DateTime validationCodeInstallDate, bool gracePeriodExpired, out LicenseData licenseData)
    {
      licenseData = new LicenseData { ProductLicense = licenseKey, ErrorMessage = $"\"{licenseKey}\" is no key of this product." };
      return ValidateResult.ErrorShowMessage;
    }

    static bool RefuseUpgradeKey(string license, string previousVersionLicense, out string errorMessage)
    {
      errorMessage = $"\"{previousVersionLicense}\" is no key of a previous version of this product.";
      return false;
    }
  }
}
