/*
 * Averages a list of mixed Grasshopper data into one value of a matching kind: a number, complex
 * number, point, vector or colour. SolveInstance first scans every non-null item and clears the
 * type flags that the item rules out, stopping with an error once none is left. It then takes the
 * first flag still set, in the order numbers, complex, points, vectors, colours, and sums that
 * branch's quick-cast values. Null items are skipped both in the scan and in the sums, so they
 * neither decide the type nor count towards the divisor.
 */
using System;
using System.Collections.Generic;
using MathComponents.My.Resources;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using MathComponents.ColourComponents;

namespace MathComponents.OperatorComponents
{
    public class Component_Average : GH_Component
    {
        /// <summary>
        /// The base arguments are the component's name, nickname, description, tab and panel.
        /// </summary>
        public Component_Average()
            : base("Average", "Avr", "Solve the arithmetic average for a set of items", "Maths", "Util")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // A single generic list input, so numbers, points, vectors, colours and complex values
            // can all arrive through it.
            pManager.AddGenericParameter("Input", "I", "Input values for averaging", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // The output is generic too, because the mean takes whatever kind the inputs share.
            pManager.AddGenericParameter("Arithmetic mean", "AM", "Arithmetic mean (average) of all input values", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Items are read as IGH_QuickCast so each one can report its QC_Type and be converted
            // with QC_Num, QC_Complex, QC_Pt, QC_Vec or QC_Col.
            var items = new List<Grasshopper.Kernel.Types.IGH_QuickCast>();
            // A failed read or an empty list produces no output and no message.
            if (DA.GetDataList(0, items) && items.Count != 0)
            {
                // Each flag starts true and is cleared by any item of an incompatible kind, and
                // the flag that survives the scan picks the branch below. A list of only nulls
                // leaves all five set, so it falls into the number branch, where the count stays
                // zero and nothing is output.
                bool areAllPureNumbers = true;
                bool areAllComplex = true;
                bool areAllPoints = true;
                bool areAllVectors = true;
                bool areAllColours = true;
                // Inside this checked block, integer overflow in the counters and colour channel
                // sums throws OverflowException instead of wrapping. Double arithmetic is
                // unaffected.
                checked
                {
                    int loopTo = items.Count - 1;
                    for (int i = 0; i <= loopTo; i++)
                    {
                        if (items[i] is object)
                        {
                            switch (items[i].QC_Type)
                            {
                                // Numbers, booleans and integers leave the complex flag set. A mix
                                // of reals and complex values is therefore averaged as complex,
                                // with the reals converted through QC_Complex.
                                case Grasshopper.Kernel.Types.GH_QuickCastType.num:
                                case Grasshopper.Kernel.Types.GH_QuickCastType.@bool:
                                case Grasshopper.Kernel.Types.GH_QuickCastType.@int:
                                    {
                                        areAllPoints = false;
                                        areAllVectors = false;
                                        areAllColours = false;
                                        break;
                                    }

                                case Grasshopper.Kernel.Types.GH_QuickCastType.complex:
                                    {
                                        areAllPureNumbers = false;
                                        areAllPoints = false;
                                        areAllVectors = false;
                                        areAllColours = false;
                                        break;
                                    }

                                // A point leaves the vector flag set. A list mixing points and
                                // vectors therefore ends with only areAllVectors true and is
                                // averaged as vectors through QC_Vec.
                                case Grasshopper.Kernel.Types.GH_QuickCastType.pt:
                                    {
                                        areAllPureNumbers = false;
                                        areAllComplex = false;
                                        areAllColours = false;
                                        break;
                                    }

                                case Grasshopper.Kernel.Types.GH_QuickCastType.vec:
                                    {
                                        areAllPureNumbers = false;
                                        areAllComplex = false;
                                        areAllPoints = false;
                                        areAllColours = false;
                                        break;
                                    }

                                case Grasshopper.Kernel.Types.GH_QuickCastType.col:
                                    {
                                        areAllPureNumbers = false;
                                        areAllComplex = false;
                                        areAllPoints = false;
                                        areAllVectors = false;
                                        break;
                                    }
                            }

                            // This is checked after each item so the method stops at the first
                            // item that leaves no common kind. For example, a number followed by a
                            // point clears every flag.
                            if (!areAllPureNumbers && !areAllComplex && !areAllPoints && !areAllVectors && !areAllColours)
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Averaging requires lists of identical data types");
                                return;
                            }
                        }
                    }

                    // The branch order matters: a list of points keeps both the point and vector
                    // flags, and testing points first makes it return a point rather than a
                    // vector.
                    if (areAllPureNumbers)
                    {
                        double result = 0d;
                        int count = 0;
                        int loopTo1 = items.Count - 1;
                        for (int i = 0; i <= loopTo1; i++)
                        {
                            if (items[i] is object)
                            {
                                // Booleans and integers are converted with QC_Num, so inputs 1, 2
                                // and 6 sum to 9 and average to 3.
                                result = result + items[i].QC_Num();
                                count = count + 1;
                            }
                        }

                        // The count is zero only when every item was null.
                        if (count != 0)
                        {
                            DA.SetData(0, result / count);
                        }
                    }
                    else if (areAllComplex)
                    {
                        var result = Grasshopper.Kernel.Types.Complex.Zero;
                        int count = 0;
                        int loopTo2 = items.Count - 1;
                        for (int i = 0; i <= loopTo2; i++)
                        {
                            if (items[i] is object)
                            {
                                result = result + items[i].QC_Complex();
                                count = count + 1;
                            }
                        }

                        if (count != 0)
                        {
                            // The count is cast to double so the complex sum is divided by a real
                            // scalar.
                            DA.SetData(0, result / (double)count);
                        }
                    }

                    else if (areAllPoints)
                    {
                        var centroid = Rhino.Geometry.Point3d.Origin;
                        int weight = 0;
                        int loopTo3 = items.Count - 1;
                        for (int i = 0; i <= loopTo3; i++)
                        {
                            if (items[i] is object)
                            {
                                // Adding points sums their coordinates, and dividing by the count
                                // gives the centroid: (0,0,0) and (2,4,0) average to (1,2,0).
                                centroid = centroid + items[i].QC_Pt();
                                weight = weight + 1;
                            }
                        }

                        if (weight != 0)
                        {
                            DA.SetData(0, centroid / weight);
                        }
                    }

                    else if (areAllVectors)
                    {
                        var resultant = Rhino.Geometry.Vector3d.Zero;
                        int weight = 0;
                        int loopTo4 = items.Count - 1;
                        for (int i = 0; i <= loopTo4; i++)
                        {
                            if (items[i] is object)
                            {
                                resultant = resultant + items[i].QC_Vec();
                                weight = weight + 1;
                            }
                        }

                        if (weight != 0)
                        {
                            // The output is the mean vector, the resultant divided by the count,
                            // not the resultant itself.
                            DA.SetData(0, resultant / weight);
                        }
                    }
                    else if (areAllColours)
                    {
                        // Channels are summed as ints and averaged one by one, so colours are
                        // mixed in plain ARGB space.
                        int A = 0;
                        int R = 0;
                        int G = 0;
                        int B = 0;
                        int count = 0;
                        int loopTo5 = items.Count - 1;
                        for (int i = 0; i <= loopTo5; i++)
                        {
                            if (items[i] is object)
                            {
                                var colour = items[i].QC_Col();
                                A = A + colour.A;
                                R = R + colour.R;
                                G = G + colour.G;
                                B = B + colour.B;
                                count = count + 1;
                            }
                        }

                        if (count != 0)
                        {
                            // Each channel mean is rounded by Convert.ToInt32, which takes the
                            // nearest integer and sends halves to the even one. Alpha values 255
                            // and 0 give 127.5, which rounds to 128.
                            DA.SetData(0, ColourUtil.ColourFromARGB(Convert.ToInt32(A / (double)count), Convert.ToInt32(R / (double)count), Convert.ToInt32(G / (double)count), Convert.ToInt32(B / (double)count)));
                        }
                    }
                }
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.tertiary;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                // Grasshopper matches saved definitions to this component by this id, so it must
                // stay fixed.
                return new Guid("{7986486C-621A-48fb-8F27-A28A22C91CC9}");
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.Average_24x24;
            }
        }
    }
}
