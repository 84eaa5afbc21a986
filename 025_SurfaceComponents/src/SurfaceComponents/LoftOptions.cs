/*
 * Holds a set of loft settings as a Grasshopper data item: seam adjustment, closed loft, rebuild
 * count, refit tolerance, loft type, end setting and fitting method. The parameterless constructor
 * supplies defaults, and the copy constructor, Duplicate and ScriptVariable all produce new
 * instances through Set. A nested proxy exposes the settings for property editing and clamps
 * numeric input on the way in. Write and Read persist every field under fixed keys, and IsValid
 * rejects a rebuild count below 2 under Rebuild, a negative tolerance under Refit, and the
 * Developable type.
 */
using System;
using System.ComponentModel;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace SurfaceComponents.SurfaceComponents
{
    public class LoftOptions : IGH_Goo
    {
        /// <summary>
        /// The end setting has no public property: it is only copied in Set and stored by Write and
        /// Read. ToString, IsValid and the proxy never read it.
        /// </summary>
        protected LoftEnds m_ends;

        /// <summary>
        /// Specifies if you want the seams of your input curves to be adjusted to
        /// produce a smoother loft
        /// </summary>
        /// <value></value>
        public bool AdjustSeams { get; set; }

        /// <summary>
        /// Specifies if you want your loft to be closed. Creating a closed loft requires 3 or more profile curves.
        /// </summary>
        /// <value></value>
        public bool ClosedLoft { get; set; }

        /// <summary>
        /// Specifies the number of control points added during a loft rebuild
        /// </summary>
        /// <value></value>
        public int RebuildCount { get; set; }

        /// <summary>
        /// Specifies the tolerance used when refitting the loft
        /// </summary>
        /// <value></value>
        public double RefitTolerance { get; set; }

        /// <summary>
        /// Specifies the loft algorithm used for the loft step
        /// </summary>
        /// <value></value>
        public LoftType LoftType { get; set; }

        /// <summary>
        /// Specifies the method we are using for fitting: None, Rebuild, Refit
        /// </summary>
        /// <value></value>
        public LoftSimplify LoftFit { get; set; }

        /// <summary>
        /// Defaults are a normal, open loft with no fitting. RebuildCount 10 and RefitTolerance
        /// 0.01 are filled in so they are ready if a fitting method is chosen later. new LoftEnds()
        /// gives that type's default value.
        /// </summary>
        public LoftOptions()
        {
            this.ClosedLoft = false;
            this.AdjustSeams = false;
            this.RebuildCount = 10;
            this.RefitTolerance = 0.01;
            this.LoftType = LoftType.Normal;
            this.m_ends = new LoftEnds();
            this.LoftFit = LoftSimplify.None;
        }

        /// <summary>
        /// Copies through Set. If the argument is null, Set does nothing and the properties keep
        /// their language defaults (false, 0, 0.0 and zero-valued enums), not the parameterless
        /// constructor's defaults.
        /// </summary>
        public LoftOptions(LoftOptions iargs)
        {
            this.Set(iargs);
        }

        /// <summary>
        /// Copies all seven settings, including the protected end field, so a duplicate matches its
        /// source in everything Write persists.
        /// </summary>
        public void Set(LoftOptions @in)
        {
            if (@in != null)
            {
                this.ClosedLoft = @in.ClosedLoft;
                this.AdjustSeams = @in.AdjustSeams;
                this.RebuildCount = @in.RebuildCount;
                this.RefitTolerance = @in.RefitTolerance;
                this.LoftType = @in.LoftType;
                this.m_ends = @in.m_ends;
                this.LoftFit = @in.LoftFit;
            }
        }

        /// <summary>
        /// Scripts receive a separate copy, so changes made in a script do not alter this instance.
        /// </summary>
        public object ScriptVariable()
        {
            return this.DuplicateLoftOptions();
        }

        /// <summary>
        /// No conversion from other types is supported, so any cast into LoftOptions fails.
        /// </summary>
        public bool CastFrom(object source)
        {
            return false;
        }

        /// <summary>
        /// No conversion to other types is supported; the target is left at its default and the
        /// cast reports failure.
        /// </summary>
        public bool CastTo<T>(out T target)
        {
            target = default; return false;
        }

        /// <summary>
        /// Grasshopper's duplication goes through the copy constructor, so the copy carries every
        /// setting, including the end field.
        /// </summary>
        public IGH_Goo Duplicate()
        {
            return this.DuplicateLoftOptions();
        }

        public LoftOptions DuplicateLoftOptions()
        {
            return new LoftOptions(this);
        }

        /// <summary>
        /// The text is built as type, closed flag, "Loft", then fit. Normal type and a non-closed
        /// loft contribute nothing. For example, Tight, closed and Rebuild with count 10 give "
        /// Tight Closed Loft {Rebuild: 10}", with a leading space. A default instance gives "
        /// Loft".
        /// </summary>
        public override string ToString()
        {
            string fitText = string.Empty;
            LoftSimplify loftFit = this.LoftFit;
            if (loftFit == LoftSimplify.Rebuild)
            {
                // Doubled braces in the format string produce literal braces around the rebuild
                // text.
                fitText = string.Format(" {{Rebuild: {0}}}", this.RebuildCount);
            }
            else if (loftFit == LoftSimplify.Refit)
            {
                // The tolerance is followed by the document's unit symbol as returned by
                // GH_Format.RhinoUnitSymbol.
                fitText = string.Format(" {{Refit: {0}{1}}}", this.RefitTolerance, GH_Format.RhinoUnitSymbol());
            }
            string typeText = string.Empty;
            LoftType loftType = this.LoftType;
            if (loftType == LoftType.Developable)
            {
                typeText = " Developable (invalid)";
            }
            else if (loftType == LoftType.Loose)
            {
                typeText = " Loose";
            }
            else if (loftType == LoftType.Straight)
            {
                typeText = " Straight";
            }
            else if (loftType == LoftType.Tight)
            {
                typeText = " Tight";
            }
            else if (loftType == LoftType.Uniform)
            {
                typeText = " Uniform";
            }
            string closedText = string.Empty;
            if (this.ClosedLoft)
            {
                closedText = " Closed";
            }
            return string.Format("{0}{1} Loft{2}", typeText, closedText, fitText);
        }

        /// <summary>
        /// Each numeric check applies only under its own fitting method. A rebuild count of 0 is
        /// accepted when the fit is None or Refit, and a refit tolerance of exactly 0 passes. The
        /// loft type is checked last.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if ((this.LoftFit == LoftSimplify.Rebuild) && (this.RebuildCount <= 1))
                {
                    return false;
                }
                if ((this.LoftFit == LoftSimplify.Refit) && (this.RefitTolerance < 0.0))
                {
                    return false;
                }
                return (this.LoftType != LoftType.Developable);
            }
        }

        /// <summary>
        /// Returns an empty string when valid. Otherwise it returns the message for the first
        /// failing rule, checked in the same order as IsValid.
        /// </summary>
        public string IsValidWhyNot
        {
            get
            {
                if (this.IsValid)
                {
                    return string.Empty;
                }
                if ((this.LoftFit == LoftSimplify.Rebuild) && (this.RebuildCount <= 1))
                {
                    return "The rebuild count is too low.";
                }
                if ((this.LoftFit == LoftSimplify.Refit) && (this.RefitTolerance < 0.0))
                {
                    return "The refit tolerance is too low.";
                }
                if (this.LoftType == LoftType.Developable)
                {
                    return "Developable is no longer a valid loft type.";
                }
                return "These loft settings are not valid, but I don't know why.";
            }
        }

        public string TypeDescription
        {
            get
            {
                return "Rhino Surface Loft Options";
            }
        }

        public string TypeName
        {
            get
            {
                return "Loft Options";
            }
        }

        /// <summary>
        /// The proxy receives this instance as its owner, and its setters write to that owner.
        /// </summary>
        public IGH_GooProxy EmitProxy()
        {
            return new GH_LoftOptionsProxy(this);
        }

        /// <summary>
        /// Presents the settings as categorized properties for the property editor. Loft type and
        /// fitting method are translated into the proxy's own enums, and numeric values are clamped
        /// before they reach the owner.
        /// </summary>
        public class GH_LoftOptionsProxy : GH_GooProxy<LoftOptions>
        {
            public GH_LoftOptionsProxy(LoftOptions nOwner)
                : base(nOwner)
            {
            }

            [Category("Properties"), Description("If True, the loft will be closed")]
            public bool Closed
            {
                get
                {
                    return base.Owner.ClosedLoft;
                }
                set
                {
                    base.Owner.ClosedLoft = value;
                }
            }

            [Category("Properties"), Description("If True, closed input curves will be adjusted so their seams match up")]
            public bool Adjust
            {
                get
                {
                    return base.Owner.AdjustSeams;
                }
                set
                {
                    base.Owner.AdjustSeams = value;
                }
            }

            /// <summary>
            /// The getter maps the owner's LoftType by name, and any value not listed reads as
            /// Normal. The setter maps back by name, and a ProxyType outside the listed cases
            /// leaves the owner unchanged.
            /// </summary>
            [Category("Properties"), Description("Specifies the type of loft")]
            public ProxyType Type
            {
                get
                {
                    Rhino.Geometry.LoftType loftType = base.Owner.LoftType;
                    if (loftType == Rhino.Geometry.LoftType.Developable)
                    {
                        return ProxyType.Developable;
                    }
                    if (loftType == Rhino.Geometry.LoftType.Loose)
                    {
                        return ProxyType.Loose;
                    }
                    if (loftType == Rhino.Geometry.LoftType.Normal)
                    {
                        return ProxyType.Normal;
                    }
                    if (loftType == Rhino.Geometry.LoftType.Straight)
                    {
                        return ProxyType.Straight;
                    }
                    if (loftType == Rhino.Geometry.LoftType.Tight)
                    {
                        return ProxyType.Tight;
                    }
                    if (loftType == Rhino.Geometry.LoftType.Uniform)
                    {
                        return ProxyType.Uniform;
                    }

                    return ProxyType.Normal;
                }
                set
                {
                    switch (value)
                    {
                        case ProxyType.Developable:
                            base.Owner.LoftType = Rhino.Geometry.LoftType.Developable;
                            break;

                        case ProxyType.Loose:
                            base.Owner.LoftType = Rhino.Geometry.LoftType.Loose;
                            break;

                        case ProxyType.Normal:
                            base.Owner.LoftType = Rhino.Geometry.LoftType.Normal;
                            break;

                        case ProxyType.Straight:
                            base.Owner.LoftType = Rhino.Geometry.LoftType.Straight;
                            break;

                        case ProxyType.Tight:
                            base.Owner.LoftType = Rhino.Geometry.LoftType.Tight;
                            break;

                        case ProxyType.Uniform:
                            base.Owner.LoftType = Rhino.Geometry.LoftType.Uniform;
                            break;
                    }
                }
            }

            /// <summary>
            /// Maps LoftSimplify to ProxyFitting by name in both directions. Unlisted values read
            /// as None and are ignored when set.
            /// </summary>
            [Category("Fitting"), Description("Specifies the fitting algorithm to use on the lofted surfaces")]
            public ProxyFitting Method
            {
                get
                {
                    switch (base.Owner.LoftFit)
                    {
                        case LoftSimplify.None:
                            return ProxyFitting.None;

                        case LoftSimplify.Rebuild:
                            return ProxyFitting.Rebuild;

                        case LoftSimplify.Refit:
                            return ProxyFitting.Refit;
                    }
                    return ProxyFitting.None;
                }
                set
                {
                    switch (value)
                    {
                        case ProxyFitting.None:
                            base.Owner.LoftFit = LoftSimplify.None;
                            break;

                        case ProxyFitting.Rebuild:
                            base.Owner.LoftFit = LoftSimplify.Rebuild;
                            break;

                        case ProxyFitting.Refit:
                            base.Owner.LoftFit = LoftSimplify.Refit;
                            break;
                    }
                }
            }

            [Category("Fitting"), Description("The number of control points used for rebuilding")]
            public int Rebuild
            {
                get
                {
                    return base.Owner.RebuildCount;
                }
                set
                {
                    // Clamps to the range 2 to 1000, so 1 becomes 2 and 5000 becomes 1000. A count
                    // entered here can therefore never trip the rebuild rule in IsValid.
                    value = Math.Max(value, 2);
                    value = Math.Min(value, 1000);
                    base.Owner.RebuildCount = value;
                }
            }

            [Category("Fitting"), Description("Tolerance used during refitting")]
            public double Refit
            {
                get
                {
                    return base.Owner.RefitTolerance;
                }
                set
                {
                    // Only a lower bound is applied: 0 or any negative value becomes 1E-08, so
                    // tolerances set through the proxy always pass IsValid.
                    value = Math.Max(value, 1E-08);
                    base.Owner.RefitTolerance = value;
                }
            }

            /// <summary>
            /// The explicit numbers are the proxy's own values; the getters and setters above
            /// translate by name, not by number.
            /// </summary>
            public enum ProxyFitting
            {
                None = 0,
                Rebuild = 1,
                Refit = 2
            }

            public enum ProxyType
            {
                Normal = 0,
                Loose = 1,
                Tight = 2,
                Uniform = 3,
                Straight = 4,
                Developable = 5
            }
        }

        /// <summary>
        /// Stores every setting under a fixed key, with enums written as integers. Read must use
        /// the same keys and types to restore an instance.
        /// </summary>
        public bool Write(GH_IWriter writer)
        {
            writer.SetBoolean("Adjust", this.AdjustSeams);
            writer.SetBoolean("Closed", this.ClosedLoft);
            writer.SetInt32("Rebuild", this.RebuildCount);
            writer.SetDouble("Refit", this.RefitTolerance);
            writer.SetInt32("LoftType", (int)this.LoftType);
            writer.SetInt32("LoftEnds", (int)this.m_ends);
            writer.SetInt32("LoftSimp", (int)this.LoftFit);
            return true;
        }

        /// <summary>
        /// Reads every key written by Write and casts the stored integers straight back to their
        /// enums. An integer with no named member becomes an unnamed enum value, which the proxy
        /// getters then report as Normal or None.
        /// </summary>
        public bool Read(GH_IReader reader)
        {
            this.AdjustSeams = reader.GetBoolean("Adjust");
            this.ClosedLoft = reader.GetBoolean("Closed");
            this.RebuildCount = reader.GetInt32("Rebuild");
            this.RefitTolerance = reader.GetDouble("Refit");
            this.LoftType = (Rhino.Geometry.LoftType)reader.GetInt32("LoftType");
            this.m_ends = (LoftEnds)reader.GetInt32("LoftEnds");
            this.LoftFit = (LoftSimplify)reader.GetInt32("LoftSimp");
            return true;
        }
    }
}
