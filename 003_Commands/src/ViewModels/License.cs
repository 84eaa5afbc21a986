using System;
using Rhino.PlugIns;
using Rhino.UI;

namespace Commands.ViewModels
{
  /// <summary>
  /// One licence of the licence page's list, written from its callers: the status the host's licence calls report,
  /// shown as text.
  /// </summary>
  class License : ViewModel
  {
    public License(LicenseCollection collection, LicenseStatus status)
    {
      Collection = collection;
      Status = status;
    }

    public LicenseCollection Collection { get; }

    public LicenseStatus Status { get; }

    public string Title => Status.LicenseTitle ?? "";

    public string SerialNumber => Status.SerialNumber ?? "";

    public string LicenseType => Status.LicenseType.ToString();

    public string Expires => Status.ExpirationDate?.ToShortDateString() ?? Localization.LocalizeString("Never", 34);

    public string RegisteredOwner => Status.RegisteredOwner ?? "";
  }
}
