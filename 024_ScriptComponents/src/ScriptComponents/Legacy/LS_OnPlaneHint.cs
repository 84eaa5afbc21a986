/*
 * Type hint that converts anything Grasshopper can turn into a Plane into a legacy OnPlane.
 */
namespace ScriptComponents.Legacy {
    using System;
    
    
    public class LS_OnPlaneHint : Grasshopper.Kernel.Parameters.IGH_TypeHint {
        
        public string TypeName {
            get {
                return "OnPlane";
            }
        }
        
        public System.Guid HintID {
            get {
                return new System.Guid(@"{271B12AD-E843-4248-8C41-4AD688B07FF3}");
            }
        }
        
        public bool Cast(object data, out object target) {
            Rhino.Geometry.Plane pl = default(Rhino.Geometry.Plane);
            if (Grasshopper.Kernel.GH_Convert.ToPlane(data, ref pl, Grasshopper.Kernel.GH_Conversion.Both)) {
                // Only the origin and the X and Y axes are passed to the OnPlane constructor; the
                // Z axis of the source plane is not passed at all.
                target = new MIROZO.OpenNURBS.OnPlane(new MIROZO.OpenNURBS.On3dPoint(pl.Origin.X, pl.Origin.Y, pl.Origin.Z), new MIROZO.OpenNURBS.On3dVector(pl.XAxis.X, pl.XAxis.Y, pl.XAxis.Z), new MIROZO.OpenNURBS.On3dVector(pl.YAxis.X, pl.YAxis.Y, pl.YAxis.Z));
                return true;
            }
            else {
                target = null;
                return false;
            }
        }
    }
}
