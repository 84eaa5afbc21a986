/*
 * Six hidden function components share Component_AbstractFunction_OBSOLETE as their base and
 * differ only in the data they supply. Each passes a name, nickname and description to the base
 * constructor. Each also gives a fixed array of input variable names and a null icon. The variable
 * counts are three, four, five, six, seven and eight. Each class returns its own ComponentGuid, so
 * a stored component maps back to exactly one of these classes.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;

namespace MathComponents.ExpressionComponentsObsolete
{
    [System.Obsolete]
    public class Component_Function_XYZ : Component_AbstractFunction_OBSOLETE
    {
        /// <summary>
        /// The three strings go to the base constructor in the order name, nickname, description.
        /// </summary>
        public Component_Function_XYZ()
            : base("F3", "F(x,y,z)", "A function of three variables; {x,y,z}.")
        {
        }

        protected override string[] InputVariableNames
        {
            // A new array is built on every read; its order is the order the variables are listed
            // to the base class.
            get { return new string[] { "x", "y", "z" }; }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return null; }
        }

        /// <summary>
        /// Hidden keeps the component out of the toolbar while still letting it exist on the
        /// canvas.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        /// <summary>
        /// Each of the six classes returns a distinct identifier, and none may be shared or
        /// altered.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("{2F77B45B-034D-4053-8872-F38D87CBC676}"); }
        }
    }

    [System.Obsolete]
    public class Component_Function_ABCD : Component_AbstractFunction_OBSOLETE
    {
        public Component_Function_ABCD()
            : base("F4", "F(a,b,c,d)", "A function of four variables; {a,b,c,d}.")
        {
        }

        /// <summary>
        /// The four-variable set a, b, c, d is the prefix that the five- to eight-variable versions
        /// extend.
        /// </summary>
        protected override string[] InputVariableNames
        {
            get { return new string[] { "a", "b", "c", "d" }; }
        }

        protected override Bitmap Icon
        {
            get { return null; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{07EFD5E1-D7F4-4205-AB99-83E68175564E}"); }
        }
    }

    [System.Obsolete]
    public class Component_Function_ABCD_X : Component_AbstractFunction_OBSOLETE
    {
        public Component_Function_ABCD_X()
            : base("F5", "F(a,b,c,d,x)", "A function of five variables; {a,b,c,d,x}.")
        {

        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        protected override string[] InputVariableNames
        {
            // Same as the four-variable set, followed by x.
            get { return new string[] { "a", "b", "c", "d", "x" }; }
        }

        protected override Bitmap Icon
        {
            get { return null; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{322F0E6E-D434-4d07-9F8D-F214BB248CB1}"); }
        }
    }

    [System.Obsolete]
    public class Component_Function_ABCD_XY : Component_AbstractFunction_OBSOLETE
    {
        public Component_Function_ABCD_XY()
            : base("F6", "F(a,b,c,d,x,y)", "A function of six variables; {a,b,c,d,x,y}.")
        {

        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        protected override string[] InputVariableNames
        {
            // Same as the four-variable set, followed by x and y.
            get { return new string[] { "a", "b", "c", "d", "x", "y" }; }
        }

        protected override Bitmap Icon
        {
            get { return null; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{4783B96F-6197-4058-A688-B4BA04C00962}"); }
        }
    }

    [System.Obsolete]
    public class Component_Function_ABCD_XYZ : Component_AbstractFunction_OBSOLETE
    {
        public Component_Function_ABCD_XYZ()
            : base("F7", "F(a,b,c,d,x,y,z)", "A function of seven variables; {a,b,c,d,x,y,z}.")
        {

        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        protected override string[] InputVariableNames
        {
            // Same as the four-variable set, followed by x, y and z.
            get { return new string[] { "a", "b", "c", "d", "x", "y", "z" }; }
        }

        protected override Bitmap Icon
        {
            get { return null; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{E9628B21-49D6-4e56-900E-49F4BD4ADC85}"); }
        }
    }

    [System.Obsolete]
    public class Component_Function_ABCD_WXYZ : Component_AbstractFunction_OBSOLETE
    {
        public Component_Function_ABCD_WXYZ()
            : base("F8", "F(a,b,c,d,w,x,y,z)", "A function of eight variables; {a,b,c,d,w,x,y,z}.")
        {

        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        protected override string[] InputVariableNames
        {
            // The only set that includes w, placed between d and x, for eight names in total.
            get { return new string[] { "a", "b", "c", "d", "w", "x", "y", "z" }; }
        }

        protected override Bitmap Icon
        {
            get { return null; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{F2A97AC6-4F11-4c81-834D-50ECD782675C}"); }
        }
    }
}
