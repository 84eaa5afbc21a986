namespace SurfaceComponents.SolidComponents
{
    /// <summary>
    /// Missing from the repo; written from Component_Contour1.IsSectionPlane: where a plane lies
    /// against a box.
    /// </summary>
    public enum PlaneSection
    {
        Valid,
        TooLow,
        TooHigh
    }
}
