// Stand-in for the host SDK's DisplacementParameters: the displacement of the selected objects (see MeshModifierParameters).
using System;

namespace Rhino.UI.Controls
{
  public class DisplacementParameters : MeshModifierParameters
  {
    public DisplacementParameters(RhinoDoc doc) : base(doc) { }

    /// <summary>A copy of the other parameters' values, to put back later.</summary>
    public DisplacementParameters(DisplacementParameters db) : base(db) { }

    public bool GetOn() => Get<bool>("On");
    public void SetOn(bool value) => Set("On", value);
    public bool IsVariesOn() => Varies("On");

    public int GetMappingChannel() => Get<int>("MappingChannel");
    public void SetMappingChannel(int value) => Set("MappingChannel", value);
    public bool IsVariesMappingChannel() => Varies("MappingChannel");
    public bool IsEnabledMappingChannel() => Enabled();

    public double GetBlackPoint() => Get<double>("BlackPoint");
    public void SetBlackPoint(double value) => Set("BlackPoint", value);
    public bool IsVariesBlackPoint() => Varies("BlackPoint");
    public bool IsEnabledBlackPoint() => Enabled();

    public double GetWhitePoint() => Get<double>("WhitePoint");
    public void SetWhitePoint(double value) => Set("WhitePoint", value);
    public bool IsVariesWhitePoint() => Varies("WhitePoint");
    public bool IsEnabledWhitePoint() => Enabled();

    public int GetInitialQuality() => Get<int>("InitialQuality");
    public void SetInitialQuality(int value) => Set("InitialQuality", value);
    public bool IsVariesInitialQuality() => Varies("InitialQuality");
    public bool IsEnabledInitialQuality() => Enabled();

    public bool GetMaxFacesOn() => Get<bool>("MaxFacesOn");
    public void SetMaxFacesOn(bool value) => Set("MaxFacesOn", value);
    public bool IsVariesMaxFacesOn() => Varies("MaxFacesOn");
    public bool IsEnabledMaxFacesOn() => Enabled();

    public bool GetFairingOn() => Get<bool>("FairingOn");
    public void SetFairingOn(bool value) => Set("FairingOn", value);
    public bool IsVariesFairingOn() => Varies("FairingOn");
    public bool IsEnabledFairingOn() => Enabled();

    public int GetMaxFaces() => Get<int>("MaxFaces");
    public void SetMaxFaces(int value) => Set("MaxFaces", value);
    public bool IsVariesMaxFaces() => Varies("MaxFaces");
    public bool IsEnabledMaxFaces() => Enabled();

    public int GetFairing() => Get<int>("Fairing");
    public void SetFairing(int value) => Set("Fairing", value);
    public bool IsVariesFairing() => Varies("Fairing");
    public bool IsEnabledFairing() => Enabled();

    public double GetPostWeldAngle() => Get<double>("PostWeldAngle");
    public void SetPostWeldAngle(double value) => Set("PostWeldAngle", value);
    public bool IsVariesPostWeldAngle() => Varies("PostWeldAngle");
    public bool IsEnabledPostWeldAngle() => Enabled();

    public int GetMeshMemoryLimit() => Get<int>("MeshMemoryLimit");
    public void SetMeshMemoryLimit(int value) => Set("MeshMemoryLimit", value);
    public bool IsVariesMeshMemoryLimit() => Varies("MeshMemoryLimit");

    public int GetRefineSteps() => Get<int>("RefineSteps");
    public void SetRefineSteps(int value) => Set("RefineSteps", value);
    public bool IsVariesRefineSteps() => Varies("RefineSteps");
    public bool IsEnabledRefineSteps() => Enabled();

    public double GetRefineSensitivity() => Get<double>("RefineSensitivity");
    public void SetRefineSensitivity(double value) => Set("RefineSensitivity", value);
    public bool IsVariesRefineSensitivity() => Varies("RefineSensitivity");
    public bool IsEnabledRefineSensitivity() => Enabled();

    public Guid GetTextureId() => Get<Guid>("TextureId");
    public void SetTextureId(Guid id) => Set("TextureId", id);
    public bool IsVariesTexture() => Varies("TextureId");
  }
}
