/*
 * Numbers the fault kinds a licensing service reports, including authorization, license table,
 * availability and check-out/check-in.
 */
using System.ServiceModel;

namespace ZooCommon
{
	public enum ZooServiceFault
	{
		UnknownError = 0,
		UnauthorizedClient = 1,
		LicenseTableError = 2,
		NoLicenseAvailable = 3,
		LicenseCheckOutNotEnabled = 4,
		LicenseCheckOutFailure = 5,
		LicenseCheckInNotEnabled = 6,
		LicenseCheckInFailure = 7
	}
}
