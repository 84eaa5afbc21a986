/*
 * Supplies the library metadata that Grasshopper reads for this assembly: its description, icon,
 * license category, name, version, author fields and a fixed identifier. Each property returns a
 * constant value.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;

namespace TriangulationComponents
{
  public class TriangulationInfo : Grasshopper.Kernel.GH_AssemblyInfo
  {
    public override string Description
    {
      get
      {
        return "Provides components for triangulation and point-set analysis";
      }
    }

    public override System.Drawing.Bitmap Icon
    {
      get
      {
        return TriangulationComponents.My.Resources.Resources.TriangulationComponentsLibrary;
      }
    }

    public override GH_LibraryLicense License
    {
      get
      {
        return GH_LibraryLicense.commercial_or_educators;
      }
    }

    public override string Name
    {
      get
      {
        return "Triangulation Components";
      }
    }

    public override string Version
    {
      get
      {
        return "1.0.0.0";
      }
    }

    public override System.Guid Id
    {
      // Returns the same GUID on every call, so Grasshopper can recognise the assembly as the same
      // library each time it is loaded.
      get
      {
        return new Guid("{49C4CB5E-6C87-439f-9582-32BA2F3C367D}");
      }
    }

    public override string AuthorName
    {
      get
      {
        return "Robert TelteRa & Associates";
      }
    }

    public override string AuthorContact
    {
      get
      {
        return "http://www.grasshopper3d.com";
      }
    }

  }

}
