import Rhino

def RunCommand(is_interactive):
    doc = Rhino.RhinoDoc.ActiveDoc
    doc.Objects.AddPoint(Rhino.Geometry.Point3d(1, 2, 3))
    print("interactive:", is_interactive, "half of 7:", 7 / 2, "objects:", len(list(doc.Objects)))
    return 0
