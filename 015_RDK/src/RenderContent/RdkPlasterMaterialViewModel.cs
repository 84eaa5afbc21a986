using System;
using System.Runtime.InteropServices;
using Rhino.Render;

namespace RDK.RenderContent
{
  /// <summary>
  /// View model of the plaster material section: it stands for the selected plaster materials; their colour, the one
  /// setting a plaster material has, is read and written by the section's colour button.
  /// </summary>
  [Guid("5D7F9B13-C4E6-4A8D-9F1B-3C5E7A9D1F99")]
  internal class RdkPlasterMaterialViewModel : RdkSectionViewModel
  {
    public RdkPlasterMaterialViewModel()
    {
      m_type_id = ContentUuids.PlasterMaterialType;
    }

    public override void DisplayData() { }
  }
}
