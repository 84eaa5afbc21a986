/*
 * Type hint that converts anything Grasshopper can turn into a Point3d into a legacy On3dPoint,
 * and also offers a helper that flattens a legacy line.
 */
namespace ScriptComponents.Legacy {
    using System;
    
    
    public class LS_On3dPointHint : Grasshopper.Kernel.Parameters.IGH_TypeHint {
        
        public string TypeName {
            get {
                return "On3dPoint";
            }
        }
        
        public System.Guid HintID {
            get {
                return new System.Guid(@"{39471161-4C52-4971-B4C2-01722A57FF52}");
            }
        }
        
        public bool Cast(object data, out object target) {
            Rhino.Geometry.Point3d pt = default(Rhino.Geometry.Point3d);
            // Both allows secondary as well as primary conversions. On failure, target is null and
            // Cast returns false.
            if (Grasshopper.Kernel.GH_Convert.ToPoint3d(data, ref pt, Grasshopper.Kernel.GH_Conversion.Both)) {
                target = new MIROZO.OpenNURBS.On3dPoint(pt.X, pt.Y, pt.Z);
                return true;
            }
            else {
                target = null;
                return false;
            }
        }
        
        /// <summary>
        /// Projects the given line onto the world XY plane in place, changing the caller's object
        /// rather than returning a copy.
        /// </summary>
        public void FlattenLine(MIROZO.OpenNURBS.OnLine line) {
            MIROZO.OpenNURBS.OnXform xform = new MIROZO.OpenNURBS.OnXform();
            xform.PlanarProjection(MIROZO.OpenNURBS.OnPlane.World_xy);
            line.Transform(xform);
        }
    }
}
