/*
 * Holds a triangle as three angles in radians (Alpha, Beta, Gamma) and the edges opposite them
 * (EdgeA, EdgeB, EdgeC), with NaN marking any value not yet known. SolveAll fills in unknowns by
 * repeatedly applying the angle sum, the law of cosines and the law of sines, until all six values
 * are known or no rule makes progress. SolveTriangle wraps this for callers holding plain doubles.
 * Validate reports detectable problems as messages and also wraps known angles by whole turns, so
 * it changes the object it checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace XformComponents
{
    public class Trig
    {
        private const double Pi = Math.PI;
        private const double TwoPi = Math.PI * 2.0;

        const double HalfPi = Pi / 2.0;

        /// <summary>
        /// With every value NaN, nothing is known; SolveTriangle's object initializer starts from
        /// this state.
        /// </summary>
        public Trig()
            : this(double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN)
        {
        }
        public Trig(double alpha, double beta, double gamma, double edgeA, double edgeB, double edgeC)
        {
            Alpha = alpha;
            Beta = beta;
            Gamma = gamma;
            EdgeA = edgeA;
            EdgeB = edgeB;
            EdgeC = edgeC;
        }

        /// <summary>
        /// Returns an empty array when no problem is found. The messages name the edges P, Q and R
        /// for EdgeA, EdgeB and EdgeC.
        /// </summary>
        public string[] Validate()
        {
            var messages = new List<string>();
            if (IsEdgeA && EdgeA == 0) messages.Add("P edge length is set to zero which precludes a valid triangle.");
            if (IsEdgeA && EdgeA < 0) messages.Add("P edge length is negative which precludes a valid triangle.");
            if (IsEdgeB && EdgeB == 0) messages.Add("Q edge length is set to zero which precludes a valid triangle.");
            if (IsEdgeB && EdgeB < 0) messages.Add("Q edge length is negative which precludes a valid triangle.");
            if (IsEdgeC && EdgeC == 0) messages.Add("R edge length is set to zero which precludes a valid triangle.");
            if (IsEdgeC && EdgeC < 0) messages.Add("R edge length is negative which precludes a valid triangle.");

            // The triangle inequality can only be tested once all three edges are present; for
            // example, edges 1, 2 and 5 report R, since 5 > 1 + 2.
            if (EdgesKnown)
            {
                if (EdgeA > EdgeB + EdgeC) messages.Add("P edge length is larger than Q and R combined, which precludes a valid triangle.");
                if (EdgeB > EdgeA + EdgeC) messages.Add("Q edge length is larger than P and R combined, which precludes a valid triangle.");
                if (EdgeC > EdgeA + EdgeB) messages.Add("R edge length is larger than P and Q combined, which precludes a valid triangle.");
            }

            // Whole turns are added or removed and written back to the property; for example, -π/2
            // becomes 3π/2. The zero checks below therefore see the wrapped values.
            if (IsAlpha)
            {
                while (Alpha < 0.0) Alpha += TwoPi;
                while (Alpha > TwoPi) Alpha -= TwoPi;
            }
            if (IsBeta)
            {
                while (Beta < 0.0) Beta += TwoPi;
                while (Beta > TwoPi) Beta -= TwoPi;
            }
            if (IsGamma)
            {
                while (Gamma < 0.0) Gamma += TwoPi;
                while (Gamma >= TwoPi) Gamma -= TwoPi;
            }

            if (IsAlpha && Alpha == 0.0) messages.Add("Alpha angle is set to zero which precludes a valid triangle.");
            if (IsBeta && Beta == 0.0) messages.Add("Beta angle is set to zero which precludes a valid triangle.");
            if (IsGamma && Gamma == 0.0) messages.Add("Gamma angle is set to zero which precludes a valid triangle.");

            // When all three angles are known, their sum must equal Pi within 1e-12. Otherwise
            // each known pair must not exceed Pi, leaving room for the third angle.
            if (AnglesKnown)
            {
                if (Math.Abs(Pi - (Alpha + Beta + Gamma)) > 1e-12) messages.Add("Alpha, Beta and Gamma angles do not sum up to Pi, which precludes a valid triangle.");
            }
            else
            {
                if (IsAlpha && IsBeta && (Alpha + Beta > Pi)) messages.Add("Alpha and Beta angles sum up to more than Pi, which precludes a valid triangle.");
                if (IsAlpha && IsGamma && (Alpha + Gamma > Pi)) messages.Add("Alpha and Gamma angles sum up to more than Pi, which precludes a valid triangle.");
                if (IsBeta && IsGamma && (Beta + Gamma > Pi)) messages.Add("Beta and Gamma angles sum up to more than Pi, which precludes a valid triangle.");
            }
            return messages.ToArray();
        }

        /// <summary>
        /// Unknown inputs are passed as NaN. On return, each ref holds either the solved value or
        /// NaN, and SolveAll's success flag is discarded.
        /// </summary>
        public static void SolveTriangle(ref double alpha, ref double beta, ref double gamma, ref double edgeA, ref double edgeB, ref double edgeC)
        {
            var tri = new Trig { Alpha = alpha, Beta = beta, Gamma = gamma, EdgeA = edgeA, EdgeB = edgeB, EdgeC = edgeC };
            tri.SolveAll();
            alpha = tri.Alpha;
            beta = tri.Beta;
            gamma = tri.Gamma;
            edgeA = tri.EdgeA;
            edgeB = tri.EdgeB;
            edgeC = tri.EdgeC;
        }

        public double Alpha { get; set; }
        public double Beta { get; set; }
        public double Gamma { get; set; }
        public double EdgeA { get; set; }
        public double EdgeB { get; set; }
        public double EdgeC { get; set; }

        public bool IsAlpha => !double.IsNaN(Alpha);
        public bool IsBeta => !double.IsNaN(Beta);
        public bool IsGamma => !double.IsNaN(Gamma);

        public bool IsEdgeA => !double.IsNaN(EdgeA);
        public bool IsEdgeB => !double.IsNaN(EdgeB);
        public bool IsEdgeC => !double.IsNaN(EdgeC);

        public bool IsAlphaRight => !double.IsNaN(Alpha) && (Math.Abs(Alpha - HalfPi) < 1e-64);
        public bool IsBetaRight => !double.IsNaN(Beta) && (Math.Abs(Beta - HalfPi) < 1e-64);
        public bool IsGammaRight => !double.IsNaN(Gamma) && (Math.Abs(Gamma - HalfPi) < 1e-64);

        public bool EverythingKnown => AnglesKnown && EdgesKnown;
        public bool AnglesKnown => IsAlpha && IsBeta && IsGamma;
        public bool EdgesKnown => IsEdgeA && IsEdgeB && IsEdgeC;

        /// <summary>
        /// Applies the angle sum rule when exactly two angles are known; for example, Beta = π/3
        /// and Gamma = π/2 give Alpha = π/6.
        /// </summary>
        private bool SolveAnglesFromAngles()
        {
            if (!IsAlpha && IsBeta && IsGamma) { Alpha = Pi - (Beta + Gamma); return true; }
            if (IsAlpha && !IsBeta && IsGamma) { Beta = Pi - (Alpha + Gamma); return true; }
            if (IsAlpha && IsBeta && !IsGamma) { Gamma = Pi - (Alpha + Beta); return true; }

            return false;
        }
        private bool SolveAnglesFromEdges()
        {
            // Applies the law of cosines solved for each missing angle. For edges 3, 4 and 5, this
            // gives Alpha = acos(0.8) ≈ 0.6435, Beta = acos(0.6) ≈ 0.9273 and Gamma = acos(0) =
            // π/2.
            if (!EdgesKnown) return false;

            bool any = false;
            if (!IsAlpha)
            {
                var val = ((EdgeB * EdgeB) + (EdgeC * EdgeC) - (EdgeA * EdgeA)) / (2.0 * EdgeB * EdgeC);
                // A cosine outside [-1, 1] means the edges cannot close into a triangle, and the
                // exception propagates out through SolveAll.
                if (val < -1.0 || val > 1.0) throw new InvalidOperationException("The edge lengths do not represent a valid triangle");
                Alpha = Math.Acos(val);
                any = true;
            }
            if (!IsBeta)
            {
                var val = ((EdgeA * EdgeA) + (EdgeC * EdgeC) - (EdgeB * EdgeB)) / (2.0 * EdgeA * EdgeC);
                if (val < -1.0 || val > 1.0) throw new InvalidOperationException("The edge lengths do not represent a valid triangle");
                Beta = Math.Acos(val);
                any = true;
            }
            if (!IsGamma)
            {
                var val = ((EdgeA * EdgeA) + (EdgeB * EdgeB) - (EdgeC * EdgeC)) / (2.0 * EdgeA * EdgeB);
                if (val < -1.0 || val > 1.0) throw new InvalidOperationException("The edge lengths do not represent a valid triangle");
                Gamma = Math.Acos(val);
                any = true;
            }

            return any;
        }
        private bool SolveEdgesFromSineRule()
        {
            // The factor is sin(angle)/edge for the first angle–edge pair that is fully known; it
            // is the common ratio of the law of sines.
            double factor;
            if (IsAlpha && IsEdgeA) factor = Math.Sin(Alpha) / EdgeA;
            else if (IsBeta && IsEdgeB) factor = Math.Sin(Beta) / EdgeB;
            else if (IsGamma && IsEdgeC) factor = Math.Sin(Gamma) / EdgeC;
            else return false;

            // An angle of 0 or π makes the factor zero, and dividing by it would give infinite
            // edges, so the rule stops here.
            if (factor == 0.0) return false;

            bool any = false;
            // For example, Alpha = π/6 and EdgeA = 1 give a factor of 0.5, so a known Beta = π/2
            // yields EdgeB = 2. The else branch recovers an angle with Asin, which returns values
            // in [-π/2, π/2]. If the product falls outside [-1, 1], Asin returns NaN, the angle
            // stays unknown, and no progress is counted.
            if (!IsEdgeA && IsAlpha) { EdgeA = Math.Sin(Alpha) / factor; any = true; }
            else if (IsEdgeA && !IsAlpha) { Alpha = Math.Asin(EdgeA * factor); any |= IsAlpha; }

            if (!IsEdgeB && IsBeta) { EdgeB = Math.Sin(Beta) / factor; any = true; }
            else if (IsEdgeB && !IsBeta) { Beta = Math.Asin(EdgeB * factor); any |= IsBeta; }

            if (!IsEdgeC && IsGamma) { EdgeC = Math.Sin(Gamma) / factor; any = true; }
            else if (IsEdgeC && !IsGamma) { Gamma = Math.Asin(EdgeC * factor); any |= IsGamma; }

            return any;
        }
        /// <summary>
        /// Finds a missing edge from the other two edges and the angle opposite it; for example,
        /// EdgeB = 3, EdgeC = 4 and Alpha = π/2 give EdgeA = 5.
        /// </summary>
        private bool SolveEdgesFromCosineRule()
        {
            bool any = false;
            if (!IsEdgeA && IsEdgeB && IsEdgeC && IsAlpha)
            {
                EdgeA = Math.Sqrt((EdgeB * EdgeB) + (EdgeC * EdgeC) - (2.0 * EdgeB * EdgeC * Math.Cos(Alpha)));
                any = true;
            }
            if (!IsEdgeB && IsEdgeA && IsEdgeC && IsBeta)
            {
                EdgeB = Math.Sqrt((EdgeA * EdgeA) + (EdgeC * EdgeC) - (2.0 * EdgeA * EdgeC * Math.Cos(Beta)));
                any = true;
            }
            if (!IsEdgeC && IsEdgeA && IsEdgeB && IsGamma)
            {
                EdgeC = Math.Sqrt((EdgeA * EdgeA) + (EdgeB * EdgeB) - (2.0 * EdgeA * EdgeB * Math.Cos(Gamma)));
                any = true;
            }

            return any;
        }

        /// <summary>
        /// Any rule that makes progress restarts the loop, so the angle rules are retried after
        /// every new value. Returns true only when all six values are known.
        /// </summary>
        public bool SolveAll()
        {
            while (true)
            {
                if (EverythingKnown) return true;

                if (!AnglesKnown)
                {
                    if (SolveAnglesFromAngles()) continue;
                    if (SolveAnglesFromEdges()) continue;
                }

                // All three edges are present here, so the edge rules have nothing to fill in.
                if (EdgesKnown) return false;
                if (SolveEdgesFromCosineRule()) continue;
                if (SolveEdgesFromSineRule()) continue;

                // If no rule applies, the known values do not determine the triangle. For example,
                // three angles alone fix the shape but not the size, so false is returned and the
                // unknowns stay NaN.
                return false;
            }
        }
    }
}
