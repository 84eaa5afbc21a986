/*
 * Gives the UV editor panels typed access to mapping-mesh editor state held in native code, keyed
 * by a document's runtime serial number. Nearly every method forwards that serial to one native
 * call: getters return its value and setters pass a value through. Strings cross the boundary in a
 * StringWrapper whose text is copied out before the wrapper is disposed, lists are filled into a
 * caller-supplied native array, and colors are converted between Color4f and Eto colors. Only
 * CreateGridTextureContent works through the managed document, creating a texture content under an
 * undo record.
 */
using System;
using System.Runtime.InteropServices;

using Rhino;
using Rhino.UI;
using Rhino.DocObjects;
using Rhino.UI.Controls;

using Rhino.Display;
using Rhino.Geometry;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.Runtime.InteropWrappers;

using Color = System.Drawing.Color;
using Eto.Drawing;
using Eto.Forms;


namespace RDK.Panels.UVEditor
{
  using RenderContent = Rhino.Render.RenderContent;
  class MappingMeshEditorUtility
  {
    /// <summary>
    /// Serial passed to every native call; it is zero when the constructor received zero.
    /// </summary>
    public uint DocSerial { get { return m_doc_serial; } }

    private uint m_doc_serial;

    private RhinoDoc m_doc;
    /// <summary>
    /// A zero serial leaves both the serial and the document unset. The forwarding methods then
    /// still run with serial zero, while CreateGridTextureContent does nothing.
    /// </summary>
    public MappingMeshEditorUtility(uint doc_serial)
    {
      if (doc_serial != 0)
      {
        m_doc_serial = doc_serial;
        m_doc = RhinoDoc.FromRuntimeSerialNumber(m_doc_serial);
      }
    }

    public void CreateGridTextureContent()
    {
      // m_doc is null when the constructor received zero, so no content is created then.
      if (null != m_doc)
      {
        using (new RhinoDocUndoRecord(m_doc, Localization.LocalizeString("Create custom UV texture", 873)))//Undo record
        {
          RenderContent new_content = RenderContent.Create(m_doc, Rhino.Render.ContentUuids.GridTextureType);
          // The name is set inside a BeginChange/EndChange pair marked with the Program change
          // context.
          new_content.BeginChange(RenderContent.ChangeContexts.Program);
          new_content.Name = Localization.LocalizeString("UV Grid Texture", 874);
          new_content.EndChange();

          Guid custom_texture_id = CustomTextureUuid();
          // The new grid texture becomes the custom UV texture only when none is assigned yet. An
          // existing assignment is left alone, though the content is still created.
          if (custom_texture_id == Guid.Empty)
          {
            SetCustomTextureUuid(new_content.Id);
          }
        }

      }
    }

    public Guid CustomTextureUuid()
    {
      return UnsafeNativeMethods.MappingMeshEditor_CustomTextureUuid(m_doc_serial);
    }
    public void SetCustomTextureUuid(Guid uuidCustomTexture)
    {
      UnsafeNativeMethods.MappingMeshEditor_SetCustomTextureUuid(m_doc_serial, uuidCustomTexture);
    }
    public int TextureRectangleTransparency()
    {
      return UnsafeNativeMethods.MappingMeshEditor_TextureRectangleTransparency(m_doc_serial);
    }
    public void SetTextureRectangleTransparency(int transparency)
    {
      UnsafeNativeMethods.MappingMeshEditor_SetTextureRectangleTransparency(m_doc_serial, transparency);
    }
    public bool UseCustomTexture()
    {
      return UnsafeNativeMethods.MappingMeshEditor_UseCustomTexture(m_doc_serial);
    }
    public void SetUseCustomTexture(bool bUseCustomTexture)
    {
      UnsafeNativeMethods.MappingMeshEditor_SetUseCustomTexture(m_doc_serial, bUseCustomTexture);
    }
    /// <summary>
    /// Native code fills the caller's array through its pointer; the caller keeps the array, and
    /// this method does not dispose it.
    /// </summary>
    public void GetMaterialTextureUuids(SimpleArrayGuid array)
    {
      IntPtr constNonconstpointer = array.NonConstPointer();
      UnsafeNativeMethods.MappingMeshEditor_GetMaterialTextureUuids(m_doc_serial, constNonconstpointer);
    }

