/*
 * Backs an HDR texture editing section and its header Save As button. DisplayData detaches control
 * events, reads the document serial, file name, projections, multiplier, azimuth and altitude of
 * the current content, then loads a preview bitmap and image info and raises OnItemImageUpdate.
 * Edits go back through UpdateDataSource, which walks the selection writer, sets one parameter on
 * each content of the HDR texture type and commits the selection provider. HDRButtonHandler holds
 * a view model reference, shows a single button at index 0, asks natively for save parameters and
 * saves the first selected content as an image.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using Rhino.Render;
using Rhino.UI.Controls;
using static Rhino.UI.Controls.DataSource;
using EventArgs = System.EventArgs;
using Rhino.Runtime.InteropWrappers;
using RDK.Utilities;

namespace RDK.RenderContent
{
  /// <summary>
  /// Provider for accessing the file information on a background thread.
  /// </summary>
  [Guid("ABD2BA3D-1709-42D0-B32A-38AC4D868ABA")]
  class RdkHDRTextureViewModel : RdkSectionViewModel
  {
    private string m_original_filename;
    private string m_imageinfo;
    private Bitmap m_preview;
    private string m_input_projection;
    private string m_output_projection;
    private double? m_multiplier;
    private double? m_azimuth;
    private double? m_altitude;
    /// <summary>
    /// Document serial captured by DisplayData. FoundFileName pairs it with m_original_filename, so
    /// both reflect the last DisplayData or file name assignment.
    /// </summary>
    private uint m_doc_serial;

    public event ItemImageUpdateHandler OnItemImageUpdate;
    public delegate void ItemImageUpdateHandler(object sender, EventArgs e);

    /// <summary>Get the number of render contents in the collection.</summary>
    public int ContentCount
    {
      // Used by HDRButtonHandler to refuse saving when the selection is empty.
      get
      {
        return RenderContentCollectionReader.Count();
      }
    }

    /// <summary>Get the first render content in the collection.</summary>
    public Rhino.Render.RenderContent FirstRenderContent
    {
      get
      {
        // The iterator is disposed right after reading the first item. A null iterator yields a
        // null result instead of throwing.
        var iter = RenderContentCollectionReader.Iterator();
        var first = iter?.First();
        iter?.Dispose();
        return first;
      }
    }

    /// <summary>
    /// Get the found filename that is returned by the render engine after it's
    /// had a chance to go looking for the file.
    /// </summary>
    public string FoundFileName
    {
      // Returns an empty string, not null, when no image file info reader is available.
      get
      {
        if (ImageFileInfoReader != null)
          return ImageFileInfoReader.FoundFileName(m_doc_serial, m_original_filename);
        else
          return "";
      }
    }

    public string OriginalFileName
    {
      set
      {
        // The null branch exists because Equals cannot be called on a null field. Two nulls leave
        // the field alone. Unlike the projection setters, no change notification is raised here.
        if (m_original_filename == null || value == null)
        {
          if (m_original_filename != value)
          {
            m_original_filename = value;
          }

          return;
        }

        if (!m_original_filename.Equals(value))
          m_original_filename = value;
      }
      get
      {
        return m_original_filename;
      }
    }

    public Bitmap Preview
    {
      get
      {
        return m_preview;
      }
      set
      {
        m_preview = value;
      }
    }

    public string ImageInfo
    {
      set
      {
        if (m_imageinfo == null || value == null)
        {
          if (m_imageinfo != value)
          {
            m_imageinfo = value;
          }
          return;
        }

        if (!m_imageinfo.Equals(value))
          m_imageinfo = value;
      }
      get
      {
        return m_imageinfo;
      }
    }

    public string InputProjection
    {
      set
      {
        // Notifies only on a real change, whether to or from null, or between different strings.
        // Setting the same text again raises no InputProjection notification.
        if (m_input_projection == null || value == null)
        {
          if (m_input_projection != value)
          {
            m_input_projection = value;
            OnPropertyChanged("InputProjection");
          }
          return;
        }

        if (!m_input_projection.Equals(value))
        {
          m_input_projection = value;
          OnPropertyChanged("InputProjection");
         }
      }
      get
      {
        return m_input_projection;
      }
    }

    public string OutputProjection
    {
      set
      {
        if (m_output_projection == null || value == null)
        {
          if (m_output_projection != value)
          {
            m_output_projection = value;
            OnPropertyChanged("OutputProjection");
          }
          return;
        }

        if (!m_output_projection.Equals(value))
        {
          m_output_projection = value;
          OnPropertyChanged("OutputProjection");
        }
      }
      get
      {
        return m_output_projection;
      }
    }


    public double? Multiplier
    {
      set
      {
        // If either side is null, plain nullable equality decides. For example, null to 2.0
        // assigns and notifies, while null to null does nothing. When both have values, values the
        // utility deems equal at four digits count as unchanged and raise no notification.
        if (!value.HasValue || !m_multiplier.HasValue)
        {
          if (!(m_multiplier == value))
          {
            m_multiplier = value;
            OnPropertyChanged("Multiplier");
          }
          return;
        }

        if (!RDK.Utilities.RdkUtilities.Equals4DigitPrecision((double)value, (double)m_multiplier))
        {
          m_multiplier = value;
          OnPropertyChanged("Multiplier");
        }
      }
      get
      {
        return m_multiplier;
      }

    }
    public double? Azimuth
    {
      set
      {
        if (!value.HasValue || !m_azimuth.HasValue)
        {
          if (!(m_azimuth == value))
          {
            m_azimuth = value;
            OnPropertyChanged("Azimuth");
          }
          return;
        }

        if (!RDK.Utilities.RdkUtilities.Equals4DigitPrecision((double)value, (double)m_azimuth))
        {
          m_azimuth = value;
          OnPropertyChanged("Azimuth");
        }
      }
      get
      {
        return m_azimuth;
      }
    }

    public double? Altitude
    {
      set
      {
        if (!value.HasValue || !m_altitude.HasValue)
        {
          if (!(m_altitude == value))
          {
            m_altitude = value;
            OnPropertyChanged("Altitude");
          }
          return;
        }

        if (!RDK.Utilities.RdkUtilities.Equals4DigitPrecision((double)value, (double)m_altitude))
        {
          m_altitude = value;
          OnPropertyChanged("Altitude");
        }
      }
      get
      {
        return m_altitude;
      }
    }

    /// <summary>Public constructor.</summary>
    public RdkHDRTextureViewModel()
    {
      // UpdateDataSource compares each content's TypeId with this id, so only HDR textures in a
      // mixed selection receive edits.
      m_type_id = ContentUuids.HDRTextureType;
    }

    /// <summary>
    /// A data provider sent a data changed event to the foreground, the event args
    /// directed all impacted views to call DisplayData on the view models.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    public override void OnDataChanged(object sender, EventInfoArgs args)
    {
      // Only image file info updates trigger a reload of the preview and image info. The base
      // handler still runs for every event.
      if (args.DataType == ProviderIds.ImageFileInfo_V8)
      {
        DisplayImage();
      }

      base.OnDataChanged(sender, args);
    }

    /// <summary>
    /// Public function to set the texture filename.
    /// </summary>
    /// <param name="filename"></param>
    public void SetTextureFileName(string filename)
    {
      // Stored first so FoundFileName can resolve the new name even before the next DisplayData.
      OriginalFileName = filename;

      var collection = ContentSelectionForSetParamsWriter;
      var iter = collection.Iterator();
      var content = iter.First();

      // The parameter edits and the Commit all happen inside this undo helper's scope.
      using(NewUndoHelper(Localization.LocalizeString("HDR texture changed", 1283)))
      {
        while (content != null)
        {
          // Every RenderTexture in the selection is changed here, without the type id filter that
          // UpdateDataSource applies.
          var rendertexture = content as RenderTexture;
          if (rendertexture != null)
          {
            rendertexture.SetParameter("filename", filename);
            // The texture is renamed after the file. For example, "studio.hdr" becomes "studio".
            rendertexture.Name = System.IO.Path.GetFileNameWithoutExtension(filename);
          }
          content = iter.Next();
        }

        Commit(ProviderIds.ContentSelectionForSetParams);
      }

      iter?.Dispose();
    }

    /// <summary>
    /// Called to update this view model with the currently selected collection of content.
    /// This function is called from the data provider on a background thread.
    /// </summary>
    public override void DisplayData()
    {
      // Control events stay detached while the setters below run. The finally block reattaches
      // them even if a read throws, which the empty catch swallows.
      UnRegisterControlEvents();
      try
      {
        string file_name = "";
        // The serial is kept in m_doc_serial for later FoundFileName lookups.
        m_doc_serial = GetDocSerialAndFilename(ref file_name);
        OriginalFileName = file_name;

        InputProjection = (string)this.GetValue<string>("input-projection", false, "");
        OutputProjection = (string)this.GetValue<string>("output-projection", false, "");
        // Each value is read into a nullable field through the property setters, so notifications
        // fire only for values that differ under those setters' rules.
        Multiplier = (double?)this.GetValue<double>("multiplier", false, "");
        Azimuth = (double?)this.GetValue<double>("azimuth", false, "");
        Altitude = (double?)this.GetValue<double>("altitude", false, "");

        DisplayImage();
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
    /// Get the image for preview and image info.
    /// </summary>
    private void DisplayImage()
    {
      string file_name = "";
      // Serial and name are fetched again rather than taken from the stored fields, so the method
      // also works when called from OnDataChanged. Only a null name skips the request. An empty
      // name is still passed on.
      var doc_serial = GetDocSerialAndFilename(ref file_name);
      if(file_name != null)
      {
        GetPreviewImage(doc_serial, file_name);
      }
    }

    /// <summary>
    /// Get the image for preview.
    /// </summary>
    private void GetPreviewImage(uint doc_serial, string filename)
    {
      // Without a reader, both Preview and ImageInfo become null, and listeners are still told the
      // image changed.
      Preview = ImageFileInfoReader?.GetPreviewImage(doc_serial, filename);
      ImageInfo = ImageFileInfoReader?.GetImageInfo(doc_serial, filename);

      OnImageUpdate();
    }

    private void OnImageUpdate()
    {
      // With no subscribers the event is null, so the method returns instead of invoking it.
      if (OnItemImageUpdate == null)
        return;

      OnItemImageUpdate(this, new EventArgs());
    }

    /// <summary>
    /// Called from the base class to update the render content's values using the
    /// data provider contained within the base class.
    /// </summary>
    /// <param name="memberName"></param>
    protected override void UpdateDataSource(string memberName)
    {
      var collection = ContentSelectionForSetParamsWriter;
      // One iterator serves whichever member name matches. Each branch restarts it with First, and
      // the names are distinct, so at most one branch runs.
      var iter = collection.Iterator();

      if (memberName.ToString().CompareTo("InputProjection") == 0)
      {

        // A null value returns before any content is touched or committed.
        if (InputProjection == null)
          return;

        var content = iter.First();

        using(NewUndoHelper(Localization.LocalizeString("HDR input projection changed", 457)))
        {
          while (content != null)
          {
            if (content.TypeId.Equals(m_type_id))
            {
              // The string is written as is to every matching content, and Commit then pushes the
              // whole selection through the set-params provider.
              content.SetParameter("input-projection", InputProjection);
            }
            content = iter.Next();
          }

          Commit(ProviderIds.ContentSelectionForSetParams);
        }

        iter?.Dispose();
      }

      if (memberName.ToString().CompareTo("OutputProjection") == 0)
      {
        if (OutputProjection == null)
          return;

        var content = iter.First();

        using(NewUndoHelper(Localization.LocalizeString("HDR output projection changed", 458)))
        {
          while (content != null)
          {
            if (content.TypeId.Equals(m_type_id))
            {
              content.SetParameter("output-projection", OutputProjection);
            }

            content = iter.Next();
          }

          Commit(ProviderIds.ContentSelectionForSetParams);
        }

        iter?.Dispose();
      }

      if (memberName.ToString().CompareTo("Multiplier") == 0)
      {
        // A cleared multiplier is not written. Only a value that is present reaches the contents.
        if (!Multiplier.HasValue)
          return;

        var content = iter.First();

        while (content != null)
        {
          if (content.TypeId.Equals(m_type_id))
          {
            // The nullable property itself is passed as the parameter value. It is known to hold a
            // value after the check above.
            content.SetParameter("multiplier", Multiplier);
          }

          content = iter.Next();
        }

        Commit(ProviderIds.ContentSelectionForSetParams);
        iter?.Dispose();
      }

      if (memberName.ToString().CompareTo("Azimuth") == 0)
      {
        if (!Azimuth.HasValue)
          return;

        var content = iter.First();

        using(NewUndoHelper(Localization.LocalizeString("HDR azimuth changed", 460)))
        {
          while (content != null)
          {
            if (content.TypeId.Equals(m_type_id))
            {
              // Azimuth and altitude follow the same pattern, each inside its own undo helper
              // scope.
              content.SetParameter("azimuth", Azimuth);
            }

            content = iter.Next();
          }

          Commit(ProviderIds.ContentSelectionForSetParams);
        }

        iter?.Dispose();
      }

      if (memberName.ToString().CompareTo("Altitude") == 0)
      {
        if (!Altitude.HasValue)
          return;

        var content = iter.First();

        using(NewUndoHelper(Localization.LocalizeString("HDR altitude changed", 461)))
        {
          while (content != null)
          {
            if (content.TypeId.Equals(m_type_id))
            {
              content.SetParameter("altitude", Altitude);
            }

            content = iter.Next();
          }

          Commit(ProviderIds.ContentSelectionForSetParams);
        }

        iter?.Dispose();
      }
    }

    /// <summary>
    /// Dispose of this view model.
    /// </summary>
    public override void Dispose()
    {
      base.Dispose();
    }
  }

  /// <summary>
  /// Implementation of custom button functions.
  /// </summary>
  class HDRButtonHandler : Rhino.UI.Controls.IHeaderButtonHandler
  {
    /// <summary>
    /// Public field assigned from outside. OnButtonClicked returns false while it is null.
    /// </summary>
    public RdkHDRTextureViewModel m_vm;

    public void DeleteThis()
    {
      // Nothing to do here.
    }

    /// <summary>
    /// Implementation of the header button functions and tooltips.
    /// </summary>
    /// <param name="index"></param>
    /// <param name="iconOut"></param>
    /// <param name="sToolTipOut"></param>
    /// <returns></returns>
    public bool ButtonDetails(int index, ref Bitmap iconOut, ref string sToolTipOut)
    {
      // Only index 0 has a button. Returning false for other indices tells the caller there is
      // nothing to show.
      if (index == 0)
      {
        sToolTipOut = Localization.LocalizeString("Save As...", 455);
        var svg = ImageResources.SvgFromResourceId(Rhino.Resources.ResourceIds.Svg_SaveSvg, typeof(ImageResources).Assembly);
        // The save icon is rendered from SVG at 16 by 16 pixels.
        iconOut = DrawingUtilities.BitmapFromSvg(svg, 16, 16);
        return true; // display the button

      }
      return false;
    }

    /// <summary>
    /// Handle button click. Implementation of header button functions OnClick.
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public bool OnButtonClicked(int index)
    {
      if (index == 0)
      {
        // Validate the viewmodel and the HDR environment before we do anything.
        if (m_vm == null)
          return false;

        if (m_vm.ContentCount == 0)
          return false;

        // The HDR and EXR include flags are combined into one mask for the native save prompt.
        uint flags = (uint)(ImageIncludeFlag.rdk_psi_IncludeHDR | ImageIncludeFlag.rdk_psi_IncludeEXR);

        int index_out = 0;
        int width_out = 0;
        int height_out = 0;
        string file_name_out = "";
        bool success = false;

        using(var sh = new StringHolder())
        {
          // The native prompt writes the chosen path into the StringHolder buffer. It is copied to
          // a managed string before the holder is disposed at the end of the using block.
          IntPtr pStringOut = sh.NonConstPointer();
          success = UnsafeNativeMethods.RdkPromptForSaveImageFileParams(pStringOut, ref index_out, ref width_out, ref height_out, flags);
          file_name_out = sh.ToString();
        }

        // A false result, as when the prompt is declined, ends the click without saving.
        if (!success)
          return false;

        // Only the first content is saved, even when several are selected. It must be a
        // RenderTexture to have SaveAsImage.
        var content = m_vm.FirstRenderContent;
        if(content == null)
          return false;

        var texture = content as Rhino.Render.RenderTexture;
        if(texture == null)
          return false;

        // Attempt to save out the image.
        if (!texture.SaveAsImage(file_name_out, width_out, height_out, index_out)) 
        {
          MessageBox.Show(Localization.LocalizeString("Failed to save file", 1282));
        }

        // The click counts as handled once a save was attempted, even if it failed and the message
        // box was shown.
        return true;
      }
      return false;
    }

    /// <summary>
    /// Implementation of header button functions rect.
    /// </summary>
    /// <param name="index"></param>
    /// <param name="rectHeader"></param>
    /// <returns></returns>
    public Rectangle ButtonRect(int index, Rectangle rectHeader)
    {
      // The same 20 by 20 rectangle at the origin is returned for every index, regardless of the
      // header rectangle.
      return new Rectangle(0, 0, 20, 20);
    }
  }
}
