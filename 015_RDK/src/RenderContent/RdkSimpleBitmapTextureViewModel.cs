using System;
using System.IO;
using System.Runtime.InteropServices;

using Rhino.Render;
using static Rhino.UI.Controls.DataSource;
using EventArgs = System.EventArgs;

using Rhino.UI;

namespace RDK.RenderContent
{
  using DrawingColor = System.Drawing.Color;
  using DrawingBitmap = System.Drawing.Bitmap;
  // Simple Bitmap Texture replicates C++ CRhSimpleBitmapTextureDropDown.
  // It is largely mirrored from RdkBitmapTextureSection, however this is a reduced function class.

  // Interface model for BitmapTexture UI implementation.
  [Guid("5358A8D9-E4B3-4E3A-B963-F00C8724FAC9")]
  class RdkSimpleBitmapTextureViewModel : RDK.RenderContent.RdkSectionViewModel
  {
    string m_original_filename;
    string m_imageinfo;
    DrawingBitmap m_preview;
    bool? m_filter;

    uint m_doc_serial;    // index of the unique document

    public delegate void ItemImageUpdateHandler(object sender, EventArgs e);
    public event ItemImageUpdateHandler OnItemImageUpdate;

    public bool? Filter
    {
      get
      {
        return m_filter;
      }
      set
      {
        if (m_filter != value)
        {
          m_filter = value;
          OnPropertyChanged("Filter");
        }
      }
    }
    public string FoundFileName
    {
      get
      {
        if (ImageFileInfoReader != null)
          return ImageFileInfoReader.FoundFileName(m_doc_serial, m_original_filename);
        return "";
      }
    }

    public string OriginalFileName
    {
      get { return m_original_filename; }
      set { m_original_filename = value; }
    }

    public DrawingBitmap Preview
    {
      get { return m_preview; }
      set { m_preview = value; }
    }

    public string ImageInfo
    {
      get { return m_imageinfo; }
      set { m_imageinfo = value; }
    }

    public RdkSimpleBitmapTextureViewModel()
    {
      m_type_id = Rhino.Render.ContentUuids.SimpleBitmapTextureType;
    }


    /// <summary>
    /// Writes the filename to every selected texture and renames each after the file without
    /// extension inside one undo record; for example "C:\maps\brick.png" gives the name "brick".
    /// </summary>
    public void SetTextureFileName(string filename)
    {
      OriginalFileName = filename;
      var content_iterator = ContentSelectionForSetParamsWriter.Iterator();
      Rhino.Render.RenderContent content = content_iterator.First();
      using (NewUndoHelper(Localization.LocalizeString("Bitmap texture changed", 1314)))
      {
        while (content != null)
        {
          if (content is Rhino.Render.RenderTexture texture)
          {
            texture.SetParameter("filename", filename);
            texture.Name = Path.GetFileNameWithoutExtension(filename);
          }
          content = content_iterator.Next();
        }
        Commit(ProviderIds.ContentSelectionForSetParams);
      }
      // The iterator is disposed only after the commit completes.
      content_iterator?.Dispose();
    }

    /// <summary>
    /// <c>OnDataChanged</c>
    /// </summary>
    // Called when a provider's data has changed.
    // <param name="sender">
    // Object originating the event.
    // </param>
    // <param name="args">
    // Arguments containing contextual information.
    // </param>
    public override void OnDataChanged(Object sender, EventInfoArgs args)
    {
      if (args.DataType == ProviderIds.ImageFileInfo_V8)
      {
        DisplayImage();
      }
      base.OnDataChanged(sender, args);
    }

