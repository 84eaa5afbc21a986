/*
 * Builds Grasshopper components that turn numbers into a number or a list of numbers. The classes
 * derived from Component_AbstractFunction only override PerformOperation, which maps one double to
 * one double, and sometimes the input registration; the others read their inputs in SolveInstance
 * through IGH_DataAccess and write to output index 0. There are two factorial components and three
 * sequence builders: Range, Series and Fibonacci. Each class that implements IGH_InitCodeAware
 * sends an init code string to one fixed input index. The classes whose names end in _OBSOLETE
 * report GH_Exposure.hidden.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace MathComponents.FunctionComponents
{
    public class Component_ACos_OBSOLETE : Component_AbstractFunction
    {
        public Component_ACos_OBSOLETE() : base("ArcCosine", "ACos", "Compute the angle whose cosine is the specified number.", "Scalar", "Trig")
        {
        }
        /// <summary>
        /// Snaps inputs lying just outside [-1, 1] back to the boundary, so rounding noise still
        /// yields an angle. For example, -1.0005 gives Math.Acos(-1) = π and 1.0009 gives 0. Inputs
        /// farther out, such as 1.01, reach Math.Acos unchanged, which returns NaN for them; the
        /// result is in radians.
        /// </summary>
        protected override double PerformOperation(double x)
        {
            return (x < -1 & Math.Abs(-1 - x) < 0.001) ? Math.Acos(-1) : (x > 1 & Math.Abs(x - 1) < 0.001) ? Math.Acos(1) : Math.Acos(x);
        }

        /// <summary>
        /// Hidden exposure keeps this component out of the visible component panels while its Guid
        /// still identifies it.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override Bitmap Icon => My.Resources.Resources.ArcCosine_24x24;
        /// <summary>
        /// Grasshopper identifies the component type by this Guid, so changing it turns the class
        /// into a different component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{CFC280BB-332A-4828-BB4E-ACA6D88859AA}");
    }

    public class Component_ATan_OBSOLETE : Component_AbstractFunction
    {

        public Component_ATan_OBSOLETE() : base("ArcTangent", "ATan", "Compute the angle whose tangent is the specified number.", "Scalar", "Trig")
        {
        }

        /// <summary>
        /// Math.Atan accepts any double, including infinities, and returns radians in [-π/2, π/2],
        /// so no clamping is needed here.
        /// </summary>
        protected override double PerformOperation(double x)
        {
            return Math.Atan(x);
        }

        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override Bitmap Icon => My.Resources.Resources.ArcTangent_24x24;
        public override Guid ComponentGuid => new Guid("{7B312903-4782-438f-AA37-BA43F5083460}");
    }

    public class Component_Pi : Component_AbstractFunction, IGH_InitCodeAware
    {
        public Component_Pi() : base("Pi", "Pi", "Returns a factor of Pi.", "Maths", "Util")
        {
        }

        /// <summary>
        /// Index 0 is the Factor input, the only input this class registers, so the init code sets
        /// the multiplier.
        /// </summary>
        public void SetInitCode(string code)
        {
            AssignInitCodeToInputParameter(0, code);
        }


        /// <summary>
        /// Registers a single Factor input with a default of 1, so an unconnected component outputs
        /// π itself.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Factor", "N", "Factor to be multiplied by Pi", GH_ParamAccess.item, 1d);
        }

        protected override double PerformOperation(double x)
        {
            double temp_number = 0.0;


            // With a factor of 2 the product is 6.283185307179586.
            temp_number = x * Math.PI;

            double result = 0.0;
            // Overflow is turned into the largest finite double of the same sign. For example, a
            // factor of 1e308 times π overflows to +∞ and becomes double.MaxValue. NaN matches
            // neither test and passes through unchanged.
            if (double.IsPositiveInfinity(temp_number))
            {
                result = double.MaxValue;
            }
            else if (double.IsNegativeInfinity(temp_number))
            {
                result = double.MinValue;
            }
            else
            {
                result = temp_number;
            }
            return result;

        }

        public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;
        protected override Bitmap Icon => My.Resources.Resources.PiConstant_24x24;
        public override Guid ComponentGuid => new Guid("{0D2CCFB3-9D41-4759-9452-DA6A522C3EAA}");
    }

    public class Component_Phi : Component_AbstractFunction, IGH_InitCodeAware
    {
        public Component_Phi() : base("Golden Ratio", "Phi", "Returns a factor of the golden ratio (Phi).", "Maths", "Util")
        {
        }

        /// <summary>
        /// Routes the init code to input 0, the Factor.
        /// </summary>
        public void SetInitCode(string code)
        {
            AssignInitCodeToInputParameter(0, code);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Factor", "N", "Factor to be multiplied by Phi", GH_ParamAccess.item, 1d);
        }

        protected override double PerformOperation(double x)
        {
            double temp_number = 0.0;


            // The golden ratio 0.5·(1+√5) is about 1.618033988749895, so a factor of 2 gives about
            // 3.23606797749979.
            temp_number = x * 0.5d * (1.0d + Math.Sqrt(5d));

            double result = 0.0;
            // Same infinity clamping as the Pi component: +∞ becomes double.MaxValue, −∞ becomes
            // double.MinValue, and NaN passes through.
            if (double.IsPositiveInfinity(temp_number))
            {
                result = double.MaxValue;
            }
            else if (double.IsNegativeInfinity(temp_number))
            {
                result = double.MinValue;
            }
            else
            {
                result = temp_number;
            }
            return result;
        }
        public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;

        protected override Bitmap Icon => My.Resources.Resources.PhiConstant_24x24;
        public override Guid ComponentGuid => new Guid("{CB22D3ED-93D8-4629-BDF2-C0C7C25AFD2C}");
    }

    public class Component_E : Component_AbstractFunction, IGH_InitCodeAware
    {
        public Component_E() : base("Natural logarithm", "E", "Returns a factor of the natural number (e).", "Maths", "Util")
        {
        }

        public void SetInitCode(string code)
        {
            AssignInitCodeToInputParameter(0, code);

        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Factor", "N", "Factor to be multiplied by e", GH_ParamAccess.item, 1d);
        }

        protected override double PerformOperation(double x)
        {
            // The parameter x is reused as the product, so a factor of 1 gives Math.E,
            // 2.718281828459045.
            x = x * Math.E;
            double result = 0.0;
            // Clamps an overflowed product to the finite extremes of the same sign. This happens
            // for factors above roughly 6.6e307 in magnitude.
            if (double.IsPositiveInfinity(x))
            {
                result = double.MaxValue;
            }
            else if (double.IsNegativeInfinity(x))
            {
                result = double.MinValue;
            }
            else
            {
                result = x;
            }
            return result;
        }
        public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;
        protected override Bitmap Icon => My.Resources.Resources.eConstant_24x24;
        public override Guid ComponentGuid => new Guid("{B6CAC37C-21B9-46c6-BD0D-17FF67796578}");
    }

    public class Component_Epsilon : Component_AbstractFunction, IGH_InitCodeAware
    {
        public Component_Epsilon() : base("Epsilon", "Eps", "Returns a factor of double precision floating point epsilon.", "Maths", "Util")
        {
        }

        public void SetInitCode(string code)
        {
            AssignInitCodeToInputParameter(0, code);

        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Factor", "N", "Factor to be multiplied by epsilon", GH_ParamAccess.item, 1d);
        }

        protected override double PerformOperation(double x)
        {
            // double.Epsilon is the smallest positive subnormal double, about 4.94e-324, so a
            // factor of 1 returns that value. A factor of 0.4 rounds to 0, and 0.6 rounds back up
            // to double.Epsilon. Even double.MaxValue times double.Epsilon is only about 8.9e-16,
            // so only an infinite factor reaches the infinity branches below.
            x = x * double.Epsilon;
            double result = 0.0;
            if (double.IsPositiveInfinity(x))
            {
                result = double.MaxValue;
            }
            else if (double.IsNegativeInfinity(x))
            {
                result = double.MinValue;
            }
            else
            {
                result = x;
            }
            return result;

        }

        public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;
        protected override Bitmap Icon => My.Resources.Resources.Epsilon_24x24;
        public override Guid ComponentGuid => new Guid("{DEADF87D-99A6-4980-90C3-F98350AA6F0F}");
    }

    /// <summary>
    /// Computes n! as a long and writes it to an integer output. It reports an error instead of a
    /// value once the product no longer fits in a long.
    /// </summary>
    public class Component_Factorial_OBSOLETE : GH_Component
    {

        public Component_Factorial_OBSOLETE() : base("Factorial", "Fac", "Returns the factorial of an integer.", "Maths", "Operators")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Number", "N", "Input integer", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Factorial", "F", "Factorial of {N}", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {

            // The initial -1 is overwritten whenever GetData succeeds; if GetData fails, nothing
            // is output.
            int n = -1;
            if (DA.GetData(0, ref n))
            {
                // A negative n produces neither a value nor a message.
                if (n >= 0)
                {
                    if (n == 0)
                    {
                        // 0! is defined as 1, so the multiplication loop is skipped.
                        DA.SetData(0, 1);
                        return;
                    }
                    else
                    {
                        long result = n;//just in case result int32 overflow before getting into the {double.maxvalue} or {double.minvalue}
                        try
                        {
                            if (n > 0)
                            {
                                // Multiplies the accumulator by n−1 down to 1. checked makes a
                                // long overflow throw instead of wrapping: 20! =
                                // 2432902008176640000 still fits, while 21! throws.
                                for (long i = n - 1L; i >= 1L; i -= 1)
                                    result = checked(result * i);
                            }
                            else
                            {
                                for (long i = n + 1L; i <= -1L; i += 1)
                                    result = checked(result * i);
                            }
                        }
                        catch (Exception ex)
                        {
                            // After the error, the early return leaves output 0 without data for
                            // this iteration.
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, string.Format("Factorial resulted in mathematical overflow ({0}!)", n));
                            return;
                        }
                        DA.SetData(0, result);
                    }
                }
            }

        }

        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override Bitmap Icon => My.Resources.Resources.Factorial_24x24;
        public override Guid ComponentGuid => new Guid("{80DA90E3-3EA9-4cfe-B7CC-2B6019F850E3}");
    }

    /// <summary>
    /// Computes n! exactly as an Int32 when it fits. Larger results fall back to a double, and an
    /// error is reported once even the double overflows.
    /// </summary>
    public class Component_Factorial : GH_Component, IGH_InitCodeAware
    {

        public Component_Factorial() : base("Factorial", "Fac", "Returns the factorial of an integer.", "Maths", "Operators")
        {
        }

        public void SetInitCode(string code)
        {
            // The init code goes to input 0, the Number whose factorial is taken.
            AssignInitCodeToInputParameter(0, code);
        }


        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Number", "N", "Input integer", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // A generic output is used because the result may be a GH_Integer or a GH_Number,
            // depending on the size of n.
            pManager.AddGenericParameter("Factorial", "F", "Factorial of {N}", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int n = 0;
            if (DA.GetData(0, ref n))
            {
                // Negative n is ignored silently, and no output is set.
                if (n >= 0)
                {
                    if (n == 0)
                    {
                        // 0! is 1; it is written as a plain int rather than wrapped in GH_Integer.
                        DA.SetData(0, 1);
                    }
                    else
                    {
                        try
                        {
                            // Tries exact integer arithmetic first. 12! = 479001600 fits in an
                            // Int32, but 13! overflows, so Int32Factorial throws and the catch
                            // below takes over.
                            int result = Int32Factorial(n);
                            DA.SetData(0, new GH_Integer(result));
                        }
                        catch (Exception ex)
                        {
                            // Fallback for n ≥ 13: the factorial is recomputed in floating point.
                            try
                            {
                                double result = DoubleFactorial(n);
                                // A double holds factorials up to 170!, about 7.26e306. 171!
                                // multiplies to +∞, which is reported as an error instead of being
                                // output.
                                if (double.IsInfinity(result))
                                {
                                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, string.Format("Factorial too big to be computed ({0}!)", n));
                                }
                                else
                                {
                                    DA.SetData(0, new GH_Number(result));
                                }
                            }
                            catch (Exception ex2)
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, string.Format("Factorial too big to be computed ({0}!)", n));
                            }
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Uses the argument F as the running product. For F &gt; 0 it multiplies by F−1 down to 1,
        /// so 5 becomes 5·4·3·2·1 = 120. checked turns Int32 overflow into an OverflowException,
        /// which the caller relies on to switch to DoubleFactorial.
        /// </summary>
        private int Int32Factorial(int F)
        {
            if (F > 0)
            {
                for (int i = F - 1; i >= 1; i -= 1)
                    F = checked(F * i);
            }
            else
            {
                for (int i = F + 1; i <= -1; i += 1)
                    F = checked(F * i);
            }
            return F;
        }

        /// <summary>
        /// Forms the same product as Int32Factorial, but in double arithmetic. Overflow yields +∞
        /// instead of an exception, and large products are rounded to the nearest double rather
        /// than kept exact.
        /// </summary>
        private double DoubleFactorial(int F)
        {
            double result = F;
            if (F > 0)
            {
                for (int i = F - 1; i >= 1; i -= 1)
                    result *= i;
            }
            else
            {
                for (int i = F + 1; i <= -1; i += 1)
                    result *= i;
            }
            return result;
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;
        protected override Bitmap Icon => My.Resources.Resources.Factorial_24x24;
        public override Guid ComponentGuid => new Guid("{A0A38131-C5FC-4984-B05D-34CF57F0C018}");
    }

    public class Component_Range : GH_Component, IGH_InitCodeAware
    {

        public Component_Range() : base("Range", "Range", "Create a range of numbers.", "Sets", "Sequence")
        {
        }

        /// <summary>
        /// The init code goes to input 1, the step count, not to the Domain.
        /// </summary>
        public void SetInitCode(string code)
        {
            AssignInitCodeToInputParameter(1, code);
        }


        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Without a connected domain the range spans 0 to 1.
            pManager.AddIntervalParameter("Domain", "D", "Domain of numeric range", GH_ParamAccess.item, new Rhino.Geometry.Interval(0,1));
            pManager.AddIntegerParameter("Steps","N","Number of steps", GH_ParamAccess.item, 10);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Range", "R", "Range of numbers", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Rhino.Geometry.Interval domain = new Rhino.Geometry.Interval();
            int steps = new int();
            // Both inputs must be read, otherwise nothing is output.
            if (DA.GetData(0, ref domain) && DA.GetData(1, ref steps))
            {
                // An invalid interval or a step count of zero or less produces no output and no
                // message.
                if (domain.IsValid && steps > 0)
                {
                    List<GH_Number> series = new List<GH_Number>();

                    // The loop runs inclusively from 0 to steps, so it yields steps+1 values that
                    // include both ends. For D = [0,1] and N = 10 the output is 0, 0.1, …, 1,
                    // eleven numbers in all.
                    for (int i = 0, loopTo = steps; i <= loopTo; i += 1)
                    {
                        // The cast happens before the division; with integer division t would be 0
                        // for every i below steps.
                        double t = (double)i / steps;
                        // ParameterAt maps t linearly from the domain's start to its end, so a
                        // reversed domain gives a descending list. For example, [5,1] with N = 4
                        // gives 5, 4, 3, 2, 1.
                        double v = domain.ParameterAt(t);
                        series.Add(new GH_Number(v));
                    }

                    DA.SetDataList(0, series);
                }

            }

        }

        public override GH_Exposure Exposure => GH_Exposure.secondary;
        protected override Bitmap Icon => My.Resources.Resources.Range_24x24;
        public override Guid ComponentGuid => new Guid("{9445CA40-CC73-4861-A455-146308676855}");
        protected override string HelpDescription => base.Description + " The numbers are spaced equally inside a numeric domain. Use this component if you need to create numbers between extremes. If you need control over the interval between successive numbers, you should be using the [Series] component.";

    }

    public class Component_Series : GH_Component, IGH_InitCodeAware
    {

        public Component_Series() : base("Series", "Series", "Create a series of numbers.", "Sets", "Sequence")
        {
        }


        public void SetInitCode(string code)
        {
            // The init code goes to input 2, the Count.
            AssignInitCodeToInputParameter(2, code);

        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Start", "S", "First number in the series", GH_ParamAccess.item, 0d);
            pManager.AddNumberParameter("Step", "N", "Step size for each successive number", GH_ParamAccess.item, 1d);
            pManager.AddIntegerParameter("Count", "C", "Number of values in the series", GH_ParamAccess.item, 10);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Series", "S", "Series of numbers", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            double start = new double();
            double step = new double();
            int count = new int(); ;
            if (DA.GetData(0, ref start) && DA.GetData(1, ref step) && DA.GetData(2, ref count))
            {
                // A negative count is reported as a warning and produces no output.
                if (count < 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Series with negative count ignored.");
                    return;
                }
                else
                {
                    // A count of zero is not an error; it simply produces no output.
                    if (count != 0)
                    {
                        List<GH_Number> series = new List<GH_Number>();
                        double value = start;
                        // Each value is the previous one plus step, not start + i·step, so
                        // rounding can build up over long series. For S = 1, N = 0.5 and C = 4 the
                        // output is 1, 1.5, 2, 2.5.
                        for (int i = 1, loopTo = count; i <= loopTo; i += 1)
                        {
                            series.Add(new GH_Number(value));
                            value += step;
                        }

                        DA.SetDataList(0, series);
                    }
                }
            }

        }

        public override GH_Exposure Exposure => GH_Exposure.secondary;
        protected override Bitmap Icon => My.Resources.Resources.Series_24x24;
        public override Guid ComponentGuid => new Guid("{E64C5FB1-845C-4ab1-8911-5F338516BA67}");
        protected override string HelpDescription => base.Description + " The numbers are spaced according to the {Step} value. If you need to distribute numbers inside a fixed numeric range, consider using the [Range] component instead.";

    }

    public class Component_Fibonacci : GH_Component, IGH_InitCodeAware
    {

        public Component_Fibonacci() : base("Fibonacci", "Fib", "Creates a Fibonacci sequence.", "Sets", "Sequence")
        {
        }


        public void SetInitCode(string code)
        {
            // The init code goes to input 2, the number of values.
            AssignInitCodeToInputParameter(2, code);

        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Seed A", "A", "First seed number of the sequence", GH_ParamAccess.item, 0d);
            pManager.AddNumberParameter("Seed B", "B", "Second seed number of the sequence", GH_ParamAccess.item, 1d);
            pManager.AddIntegerParameter("Number", "N", "Number of values in the sequence", GH_ParamAccess.item, 10);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Series", "S", "First N numbers in this Fibonacci sequence", GH_ParamAccess.list);
        }


        protected override void SolveInstance(IGH_DataAccess DA)
        {
            double seedA = 0.0d;
            double seedB = 0.0d;
            int count = 0;
            if (DA.GetData(0, ref seedA) && DA.GetData(1, ref seedB) && DA.GetData(2, ref count))
            {
                // A negative length warns and returns before any list is built.
                if (count < 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Sequence cannot have a negative length.");
                    return;
                }

                if (count != 0)
                {
                    double a = seedA;
                    double b = seedB;
                    List<GH_Number> series = new List<GH_Number>();
                    // Seed A is always the first value. A count of 1 outputs only A, and a count
                    // of 2 outputs A and B.
                    series.Add(new GH_Number(a));
                    if (count > 1)
                        series.Add(new GH_Number(b));

                    // The seeds are already in the list, so this loop adds the remaining values
                    // and the output holds count numbers. With A = 0, B = 1 and N = 10 it is
                    // 0, 1, 1, 2, 3, 5, 8, 13, 21, 34.
                    for (int i = 3, loopTo = count; i <= loopTo; i += 1)
                    {
                        // Advances the pair without a temporary. b becomes a+b, the new term, and
                        // a is restored to the old b as the new b minus the old a. From a = 0, b =
                        // 1 this gives (1,1), then (1,2), then (2,3). Non-integer seeds work the
                        // same way: A = 0.5 and B = 0.5 give 0.5, 0.5, 1, 1.5.
                        b += a;
                        a = b - a;
                        series.Add(new GH_Number(b));
                    }
                    DA.SetDataList(0, series);
                }
            }
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;
        protected override Bitmap Icon => My.Resources.Resources.Fibonacci_24x24;
        public override Guid ComponentGuid => new Guid("{FE99F302-3D0D-4389-8494-BD53F7935A02}");
        protected override string HelpDescription => base.Description + " A <A href=\"http://en.wikipedia.org/wiki/Fibonacci_number\" title=\"Fibonacci on Wikipedia\" target=\"_blank\">Fibonacci sequence</A> is a series of numbers where each value is the sum of the previous two. Since the first two values do not have sufficient predecessors, they are set manually. The default series uses either {0, 1} or {1, 1} as the Seed values.";
    }
}
