/*
 * Grows a numeric sequence from initial values by evaluating a recurrence written in bracket
 * notation, such as [N-1] + [N-2]. ParseNotation rewrites the text into canonical bracket tokens,
 * one Range per distinct token. SolveInstance then repeatedly swaps each token for the value
 * ComputeSequenceRange derives from the current list. It evaluates the resulting expression with
 * GH_Convert.ParseExpression and appends the result until the list reaches Length. Tokens can name
 * an earlier element by offset, the current index, the running total, or the sum or product over a
 * span of offsets.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Expressions;
using Grasshopper.Kernel.Types;
using MathComponents.My.Resources;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace MathComponents.FunctionComponents
{
	public class Component_Sequence : GH_Component
	{
		const char PartialMarker = '#';
		const string PartialSum = "SUM";
		const string PartialProduct = "PRODUCT";

		public Component_Sequence()
			: base("Sequence", "Seq", "Generate a sequence of numbers", "Sets", "Sequence") {}

		protected override void RegisterInputParams(GH_InputParamManager pManager)
		{
			pManager.AddTextParameter("Notation", "N", "Sequence notation", GH_ParamAccess.item, "[N-1] + [N-2]");
			pManager.AddIntegerParameter("Length", "L", "Final length of sequence", GH_ParamAccess.item, 20);
			pManager.AddNumberParameter("Initial", "I", "Initial values in sequence", GH_ParamAccess.list, new double[] { 1, 1 });
		}

		protected override void RegisterOutputParams(GH_OutputParamManager pManager)
		{
			pManager.AddNumberParameter("Sequence", "S", "Sequence", GH_ParamAccess.list);
		}

		enum RangeType
		{
			/// <summary>
			/// Range indicates an offset relative to the next element
			/// in the sequence, i.e. x[i] uses value x[i-k].
			/// </summary>
			Offset,
			/// <summary>
			/// Range indicates the current index of the sequence, i.e.
			/// for a sequence containing 20 elements, the index is 20.
			/// </summary>
			Index,
			/// <summary>
			/// Range indicates the sum of a subsequence in the sequence,
			/// i.e. x[8] uses value sum(x[i-j..k]).
			/// </summary>
			PartialSum,
			/// <summary>
			/// Range indicates the product of a subsequence in the sequence,
			/// i.e. x[8] uses value product(x[i-j..k]).
			/// </summary>
			PartialProduct,
			/// <summary>
			/// Range indicates the sum of the entire current sequence, i.e.
			/// the implicit sum of x.
			/// </summary>
			TotalSum,
		}

		/// <summary>
		/// Describes one bracket token by its kind and two offsets. Equality is by value, so the
		/// parser's HashSet keeps one copy of each distinct token.
		/// </summary>
		class Range : IEquatable<Range>
		{
			public RangeType Type { get { return _Type; } }

			public int Index0 { get { return _Index0; } }

			public int Index1 { get { return _Index1; } }

			RangeType _Type;
			int _Index0, _Index1;
			readonly int _hash;

			Range(RangeType _type, int _index0, int _index1)
			{
				_Type = _type;
				_Index0 = _index0;
				_Index1 = _index1;
				_hash = string.Format("{0}:{1}:{2}", _type, _index0, Index1).GetHashCode();
			}

			public override bool Equals(object obj)
			{
				var item = obj as Range;
				return item == null ? false : Equals(item);
			}

			public bool Equals(Range other)
			{
				if (Type != other.Type) return false;
				if (Index0 != other.Index0) return false;
				if (Index1 != other.Index1) return false;
				return true;
			}

			public override int GetHashCode()
			{
				return _hash;
			}

			/// <summary>
			/// This text is written into the notation by ParseNotation and searched for again by
			/// SolveInstance, so the two uses must produce identical strings.
			/// </summary>
			public override string ToString()
			{
				switch (Type)
				{
					case RangeType.Index: return "[index]";
					case RangeType.TotalSum: return "[total]";
					case RangeType.Offset: return string.Format("[N-{0}]", Index0);
					case RangeType.PartialSum: return string.Format("[N-{0}+…+N-{1}]", Index0, Index1);
					case RangeType.PartialProduct: return string.Format("[N-{0}*…*N-{1}]", Index0, Index1);
					default: throw new InvalidCastException("Unrecognized range type: " + Type);
				}
			}

			public static Range CreateOffset(int offset)
			{
				return new Range(RangeType.Offset, offset, offset);
			}

			public static Range CreateIndex()
			{
				return new Range(RangeType.Index, 0, 0);
			}

			public static Range CreateTotalSum()
			{
				return new Range(RangeType.TotalSum, 0, 0);
			}

			public static Range CreatePartialSum(int firstOffset, int lastOffset)
			{
				// Storing the offsets in order makes [N-3]+...+[N-1] and [N-1]+...+[N-3] the same
				// range, and lets the summing loop run upward from Index0 to Index1.
				return new Range(RangeType.PartialSum, Math.Min(firstOffset, lastOffset), Math.Max(firstOffset, lastOffset));
			}

			public static Range CreatePartialProduct(int firstOffset, int lastOffset)
			{
				return new Range(RangeType.PartialProduct, Math.Min(firstOffset, lastOffset), Math.Max(firstOffset, lastOffset));
			}
		}

		public override GH_Exposure Exposure
		{
			get { return GH_Exposure.secondary | GH_Exposure.obscure; }
		}
		protected override Bitmap Internal_Icon_24x24 { get { return Resources.NumberSequence_24x24; } }
		public override Guid ComponentGuid
		{
			get { return new Guid("{E9B2D2A6-0377-4C1C-A89E-B3F219A95B4D}"); }
		}

		protected override void SolveInstance(IGH_DataAccess access)
		{
			string notation = null;
			int length = 0;

			var initial = new List<double>();

			if (!access.GetData(0, ref notation)) return;
			if (!access.GetData(1, ref length)) return;
			if (!access.GetDataList(2, initial)) return;

			if (string.IsNullOrWhiteSpace(notation))
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Notation cannot be empty");
				return;
			}

			if (length <= 0)
			{
				return;
			}

			if (initial.Count == 0)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Initial sequence may not be empty");
				return;
			}

			// When the initial values already reach Length, the first Length of them are output
			// and the notation is never parsed. For example, {1, 1, 2} with Length 2 outputs {1,
			// 1}.
			if (initial.Count >= length)
			{
				var seq = initial.GetRange(0, length);
				access.SetDataList(0, seq);
				return;
			}

			Range[] ranges = null;
			notation = ParseNotation(notation, out ranges);
			// The remark shows the canonical form, so [N-1]+...+[N-3] appears as [N-1+…+N-3].
			AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, notation);

			while (initial.Count < length)
			{
				// Fill in ranges with actual values
				var parse = notation;
				foreach (var r in ranges)
				{
					// Replacing whole bracketed tokens keeps [N-1] from matching inside [N-10].
					// The "R" format writes each double so it parses back unchanged. With the
					// default notation and {1, 1}, the text becomes 1 + 1, which gives 2.
					parse = parse.Replace(r.ToString(), ComputeSequenceRange(initial, r).ToString("R"));
				}

				double value = 0;

				// A result that is not numeric appends 0. Every pass therefore adds exactly one
				// value, and the loop ends at Length.
				var variant = GH_Convert.ParseExpression(parse, false);
				if (variant != null && variant.IsNumeric)
				{
					value = variant._Double;
				}

				initial.Add(value);
			}
			access.SetDataList(0, initial);
		}

		double ComputeSequenceRange(List<double> sequence, Range range)
		{
			double result = 0;
			int count = sequence.Count;
			switch (range.Type)
			{
				// The current count is the zero-based position the new value will take; with three
				// values it is 3.
				case RangeType.Index:
					result = count;
					break;

				case RangeType.Offset:
					result = ComputeSequenceValue(sequence, range.Index0);
					break;

				case RangeType.TotalSum:
					foreach (var v in sequence)
						result += v;
					break;

				case RangeType.PartialProduct:
				case RangeType.PartialSum:

					if (range.Type == RangeType.PartialProduct)
						result = 1;

					// Offsets count back from the end, so with 5 values, offsets 1 to 3 read
					// positions 4, 3 and 2. An offset past the start stops the loop, so an
					// entirely out-of-range span gives 0 for a sum and 1 for a product.
					for (int iOffset = range.Index0; iOffset <= range.Index1; iOffset++)
					{
						int i = count - iOffset;
						if (i < 0)
							break;

						if (range.Type == RangeType.PartialSum)
							result += sequence[i];
						else
							result *= sequence[i];
					}
					break;
			}
			return result;
		}

		double ComputeSequenceValue(List<double> sequence, int offset)
		{
			// Offset 1 is the last value. An offset larger than the count yields 0; for example,
			// [N-3] on a two-value list gives 0.
			int i = sequence.Count - offset;
			if (i < 0)
				return 0;

			return sequence[i];
		}

		string ReplaceRangeNotation(string notation)
		{
			int iStart = 0;
			while (true)
			{
				// Each gap from a ']' to the next '[' is checked. Only a gap that reads ]+...+[ or
				// ]*...*[ without spaces, with three dots or the ellipsis character, becomes #SUM#
				// or #PRODUCT#. That merges two brackets into one token such as [N-1#SUM#N-3].
				// Other gaps are skipped by moving one character on.
				iStart = notation.IndexOf(']', iStart);
				if (iStart < 0)
					break;

				int iEnd = notation.IndexOf('[', iStart + 1);
				if (iEnd <= iStart)
					break;

				string subseq = notation.Substring(iStart, iEnd - iStart + 1);
				subseq = subseq.Replace(" ", string.Empty);

				if (subseq == "]+...+[" || subseq == "]+…+[")
				{
					subseq = "#SUM#";
				}
				else if (subseq == "]*...*[" || subseq == "]*…*[")
				{
					subseq = "#PRODUCT#";
				}
				else
				{
					iStart += 1;
					continue;
				}

				notation = notation.Remove(iStart, (iEnd - iStart) + 1);
				notation = notation.Insert(iStart, subseq);
				iStart += subseq.Length;
			}
			return notation;
		}

		string ParseNotation(string notation, out Range[] ranges)
		{
			notation = ReplaceRangeNotation(notation);

			var set = new HashSet<Range>();
			int start = 0;
			while (true)
			{
				start = notation.IndexOf('[', start);
				if (start < 0)
					break;

				int close = notation.IndexOf(']', start + 1);
				if (close <= start)
					throw new InvalidOperationException("Sequence notation parser encountered an unmatched [ bracket.");

				Range range = null;
				// Upper-casing and removing spaces means [index], [ Total ] and [n-2] are all
				// accepted.
				string spec = notation.Substring(start + 1, close - start - 1).ToUpperInvariant();
				spec = spec.Replace(" ", string.Empty);

				if (spec.Length == 0)
					throw new InvalidOperationException("Sequence notation parser encountered an empty sequence specifier [ ].");

				if (spec == "INDEX")
				{
					range = Range.CreateIndex();
				}
				else if (spec == "TOTAL")
				{
					range = Range.CreateTotalSum();
				}
				else
				{
					// In this Like pattern [#] matches a literal #. A spec that does not split
					// into exactly three parts falls through to ParseOffset, which fails because
					// the # stops int.TryParse.
					if (LikeOperator.LikeString(spec, "*N*[#]*[#]*N*", CompareMethod.Binary))
					{
						// [N-k] # [N-j] where # is a reference to the partial expression
						// [N-k] and [N-j] are references to the offset precending N
						string[] segments = spec.Split(PartialMarker);
						if (segments.Length == 3)
						{
							int o0 = ParseOffset(segments[0]);
							int o1 = ParseOffset(segments[2]);
							if (o0 <= 0) throw new InvalidOperationException(string.Format("Sequence notation parser encountered a forward sequence specifier: {0}", segments[0]));
							if (o1 <= 0) throw new InvalidOperationException(string.Format("Sequence notation parser encountered a forward sequence specifier: {0}", segments[2]));

							if (string.Equals(segments[1], PartialSum, StringComparison.OrdinalIgnoreCase))
								range = Range.CreatePartialSum(o0, o1);
							else if (string.Equals(segments[1], PartialProduct, StringComparison.OrdinalIgnoreCase))
								range = Range.CreatePartialProduct(o0, o1);
							else
								throw new InvalidOperationException(string.Format("Sequence notation parser encountered an invalid range specifier: {0}", spec));
						}
					}

					if (range == null)
					{
						// ParseOffset returns 0 for N-0 and -1 for anything not of the form
						// N-<integer>. Both leave range null and raise the error below, which is
						// how N+1 is rejected.
						int o = ParseOffset(spec);
						if (o > 0)
							range = Range.CreateOffset(o);
					}
				}

				if (range == null)
					throw new InvalidOperationException(string.Format("Sequence notation parser did not resolve correctly for: {0}", spec));

				set.Add(range);

				// The token is replaced by its canonical text and the search resumes past it, so
				// the inserted text is never parsed a second time.
				string rep = range.ToString();
				notation = notation.Remove(start, (close - start + 1));
				notation = notation.Insert(start, rep);
				start += rep.Length;
			}

			// A token used twice is stored once and computed once per step; String.Replace then
			// fills every occurrence.
			ranges = set.ToArray();
			return notation;
		}

		int ParseOffset(string segment)
		{
			if (!LikeOperator.LikeString(segment, "N-*", CompareMethod.Binary))
				return -1;
			int index;
			if (int.TryParse(segment.Substring(2), out index))
				return index;
			return -1;
		}
	}
}
