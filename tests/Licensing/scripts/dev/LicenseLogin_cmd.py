import Rhino

def RunCommand(is_interactive):
    print("login: %s" % Rhino.PlugIns.LicenseUtils.LoginToCloudZoo())
    return 0
