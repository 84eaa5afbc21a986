/*
 * Type hint that converts anything Grasshopper can turn into an Interval into a legacy OnInterval
 * holding the same two ends.
 */
namespace ScriptComponents.Legacy {
    using System;
    
    
    public class LS_OnIntervalHint : Grasshopper.Kernel.Parameters.IGH_TypeHint {
        
        public string TypeName {
            get {
                return "OnInterval";
            }
        }
        
        public System.Guid HintID {
            get {
                return new System.Guid(@"{D651598D-BB74-4f1f-A748-4C23E5AF0641}");
            }
        }
        
        public bool Cast(object data, out object target) {
            Rhino.Geometry.Interval @int = default(Rhino.Geometry.Interval);
            if (Grasshopper.Kernel.GH_Convert.ToInterval(data, ref @int, Grasshopper.Kernel.GH_Conversion.Both)) {
                // T0 and T1 are passed in their given order with no sorting, so an interval from 5
                // to 2 is passed as 5, 2.
                target = new MIROZO.OpenNURBS.OnInterval(@int.T0, @int.T1);
                return true;
            }
            else {
                target = null;
                return false;
            }
        }
    }
}
