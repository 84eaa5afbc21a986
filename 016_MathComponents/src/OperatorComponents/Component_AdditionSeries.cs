/*
 * Greedily builds a series of integers taken from the Numbers input so that their running total,
 * counted from Start, approaches Goal, and reports the shortfall as Remainder. Each pass of
 * SolveInstance scans the pool in list order and takes the first number that does not pass the
 * target, does not land on a total already reached and does not move the total farther from the
 * target. The search ends on an exact hit, on a pass that takes nothing, or when the series grows
 * past a length cap. Integer sums use checked arithmetic, so int overflow raises an
 * OverflowException instead of wrapping.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;

namespace MathComponents.OperatorComponents
{
    /// <summary>
    ///     Class Component_AdditionSeries.
    /// </summary>
    public class Component_AdditionSeries : GH_Component
    {
        /// <summary>
        ///     Initializes a new instance of the
        ///     <see cref="MathComponents.OperatorComponents.Component_AdditionSeries" /> class.
        /// </summary>
        public Component_AdditionSeries() : base("Series Addition", "SA",
            "Perform serial addition until a goal has been reached", "Maths", "Operators")
        {
        }

        /// <summary>
        ///     Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // List order matters because each pass takes the first usable number: with Numbers 1
            // and 50 and goal 100, the series is one hundred 1s rather than two 50s.
            pManager.AddIntegerParameter("Numbers", "N", "Number pool from which to take summands",
                GH_ParamAccess.list);
            // Goal and Start are used only as their difference; unconnected, they fall back to 100
            // and 0.
            pManager.AddIntegerParameter("Goal", "G", "Goal value of addition series", GH_ParamAccess.item, 100);
            pManager.AddIntegerParameter("Start", "S", "Starting value of addition series", GH_ParamAccess.item, 0);
        }

        /// <summary>
        ///     Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Series", "S", "Addition series", GH_ParamAccess.list);
            // Totals stay between 0 and goal minus start, so the remainder lies in that same range
            // and is 0 on an exact hit.
            pManager.AddIntegerParameter("Remainder", "R", "Difference between series summation and goal",
                GH_ParamAccess.item);
        }

        /// <summary>
        ///     Gets the exposure.
        /// </summary>
        /// <value>The exposure.</value>
        public override GH_Exposure Exposure
        {
            // Hidden keeps the component off the toolbar, while saved definitions that use it
            // still load.
            get { return GH_Exposure.hidden; }
        }

        protected override Bitmap Icon
        {
            get { return base.Icon; }
        }

        public override Guid ComponentGuid
        {
            // Saved definitions find this component by this ID, so it must stay the same.
            get { return new Guid("{586706A8-109B-43EC-B581-743E920C951A}"); }
        }

        /// <summary>
        ///     This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">
        ///     The DA object can be used to retrieve data from input parameters and
        ///     to store data in output parameters.
        /// </param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var iset = new List<int>();
            var goal = 0;
            var target = 0;
            // Start is read into target and turned into the distance to cover below; if any input
            // fails to resolve, nothing is output.
            if (DA.GetDataList(0, iset) && DA.GetData(2, ref target) && DA.GetData(1, ref goal))
            {
                var result = new List<int>();
                // Holds the totals already stepped onto; the starting 0 is added only if a zero
                // summand is taken.
                var visitedSums = new HashSet<int>();
                // The target becomes goal minus start, so the default start 0 and goal 100 give
                // 100. Checked arithmetic throws on int overflow.
                target = checked(goal - target);
                var sum_this = 0;
                // Reset on every pass, so only the flag from the final pass, the one that took
                // nothing, decides the error below.
                var duplicateGuard = false;
                var advanced = true;
                while (advanced)
                {
                    // Accepted steps never equal the target, because those return inside the scan,
                    // so this fires only on the first pass when goal equals start, giving an empty
                    // series and remainder 0.
                    if (sum_this == target)
                    {
                        DA.SetDataList(0, result);
                        DA.SetData(1, checked(target - sum_this));
                        return;
                    }

                    // Caps the series length; this early return sets only Series and leaves
                    // Remainder without data.
                    if (result.Count > 500000)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                            "Addition sequence is getting too long, outputting partial result.");
                        DA.SetDataList(0, result);
                        return;
                    }

                    duplicateGuard = false;
                    advanced = false;
                    foreach (var k in iset)
                    {
                        // Candidate total for this summand: with target 100 and pool 30, 7 the
                        // series goes 30, 60, 90, then 30 would give 120 and is skipped while 7
                        // gives 97.
                        var res = checked(sum_this + k);
                        if (res == target)
                        {
                            result.Add(k);
                            DA.SetDataList(0, result);
                            DA.SetData(1, 0);
                            return;
                        }

                        // && binds tighter than ||, so this skips any candidate beyond the target
                        // on its own side, whichever sign the target has.
                        if (target > 0 && res > target || target < 0 && res < target)
                            continue;

                        // Landing on an earlier total would make the walk repeat, so such
                        // candidates are passed over and flagged, for example a zero summand after
                        // its first use.
                        if (visitedSums.Contains(res))
                        {
                            duplicateGuard = true;
                        }
                        else if (checked(Math.Abs(target - sum_this) >= Math.Abs(target - res)))
                        {
                            // Reached only when the candidate is no farther from the target than
                            // the current total, so equal distance still counts as a step.
                            sum_this = res;
                            result.Add(k);
                            visitedSums.Add(sum_this);
                            advanced = true;
                            // Breaking out makes the next pass start again from the first number
                            // in the pool.
                            break;
                        }
                    }
                }

                // Reached when a whole pass took nothing; in the 30, 7 example the total stops at
                // 97 with no flag set.
                if (duplicateGuard)
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                        "Addition sequence results in a repetitive loop");
                DA.SetDataList(0, result);
                // The shortfall, 3 in the 30, 7 example.
                DA.SetData(1, checked(target - sum_this));
            }
        }

        private class SequenceSolver
        {
            private readonly List<int> _set;

            public SequenceSolver(List<int> set)
            {
                _set = new List<int>();
                foreach (var num in set)
                {
                    if ((num != 0) & !_set.Contains(num))
                        _set.Add(num);
                }
            }

            public Sequence Solve(int target, bool overstep)
            {
                Sequence result;
                if (target == 0)
                {
                    result = new Sequence();
                }
                else if (_set.Count == 0)
                {
                    result = new Sequence();
                }
                else
                {
                    var invert = target < 0;
                    if (invert)
                    {
                        target = Math.Abs(target);
                        var loopTo = _set.Count - 1;
                        for (var i = 0; i <= loopTo; i++)
                            _set[i] = -_set[i];
                    }

                    var bestSequence = new Sequence();
                    var bestLength = int.MaxValue;
                    var bestSum = long.MaxValue;
                    var sequence = new Sequence();
                    sequence.Push(_set[0]);
                    while (true)
                    {
                        var sum0 = sequence.Sum;
                        if (sum0 == target)
                        {
                            result = sequence;
                            break;
                        }

                        if (sum0 > target && !overstep)
                        {
                            _ = sequence.Pop();
                            continue;
                        }

                        var diff = Math.Abs(sum0 - target);
                        if (diff < bestSum)
                        {
                            bestSequence = sequence.Duplicate();
                            bestSum = diff;
                            bestLength = sequence.Length;
                        }

                        if (diff == bestSum && sequence.Length < bestLength)
                        {
                            bestSequence = sequence.Duplicate();
                            bestSum = diff;
                            bestLength = sequence.Length;
                        }

                        if (sum0 > target)
                            _ = sequence.Pop();
                    }
                }

                return result;
            }
        }

        private class Sequence
        {
            private readonly Stack<int> _series;
            private long _sum;

            public Sequence()
            {
                _sum = 0L;
                _series = new Stack<int>();
                _sum = 0L;
            }

            private Sequence(Sequence other)
            {
                _sum = 0L;
                _series = new Stack<int>(other._series);
                _sum = other._sum;
            }

            public Sequence Duplicate()
            {
                return new Sequence(this);
            }

            public void Push(int number)
            {
                _series.Push(number);
                _sum += number;
            }

            public int Pop()
            {
                var result = _series.Pop();
                _sum -= result;
                return result;
            }

            public int Length => _series.Count;

            public long Sum => _sum;

            public void Invert()
            {
                var items = _series.ToArray();
                _series.Clear();
                var loopTo = items.Length - 1;
                for (var i = loopTo; i >= 0; i--)
                    _series.Push(-items[i]);
            }
        }
    }
}
