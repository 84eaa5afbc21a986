// Written from its callers (the twisted-box nodes add it as an input or output): no file of the part declares it.
// A parameter of twisted boxes; values put in are cast through GH_TwistedBox.CastFrom.
using System;

using Grasshopper.Kernel;

namespace SquishyXMorphs
{
  public class Parameter_TwistedBox : GH_Param<GH_TwistedBox>
  {
    public Parameter_TwistedBox()
      : base(new GH_InstanceDescription("Twisted Box", "TBox", "Contains a collection of twisted boxes", "Transform", "Morph"))
    {
    }

    // Made here: no caller names this parameter's identifier.
    public override Guid ComponentGuid => new Guid("{0a98585e-4226-458a-b8a5-1717ffe0e370}");
  }
}
