import Rhino

def RunCommand(is_interactive):
    print("logout: %s" % Rhino.PlugIns.LicenseUtils.LogoutOfCloudZoo())
    return 0
