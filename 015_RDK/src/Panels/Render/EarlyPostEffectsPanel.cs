/*
 * Specializes PostEffectsPanel for the early post-effect stage by passing host and view model
 * straight to the base and supplying only a fixed splitter identifier and the Early type.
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
    class EarlyPostEffectsPanel : PostEffectsPanel
    {
      public EarlyPostEffectsPanel(HostedIn host, RenderViewModel vm)
        : base(host, vm)
      {
      }

      /// <summary>
      /// Static, so every early panel reports the same splitter identifier; the late panel uses a
      /// different one.
      /// </summary>
      static readonly Guid splitter_id = new Guid("BEDBD42F-9151-4C59-8FAC-00DA8EDF09C1");
      public override Guid SplitterId() { return splitter_id; }
      public override Rhino.Render.PostEffects.PostEffectType Type() { return Rhino.Render.PostEffects.PostEffectType.Early; }
    }
}
