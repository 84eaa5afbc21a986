/*
 * Exposes the ground plane settings as bindable properties over the data providers of
 * GenericController. Every getter fetches the provider through the single-argument GetData and
 * returns false, 0, an empty vector or Guid.Empty when none is available. Every setter fetches it
 * through GetData(id, true, true), changes one value, then calls Commit with the same provider id;
 * most do this inside an NewUndoHelper scope named after the change. SelectContent and
 * SetGroundPlaneMaterial sync the material in opposite directions: one makes the ground plane's
 * material the content selection, the other assigns the selected content to the ground plane.
 */
using System;
using System.Runtime.CompilerServices;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Render;
using Rhino.UI.Controls;
using Eto.Forms;
using Rhino.UI;

namespace RDK.Panels.GroundPlane
{
  using RenderContent = Rhino.Render.RenderContent;
  class GroundPlaneViewModel : RDK.Controls.GenericController
  {
    public Rhino.Render.GroundPlane GroundPlaneReader
    {
      get
      {
        return GetData(DataSource.ProviderIds.GroundPlane) as Rhino.Render.GroundPlane;
      }
    }

    /// <summary>
    /// Fetched right before each change; every change made through it is followed by Commit on the
    /// GroundPlane provider id.
    /// </summary>
    public Rhino.Render.GroundPlane GroundPlaneWriter
    {
      get
      {
        return GetData(DataSource.ProviderIds.GroundPlane, true, true) as Rhino.Render.GroundPlane;
      }
    }

    public RenderContentCollection RenderContentCollectionSelectionReader
    {
      get
      {
        return GetData(DataSource.ProviderIds.ContentSelection) as RenderContentCollection;
      }
    }

    public RenderContentCollection RenderContentCollectionSelectionWriter
    {
      get
      {
        return GetData(DataSource.ProviderIds.ContentSelection, true, true) as RenderContentCollection;
      }
    }

    public RdkContentLookup RenderContentLookupReader
    {
      get
      {
        return GetData(DataSource.ProviderIds.ContentLookup) as RdkContentLookup;
      }
    }

    public RdkContentLookup RenderContentLookupWriter
    {
      get
      {
        return GetData(DataSource.ProviderIds.ContentLookup, true, true) as RdkContentLookup;
      }
    }


    public Guid MaterialInstanceId
    {
      get
      {
        Rhino.Render.GroundPlane groundPlane = this.GroundPlaneReader;
        return groundPlane == null ? Guid.Empty : groundPlane.MaterialInstanceId;
      }
    }

    public bool GroundPlaneOn
    {
      get
      {
        Rhino.Render.GroundPlane groundPlane = this.GroundPlaneReader;
        return groundPlane != null && groundPlane.Enabled;
      }
      set
      {
        // The undo scope opens before the writer is fetched; if the writer is null, the early
        // return still disposes the scope and nothing changes.
        using (NewUndoHelper(Localization.LocalizeString("Ground Plane on/off changed", 1129)))
        {
          Rhino.Render.GroundPlane groundPlane = this.GroundPlaneWriter;
          if (groundPlane == null) return;

          groundPlane.Enabled = value;
          Commit(DataSource.ProviderIds.GroundPlane);
        }
      }
    }

    public bool ShowUnderside
    {
      get
      {
        Rhino.Render.GroundPlane groundPlane = this.GroundPlaneReader;
        return groundPlane != null && groundPlane.ShowUnderside;
      }
      set
      {
        using (NewUndoHelper(Localization.LocalizeString("Ground Plane show underside changed", 1674)))
        {
          Rhino.Render.GroundPlane groundPlane = this.GroundPlaneWriter;
          if (groundPlane != null)
          {
            groundPlane.ShowUnderside = value;
            Commit(DataSource.ProviderIds.GroundPlane);
          }
        } 
      }
    }