    /// <summary>
    /// The native side writes the name into the wrapper, and ToString copies it out before the
    /// using block disposes the wrapper. The id is passed by reference to the native call.
    /// </summary>
    public string GetMaterialTextureName(ref Guid textureUuid)
    {
      using (StringWrapper str = new StringWrapper())
      {
        IntPtr pStr = str.NonConstPointer;
        UnsafeNativeMethods.MappingMeshEditor_GetMaterialTextureName(m_doc_serial, ref textureUuid, pStr);
        return str.ToString();
      }
    }
    public Guid GetSelectedMaterialTextureUuid()
    {
      return UnsafeNativeMethods.MappingMeshEditor_GetSelectedMaterialTextureUuid(m_doc_serial);
    }
    public void SetSelectedMaterialTextureUuid(Guid uuidTexture)
    {
      UnsafeNativeMethods.MappingMeshEditor_SetSelectedMaterialTextureUuid(m_doc_serial, uuidTexture);
    }
    public bool HighlightSelected()
    {
      return UnsafeNativeMethods.MappingMeshEditor_HighlightSelected(m_doc_serial);
    }
    public void SetHighlightSelected(bool bEnable)
    {
      UnsafeNativeMethods.MappingMeshEditor_SetHighlightSelected(m_doc_serial, bEnable);
    }
    public bool ShowWireframe()
    {
      return UnsafeNativeMethods.MappingMeshEditor_ShowWireframe(m_doc_serial);
    }

    public void SetShowWireframe(bool bEnable)
    {
      UnsafeNativeMethods.MappingMeshEditor_SetShowWireframe(m_doc_serial, bEnable);
    }

    public bool RepeatTexture()
    {
      return UnsafeNativeMethods.MappingMeshEditor_RepeatTexture(m_doc_serial);
    }

    public void SetRepeatTexture(bool bEnable)
    {
      UnsafeNativeMethods.MappingMeshEditor_SetRepeatTexture(m_doc_serial, bEnable);
    }

    public bool AddUnusedTextureMeshes()
    {
      return UnsafeNativeMethods.MappingMeshEditor_AddUnusedTextureMeshes(m_doc_serial);
    }

    public void SetAddUnusedTextureMeshes(bool bEnable)
    {
      UnsafeNativeMethods.MappingMeshEditor_SetAddUnusedTextureMeshes(m_doc_serial, bEnable);
    }
    public bool GrayOutUnusedTextureMeshes()
    {
      return UnsafeNativeMethods.MappingMeshEditor_GrayOutUnusedTextureMeshes(m_doc_serial);
    }
    /// <summary>
    /// Fills the caller's integer array with the channel numbers the native editor reports; the
    /// array is not disposed here.
    /// </summary>
    public void MappingChannels(SimpleArrayInt array)
    {
      IntPtr constOrNonconstPointer = array.NonConstPointer();
      UnsafeNativeMethods.MappingMeshEditor_MappingChannels(m_doc_serial, constOrNonconstPointer);
    }
    public int SelectedMappingChannel()
    {
      return UnsafeNativeMethods.MappingMeshEditor_SelectedMappingChannel(m_doc_serial);
    }

    public void SetSelectedMappingChannel(int channel)
    {
      UnsafeNativeMethods.MappingMeshEditor_SetSelectedMappingChannel(m_doc_serial, channel);
    }
    /// <summary>
    /// The native call returns the availability flag and writes a message into the wrapper.
    /// sMessage is assigned whether the result is true or false, so callers can show it either way.
    /// The same pattern serves the edge, curve and constraint-removal checks below.
    /// </summary>
    public bool VertexConstraintsAvailable(out string sMessage)
    {
      bool rc = false;
      using (StringWrapper str = new StringWrapper())
      {
        IntPtr pStr = str.NonConstPointer;
        rc = UnsafeNativeMethods.MappingMeshEditor_VertexConstraintsAvailable(m_doc_serial, pStr);
        sMessage = str.ToString();
      }
      return rc;
    }
    public bool EdgeConstraintsAvailable(out string sMessage)
    {
      bool rc = false;
      using (StringWrapper str = new StringWrapper())
      {
        IntPtr pStr = str.NonConstPointer;
        rc = UnsafeNativeMethods.MappingMeshEditor_EdgeConstraintsAvailable(m_doc_serial, pStr);
        sMessage = str.ToString();
      }
      return rc;
    }
    public bool CurveConstraintsAvailable(out string sMessage)
    {
      bool rc = false;
      using (StringWrapper str = new StringWrapper())
      {
        IntPtr pStr = str.NonConstPointer;
        rc = UnsafeNativeMethods.MappingMeshEditor_CurveConstraintsAvailable(m_doc_serial, pStr);
        sMessage = str.ToString();
      }
      return rc;
    }

    public bool ConstraintsRemovalAvailable(out string sMessage)
    {
      bool rc = false;
      using (StringWrapper str = new StringWrapper())
      {
        IntPtr pStr = str.NonConstPointer;
        rc = UnsafeNativeMethods.MappingMeshEditor_ConstraintsRemovalAvailable(m_doc_serial, pStr);
        sMessage = str.ToString();
      }
      return rc;
    }

