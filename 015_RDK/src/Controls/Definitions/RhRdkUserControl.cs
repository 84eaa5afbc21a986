/*
 * Enumerates numbered identifiers for RDK user controls, from Unknown at zero to ToolTipPreview at
 * seventeen.
 */
#pragma warning disable 1591

namespace RDK.Controls.Definitions
{
  internal enum RhRdkUserControl
  {
    Unknown                   =  0,
    MainThumb                 =  1,
    MainTree                  =  2,
    EditorPreview             =  3,
    SubNodeCtrl               =  4,
    ColorButton               =  5,
    CreateNewButton           =  6,
    ContentCtrl               =  7,
    NewContentCtrl            =  8,
    NewContentCtrlDropDown    =  9,
    BreadcrumbCtrl            = 10,
    FloatingPreview           = 11,
    Spanner                   = 12,
    ContentTypeSection        = 13,
    ContentTypeBrowserNew     = 14,
    /// <summary>
    /// Every member carries an explicit value, and the values run from zero to seventeen without
    /// gaps, so reordering the lines changes no numbers.
    /// </summary>
    ContentTypeBrowserExisting= 15,
    ContentInstanceBrowser    = 16,
    ToolTipPreview            = 17
  }

}
#pragma warning restore 1591