    public bool AutoAltitude
    {
      get
      {
        Rhino.Render.GroundPlane groundPlane = this.GroundPlaneReader;
        return groundPlane != null && groundPlane.AutoAltitude;
      }
      set
      {
        using (NewUndoHelper(Localization.LocalizeString("Ground Plane auto-altitude changed", 1676)))
        {
          Rhino.Render.GroundPlane groundPlane = this.GroundPlaneWriter;
          if (groundPlane != null)
          {  
            // this.Altitude goes through the reader and its rounding, so an automatic altitude of
            // 0.003 is stored as exactly 0 once auto-altitude is turned off.
            if (value == false) // Turning off auto-altitude, we need to set the altitude back to its current value.
              groundPlane.Altitude = this.Altitude;
        
            groundPlane.AutoAltitude = value;
            Commit(DataSource.ProviderIds.GroundPlane);
          }
        }
      }
    }

    public bool ShadowOnly
    {
      get
      {
        Rhino.Render.GroundPlane groundPlane = this.GroundPlaneReader;
        return groundPlane != null && groundPlane.ShadowOnly;
      }
      set
      {
        using (NewUndoHelper(Localization.LocalizeString("Ground Plane show shadow only changed", 2073)))
        {
          Rhino.Render.GroundPlane groundPlane = this.GroundPlaneWriter;
          if (groundPlane != null)
          {
            groundPlane.ShadowOnly = value;
            Commit(DataSource.ProviderIds.GroundPlane);
          }
        }
      }
    }

    public double Altitude
    {
      get
      {
        Rhino.Render.GroundPlane groundPlane = this.GroundPlaneReader;
        if (groundPlane == null)
          return 0;

        var altitude = groundPlane.Altitude; 

        // Automatic altitude will not be visible to the user, so we don't want to show tiny derivative values
        // because of rounding or some other off-by-one precision error.
        if (Math.Abs(altitude) < 0.005)
          altitude = 0.0;

        return altitude;
      }
      set
      {
        using (NewUndoHelper(Localization.LocalizeString("Ground Plane altitude changed", 2074)))
        {
          Rhino.Render.GroundPlane groundPlane = this.GroundPlaneWriter;
          if (groundPlane != null)
          {
            groundPlane.Altitude = value;
            Commit(DataSource.ProviderIds.GroundPlane);
          }
        }
      }
    }

    public Vector2d TextureOffset
    {
      get
      {
        Rhino.Render.GroundPlane groundPlane = this.GroundPlaneReader;
        return groundPlane != null ? groundPlane.TextureOffset : new Vector2d();
      }
      set
      {
        // Unlike most setters here, this one and the TextureSize setter open no undo scope before
        // committing.
        Rhino.Render.GroundPlane groundPlane = this.GroundPlaneWriter;
        if (groundPlane != null)
        {
          groundPlane.TextureOffset = value;
          Commit(DataSource.ProviderIds.GroundPlane);
        }
      }
    }

    public Vector2d TextureSize
    {
      get
      {
        Rhino.Render.GroundPlane groundPlane = this.GroundPlaneReader;
        return groundPlane != null ? groundPlane.TextureSize : new Vector2d();
      }
      set
      {
        Rhino.Render.GroundPlane groundPlane = this.GroundPlaneWriter;
        if (groundPlane != null)
        {
          groundPlane.TextureSize = value;
          Commit(DataSource.ProviderIds.GroundPlane);
        }
      }
    }

    public double TextureRoatation
    {
      get
      {
        Rhino.Render.GroundPlane groundPlane = this.GroundPlaneReader;
        return groundPlane != null ? groundPlane.TextureRotation : 0;
      }
      set
      {
        using (NewUndoHelper(Localization.LocalizeString("Ground Plane texture rotation changed", 2076)))
        {
          Rhino.Render.GroundPlane groundPlane = this.GroundPlaneWriter;
          if (groundPlane != null)
          {
            groundPlane.TextureRotation = value;
            Commit(DataSource.ProviderIds.GroundPlane);
          }
        }
      }
    }

