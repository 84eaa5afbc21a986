import Rhino
import scriptcontext

def RunCommand(is_interactive):
    doc = scriptcontext.doc
    doc.Objects.AddPoint(Rhino.Geometry.Point3d(1, 2, 3))
    print("interactive:", is_interactive, "half of 7:", 7 / 2, "objects:", len(list(doc.Objects)))
    return 0
