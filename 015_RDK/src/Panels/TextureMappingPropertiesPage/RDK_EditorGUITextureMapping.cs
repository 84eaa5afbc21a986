/*
 * Wraps Rhino render user-interface commands as Eto buttons and toolbar commands, defines a
 * tree-grid row for mapping channels, and provides a controller for the texture mapping properties
 * section. CommandButton and ToolBarCommand keep the wrapped command and forward clicks or
 * executes to its Execute. TextureMappingViewModel reads values through the reader properties and
 * changes them through the writer properties. Every setter in the controller uses a writer
 * property, calls one datasource setter, and then commits the same provider id it wrote to.
 * ChannelList fills ChannelItem rows from the channels datasource.
 */
using Rhino.UI;

namespace RDK.Panels.TextureMappingPropertiesPage 
{
  /// <summary>
  /// This class supports the buttons along the left and bottom edges of 
  /// the texture mapping properties panel.
  /// </summary>
  class CommandButton : Eto.Forms.Button
  {
      /// <summary>
      /// The wrapped command supplies the image, tooltip and Id, and is executed on every click.
      /// </summary>
      readonly Rhino.Render.UserInterfaceCommand m_cmd;
      /// <summary>
      /// The section is read only by EnableDisableButton, so it has to be ready to answer its
      /// enable queries when the constructor runs.
      /// </summary>
      readonly TextureMappingSection m_sec;

      public uint Id
      {
          // EnableDisableButton compares this value against fixed numbers to choose which enable
          // rule applies.
          get { return m_cmd.Id; }
      }

      public CommandButton(TextureMappingSection s, Rhino.Render.UserInterfaceCommand cmd)
      {
          m_sec = s;
          m_cmd = cmd;

          // The image is requested at 25x25 and the button is 30x30, which leaves 5 units of room
          // in each dimension around the image.
          Image = cmd.Image(new System.Drawing.Size(25, 25)).ToEto();

          Size = new Eto.Drawing.Size(30, 30);

          // Configure tooltip.
          ToolTip = cmd.ToolTipString();

          // The enabled state is computed once, here; nothing in this class computes it again, so
          // later changes to the section are not reflected.
          EnableDisableButton();
      }

      /// <summary>
      /// Each number appears in only one condition, so at most one rule sets Enabled. Any Id not
      /// listed keeps the button's default enabled state.
      /// </summary>
      void EnableDisableButton()
      {
          // Disable channel stuff.
          if (Id == 20 || Id == 30 || Id == 40 || Id == 50 || Id == 60 || Id == 70)
              Enabled = m_sec.EnableChannels;

          // Disable "Copy from object's material".
          if (Id == 104)
              Enabled = m_sec.OnlyObjects && m_sec.CanShowGrid && m_sec.MappingWidgetsInDocument;

          // Disable "New" AND "Copy from clipboard".
          if (Id == 10 || Id == 105)
              Enabled = (m_sec.SelectedObjectNum >= 1) && !m_sec.MappingWidget;

          // Disable "Copy to selected".
          if (Id == 100)
              Enabled = !m_sec.MappingWidget;

          // All three conditions must hold. For example, with NumbOfChannels at 0 the button is
          // disabled whatever Advanced and HasOCS are.
          if (Id == 101)
              Enabled = m_sec.NumbOfChannels > 0 && m_sec.Advanced && !m_sec.HasOCS;

          // Uses the same rule as Id 104, but without the MappingWidgetsInDocument requirement.
          if (Id == 80 || Id == 102)
              Enabled = m_sec.OnlyObjects && m_sec.CanShowGrid;

          if (Id == 103)
              Enabled = m_sec.MappingWidgetsInDocument;
      }

      /// <summary>
      /// Overrides the click so that a press also runs the wrapped command.
      /// </summary>
      protected override void OnClick(System.EventArgs e)
      {
          // The base call comes first, so Click event handlers run before the command executes.
          base.OnClick(e);
          m_cmd.Execute();
      }
  }

