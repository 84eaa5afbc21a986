/*
 * Serves as an abstract base for tone-mapping post effect sections. It sets the effect type to
 * ToneMapping and the height to content plus two, leaving controls and data handling to derived
 * sections.
 */
#pragma warning disable 1591

using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Display;
using Rhino.Render;
using Rhino.Render.PostEffects;
using Rhino.UI;
using Rhino.UI.Controls;

using static Rhino.UI.EtoExtensions;

namespace RDK.Panels.Render
{
    internal abstract class PostEffectToneMappingSection:PostEffectSection
    {

        public PostEffectToneMappingSection()
        {
        }
        public override int SectionHeight => Content.Height + 2;
        public override PostEffectType Type() => PostEffectType.ToneMapping;

        public override void DisplayData()
        {
            base.DisplayData();
        }
    }
}
#pragma warning restore 1591
