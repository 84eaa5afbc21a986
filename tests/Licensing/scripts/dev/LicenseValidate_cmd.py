# What the licence client's GetLicense goes on to, past its caller check (which refuses this script, as it refuses the
# host), once it has the host's product's standalone licence and it still needs validating: its licence validation
# process, which opens the validation wizard (online where the host allows the internet, else manually).
import System
import ZooCommon
from LicenseGet_cmd import ALL, _type, ui_model

def RunCommand(is_interactive):
    model = ui_model(_type("Host", "Host.HostLicense").GetMethod("HostProduct", ALL).Invoke(None, None))
    # The licence as its file holds it: a key of the product (refused by its verifier) not validated yet.
    license = model.License
    license.NodeType = ZooCommon.LicenseNodeType.Standalone
    license.Data.ProductLicense = "RH70-ABCD-EFGH-JKLM-NPQR-STUV"
    license.Data.LicenseTitle = "Host"
    license.Data.RegisteredEmail = "user@example.com"
    license.Data.RequiresOnlineValidation = True
    license.Data.OnlineValidationRequiredBefore = System.DateTime.UtcNow.AddDays(6)
    manager_type = _type("ZooClient", "ZooClient.ClientManager")
    manager = manager_type.GetField("TheManager", ALL).GetValue(None)
    manager_type.GetMethod("RunLicenseValidationProcess", ALL).Invoke(manager, System.Array[object]([model]))
    print("result: %s" % model.Result)
    return 0