  /// <summary>
  /// Adapts a render command for Eto menus and toolbars, in the same way that CommandButton adapts
  /// one for buttons.
  /// </summary>
  class ToolBarCommand : Eto.Forms.Command
  {
    readonly Rhino.Render.UserInterfaceCommand m_cmd;

    public ToolBarCommand(Rhino.Render.UserInterfaceCommand cmd)
    {
      m_cmd = cmd;

      // Enabled is copied once at construction and is not refreshed from the command afterwards.
      Enabled = cmd.Enabled;
      ToolTip = cmd.ToolTipString();
      // Tag keeps the command Id so a toolbar holder can tell its commands apart.
      Tag = cmd.Id;
    }
    protected override void OnExecuted(System.EventArgs e)
    {
      base.OnExecuted(e);
      // Runs after the base call, so Executed handlers see the event before the command runs.
      m_cmd.Execute();     
    }
  }


  /// <summary>
  /// Help class to wrap ChannelItem to tree grid item. 
  /// </summary>
  class ChannelItem : Eto.Forms.TreeGridItem
  {
    /// <summary>
    /// The channel number, name and type are stored exactly as GetMappingChanNameAndType returns
    /// them. The number is kept as text, not as an int.
    /// </summary>
    string m_name;
    string m_type;
    string m_number;

    public string Number { get { return m_number; } set { m_number = value; } }
    public string Type { get { return m_type; } set { m_type = value; } }
    public string Name { get { return m_name; } set { m_name = value; } }
  }

  /// <summary>
  /// Controller class for texture mapping properties section. Contains data parts
  /// and methods for controlling code
  /// </summary>
  class TextureMappingViewModel : RDK.Controls.GenericController
  {
    /// <summary>
    /// The reader overload of GetData. The writer properties pass two extra true arguments, and
    /// those datasources are always followed by a Commit of the same provider id.
    /// </summary>
    public RDK.DataSources.TextureMapping TextureMappingReader
    {
      get
      {
        return GetData(Rhino.UI.Controls.DataSource.ProviderIds.TextureMapping) as RDK.DataSources.TextureMapping;
      }
    }
    public RDK.DataSources.TextureMapping TextureMappingWriter
    {
      get
      {
        return GetData(Rhino.UI.Controls.DataSource.ProviderIds.TextureMapping, true, true) as RDK.DataSources.TextureMapping;
      }
    }
    public RDK.DataSources.TextureMapping_Channels TextureMappingChannelsReader
    {
      get
      {
        return GetData(Rhino.UI.Controls.DataSource.ProviderIds.TextureMapping_Channels) as RDK.DataSources.TextureMapping_Channels;
      }
    }
    public RDK.DataSources.TextureMapping_Channels TextureMappingChannelsWriter
    {
      get
      {
        return GetData(Rhino.UI.Controls.DataSource.ProviderIds.TextureMapping_Channels, true, true) as RDK.DataSources.TextureMapping_Channels;
      }
    }
    public RDK.DataSources.TextureMapping_Mappings TextureMappingMappingsReader
    {
      get
      {
        return GetData(Rhino.UI.Controls.DataSource.ProviderIds.TextureMapping_Mappings) as RDK.DataSources.TextureMapping_Mappings;
      }
    }
    public RDK.DataSources.TextureMapping_Mappings TextureMappingMappingsWriter
    {
      get
      {
        return GetData(Rhino.UI.Controls.DataSource.ProviderIds.TextureMapping_Mappings, true, true) as RDK.DataSources.TextureMapping_Mappings;
      }
    }

    /// <summary>
    /// Passes straight through to the TextureMapping datasource. CommandButton and ToolBarCommand
    /// take individual UserInterfaceCommand objects.
    /// </summary>
    public RDK.DataSources.UserInterfaceCommandArray GetCommands()
    {
      var datasource = TextureMappingReader;
      return datasource.GetCommands();
    }

    /// <summary>
    /// The new object selection is written, then committed on the TextureMapping provider.
    /// </summary>
    public void SetSelection(Rhino.DocObjects.RhinoObject[] objs)
    {
      var datasource = TextureMappingWriter;
      datasource.SetObjectSelection(objs);

      Commit(Rhino.UI.Controls.DataSource.ProviderIds.TextureMapping);
    }

