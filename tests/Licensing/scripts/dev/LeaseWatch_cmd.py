# The cloud licence store as another run of the host left it: a lease of the host application's licence (this device,
# this version) whose signature is no licence service's (signed with a key made here), written through the store's
# own writer. The licence client then starts as on its first use (its cloud lease manager with it); its lease watch,
# on the manager's timer, drops what is invalid from the store.
import clr
import System
clr.AddReference("TelteRa")
clr.AddReference("jose-jwt")
clr.AddReference("ValidationClient")
import Jose
import TelteRa
import ZooCommon
from TelteRa.CloudZoo import CloudZooManager, CloudZooVersion, LeaseToken
from LicenseGet_cmd import ALL, _type

def _leases(data):
    return data.GetType().GetProperty("LeaseTokens").GetValue(data)

def _stored(store):
    return _leases(store.GetType().GetMethod("GetData", System.Type.EmptyTypes).Invoke(store, None)).Count

def RunCommand(is_interactive):
    data_type = clr.GetClrType(CloudZooManager).GetNestedType("CloudZooData", ALL)
    key = clr.GetClrType(TelteRa.Utilities).Assembly.GetType("TelteRa.Secrets").GetProperty("IPCDatabasePublicKey", ALL).GetValue(None)
    path = System.IO.Path.Combine(ZooCommon.ZooClientSettings.LicenseFolder(), "cloudzoo.json")
    store = clr.GetClrType(TelteRa.IPC.IPCEncryptedDatabase).MakeGenericType(data_type).GetConstructors()[0].Invoke(System.Array[object]([path, System.Int64(2097152), key]))
    now = TelteRa.Utilities.UnixTimeFromDateTime(System.DateTime.UtcNow)
    claims = System.Collections.Generic.Dictionary[str, object]()
    claims["productId"] = str(_type("ZooClient", "RhinoBuildConstants").GetField("LICENSE_GUID_THIS_VERSION", ALL).GetValue(None))
    claims["aud"] = "https://license-audience.example"
    claims["deviceId"] = str(TelteRa.Utilities.GetCurrentDevice().Id)
    claims["iat"] = now
    claims["exp"] = now + 86400
    lease = LeaseToken(Jose.JWT.Encode(claims, System.Security.Cryptography.RSACryptoServiceProvider(2048), Jose.JwsAlgorithm.RS256), CloudZooVersion.Release)
    data = System.Activator.CreateInstance(data_type, True)
    _leases(data)[lease.ProductId] = lease
    store.GetType().GetMethod("SetData").Invoke(store, System.Array[object]([data]))
    print("leases in the store: %d (valid: %s)" % (_stored(store), lease.IsValid))
    _type("ZooClient", "ZooClient.ClientManager").GetField("TheManager", ALL).GetValue(None)
    System.Threading.Thread.Sleep(5000)
    print("leases in the store: %d" % _stored(store))
    store.Dispose()
    return 0

