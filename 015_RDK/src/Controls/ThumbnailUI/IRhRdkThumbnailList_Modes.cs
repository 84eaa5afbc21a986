/*
 * Each static instance pairs a native number with a Modes value, and the implicit operators let
 * code pass either type where the other is expected.
 */
using Rhino.Render.DataSources;

namespace RDK.Controls.ThumbnailUI
{
  /// <summary>
  /// The display modes of a thumbnail list as the native side numbers them (grid 0, list 1, tree 2); each stands for
  /// the data sources' mode of that name, so the two compare and convert.
  /// </summary>
  internal struct IRhRdkThumbnailList_Modes
  {
    readonly int m_value;
    readonly Modes m_mode;

    IRhRdkThumbnailList_Modes(int value, Modes mode)
    {
      m_value = value;
      m_mode = mode;
    }

    public static readonly IRhRdkThumbnailList_Modes Grid = new IRhRdkThumbnailList_Modes(0, Modes.Grid);
    public static readonly IRhRdkThumbnailList_Modes List = new IRhRdkThumbnailList_Modes(1, Modes.List);
    public static readonly IRhRdkThumbnailList_Modes Tree = new IRhRdkThumbnailList_Modes(2, Modes.Tree);
    public static readonly IRhRdkThumbnailList_Modes Bitmaps = new IRhRdkThumbnailList_Modes(3, Modes.Preview);
    public static readonly IRhRdkThumbnailList_Modes Thumbnail = new IRhRdkThumbnailList_Modes(4, Modes.Default);
    public static readonly IRhRdkThumbnailList_Modes eSimulationTexture = new IRhRdkThumbnailList_Modes(5, Modes.Custom);

    public static implicit operator Modes(IRhRdkThumbnailList_Modes mode) => mode.m_mode;

    /// <summary>
    /// Modes values listed here map back to their instance, and any other value, Grid included,
    /// gives Grid. So a round trip from Bitmaps goes through Modes.Preview and back to Bitmaps.
    /// </summary>
    public static implicit operator IRhRdkThumbnailList_Modes(Modes mode) =>
      mode == Modes.List ? List : mode == Modes.Tree ? Tree : mode == Modes.Preview ? Bitmaps : mode == Modes.Default ? Thumbnail : mode == Modes.Custom ? eSimulationTexture : Grid;

    public static explicit operator int(IRhRdkThumbnailList_Modes mode) => mode.m_value;

    /// <summary>
    /// Comparison with an int reads only the native number, so Tree == 2 is true. No form takes the
    /// int on the left.
    /// </summary>
    public static bool operator ==(IRhRdkThumbnailList_Modes a, int b) => a.m_value == b;
    public static bool operator !=(IRhRdkThumbnailList_Modes a, int b) => a.m_value != b;

    /// <summary>
    /// Equality, Equals and GetHashCode use only the native number, so the default struct value
    /// counts as equal to Grid, since both are 0.
    /// </summary>
    public static bool operator ==(IRhRdkThumbnailList_Modes a, IRhRdkThumbnailList_Modes b) => a.m_value == b.m_value;

    public static bool operator !=(IRhRdkThumbnailList_Modes a, IRhRdkThumbnailList_Modes b) => a.m_value != b.m_value;

    public override bool Equals(object obj) => obj is IRhRdkThumbnailList_Modes m && m.m_value == m_value;

    public override int GetHashCode() => m_value;
  }
}
