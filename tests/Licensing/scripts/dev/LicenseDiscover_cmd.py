# What the licence client's GetLicense does, past its caller check (which refuses this script, as it refuses the host),
# for a product that finds its licence by discovery: the host's own product (its verifier refuses every key) declaring
# licence discovery, asked for as LicenseGet asks. No licence is on file, so the wizard opens on discovery's Welcome page.
import Rhino
from LicenseGet_cmd import ALL, _type, get_license

def RunCommand(is_interactive):
    product = _type("Host", "Host.HostLicense").GetMethod("HostProduct", ALL).Invoke(None, None)
    product.Capabilities = product.Capabilities | Rhino.PlugIns.LicenseCapabilities.SupportsLicenseDiscovery
    get_license(product)
    return 0