    /// <summary>
    /// The unwrap method ids fill the caller's array. Each id can be turned into a display name
    /// with GetUnwrapMethodName and passed to SetSelectedUnwrapMethod.
    /// </summary>
    public void GetUnwrapMethods(SimpleArrayGuid array)
    {
      IntPtr constNonconstpointer = array.NonConstPointer();
      UnsafeNativeMethods.MappingMeshEditor_GetUnwrapMethods(m_doc_serial, constNonconstpointer);
    }
    public string GetUnwrapMethodName(Guid method_key)
    {

      using (StringWrapper sw = new StringWrapper())
      {
        IntPtr pstr = sw.NonConstPointer;
        UnsafeNativeMethods.MappingMeshEditor_GetUnwrapMethodName(m_doc_serial, method_key, pstr);
        return sw.ToString();
      }
    }
    public Guid SelectedUnwrapMethod()
    {
      return UnsafeNativeMethods.MappingMeshEditor_SelectedUnwrapMethod(m_doc_serial);
    }
    public void SetSelectedUnwrapMethod(Guid method_key)
    {
      UnsafeNativeMethods.MappingMeshEditor_SetSelectedUnwrapMethod(m_doc_serial, method_key);
    }
    public bool AutomaticUnwrapping()
    {
      return UnsafeNativeMethods.MappingMeshEditor_AutomaticUnwrapping(m_doc_serial);
    }
    public void SetAutomaticUnwrapping(bool bOn)
    {
      UnsafeNativeMethods.MappingMeshEditor_SetAutomaticUnwrapping(m_doc_serial, bOn);
    }
    /// <summary>
    /// Eto colors are structs, so the result is written back through ref. Color4f and Eto colors
    /// both hold float channels, so R, G, B and A are copied without scaling; native (1, 0.5, 0, 1)
    /// becomes an Eto color with the same four values. The color is overwritten even when the
    /// native call returns false.
    /// </summary>
    public bool PrimaryTextureMeshColor(ref Eto.Drawing.Color color)
    {
      Color4f color4 = new Color4f();
      bool rc = UnsafeNativeMethods.MappingMeshEditor_PrimaryTextureMeshColor(m_doc_serial, ref color4);
      color.R = color4.R;
      color.G = color4.G;
      color.B = color4.B;
      color.A = color4.A;
      return rc;
    }
    public void SetPrimaryTextureMeshColor(Eto.Drawing.Color color)
    {
      // The Eto channels are copied straight into a Color4f, which is passed by reference as the
      // native signature takes it.
      Color4f color4 = new Color4f(color.R, color.G, color.B, color.A);
      UnsafeNativeMethods.MappingMeshEditor_SetPrimaryTextureMeshColor(m_doc_serial, ref color4);
    }

    /// <summary>
    /// Same conversion and write-back as PrimaryTextureMeshColor, applied to the secondary mesh
    /// color.
    /// </summary>
    public bool SecondaryTextureMeshColor(ref Eto.Drawing.Color color)
    {
      Color4f color4 = new Color4f();
      bool rc = UnsafeNativeMethods.MappingMeshEditor_SecondaryTextureMeshColor(m_doc_serial, ref color4);
      color.R = color4.R;
      color.G = color4.G;
      color.B = color4.B;
      color.A = color4.A;
      return rc;
    }

    public void SetSecondaryTextureMeshColor(Eto.Drawing.Color color)
    {
      Color4f color4 = new Color4f(color.R, color.G, color.B, color.A);
      UnsafeNativeMethods.MappingMeshEditor_SetSecondaryTextureMeshColor(m_doc_serial, ref color4);
    }


    /// <summary>
    /// Id of the native viewport; UVEditorView passes it to the ViewControl it embeds.
    /// </summary>
    public Guid UVEditorViewportUuid()
    {
      return UnsafeNativeMethods.MappingMeshEditor_UVEditorViewportUuid(m_doc_serial);
    }
    public void ResetZoom()
    {
      UnsafeNativeMethods.MappingMeshEditor_ResetZoom(m_doc_serial);
    }
    public void CaptureToClipboard()
    {
      UnsafeNativeMethods.MappingMeshEditor_CaptureToClipboard(m_doc_serial);
    }
    /// <summary>
    /// The file name is copied into a native string that lives only for the duration of the call;
    /// resolution is passed through unchanged.
    /// </summary>
    public void SaveAsBitmap(string filename, int resolution)
    {
      using (StringWrapper str = new StringWrapper(filename))
      {
        IntPtr pStr = str.NonConstPointer;
        UnsafeNativeMethods.MappingMeshEditor_SaveAsBitmap(m_doc_serial, pStr, resolution);
      }
    }

    public void TargetSelection()
    {
      UnsafeNativeMethods.MappingMeshEditor_ResetToSelectedObjects(m_doc_serial);
    }
  }
}
