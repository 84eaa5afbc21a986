// Stand-in for the host SDK's PostEffect: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class PostEffect
  {
    public Guid[] RequiredChannels { get; set; }
    public bool On { get; set; }
    public Rhino.Render.PostEffect.RenderStyle Styles { get; set; }
    public enum RenderStyle
    {
      IsAtmosphereRequirement,
    }
    public string LocalName { get; set; }
    public Guid Id { get; set; }
    public void AddUISections(Rhino.Render.PostEffectUI pep_ui) { }
  }
}
