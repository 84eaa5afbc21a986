/*
 * Smooths a list of numbers by moving each one towards the average of its neighbours, repeated for
 * a chosen number of passes. SolveInstance reads five inputs and passes the list through unchanged
 * in the trivial cases. Otherwise it tags each entry with a NumberType so nulls, NaN and
 * infinities are carried through untouched. BlurNumbers performs one pass, reading the previous
 * array and writing into a copy, and SolveInstance feeds each result into the next pass. At the
 * end it rebuilds GH_Number items and restores nulls at their original positions.
 */
using System;
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using MathComponents.My.Resources;

namespace MathComponents.OperatorComponents
{
    public class Component_BlurNumbers : GH_Component
    {
        public Component_BlurNumbers()
            : base("Blur Numbers", "NBlur", "Blur a list of numbers by averaging neighbours", "Math", "Util")
        {
        }

        protected override System.Drawing.Bitmap Icon => Resources.BlurNumbers_24x24;

        public override GH_Exposure Exposure => GH_Exposure.tertiary | GH_Exposure.obscure;

        public override Guid ComponentGuid => new Guid("{57E1D392-E3FB-4DE9-BE98-982854A92351}");

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Numbers", "N", "Numbers to blur", GH_ParamAccess.list);
            pManager.AddNumberParameter("Strength", "S", "Blurring strength (0=none, 1=full)", GH_ParamAccess.item, 0.5d);
            pManager.AddIntegerParameter("Iterations", "I", "Number of successive blurring iterations", GH_ParamAccess.item, 1);

            pManager.AddBooleanParameter("Lock", "L", "Lock first and last value", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Wrap", "W", "Treat the list as a cyclical collection", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Numbers", "N", "Blurred numbers", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var numbers = new List<GH_Number>();
            var lockEnds = false;
            var cyclical = false;
            var iterations = 0;
            double strength = 0.5d;

            // If any of the five reads fails, nothing is output at all.
            if (DA.GetDataList(0, numbers) && DA.GetData(1, ref strength) && DA.GetData(2, ref iterations) && DA.GetData(3, ref lockEnds) && DA.GetData(4, ref cyclical))
            {
                // A negative count is reported as an error, but the input list is still passed to
                // the output.
                if (iterations < 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Iterations must be a positive integer");
                    DA.SetDataList(0, numbers);
                    return;
                }

                if (iterations == 0)
                {
                    DA.SetDataList(0, numbers);
                    return;
                }

                // A strength this close to zero would leave every value as it is, so the input is
                // returned directly.
                if (System.Math.Abs(strength) < 1e-64d)
                {
                    DA.SetDataList(0, numbers);
                    return;
                }

                // Lists with fewer than two items are returned as they are.
                if (numbers.Count < 2)
                {
                    DA.SetDataList(0, numbers);
                    return;
                }

                // With Lock set, a two-item list is returned as is. Without Wrap both items are
                // ends, and ends stay fixed under Lock anyway.
                if (numbers.Count == 2)
                {
                    if (lockEnds)
                    {
                        DA.SetDataList(0, numbers);
                        return;
                    }
                }

                // The working arrays have one slot per input. Nulls and NaN share the NaN value in
                // nums but are told apart by their tag in types.
                var nums = new double[numbers.Count - 1 + 1];
                var types = new NumberType[numbers.Count - 1 + 1];

                checked
                {
                    int count = numbers.Count - 1;
                    for (int i = 0; i <= count; i++)
                    {
                        if (numbers[i] is null)
                        {
                            types[i] = NumberType.Null;
                            nums[i] = double.NaN;
                        }
                        else if (double.IsNaN(numbers[i].Value))
                        {
                            types[i] = NumberType.NaN;
                            nums[i] = double.NaN;
                        }

                        else if (double.IsInfinity(numbers[i].Value))
                        {
                            types[i] = NumberType.Infinity;
                            nums[i] = numbers[i].Value;
                        }

                        else
                        {
                            types[i] = NumberType.Valid;
                            nums[i] = numbers[i].Value;
                        }
                    }


                    int loopTo = iterations;
                    for (int j = 1; j <= loopTo; j++)
                    {
                        // Work is capped at one million passes, and a larger Iterations value is
                        // cut off with a warning rather than an error.
                        if (j > 1000000)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Iterations limited to 1 million.");
                            break;
                        }

                        // Each pass returns a new array, which becomes the input of the next pass.
                        nums = BlurNumbers(nums, types, lockEnds, cyclical, strength);
                    }

                    var _out = new List<GH_Number>(nums.Length);
                    int loopTo1 = nums.Length - 1;
                    for (int i = 0; i <= loopTo1; i++)
                    {
                        if (types[i] == NumberType.Null)
                        {
                            // Null inputs come back as null items at their original index, so the
                            // output keeps the input's length and alignment.
                            _out.Add(default);
                        }
                        else
                        {
                            _out.Add(new GH_Number(nums[i]));
                        }
                    }
                    DA.SetDataList(0, _out);
                }
            }
        }

