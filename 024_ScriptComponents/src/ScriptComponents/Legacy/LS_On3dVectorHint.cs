/*
 * Type hint that converts anything Grasshopper can turn into a Vector3d into a legacy On3dVector
 * with the same three components.
 */
namespace ScriptComponents.Legacy {
    using System;
    
    
    public class LS_On3dVectorHint : Grasshopper.Kernel.Parameters.IGH_TypeHint {
        
        public string TypeName {
            get {
                return "On3dVector";
            }
        }
        
        public System.Guid HintID {
            get {
                return new System.Guid(@"{98AFCB7B-4CE7-4a96-82BA-BB48F607D09C}");
            }
        }
        
        public bool Cast(object data, out object target) {
            Rhino.Geometry.Vector3d vec = default(Rhino.Geometry.Vector3d);
            // When conversion fails, target is set to null and Cast returns false, so the caller
            // must check the result before using target.
            if (Grasshopper.Kernel.GH_Convert.ToVector3d(data, ref vec, Grasshopper.Kernel.GH_Conversion.Both)) {
                target = new MIROZO.OpenNURBS.On3dVector(vec.X, vec.Y, vec.Z);
                return true;
            }
            else {
                target = null;
                return false;
            }
        }
    }
}