    public bool TextureSizeLocked
    {
      get
      {
        Rhino.Render.GroundPlane groundPlane = this.GroundPlaneReader;
        return groundPlane != null && groundPlane.TextureSizeLocked;
      }
      set
      {
        using (NewUndoHelper(Localization.LocalizeString("Ground Plane texture size locked changed", 2077)))
        {
          Rhino.Render.GroundPlane groundPlane = this.GroundPlaneWriter;
          if (groundPlane != null)
          {
            groundPlane.TextureSizeLocked = value;
            Commit(DataSource.ProviderIds.GroundPlane);
          }
        }
      }
    }

    public bool TextureOffsetLocked
    {
      get
      {
        Rhino.Render.GroundPlane groundPlane = this.GroundPlaneReader;
        return groundPlane != null && groundPlane.TextureOffsetLocked;
      }
      set
      {
        using (NewUndoHelper(Localization.LocalizeString("Ground Plane texture offset locked changed", 2078)))
        {
          Rhino.Render.GroundPlane groundPlane = this.GroundPlaneWriter;
          if (groundPlane != null)
          {
            groundPlane.TextureOffsetLocked = value;
            Commit(DataSource.ProviderIds.GroundPlane);
          }
        }
      }
    }

    /// <summary>
    /// Makes the ground plane's material the only selected content, unless the first item of the
    /// current selection already has that id. Only the first item is compared, and nothing changes
    /// when the lookup finds no content for the id.
    /// </summary>
    public void SelectContent()
    {
      Rhino.Render.GroundPlane groundPlane = this.GroundPlaneReader;
      if (groundPlane == null) return;

      RenderContentCollection rcc = this.RenderContentCollectionSelectionReader;
      if (rcc == null) return;

      Guid material_id = groundPlane.MaterialInstanceId;

      bool update_selection = true;

      using (ContentCollectionIterator rct = rcc.Iterator())
      {
        RenderContent existingContent = rct.First();
        if (existingContent != null)
        {
          RenderContent content = existingContent;
          if (content.Id == material_id)
            update_selection = false;
        }
      }

      if (update_selection)
      {
        RdkContentLookup lookup = this.RenderContentLookupReader;
        if (lookup != null)
        {
          RenderContent new_mat = lookup.LookUpContent(material_id);

          if (new_mat != null)
          {
            RenderContentCollection selectionWriter = this.RenderContentCollectionSelectionWriter;
            
            // The selection is cleared first, so afterwards it holds only the ground plane
            // material.
            selectionWriter.Clear();

            // The material is put into a temporary collection because Add takes a collection; the
            // using block disposes it after the commit.
            using (RenderContentCollection rcc2 = new RenderContentCollection())
            {
              rcc2.Append(new_mat);
              selectionWriter.Add(rcc2);

              Commit(DataSource.ProviderIds.ContentSelection);
            }
          }
        }
      }
    }

    /// <summary>
    /// The reverse of SelectContent: the id of the first selected content becomes the ground plane
    /// material. An empty selection yields Guid.Empty, which clears an assigned material; with no
    /// ground plane as well, both ids read Guid.Empty and nothing happens.
    /// </summary>
    public void SetGroundPlaneMaterial()
    {
      RenderContentCollection rcc = this.RenderContentCollectionSelectionReader;
      if (rcc == null) return;

      Guid selected_material_id = Guid.Empty;
      Guid current_ground_plane_material_id;

      using (ContentCollectionIterator rcci = rcc.Iterator())
      {
        RenderContent existingContent = rcci.First();
        // This reads the ground plane material through the property, so an absent ground plane
        // reads as Guid.Empty.
        current_ground_plane_material_id = this.MaterialInstanceId;
        if (existingContent != null) selected_material_id = existingContent.Id;
      }

      if (selected_material_id != current_ground_plane_material_id)
      {
        // Only add an undo action if the material is actually changing.

        using (NewUndoHelper(Localization.LocalizeString("Ground Plane material changed", 2079)))
        {
          Rhino.Render.GroundPlane writer = GroundPlaneWriter;
          if (writer != null)
          {
            // Assigns the id as it is, including Guid.Empty when the selection was empty.
            writer.MaterialInstanceId = selected_material_id;
            Commit(DataSource.ProviderIds.GroundPlane);
          }
        }
      }
    }
  }
}
