/*
 * Rhino slider built on the given control that carries a Param string.
 */
using Eto.Forms;

namespace RDK.RenderContent
{
  class ParamRhinoUISlider:Rhino.UI.Controls.Slider
  {
    public string Param { get; set; }
    public ParamRhinoUISlider(Control con):base(con,false)
    { }
  }
}
