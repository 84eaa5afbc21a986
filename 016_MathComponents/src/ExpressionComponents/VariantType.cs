/*
 * Wraps a Grasshopper expression variant as goo so it can pass through parameters. The
 * constructors copy the incoming variant, CastFrom converts arbitrary data through
 * GH_Convert.ToVariant, and CastTo hands the stored variant back out.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Expressions;
using Grasshopper.Kernel.Types;

namespace MathComponents.ExpressionComponents
{
    public class VariantType : GH_Goo<GH_Variant>
    {
        public VariantType() { }

        /// <summary>
        /// Stores a duplicate rather than the caller's instance. A null variant stays null, which
        /// makes IsValid false.
        /// </summary>
        public VariantType(GH_Variant var)
        {
            if (var is null)
                Value = null;
            else
                Value = var.Duplicate();
        }

        public VariantType(VariantType var) : this(var.Value) { }

        public override IGH_Goo Duplicate()
        {
            return DuplicateVariant();
        }

        public VariantType DuplicateVariant()
        {
            return new VariantType(this);
        }

        public override bool IsValid { get { return !(Value is null); } }

        public override string ToString()
        {
            string str;
            if (Value is null)
                str = "Null";
            else
                str = string.Format("{0}: {1}", Value.Type, Value.ToString());
            return str;
        }

        public override string TypeDescription
        {
            get { return "Variant type used in Grasshopper expressions"; }
        }

        public override string TypeName
        {
            get { return "Variant"; }
        }

        public override bool CastFrom(object source)
        {
            // When the conversion yields null, the method returns false and leaves the current
            // Value untouched.
            GH_Variant var = GH_Convert.ToVariant(source);
            if (var is null)
                return false;

            Value = var;
            return true;
        }

        public override bool CastTo<T>(out T target)
        {
            // Succeeds for GH_Variant or any type it can be assigned to, such as object. A null
            // Value still returns true, with a null target.
            if (typeof(T).IsAssignableFrom(typeof(GH_Variant)))
            {
                target = (T)(object)Value;
                return true;
            }
            else
            {
                target = default(T);
                return false;
            }
        }
    }
}
