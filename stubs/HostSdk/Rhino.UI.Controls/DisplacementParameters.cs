// Stand-in for the host SDK's DisplacementParameters: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class DisplacementParameters
  {
    public bool IsEnabledRefineSensitivity() => default;
    public bool IsVariesRefineSensitivity() => default;
    public bool IsEnabledRefineSteps() => default;
    public bool IsVariesRefineSteps() => default;
    public bool IsVariesMeshMemoryLimit() => default;
    public bool IsEnabledPostWeldAngle() => default;
    public bool IsVariesPostWeldAngle() => default;
    public void SetRefineSensitivity(object arg0) { }

    public void SetRefineSensitivity(double arg0) { }
    public double GetRefineSensitivity() => default;
    public void SetRefineSteps(object arg0) { }

    public void SetRefineSteps(int arg0) { }
    public double GetRefineSteps() => default;
    public void SetMeshMemoryLimit(object arg0) { }

    public void SetMeshMemoryLimit(int arg0) { }
    public double GetMeshMemoryLimit() => default;
    public void SetPostWeldAngle(object arg0) { }

    public void SetPostWeldAngle(double value) { }
    public double GetPostWeldAngle() => default;
    public DisplacementParameters(object db) { }
    public bool IsEnabledFairing() => default;
    public double GetFairing() => default;
    public bool IsVariesFairing() => default;
    public bool IsEnabledMaxFaces() => default;
    public double GetMaxFaces() => default;
    public bool IsVariesMaxFaces() => default;
    public bool IsEnabledFairingOn() => default;
    public bool? GetFairingOn() => default;
    public bool IsVariesFairingOn() => default;
    public bool IsEnabledMaxFacesOn() => default;
    public bool? GetMaxFacesOn() => default;
    public bool IsVariesMaxFacesOn() => default;
    public bool IsEnabledInitialQuality() => default;
    public bool IsVariesInitialQuality() => default;
    public int GetInitialQuality() => default;
    public bool IsEnabledWhitePoint() => default;
    public double GetWhitePoint() => default;
    public bool IsVariesWhitePoint() => default;
    public bool IsEnabledBlackPoint() => default;
    public double GetBlackPoint() => default;
    public bool IsVariesBlackPoint() => default;
    public bool IsEnabledMappingChannel() => default;
    public double GetMappingChannel() => default;
    public bool IsVariesMappingChannel() => default;
    public bool IsVariesTexture() => default;
    public bool GetOn() => default;
    public bool IsVariesOn() => default;
    public void SetOn(object isOn) { }
    public void SetTextureId(object id) { }
    public Guid GetTextureId() => default;
    public void SetFairing(int arg0) { }

    public void SetFairing(object arg0) { }
    public void SetMaxFaces(int arg0) { }

    public void SetMaxFaces(object arg0) { }
    public void SetFairingOn(bool value) { }

    public void SetFairingOn(object arg0) { }
    public void SetMaxFacesOn(bool value) { }

    public void SetMaxFacesOn(object arg0) { }
    public void SetInitialQuality(int arg0) { }

    public void SetInitialQuality(object arg0) { }
    public void SetWhitePoint(double value) { }

    public void SetWhitePoint(object arg0) { }
    public void SetBlackPoint(double value) { }

    public void SetBlackPoint(object arg0) { }
    public void SetMappingChannel(int arg0) { }

    public void SetMappingChannel(object arg0) { }
  }
}