    public bool EnableMultipleChannels
    {
      get
      {
        var datasource = TextureMappingChannelsReader;
        return datasource.EnableMultipleMappingChannels();
      }
    }
    /// <summary>
    /// The getter uses the channels reader. The setter writes through the channels writer and
    /// commits the channels provider.
    /// </summary>
    public bool UseMultipleChannels
    {
      get
      {
        var datasource = TextureMappingChannelsReader;
        return datasource.UsingMultipleMappingChannels();
      }
      set
      {
        var datasource = TextureMappingChannelsWriter;
        datasource.SetUsingMultipleMappingChannels(value);

        Commit(Rhino.UI.Controls.DataSource.ProviderIds.TextureMapping_Channels);
      }
    }

    /// <summary>
    /// All three outputs are reset to empty strings first, so they stay empty in multiple-channel
    /// mode or when the display list is empty. Otherwise only the first listed channel is used; for
    /// a display list of [3, 5], channel 3 fills the outputs.
    /// </summary>
    public void GetMappingChanNameAndType(ref string chan, ref string name, ref string type)
    {
      chan = "";
      name = "";
      type = "";
      var datasource = TextureMappingChannelsReader;

      if (UseMultipleChannels == false)
      {
        Rhino.Runtime.InteropWrappers.SimpleArrayInt list = new Rhino.Runtime.InteropWrappers.SimpleArrayInt();
        datasource.GetChannelDisplayList(list);
        if (list.Count > 0)
        {
          var selected = list.ToArray();
          var id = selected[0];
          datasource.GetMappingChanNameAndType(id, ref chan, ref name, ref type);
        }
      }
    }

    public string Name
    {
      set
      {
        var datasource = TextureMappingMappingsWriter;
        datasource.SetName(value);

        Commit(Rhino.UI.Controls.DataSource.ProviderIds.TextureMapping_Mappings);
      }
      // Returns an empty string unless the datasource variant holds a String.
      get
      {
        string name = "";
        var datasource = TextureMappingMappingsReader;
        var stringvariant = datasource.Name();
        if (stringvariant.Type == Rhino.Render.Variant.VariantTypes.String)
          name = stringvariant.AsObject() as string;

        return name;
      }
    }

    public RDK.DataSources.TextureMapping_Types TextureMappingType
    {
      set
      {
        var datasource = TextureMappingMappingsWriter;
        datasource.SetType(value);

        Commit(Rhino.UI.Controls.DataSource.ProviderIds.TextureMapping_Mappings);
      }
      get
      {
        var datasource = TextureMappingMappingsReader;
        return datasource.Type();
      }
    }

    public RDK.DataSources.TextureMapping_Projs TextureMappingProjection
    {
      set
      {
        var datasource = TextureMappingMappingsWriter;
        datasource.SetProjection(value);

        Commit(Rhino.UI.Controls.DataSource.ProviderIds.TextureMapping_Mappings);
      }
      get
      {
        var datasource = TextureMappingMappingsReader;
        return datasource.Projection();
      }
    }

    public RDK.DataSources.TextureMapping_TexSpaces TextureMappingTextureSpace
    {
      set
      {
        var datasource = TextureMappingMappingsWriter;
        datasource.SetTextureSpace(value);

        Commit(Rhino.UI.Controls.DataSource.ProviderIds.TextureMapping_Mappings);
      }
      get
      {
        var datasource = TextureMappingMappingsReader;
        return datasource.TextureSpace();
      }
    }

