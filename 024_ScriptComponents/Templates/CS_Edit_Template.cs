{D3221BB2-BFB4}
{F1E9C364-7C5C}
using System;
using System.Collections;
using System.Collections.Generic;

using Rhino;
using Rhino.Geometry;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

public class Script_Instance : IGH_ScriptInstance
{
  private void RunScript({C5D44693-359B})
  {
{290F0A8E-C2E7}
{661C96CD-DE31}
{5A4F9E75-052F}
  }

  // <Custom additional code>
{A212044D-CBBF}
{5EFBB44A-673A}
{9B9317FF-34AE}
  // </Custom additional code>
}
{D62AA8D4-DA59}
