/*
 * Type hint that builds a legacy OnXform from either an object implementing IOnXform or a boxed
 * RhinoCommon Transform. Unlike the other hints it does not go through GH_Convert, so any other
 * input, including null, fails with a null target.
 */
namespace ScriptComponents.Legacy {
    using System;
    
    
    public class LS_OnXFormHint : Grasshopper.Kernel.Parameters.IGH_TypeHint {
        
        public string TypeName {
            get {
                return "OnXForm";
            }
        }
        
        public System.Guid HintID {
            get {
                return new System.Guid(@"{DF2390F2-9B16-4ae2-8B7E-16D38EEC3716}");
            }
        }
        
        public bool Cast(object data, out object target) {
            // Null is rejected first because both checks below call data.GetType().
            if ((data == null)) {
                target = null;
                return false;
            }
            if (typeof(MIROZO.OpenNURBS.IOnXform).IsAssignableFrom(data.GetType())) {
                // Legacy transforms are passed to the OnXform constructor instead of being
                // returned as the same object.
                target = new MIROZO.OpenNURBS.OnXform(((MIROZO.OpenNURBS.IOnXform)(data)));
                return true;
            }
            if ((typeof(Rhino.Geometry.Transform) == data.GetType())) {
                Rhino.Geometry.Transform T = ((Rhino.Geometry.Transform)(data));
                MIROZO.OpenNURBS.OnXform xform = new MIROZO.OpenNURBS.OnXform();
                // All 16 entries are copied, with each row-column name mapped to the same indexer
                // position; for example, M23 goes to xform[2, 3].
                xform[0, 0] = T.M00;
                xform[0, 1] = T.M01;
                xform[0, 2] = T.M02;
                xform[0, 3] = T.M03;
                xform[1, 0] = T.M10;
                xform[1, 1] = T.M11;
                xform[1, 2] = T.M12;
                xform[1, 3] = T.M13;
                xform[2, 0] = T.M20;
                xform[2, 1] = T.M21;
                xform[2, 2] = T.M22;
                xform[2, 3] = T.M23;
                xform[3, 0] = T.M30;
                xform[3, 1] = T.M31;
                xform[3, 2] = T.M32;
                xform[3, 3] = T.M33;
                target = xform;
                return true;
            }
            target = null;
            return false;
        }
    }
}
