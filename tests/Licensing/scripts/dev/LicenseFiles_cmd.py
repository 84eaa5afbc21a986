# Licence files as the licence client writes and reads them (past its caller check, which refuses this script as it
# refuses the host): a licence of a product of its own written clear, encrypted for this user and (ZooLicense.Write)
# for this computer, each read back; read with the other key, the user's file gives none. The files go at the end.
import clr
import System
clr.AddReference("ValidationClient")
from ZooCommon import ZooLicense, ZooClientSettings, LicenseNodeType
from System.Reflection import BindingFlags

def _helper(name, *args):
    helper = clr.GetClrType(ZooLicense).Assembly.GetType("ZooCommon.ZooLicenseHelper")
    method = [m for m in helper.GetMethods(BindingFlags.Public | BindingFlags.Static) if m.Name == name and len(m.GetParameters()) == len(args)][0]
    return method.Invoke(None, System.Array[object](list(args)))

def RunCommand(is_interactive):
    license = ZooLicense()
    license.NodeType = LicenseNodeType.Standalone
    license.Header.ProductId = System.Guid("0f4c7b1e-5a3d-4e2b-9c61-7d2a8e5f3b10")
    license.Header.PluginId = license.Header.ProductId
    license.Header.LicenseId = System.Guid.NewGuid()
    license.Header.ProductTitle = "Licence files"
    license.Data.ProductLicense = "RH70-ABCD-EFGH-JKLM-NPQR-STUV"
    license.Data.SerialNumber = "4-1234-5678"
    license.Data.LicenseTitle = "Licence files"
    license.Data.LicenseCount = 1
    license.Data.DateAdded = System.DateTime.UtcNow
    clear = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "licence-files-clear.lic")
    user = ZooClientSettings.LicensePath(license.Header, True, True)
    computer = ZooClientSettings.LicensePath(license.Header, False, True)
    print("clear: %s %s" % (_helper("WriteClearFile", license, clear), _helper("ReadClearFile", clear).Data.SerialNumber))
    print("user: %s %s" % (_helper("WriteEncryptedFile", license, user, True), ZooLicense.ReadFile(user, True).Data.ProductLicense))
    print("computer: %s %s" % (license.Write(), ZooLicense.ReadFile(computer, False).Header.LicenseId == license.Header.LicenseId))
    print("computer file: %s" % computer)
    print("user file, computer key: %s" % _helper("ReadEncryptedFile", user, False))
    print("user file is clear: %s" % (_helper("ReadClearFile", user) is not None))
    print("deleted: %s %s %s" % (ZooLicense.Delete(clear), ZooLicense.Delete(user), ZooLicense.Delete(computer)))
    return 0
