# What the licence client's GetLicense goes on to, past its caller check (which refuses this script, as it refuses the
# host), once it has the host's product's standalone licence and it still needs validating: its licence validation
# process, which opens the validation wizard (online where the host allows the internet, else manually).
import clr
import System
clr.AddReference("ValidationClient")
import ValidationClient
import ZooCommon
from LicenseGet_cmd import ALL, _type, _no_network_time

def RunCommand(is_interactive):
    _no_network_time()
    product = _type("Host", "Host.HostLicense").GetMethod("HostProduct", ALL).Invoke(None, None)
    manager_type = _type("ZooClient", "ZooClient.ClientManager")
    model = ValidationClient.UI.Models.LicenseUiModel(product)
    model.CanPingZooServer = System.Delegate.CreateDelegate(ValidationClient.UI.Models.CanPingZooServerDelegate, manager_type.GetMethod("CanPingZooServer", ALL))
    # The licence as its file holds it: a key of the product (refused by its verifier) not validated yet.
    license = model.License
    license.NodeType = ZooCommon.LicenseNodeType.Standalone
    license.Data.ProductLicense = "RH70-ABCD-EFGH-JKLM-NPQR-STUV"
    license.Data.LicenseTitle = "Host"
    license.Data.RegisteredEmail = "user@example.com"
    license.Data.RequiresOnlineValidation = True
    license.Data.OnlineValidationRequiredBefore = System.DateTime.UtcNow.AddDays(6)
    manager = manager_type.GetField("TheManager", ALL).GetValue(None)
    manager_type.GetMethod("RunLicenseValidationProcess", ALL).Invoke(manager, System.Array[object]([model]))
    print("result: %s" % model.Result)
    return 0
