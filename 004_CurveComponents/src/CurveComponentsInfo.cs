using System;
using System.Drawing;

using Grasshopper.Kernel;


/// <summary>
/// Library metadata that Grasshopper reads when it loads the assembly. Keep Id fixed across
/// releases, because it identifies this library. Changing it makes the loaded plug-in look like a
/// different library from the one documents were saved with.
/// </summary>
public class CurveComponentsInfo : GH_AssemblyInfo
{
    /// <summary>
    /// Gets the description of the library.
    /// </summary>
    public override string Description { get { return "Provides components for curve creation, manipulation and analysis"; } }
    
    /// <summary>
    /// Gets the library icon (24x24 pixels).
    /// </summary>
    public override Bitmap Icon { get { return CurveComponents.Properties.Resources.CurveComponentLibrary; } }
    
    /// <summary>
    /// Gets the library license.
    /// </summary>
    public override GH_LibraryLicense License { get { return GH_LibraryLicense.opensource; } }
    
    /// <summary>
    /// Gets the name of the library.
    /// </summary>
    public override string Name { get { return "Curve Components"; } }
    
    /// <summary>
    /// Gets the library version string.
    /// </summary>
    public override string Version { get { return "1.0.0.0"; } }
    
    /// <summary>
    /// Gets the guid associated with this library.
    /// </summary>
    public override Guid Id { get { return new Guid("{A36F8C3F-A2DA-46a5-85B4-D0F6CAA50E89}"); } }
    
    /// <summary>
    /// Gets the name of the library author.
    /// </summary>
    public override string AuthorName { get { return "Example Software Ltd"; } }
    
    /// <summary>
    /// Gets the contact information of the library author.
    /// </summary>
    public override string AuthorContact { get { return "http://www.grasshopper3d.com"; } }
}