    /// <summary>
    /// Builds a new collection on every get, with one ChannelItem per id in the channel display
    /// list, in list order. An empty display list gives an empty collection.
    /// </summary>
    public Eto.Forms.TreeGridItemCollection ChannelList
    {
      get
      {
        Eto.Forms.TreeGridItemCollection list_items = new Eto.Forms.TreeGridItemCollection();
        var datasource = TextureMappingChannelsReader;
        Rhino.Runtime.InteropWrappers.SimpleArrayInt sa = new Rhino.Runtime.InteropWrappers.SimpleArrayInt();
        datasource.GetChannelDisplayList(sa);

        foreach (int item in sa.ToArray())
        {
          string chan = "";
          string name = "";
          string type = "";

          datasource.GetMappingChanNameAndType(item, ref chan, ref name, ref type);

          ChannelItem titem = new ChannelItem()
          {
            Number = chan,
            Name = name,
            Type = type
          };
          list_items.Add(titem);
        }

        return list_items;
      }
    }

    /// <summary>
    /// Fills the array the caller supplies. The caller owns it and must create it before the call.
    /// </summary>
    public void GetSelectedChannel(Rhino.Runtime.InteropWrappers.SimpleArrayInt array)
    {
      var datasource = TextureMappingChannelsReader;
      datasource.GetChannelSelection(array);

    }
    /// <summary>
    /// The caller's array is handed to the writer, then the channels provider is committed.
    /// </summary>
    public void SetSelectedChannel(Rhino.Runtime.InteropWrappers.SimpleArrayInt array)
    {
      var datasource = TextureMappingChannelsWriter;
      datasource.SetChannelSelection(array);

      Commit(Rhino.UI.Controls.DataSource.ProviderIds.TextureMapping_Channels);
    }

    /// <summary>
    /// The on/off state is read from and written to the TextureMapping provider, not the channels
    /// provider.
    /// </summary>
    public bool EditChannelModeOn
    {
      get
      {
        var datasource = TextureMappingReader;
        return datasource.EditChannel_On();
      }
      set
      {
        var datasource = TextureMappingWriter;
        datasource.EditChannel_SetOn(value);
        Commit(Rhino.UI.Controls.DataSource.ProviderIds.TextureMapping);
      }
    }

    /// <summary>
    /// Writes the edit for channel chid with its new name and commits. The result is true in every
    /// case, so it does not report whether the edit took effect.
    /// </summary>
    public bool ExecuteEditChannel(int chid, string newName)
    {
      var datasource = TextureMappingWriter;
      datasource.EditChannel_Execute(chid, newName);

      Commit(Rhino.UI.Controls.DataSource.ProviderIds.TextureMapping);

      return true;
    }

    /// <summary>
    /// The ref parameter is overwritten with the datasource output; its incoming value is not read.
    /// The other Get methods for points behave the same way.
    /// </summary>
    public void GetXyzPos(ref Rhino.Geometry.Point3d point)
    {
      var datasource = TextureMappingMappingsReader;
      datasource.XyzPosition(out point);
    }
    public void SetXyzPos(Rhino.Geometry.Point3d point)
    {
      var datasource = TextureMappingMappingsWriter;
      datasource.SetXyzPosition(point);

      Commit(Rhino.UI.Controls.DataSource.ProviderIds.TextureMapping_Mappings);
    }

    public void GetXyzRot(ref Rhino.Geometry.Point3d point)
    {
      var datasource = TextureMappingMappingsReader;
      datasource.XyzRotation(out point);

    }
    public void SetXyzRot(Rhino.Geometry.Point3d point)
    {
      var datasource = TextureMappingMappingsWriter;
      datasource.SetXyzRotation(point);

      Commit(Rhino.UI.Controls.DataSource.ProviderIds.TextureMapping_Mappings);
    }

    public void GetXyzSize(ref Rhino.Geometry.Point3d point)
    {
      var datasource = TextureMappingMappingsReader;
      datasource.XyzSize(out point);
    }
    public void SetXyzSize(Rhino.Geometry.Point3d point)
    {
      var datasource = TextureMappingMappingsWriter;
      datasource.SetXyzSize(point);

      Commit(Rhino.UI.Controls.DataSource.ProviderIds.TextureMapping_Mappings);
    }

