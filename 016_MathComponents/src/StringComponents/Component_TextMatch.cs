/*
 * Tests a text against an optional Visual Basic wildcard pattern and an optional regular
 * expression, returning true only when every supplied pattern matches. Empty or missing patterns
 * are skipped, so with neither one given any non-null text yields true. The wildcard check runs
 * first, and a failure there returns false without building the regex.
 */
using Grasshopper.Kernel;
using System.Drawing;
using System;
using System.Text.RegularExpressions;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace MathComponents.StringComponents
{
    public class Component_TextMatch : GH_Component
    {
        public Component_TextMatch()
            : base("Match Text", "TMatch", "Match a text against a pattern", "Sets", "Text")
        {
        }

        protected override Bitmap Icon
        {
            get { return MathComponents.My.Resources.Resources.MatchString_24x24; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.tertiary | GH_Exposure.obscure; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{3756C55F-95C3-442c-A027-6B3AB0455A94}"); }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Text", "T", "Text to match", GH_ParamAccess.item);
            pManager.AddTextParameter("Pattern", "P", "Optional wildcard pattern for matching", GH_ParamAccess.item);
            pManager.AddTextParameter("RegEx", "R", "Optional RegEx pattern for matching", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Case", "C", "Compare using case-sensitive matching", GH_ParamAccess.item, true);

            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("Match", "M", "True if the text adheres to all supplied patterns", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string text = null;
            string wildcard = null;
            string regex = null;
            bool cs = true;

            // Text and Case are required. The two patterns are read without checking the result,
            // so they stay null when absent.
            if (DA.GetData(0, ref text) && DA.GetData(3, ref cs))
            {
                DA.GetData(1, ref wildcard);
                DA.GetData(2, ref regex);

                if (null != text)
                {
                    if (regex == null) regex = string.Empty;
                    // Nulls become empty strings, so the IsNullOrEmpty tests below only have one
                    // kind of absence to handle.
                    if (wildcard == null) wildcard = string.Empty;

                    // Case-insensitive mode uppercases the text and the wildcard invariantly, so
                    // the binary comparisons below ignore case; the regex keeps its escapes and
                    // ignores case through IgnoreCase.
                    if (!cs)
                    {
                        text = text.ToUpperInvariant();
                        wildcard = wildcard.ToUpperInvariant();
                    }

                    if (!string.IsNullOrEmpty(wildcard))
                    {
                        if (cs)
                        {
                            // LikeString uses Like syntax: * matches any run, ? one character, #
                            // one digit and [ ] a character set. So "A?C*" matches "ABCD" but not
                            // "AC". Binary comparison compares character codes.
                            if (!LikeOperator.LikeString(text, wildcard, CompareMethod.Binary))
                            {
                                DA.SetData(0, false);
                                return;
                            }
                        }
                        else
                        {
                            if (!LikeOperator.LikeString(text.ToUpperInvariant(), wildcard.ToUpperInvariant(), CompareMethod.Binary))
                            {
                                DA.SetData(0, false);
                                return;
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(regex))
                    {
                        RegexOptions options = RegexOptions.CultureInvariant;

                        // Text containing a newline gets Multiline, so ^ and $ match at each line;
                        // otherwise Singleline lets . match a newline too. Only
                        // Environment.NewLine is searched for, so on Windows text with bare \n
                        // breaks takes the Singleline branch.
                        if (text.Contains(Environment.NewLine))
                            options |= RegexOptions.Multiline;
                        else
                            options |= RegexOptions.Singleline;

                        if (!cs)
                            options |= RegexOptions.IgnoreCase;

                        Regex engine = new Regex(regex, options);
                        // IsMatch succeeds on a match anywhere in the text unless the pattern is
                        // anchored. So "b" matches "abc", while ^b$ tests the whole text.
                        if (!engine.IsMatch(text))
                        {
                            DA.SetData(0, false);
                            return;
                        }
                    }

                    //We've matched everything, so return true.
                    DA.SetData(0, true);
                }
            }
        }
    }
}