    public override void DisplayData()
    {
      UnRegisterControlEvents();
      try
      {
        var content_iterator = RenderContentCollectionReader.Iterator();
        Rhino.Render.RenderContent content = content_iterator?.First();
        if (content == null)
          return;

        // getting filename from the content
        m_doc_serial = content.DocumentAssoc.RuntimeSerialNumber;

        // The stored value is left null when the selected contents vary, which drives the
        // three-state checkbox.
        Filter = (bool?)GetValue<bool>("filter");

        var file_name = (string)GetValue<string>("filename");
        OriginalFileName = file_name;
        var color = (DrawingColor?)GetValue<DrawingColor>("transparent-color");
        var hasTranspColor = (bool?)GetValue<bool>("has-transparent-color");
        // The stored sensitivity is scaled by 100 before being passed on, so 0.25 becomes 25.
        const double factor = 100;
        double? transpColorSens;
        var directValue = (double?)GetValue<double>("transparent-color-sensitivity");
        if (directValue.HasValue)
          transpColorSens = factor * directValue.Value;
        else
          transpColorSens = null;
        var useAplhaChannel = (bool?)GetValue<bool>("use-alpha-channel");

        // Get image preview (and image info later after reading the file properly).
        // Keep this part synchrone for now.
        // Because of analysis of the transparency for the images containing
        // an alpha channel, for example, the previsualization of those images
        // can be quite lengthy and should be run in a task (especially when we are connected
        if (file_name != null)
          GetPreviewImage(m_doc_serial, file_name, hasTranspColor, transpColorSens, useAplhaChannel, color);
      }
      catch
      {
      }
      finally
      {
        RegisterControlEvents();
      }
    }

    /// <summary>
    /// Reloads only the image-related values when image file info changes, without touching the
    /// filter.
    /// </summary>
    void DisplayImage()
    {
      // Only get these for the texture
      var content_iterator = RenderContentCollectionReader.Iterator();
      Rhino.Render.RenderContent content = content_iterator?.First();
      if (content == null)
        return;

      var doc_serial = (uint)0;
      // The owning document is preferred; the associated document is used otherwise, and 0 remains
      // when neither exists.
      if (content.DocumentOwner != null)
        doc_serial = content.DocumentOwner.RuntimeSerialNumber;
      else
        if (content.DocumentAssoc != null)
        doc_serial = content.DocumentAssoc.RuntimeSerialNumber;

      var file_name = (string)GetValue<string>("filename");
      var color = (DrawingColor?)GetValue<DrawingColor>("transparent-color");
      var hasTranspColor = (bool?)GetValue<bool>("has-transparent-color");
      const double factor = 100;
      double? transpColorSens;
      var directValue = (double?)GetValue<double>("transparent-color-sensitivity");
      if (directValue.HasValue)
        transpColorSens = factor * directValue.Value;
      else
        transpColorSens = null;
      var useAplhaChannel = (bool?)GetValue<bool>("use-alpha-channel");

      // Get image preview (and image info later after reading the file properly).
      // Keep this part synchrone for now.
      // Because of analysis of the transparency for the images containing
      // an alpha channel, for example, the previsualization of those images
      // can be quite lengthy and should be run in a task (especially when we are connected
      if (file_name != null)
        GetPreviewImage(doc_serial, file_name, hasTranspColor, transpColorSens, useAplhaChannel, color);
    }

    // Get image preview (and image info later after reading the file properly).

    void GetPreviewImage(uint doc_serial, string filename, bool? bHasTransparentColor, double? dTransparentColorSensitivity, bool? bUseAlpha, DrawingColor? sys_color)
    {
      // A preview is fetched only when all three transparency values are known; otherwise Preview
      // keeps its previous value, while ImageInfo is always refreshed.
      if (sys_color.HasValue && bHasTransparentColor.HasValue && dTransparentColorSensitivity.HasValue)
        Preview = ImageFileInfoReader?.GetPreviewImage(doc_serial, filename);

      ImageInfo = ImageFileInfoReader?.GetImageInfo(doc_serial, filename);

      // Listeners are notified even when the reader is absent and both values may be null.
      OnImageUpdate();
    }

    void OnImageUpdate()
    {
      OnItemImageUpdate?.Invoke(this, new EventArgs());
    }

    protected override void UpdateDataSource(string memberName)
    {
      var content_iterator = ContentSelectionForSetParamsWriter.Iterator();
      // Only the Filter member is written back, and only when it is determined; a null (varying)
      // value is never written to contents.
      if (memberName.ToString().CompareTo("Filter") == 0 && Filter.HasValue)
      {
        Rhino.Render.RenderContent content = content_iterator.First();
        using (NewUndoHelper(Localization.LocalizeString("Filter changed", 337)))
        {
          while (content != null)
          {
            // Only contents of the simple bitmap texture type receive the filter parameter.
            if (content.TypeId.Equals(m_type_id))
              content.SetParameter("filter", Filter);
            content = content_iterator.Next();
          }
          Commit(ProviderIds.ContentSelectionForSetParams);
        }
        content_iterator?.Dispose();
      }
    }

    public override void Dispose()
    {
      base.Dispose();
    }
  }

}
