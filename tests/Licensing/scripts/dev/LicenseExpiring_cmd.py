# What the licence client's GetLicense goes on to, past its caller check (which refuses this script, as it refuses the
# host), when the host's product's standalone viewer licence expires within 14 days: the expiring-licence notice.
import clr
import System
clr.AddReference("ValidationClient")
import ValidationClient
import ZooCommon
from System.Reflection import BindingFlags

ALL = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance

def RunCommand(is_interactive):
    host = [a for a in System.AppDomain.CurrentDomain.GetAssemblies() if a.GetName().Name == "Host"][0]
    product = host.GetType("Host.HostLicense").GetMethod("HostProduct", ALL).Invoke(None, None)
    model = ValidationClient.UI.Models.LicenseUiModel(product)
    # The licence as its file holds it: a viewer licence that expires in 10 days and a half.
    license = model.License
    license.NodeType = ZooCommon.LicenseNodeType.Standalone
    license.Header.BuildType = ZooCommon.LicenseBuildType.Viewer
    license.Data.ProductLicense = "RH70-ABCD-EFGH-JKLM-NPQR-STUV"
    license.Data.SerialNumber = "4-1234-5678"
    license.Data.LicenseTitle = "Host Viewer"
    license.Data.LicenseCount = 1
    license.Data.DateAdded = System.DateTime.UtcNow
    license.Data.DateToExpire = System.DateTime.UtcNow.AddDays(10.5)
    ValidationClient.UI.Dialogs.ShowExpiringLicenseForm(model, model.ParentWindow)
    return 0
