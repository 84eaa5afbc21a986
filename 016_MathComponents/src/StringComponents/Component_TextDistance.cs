/*
 * Computes the Levenshtein distance between two texts, the number of single-character insertions,
 * deletions and substitutions needed to turn one into the other.
 * GH_StringMatcher.LevenshteinDistance does the real work. Empty inputs are answered directly, and
 * case-insensitive mode uppercases both texts invariantly before comparing.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;

namespace MathComponents.StringComponents
{
    public class Component_TextDistance : GH_Component
    {
        public Component_TextDistance()
            : base("Text Distance", "TDist", "Compute the Levenshtein distance between two fragments of text.", "Sets", "Text")
        {
        }

        protected override Bitmap Icon
        {
            get { return MathComponents.My.Resources.Resources.LehvensteinDistance_24x24; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.tertiary | GH_Exposure.obscure; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{F7608C4D-836C-4adf-9D1F-3B04E6A2647D}"); }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Text A", "A", "First text fragment", GH_ParamAccess.item);
            pManager.AddTextParameter("Text B", "B", "Second text fragment", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Case", "C", "Compare using case-sensitive matching", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Distance", "D", "Levenshtein distance between the two fragments", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string a = null;
            string b = null;
            bool cs = true;

            // All three inputs must be read. The Case input defaults to true, so matching is
            // case-sensitive unless it is set otherwise.
            if (DA.GetData(0, ref a) && DA.GetData(1, ref b) && DA.GetData(2, ref cs))
            {
				// The checked block makes the length subtraction throw on overflow instead of
				// wrapping.
				checked
				{
                    // When one text is empty the distance is the other text's length, so "" and
                    // "abc" give 3 because all three letters must be inserted. Two empty texts
                    // give 0.
                    if (a.Length == 0)
					{
                        if (b.Length == 0)
						{
                            DA.SetData(0, 0);
						}
						else
						{
                            DA.SetData(0, Math.Abs(a.Length - b.Length));
						}
                    }
                    else if (b.Length == 0)
					{
                        DA.SetData(0, Math.Abs(a.Length - b.Length));
                    }
                    else
                    {
                        // With case ignored, "Cat" and "cAT" both become "CAT" and give a distance
                        // of 0 instead of 3.
                        if (!cs)
                        {
                            a = a.ToUpperInvariant();
                            b = b.ToUpperInvariant();
                        }

                        int n = GH_StringMatcher.LevenshteinDistance(a, b);
                        DA.SetData(0, n);
                    }
                }
            }
        }
    }
}
