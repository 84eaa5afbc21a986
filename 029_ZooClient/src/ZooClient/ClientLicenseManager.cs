/*
 * Declares the client's license status codes, from OK through evaluation expiry, and the three
 * license refresh actions.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using ZooCommon;

namespace ZooClient
{
	public enum ClientLicenseError
	{
		LicenseOk = 0,
		LicenseNotFound = 1,
		LicenseInvalid = 2,
		LicenseExpired = 3,
		LicenseCheckOutInvalid = 4,
		LicenseCheckOutExpired = 5,
		EvaluationExpiresSoon = 6,
		EvaluationExpired = 7
	}

	public enum LicenseRefreshAction { refresh, revoke, checkPeriodically };
}
