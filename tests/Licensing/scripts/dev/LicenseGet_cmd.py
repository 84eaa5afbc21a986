# What the licence client's GetLicense does for the host's product once its caller check has passed (the check
# itself refuses this script, as it refuses the host): the host's own product (its verifier refuses every key), the
# wizard's model with the client's LAN server ping, then the client manager's GetLicense. No licence is on file, so
# it opens the wizard.
import clr
import System
clr.AddReference("ValidationClient")
import ValidationClient
from System.Reflection import BindingFlags

ALL = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance

def _type(assembly, name):
    return [a for a in System.AppDomain.CurrentDomain.GetAssemblies() if a.GetName().Name == assembly][0].GetType(name)

def _no_network_time():
    # No test reaches the network: the client's network time as it stays once the NTP servers have not answered.
    for assembly in System.AppDomain.CurrentDomain.GetAssemblies():
        time = assembly.GetType("ZooCommon.Time")
        if time is not None:
            time.GetField("NtpServersResponding", ALL).SetValue(None, False)

def ui_model(product):
    # The wizard's model of the product, with the client manager's LAN server ping and signed-in user.
    _no_network_time()
    manager_type = _type("ZooClient", "ZooClient.ClientManager")
    manager = manager_type.GetField("TheManager", ALL).GetValue(None)
    model = ValidationClient.UI.Models.LicenseUiModel(product)
    model.CanPingZooServer = System.Delegate.CreateDelegate(ValidationClient.UI.Models.CanPingZooServerDelegate, manager_type.GetMethod("CanPingZooServer", ALL))
    model.GetCloudZooLoggedInUserName = System.Func[str](lambda: manager_type.GetProperty("LoggedInUserName", ALL).GetValue(manager))
    return model

def get_license(product):
    manager_type = _type("ZooClient", "ZooClient.ClientManager")
    manager = manager_type.GetField("TheManager", ALL).GetValue(None)
    print("licence: %s" % manager_type.GetMethod("GetLicense", ALL).Invoke(manager, System.Array[object]([ui_model(product)])))

def RunCommand(is_interactive):
    get_license(_type("Host", "Host.HostLicense").GetMethod("HostProduct", ALL).Invoke(None, None))
    return 0
