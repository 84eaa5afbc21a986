import Rhino

def RunCommand(is_interactive):
    print("status: %s" % Rhino.PlugIns.LicenseUtils.GetLicenseStatus())
    print("refresh: %s" % Rhino.RhinoApp.RefreshRhinoLicense())
    return 0
