# What the licence client's GetLicense does, past its caller check (which refuses this script, as it refuses the host),
# for a product that finds its licence by discovery: the host's own product (its verifier refuses every key) declaring
# licence discovery. No licence is on file, so the wizard opens on discovery's Welcome page.
import clr
import System
clr.AddReference("ValidationClient")
import ValidationClient
import Rhino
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

def RunCommand(is_interactive):
    _no_network_time()
    product = _type("Host", "Host.HostLicense").GetMethod("HostProduct", ALL).Invoke(None, None)
    product.Capabilities = product.Capabilities | Rhino.PlugIns.LicenseCapabilities.SupportsLicenseDiscovery
    manager_type = _type("ZooClient", "ZooClient.ClientManager")
    manager = manager_type.GetField("TheManager", ALL).GetValue(None)
    model = ValidationClient.UI.Models.LicenseUiModel(product)
    print("licence: %s" % manager_type.GetMethod("GetLicense", ALL).Invoke(manager, System.Array[object]([model])))
    return 0
