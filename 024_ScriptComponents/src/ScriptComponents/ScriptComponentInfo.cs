/*
 * Describes the script component library to Grasshopper: its name, description, icon, open-source
 * license, version string, author details and identifier. Each property returns a constant or a
 * resource, and Id parses the same Guid literal on every call, so the library keeps one identity.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;

namespace ScriptComponents
{
  public class ScriptComponentInfo : GH_AssemblyInfo
  {
    public override string Name
    {
      get { return "Script Components"; }
    }
    public override string Description
    {
      get { return "Provides components for VB.NET and C# scripting"; }
    }
    public override Bitmap Icon
    {
      get { return Resources.ScriptComponentLibrary; }
    }
    public override GH_LibraryLicense License
    {
      get { return GH_LibraryLicense.opensource; }
    }
    public override string Version
    {
      get { return "1.0.0.0"; }
    }
    public override Guid Id
    {
      get { return new Guid("{DF133822-D950-4636-BF23-902812C6AED2}"); }
    }
    public override string AuthorName
    {
      get { return "Sample Tooling Group"; }
    }
    public override string AuthorContact
    {
      get { return "http://www.sample-tooling.example"; }
    }
  }
}
