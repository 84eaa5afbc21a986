/*
 * Defines the collapsible sections of the decal properties page. A shared abstract base stores
 * each section's caption and fixed height at construction and returns them through the overridden
 * Caption and SectionHeight properties. Each concrete subclass only supplies its own caption text,
 * height and Guid. A section's controls are built elsewhere and attached later through
 * SetSectionContent.
 */
using Rhino.UI.Controls;
using System;

namespace RDK.Panels.DecalsPropertiesPage
{
    /// <summary>
    /// Caption and height are read-only after construction, so a section's title and size stay
    /// fixed for its lifetime.
    /// </summary>
    abstract class DecalCollapsibleSection : EtoCollapsibleSection
    {
        private readonly Rhino.UI.LocalizeStringPair m_caption;
        private readonly int m_height;

        /// <summary>
        /// The caption pair holds an English string alongside its localized form, and the height is
        /// in the units EtoCollapsibleSection.SectionHeight uses.
        /// </summary>
        protected DecalCollapsibleSection(Rhino.UI.LocalizeStringPair caption, int height)
        {
            m_caption = caption;
            m_height = height;
        }

        public override Rhino.UI.LocalizeStringPair Caption
        {
            get { return m_caption; }
        }

        public override int SectionHeight
        {
            get { return m_height; }
        }

        /// <summary>
        /// The section is empty until this is called, and each call replaces whatever content was
        /// set before.
        /// </summary>
        public void SetSectionContent(Eto.Forms.Control content)
        {
            Content = content;
        }
    }

    /// <summary>
    /// Each section class carries its own Guid attribute, giving every type a distinct fixed
    /// identity.
    /// </summary>
    [System.Runtime.InteropServices.Guid("d289f505-7212-4f19-83f5-db4da77fd65d")]
    class DecalTextureSection : DecalCollapsibleSection
    {
        /// <summary>
        /// At 160 this is the tallest section in this file, with room for a texture area.
        /// </summary>
        public DecalTextureSection()
            : base(new Rhino.UI.LocalizeStringPair("Texture", Rhino.UI.Localization.LocalizeString("Texture", 719)), 160)
        { }
    }

    [System.Runtime.InteropServices.Guid("fb9562dc-5ec5-4485-baf8-24a1490fd81b")]
    class DecalMappingSection : DecalCollapsibleSection
    {
        /// <summary>
        /// At 40 this is the shortest section.
        /// </summary>
        public DecalMappingSection()
            : base(new Rhino.UI.LocalizeStringPair( "Mapping", Rhino.UI.Localization.LocalizeString("Mapping", 734)), 40)
        { }
    }

    [System.Runtime.InteropServices.Guid("5df5402d-ca7c-4959-98d3-88816479605b")]
    class DecalPositionSection : DecalCollapsibleSection
    {
        /// <summary>
        /// A height of 110 sits between the texture and mapping sections.
        /// </summary>
        public DecalPositionSection()
            : base(new Rhino.UI.LocalizeStringPair( "XYZ Position", Rhino.UI.Localization.LocalizeString("XYZ Position", 735)), 110)
        { }
    }

    [System.Runtime.InteropServices.Guid("05bec756-13aa-4d3c-953f-a4129db545f1")]
    class DecalOtherSettingsSection : DecalCollapsibleSection
    {
        public DecalOtherSettingsSection()
            : base(new Rhino.UI.LocalizeStringPair("Other Settings", Rhino.UI.Localization.LocalizeString("Other Settings", 758)), 90)
        { }
    }

    [System.Runtime.InteropServices.Guid("75977d4c-b73e-4535-8009-b1ed23e5f3b5")]
    class DecalSweepAnglesSection : DecalCollapsibleSection
    {
        /// <summary>
        /// The sweep angles, UV bounds and other settings sections all use a height of 90.
        /// </summary>
        public DecalSweepAnglesSection()
            : base(new Rhino.UI.LocalizeStringPair("Sweep angles", Rhino.UI.Localization.LocalizeString("Sweep angles", 1788)), 90)
        { }
    }

    [System.Runtime.InteropServices.Guid("d8d06751-0965-42ef-853d-8676c18915e3")]
    class DecalUVSection : DecalCollapsibleSection
    {
        public DecalUVSection()
            : base(new Rhino.UI.LocalizeStringPair("UV Bounds", Rhino.UI.Localization.LocalizeString("UV Bounds", 1789)), 90)
        { }
    }
}
