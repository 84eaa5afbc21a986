// The thumbnail list the native side drives.
using System;
using System.Collections.Generic;

namespace RDK.Controls.ThumbnailUI
{
  internal interface IThumbnailList
  {
    /// <summary>
    /// Dispose is an ordinary member here, since the interface does not derive from IDisposable.
    /// </summary>
    void Dispose();
    System.Drawing.Color BackgroundColor { get; set; }

    IRhRdkThumbnailList_Modes Mode();

    void SetMode(IRhRdkThumbnailList_Modes m, bool b);

    bool Shown { get; set; }

    void Move(System.Drawing.Rectangle rect, bool bRepaint, bool bRepaintNC);

    void ViewModelActivated();

    void Add(Thumbnail t);

    void ParentSet();

    /// <summary>
    /// Parent is a raw IntPtr, not a managed control.
    /// </summary>
    IntPtr Parent { get; set; }
  }
}
