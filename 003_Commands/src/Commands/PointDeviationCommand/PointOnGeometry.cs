/*
 * Holds one closest-point result on geometry, covering the object index, point, component, four
 * parameters and normal, all starting unset.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace Commands.Commands.PointDeviationCommand
{
  class PointOnGeometry
  {
    public int ObjInd;
    public Point3d ClosestPoint;
    public ComponentIndex Ci;
    public double S, T, U, V;
    public Vector3d Normal;

    public PointOnGeometry()
    {
      // -1 means no object has been recorded.
      ObjInd = -1;
      ClosestPoint = Point3d.Unset;
      Ci = new ComponentIndex();
      S = T = U = V = RhinoMath.UnsetValue;
      Normal = Vector3d.Unset;
    }
  }
}