        /// <summary>
        /// Only Valid entries are blurred or used as neighbours. The other three keep their value
        /// across all passes: NaN for Null and NaN, and the infinity itself for Infinity.
        /// </summary>
        private enum NumberType : byte
        {
            Null,
            NaN,
            Infinity,
            Valid
        }

        /// <summary>
        /// Runs one blur pass. It returns a copy of numbers in which each Valid entry with a usable
        /// neighbour is moved towards their mean by strength.
        /// </summary>
        private static double[] BlurNumbers(double[] numbers, NumberType[] types, bool lockEnds, bool cyclical, double strength)
        {
            checked
            {
                int count = numbers.Length - 1;
                // Neighbours are read from numbers and results are written to blurred, so an
                // update made earlier in the same pass never feeds a later one.
                var blurred = numbers.Clone() as double[];
                for (int i = 0; i <= count; i++)
                {
                    if (types[i] != NumberType.Valid)
                    {
                        continue;
                    }

                    // Before the first index, Wrap uses the last index; without Wrap, -1 marks the
                    // neighbour as absent. The next index is handled the same way at the other
                    // end.
                    int im1 = i - 1;
                    if (im1 < 0)
                    {
                        if (cyclical)
                            im1 = count;
                        else
                            im1 = -1;
                    }

                    int ip1 = i + 1;
                    if (ip1 > count)
                    {
                        if (cyclical)
                            ip1 = 0;
                        else
                            ip1 = -1;
                    }

                    // A neighbour that is null, NaN or infinite is treated as absent, so invalid
                    // entries act like list ends.
                    if (im1 >= 0)
                    {
                        if (types[im1] != NumberType.Valid)
                            im1 = -1;
                    }

                    if (ip1 >= 0)
                    {
                        if (types[ip1] != NumberType.Valid)
                            ip1 = -1;
                    }

                    if (im1 < 0 && ip1 < 0)
                    {
                        continue;
                    }

                    // With Lock, any value missing a neighbour stays fixed. That covers both ends
                    // of an unwrapped list and values next to an invalid entry.
                    if (lockEnds)
                    {
                        if (im1 < 0 || ip1 < 0)
                        {
                            continue;
                        }
                    }

                    double current = numbers[i];
                    double average;

                    // Two neighbours give their plain mean, and a single neighbour is used on its
                    // own.
                    if (im1 >= 0)
                    {
                        if (ip1 >= 0)
                        {
                            average = 0.5d * numbers[im1] + 0.5d * numbers[ip1];
                        }
                        else
                        {
                            average = numbers[im1];
                        }
                    }
                    else if (ip1 >= 0)
                    {
                        average = numbers[ip1];
                    }
                    else
                    {
                        average = current;
                    }

                    // The value moves the strength fraction of the way to the average. Current 2
                    // with neighbours 0 and 10 at strength 0.5 gives an average of 5 and a result
                    // of 3.5, and strength 1 replaces the value with the average.
                    blurred[i] = current + strength * (average - current);
                }

                return blurred;
            }
        }
    }
}
