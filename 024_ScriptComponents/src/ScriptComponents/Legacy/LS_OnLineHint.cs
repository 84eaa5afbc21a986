/*
 * Type hint that converts anything Grasshopper can turn into a Line into a legacy OnLine between
 * the same start and end points.
 */
namespace ScriptComponents.Legacy {
    using System;
    
    
    public class LS_OnLineHint : Grasshopper.Kernel.Parameters.IGH_TypeHint {
        
        public string TypeName {
            get {
                return "OnLine";
            }
        }
        
        public System.Guid HintID {
            get {
                return new System.Guid(@"{E6BFD14E-2096-43a2-BD40-78C493394544}");
            }
        }
        
        public bool Cast(object data, out object target) {
            Rhino.Geometry.Line ln = default(Rhino.Geometry.Line);
            if (Grasshopper.Kernel.GH_Convert.ToLine(data, ref ln, Grasshopper.Kernel.GH_Conversion.Both)) {
                // The endpoints are rebuilt from their separate coordinate fields, From before To,
                // so the line keeps its direction.
                target = new MIROZO.OpenNURBS.OnLine(new MIROZO.OpenNURBS.On3dPoint(ln.FromX, ln.FromY, ln.FromZ), new MIROZO.OpenNURBS.On3dPoint(ln.ToX, ln.ToY, ln.ToZ));
                return true;
            }
            else {
                target = null;
                return false;
            }
        }
    }
}
