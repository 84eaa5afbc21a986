/*
 * Specializes PostEffectsPanel for the late post-effect stage by passing host and view model
 * straight to the base and supplying only a fixed splitter identifier and the Late type.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.PlugIns;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;

namespace RDK.Panels.Render
{
    class LatePostEffectsPanel : PostEffectsPanel
    {
      public LatePostEffectsPanel(HostedIn host, RenderViewModel vm)
        : base(host, vm)
      {
      }

      /// <summary>
      /// Static, so every late panel reports the same splitter identifier; the early panel uses a
      /// different one.
      /// </summary>
      static readonly Guid splitter_id = new Guid("4A8B4A0A-BCFF-48B2-A164-7C291BDF1441");
      public override Guid SplitterId() { return splitter_id; }
      public override Rhino.Render.PostEffects.PostEffectType Type() { return Rhino.Render.PostEffects.PostEffectType.Late; }
    }
}
