// Stand-in for the host SDK's RenderUICommandContext: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render.UICommands
{
  public enum RenderUICommandContext
  {
    ContentControl,
    Both,
    ObjProps,
    Panel,
    RENDER_UICOMMAND_ID_CONTENTBROWSEROPTIONSRENAME,
    RENDER_UICOMMAND_ID_CONTENTBROWSEROPTIONSVIEWHISTORYINEXPLORER,
    ContentTypeBrowserDialogTile,
    IIP,
    UAVP,
    SubNodeControl,
    Decals,
    ChangeContentTypeRoot,
    BitmapEditor,
    ControllerSection,
    BreadCrumb,
    EditorUserControlScrollBox,
    EditorUserControl,
    MainWindow,
    SubNodeCtrlEvent,
  }
}
