using System;
using System.Linq;
using System.Runtime.InteropServices;
using Rhino.Render;
using Rhino.UI.Controls;
using EventInfoArgs = Rhino.UI.Controls.DataSource.EventInfoArgs;
using ProviderIds = Rhino.UI.Controls.DataSource.ProviderIds;

namespace RDK.RenderContent
{
  /// <summary>
  /// View model of the type section: the type the selected contents share (null where they differ) and the one whose
  /// type it is; a type picked is handed to the host, which changes the contents' type.
  /// </summary>
  [Guid("3B7E91C4-5D2A-4F86-A0E3-C8D14B6F2A95")]
  class RdkTypeViewModel : RdkSectionViewModel
  {
    string m_type;
    Rhino.Render.RenderContent m_render_content;

    /// <summary>The type name the selected contents share; null where they differ.</summary>
    public string Type
    {
      get { return m_type; }
      set
      {
        if (value != m_type)
        {
          m_type = value;
          OnPropertyChanged("Type");
        }
      }
    }

    /// <summary>The first selected content (its type id and icon stand for the type).</summary>
    public Rhino.Render.RenderContent RenderContent
    {
      get { return m_render_content; }
      set
      {
        m_render_content = value;
        OnPropertyChanged("RenderContent");
      }
    }

    /// <summary>Hands the type picked to the host, as the name and type section does ("More Types..." with its flags).</summary>
    public void ChangeType(Guid type_uuid)
    {
      uint flags = RdkUUIDs.uuidTaskMoreTypes == type_uuid ? 3u : 0u;
      UnsafeNativeMethods.Rdk_Globals_HandleChangeType(this.CppPointer, type_uuid, flags);
    }

    public override void OnDataChanged(object sender, EventInfoArgs args)
    {
      if (args.DataType.Equals(ProviderIds.NullGuid) || args.DataType.Equals(ProviderIds.ContentSelection))
        DisplayData();
    }

    public override void DisplayData()
    {
      UnRegisterControlEvents();
      try
      {
        RenderContentCollection rcc = RenderContentCollectionSelectionReader;
        var contents = rcc == null ? new Rhino.Render.RenderContent[0] : rcc.Cast<Rhino.Render.RenderContent>().ToArray();
        RenderContent = contents.FirstOrDefault();
        Type = contents.Length > 0 && contents.All(c => c.TypeName == contents[0].TypeName) ? contents[0].TypeName : null;
      }
      catch
      {
      }
      finally
      {
        RegisterControlEvents();
      }
    }
  }
}