    /// <summary>
    /// Returns false unless the variant holds a Bool. ToBoolean is called with a null format
    /// provider, which a Bool conversion does not use.
    /// </summary>
    public bool LockXyzSizeOn()
    {
      var datasource = TextureMappingMappingsReader;
      var variant = datasource.LockXyzSizeOn();
      bool lock_on = false;
      if (variant.Type == Rhino.Render.Variant.VariantTypes.Bool)
        lock_on = variant.ToBoolean(null);
      return lock_on;
    }
    /// <summary>
    /// Writes the lock flag and commits the mappings provider. The getter above reads it back
    /// through the variant.
    /// </summary>
    public void SetLockXyzSizeOn(bool b)
    {
      var datasource = TextureMappingMappingsWriter;
      datasource.SetLockXyzSizeOn(b);

      Commit(Rhino.UI.Controls.DataSource.ProviderIds.TextureMapping_Mappings);
    }

    public void GetUvwOffset(ref Rhino.Geometry.Point3d point)
    {
      var datasource = TextureMappingMappingsReader;
      datasource.UvwOffset(out point);

    }
    public void SetUvwOffset(Rhino.Geometry.Point3d point)
    {
      var datasource = TextureMappingMappingsWriter;
      datasource.SetUvwOffset(point);

      Commit(Rhino.UI.Controls.DataSource.ProviderIds.TextureMapping_Mappings);
    }

    public void GetUvwRepeat(ref Rhino.Geometry.Point3d point)
    {
      var datasource = TextureMappingMappingsReader;
      datasource.UvwRepeat(out point);
    }
    public void SetUvwRepeat(Rhino.Geometry.Point3d point)
    {
      var datasource = TextureMappingMappingsWriter;
      datasource.SetUvwRepeat(point);

      Commit(Rhino.UI.Controls.DataSource.ProviderIds.TextureMapping_Mappings);
    }

    public void GetUvwRotation(ref Rhino.Geometry.Point3d point)
    {
      var datasource = TextureMappingMappingsReader;
      datasource.UvwRotation(out point);
    }
    public void SetUvwRotation(Rhino.Geometry.Point3d point)
    {
      var datasource = TextureMappingMappingsWriter;
      datasource.SetUvwRotation(point);

      Commit(Rhino.UI.Controls.DataSource.ProviderIds.TextureMapping_Mappings);
    }

    /// <summary>
    /// Follows the same rule as LockXyzSizeOn: any variant that is not a Bool reads as false.
    /// </summary>
    public bool LockUvwRepeatOn()
    {
      var datasource = TextureMappingMappingsReader;
      var variant = datasource.LockUvwRepeatOn();
      bool lock_on = false;
      if (variant.Type == Rhino.Render.Variant.VariantTypes.Bool)
        lock_on = variant.ToBoolean(null);
      return lock_on;
    }
    public void SetLockUvwRepeatOn(bool b)
    {
      var datasource = TextureMappingMappingsWriter;
      datasource.SetLockUvwRepeatOn(b);

      Commit(Rhino.UI.Controls.DataSource.ProviderIds.TextureMapping_Mappings);
    }

    /// <summary>
    /// Follows the same variant rule as the Name getter: an empty string unless the variant holds a
    /// String.
    /// </summary>
    public string CustomName()
    {
      string name = "";
      var datasource = TextureMappingMappingsReader;
      var stringvariant = datasource.CustomName();
      if (stringvariant.Type == Rhino.Render.Variant.VariantTypes.String)
        name = stringvariant.AsObject() as string;

      return name;
    }

    /// <summary>
    /// Reads from the TextureMapping provider and returns the flags without change.
    /// </summary>
    public RDK.DataSources.TextureMapping_OSCFlags ObjectSelectionContains()
    {
      var datasource = TextureMappingReader;
      return datasource.ObjectSelectionContains();
    }

    /// <summary>
    /// Both counts come from the mappings reader and are returned as the datasource gives them.
    /// </summary>
    public int NumMappingWidgets()
    {
      var datasource = TextureMappingMappingsReader;
      return datasource.NumMappingWidgets();
    }

    public int CountMappings()
    {
      var datasource = TextureMappingMappingsReader;
      return datasource.CountMappings();
    }

  }

}
