/*
 * Skeleton of a Grasshopper script instance: a class implementing IGH_ScriptInstance, with a
 * private RunScript method and a marked region for custom additional members.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Rhino;
using Rhino.Geometry;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;{F1E9C364-7C5C}
{D3221BB2-BFB4}
{290F0A8E-C2E7}
public class Script_Instance : IGH_ScriptInstance
{
  private void RunScript({C5D44693-359B})
  {{5A4F9E75-052F}
{661C96CD-DE31}
  }{A212044D-CBBF}

  // <Custom additional code> {9B9317FF-34AE}
{5EFBB44A-673A}
  // </Custom additional code> {D62AA8D4-DA59}
}
