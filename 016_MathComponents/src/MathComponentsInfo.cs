/*
 * Gives Grasshopper fixed metadata for this component library: name, icon, description, license
 * kind, version text, library GUID and author fields. Every property returns a constant, so the
 * library reports the same details on each load.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;

namespace MathComponents
{
    public class MathComponentsInfo : GH_AssemblyInfo
    {
        public override string Name
        {
            get
            {
                return "Math Components";
            }
        }

        public override Bitmap Icon
        {
            get
            {
                // The library icon comes from the project's embedded resources.
                return MathComponents.My.Resources.Resources.MathComponentsLibrary;
            }
        }

        public override string Description
        {
            get
            {
                return "Provides components for various mathematical and programmatic operations";
            }
        }

        public override GH_LibraryLicense License
        {
            get
            {
                // Reports the library license as supplied.
                return GH_LibraryLicense.supplied;
            }
        }

        public override string Version
        {
            get
            {
                return "1.0.0.0";
            }
        }

        public override Guid Id
        {
            get
            {
                // A fixed GUID, so the library is identified the same way on every load.
                return new Guid("{886F2422-B93F-4134-99C4-8A87BBAD5FC4}");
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
