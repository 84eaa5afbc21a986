using System;
using System.Runtime.InteropServices;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Runtime.InteropWrappers;
using Rhino.UI;
using Rhino.UI.Forms;
using Rhino.UI.Runtime;

namespace Commands.Commands
{
  /// <summary>
  /// Callback used by native code to show the block properties dialog for an insert operation. The
  /// returned int is the dialog's Result cast to int.
  /// </summary>
  class ShowBlockProperties
  {
    internal delegate int ShowBlockPropertiesCallback(IntPtr hWndParent, IntPtr argsPointer);
    /// <summary>
    /// Kept in a static field so the delegate stays reachable for as long as native code may call
    /// it.
    /// </summary>
    internal static ShowBlockPropertiesCallback ShowBlockPropertiesWindow = OnShowBlockProperties;

    private static int OnShowBlockProperties(IntPtr hWndParent, IntPtr argsPointer)
    {
      // Create a new InsertCommandArguments wrapper for the pointer.  We pass
      // false for the autoDelete argument to indicate that the wrapper does not
      // own the pointer.

      InsertCommandArguments args = new InsertCommandArguments(argsPointer, false);
      ViewModels.InsertInstanceCommandOptions options = new ViewModels.InsertInstanceCommandOptions(args);
      RhinoDoc doc = options.Document;

      // Query the user for the new block name.
      var vm = new ViewModels.BlockPropertiesViewModel(doc, string.Empty, options, true);
      // The view model writes its edits to vm.CommandArgs. The native args change only when the
      // dialog succeeds.
      var dlg = UI.BlockPropertiesPanel.CreateDialog(vm, false);

      // Obtain an Eto window for the parent value.  If no parent is provided, use 
      // the Rhino MainWindow.  This will allow us to create modal dialogs that will
      // be parented properly.
      Window parent;
      // A zero handle means native code supplied no owner window.
      if (hWndParent == IntPtr.Zero)
      {
        parent = RhinoEtoApp.MainWindow;
      }
      else
      {
        parent = PlatformServiceProvider.Service.GetEtoWindow(hWndParent);
      }

      // Show the dialog.
      Rhino.Commands.Result result = dlg.ShowModal(parent);

      // Copy the results into the args if the user pressed OK.
      if (result == Rhino.Commands.Result.Success)
      {
        // On cancel or failure the native args are left exactly as they were passed in.
        vm.CommandArgs.CopyTo(args);
      }

      return (int)result;
    }
  }

  /// <summary>
  /// Managed view of a native insert-command argument object. Every property reads or writes the
  /// native object directly, and the m_ string fields only cache the last value read or set.
  /// </summary>
  internal class InsertCommandArguments: IDisposable
  {
    string m_block_name;
    string m_block_description;
    string m_url;
    string m_url_description;
    string m_source_archive;

    IntPtr m_pointer;

    /// <summary>
    /// True when this wrapper created the pointer and must delete it. Wrappers built around a
    /// pointer owned by native code pass false.
    /// </summary>
    readonly bool m_auto_delete = true;


    /// <summary>
    /// Initializes a new instance of the <see cref="InsertCommandArguments"/> class
    /// with default values.
    /// </summary>
    public InsertCommandArguments()
    {
      // A zero source pointer creates native args with default values.
      m_pointer = UnsafeNativeMethods.CRhinoInsertCommandArgs_New(IntPtr.Zero);
    }

    internal InsertCommandArguments(IntPtr pointer, bool autoDelete)
    {
      m_pointer = pointer;
      // When autoDelete is false, Dispose and the finalizer leave the native object alone.
      m_auto_delete = autoDelete;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="InsertCommandArguments"/> class,
    /// copying the values from the <see cref="InsertCommandArguments"/> argument.
    /// </summary>
    /// <param name="source">Contains values to copy.</param>
    /// <exception cref="ArgumentException" />
    public InsertCommandArguments(InsertCommandArguments source)
    {
      if (source == null)
        throw new ArgumentException("source can not be null");

      IntPtr const_ptr_this = source.ConstPointer;
      // The new native object is a copy, so this instance owns it and deletes it on Dispose.
      m_pointer = UnsafeNativeMethods.CRhinoInsertCommandArgs_New(const_ptr_this);
    }

    /// <summary>
    /// Copy the values from the <see cref="InsertCommandArguments"/> argument to this instance.
    /// </summary>
    /// <param name="source">Source.</param>
    public void CopyFrom(InsertCommandArguments source)
    {
      if (source == null)
        throw new ArgumentException("source can not be null");

      IntPtr const_ptr_source = source.ConstPointer;
      IntPtr ptr_this = NonConstPointer;
      UnsafeNativeMethods.CRhinoInsertCommandArgs_CopyFrom(const_ptr_source, ptr_this);
    }

    #region IDisposable Support
    /// <summary>
    /// Disposes of this instance.  Any other objects that reference this 
    /// instance after the call to <see cref="Dispose()"/> will produce
    /// undefined behavior.
    /// </summary>
    /// <exception cref="T:System.Exception" />
    public void Dispose()
    {
      Dispose(true);
    }

    /// <summary>
    /// Finalizer.
    /// </summary>
    ~InsertCommandArguments()
    {
      Dispose(false);
    }

    /// <summary>
    /// Dispose of any owned resources.
    /// </summary>
    /// <param name="disposing">
    /// True if the dispose was called explicitly, false it was called by
    /// the garbage collector thread.
    /// </param>
    /// <exception cref="T:System.Exception" />
    public virtual void Dispose(bool diposing)
    {
      // Borrowed pointers are never freed here, because native code still owns them.
      if (m_auto_delete == false)
        return;

      IntPtr ptr = NonConstPointer;
      UnsafeNativeMethods.CRhinoInsertCommandArgs_Delete(ptr);
      // Zeroed after deletion so this wrapper no longer holds the freed address.
      m_pointer = IntPtr.Zero;
    }
    #endregion


    /// <summary>
    /// Gets or set a Block Name.
    /// </summary>
    public string BlockName
    {
      get
      {
        IntPtr ptr_this = ConstPointer;
        using (var sh = new StringHolder())
        {
          IntPtr output = sh.NonConstPointer();

          UnsafeNativeMethods.CRhinoInsertCommandArgs_GetString(
              ptr_this,
              output,
              UnsafeNativeMethods.InsertCommandArgsStringConsts.BlockName
              );

          // Every get re-reads the native string and overwrites the cached field. Changes made on
          // the native side are therefore seen.
          m_block_name = sh.ToString();
        }
        return m_block_name;
      }
      set
      {
        m_block_name = value;
        IntPtr ptr_this = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetString(
            ptr_this,
            m_block_name,
            UnsafeNativeMethods.InsertCommandArgsStringConsts.BlockName);
      }
    }

    /// <summary>
    /// Gets or set a Block Description.
    /// </summary>
    public string BlockDescription
    {
      get
      {
        IntPtr ptr_this = ConstPointer;
        using (var sh = new StringHolder())
        {
          IntPtr output = sh.NonConstPointer();

          UnsafeNativeMethods.CRhinoInsertCommandArgs_GetString(
              ptr_this,
              output,
              UnsafeNativeMethods.InsertCommandArgsStringConsts.BlockDescription
              );

          m_block_description = sh.ToString();
        }
        return m_block_description;
      }
      set
      {
        m_block_description = value;
        IntPtr ptr_this = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetString(
            ptr_this,
            m_block_description,
            UnsafeNativeMethods.InsertCommandArgsStringConsts.BlockDescription);

      }
    }

    /// <summary>
    /// Gets or set a Url name.
    /// </summary>
    public string Url
    {
      get
      {
        IntPtr ptr_this = ConstPointer;
        using (var sh = new StringHolder())
        {
          IntPtr output = sh.NonConstPointer();

          UnsafeNativeMethods.CRhinoInsertCommandArgs_GetString(
              ptr_this,
              output,
              UnsafeNativeMethods.InsertCommandArgsStringConsts.Url
              );

          m_url = sh.ToString();
        }
        return m_url;
      }
      set
      {
        m_url = value;
        IntPtr ptr_this = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetString(
            ptr_this,
            m_url,
            UnsafeNativeMethods.InsertCommandArgsStringConsts.Url);

      }
    }

    /// <summary>
    /// Gets or set a Url description.
    /// </summary>
    public string UrlDescription
    {
      get
      {
        IntPtr ptr_this = ConstPointer;
        using (var sh = new StringHolder())
        {
          IntPtr output = sh.NonConstPointer();

          UnsafeNativeMethods.CRhinoInsertCommandArgs_GetString(
              ptr_this,
              output,
              UnsafeNativeMethods.InsertCommandArgsStringConsts.UrlDescription
              );

          m_url_description = sh.ToString();
        }
        return m_url_description;
      }
      set
      {
        m_url_description = value;
        IntPtr ptr_this = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetString(
            ptr_this,
            m_url_description,
            UnsafeNativeMethods.InsertCommandArgsStringConsts.UrlDescription);
      }
    }

    /// <summary>
    /// Gets or set the Sourceq archives path.
    /// </summary>
    public string SourceArchive
    {
      get
      {
        IntPtr ptr_this = ConstPointer;
        using (var sh = new StringHolder())
        {
          IntPtr output = sh.NonConstPointer();

          UnsafeNativeMethods.CRhinoInsertCommandArgs_GetString(
              ptr_this,
              output,
              UnsafeNativeMethods.InsertCommandArgsStringConsts.SourceArchive
              );

          m_source_archive = sh.ToString();
        }
        return m_source_archive;
      }
      set
      {
        m_source_archive = value;
        IntPtr ptr_this = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetString(
            ptr_this,
            m_source_archive,
            UnsafeNativeMethods.InsertCommandArgsStringConsts.SourceArchive);

      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether dropping file on Rhino.
    /// </summary>
    public bool DroppingFileOnRhino
    {
      get
      {
        IntPtr ptr_this = ConstPointer;
        bool rc = UnsafeNativeMethods.CRhinoInsertCommandArgs_GetBool(
            ptr_this,
            false,
            UnsafeNativeMethods.InsertCommandArgsBoolConsts.DroppingFileOnRhino);

        return rc;
      }
      set
      {
        IntPtr ptr_this = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetBool(
            ptr_this,
            value,
            UnsafeNativeMethods.InsertCommandArgsBoolConsts.DroppingFileOnRhino);
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to insert insert source archive.
    /// </summary>
    public bool InsertSourceArchive
    {
      get
      {
        IntPtr ptr_this = ConstPointer;
        bool rc = UnsafeNativeMethods.CRhinoInsertCommandArgs_GetBool(
            ptr_this,
            false,
            UnsafeNativeMethods.InsertCommandArgsBoolConsts.InsertSourceArchive);

        return rc;
      }
      set
      {
        IntPtr ptr_this = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetBool(
            ptr_this,
            value,
            UnsafeNativeMethods.InsertCommandArgsBoolConsts.InsertSourceArchive);
      }
    }

    /// <summary>
    /// Gets or sets a value indicatin whether to prompt insertion point.
    /// </summary>
    public bool PromptInsertionPoint
    {
      get
      {
        IntPtr ptr_this = ConstPointer;
        bool rc = UnsafeNativeMethods.CRhinoInsertCommandArgs_GetBool(
            ptr_this,
            false,
            UnsafeNativeMethods.InsertCommandArgsBoolConsts.PromptInsertionPoint);

        return rc;
      }
      set
      {
        IntPtr ptr_this = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetBool(
            ptr_this,
            value,
            UnsafeNativeMethods.InsertCommandArgsBoolConsts.PromptInsertionPoint);
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether prompt rotation.
    /// </summary>
    public bool PromptRotation
    {
      get
      {
        IntPtr ptr_this = ConstPointer;
        bool rc = UnsafeNativeMethods.CRhinoInsertCommandArgs_GetBool(
            ptr_this,
            false,
            UnsafeNativeMethods.InsertCommandArgsBoolConsts.PromptRotation);

        return rc;
      }
      set
      {
        IntPtr ptr_this = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetBool(
            ptr_this,
            value,
            UnsafeNativeMethods.InsertCommandArgsBoolConsts.PromptRotation);
      }
    }

    /// <summary>
    /// Gets or sets a value indicatin whether to prompt scale.
    /// </summary>
    public bool PromptScale
    {
      get
      {
        IntPtr ptr_this = ConstPointer;
        bool rc = UnsafeNativeMethods.CRhinoInsertCommandArgs_GetBool(
            ptr_this,
            false,
            UnsafeNativeMethods.InsertCommandArgsBoolConsts.PromptScale);

        return rc;
      }
      set
      {
        IntPtr ptr_this = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetBool(
            ptr_this,
            value,
            UnsafeNativeMethods.InsertCommandArgsBoolConsts.PromptScale);
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to skip nested linked definitions.
    /// </summary>
    public bool SkipNestedLinkedDefinitions
    {
      get
      {
        IntPtr ptr_this = ConstPointer;
        bool rc = UnsafeNativeMethods.CRhinoInsertCommandArgs_GetBool(
            ptr_this,
            false,
            UnsafeNativeMethods.InsertCommandArgsBoolConsts.SkipNestedLinkedDefinitions);

        return rc;
      }
      set
      {
        IntPtr ptr_this = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetBool(
            ptr_this,
            value,
            UnsafeNativeMethods.InsertCommandArgsBoolConsts.SkipNestedLinkedDefinitions);
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to uniformly scale.
    /// </summary>
    public bool UniformlyScale
    {
      get
      {
        IntPtr ptr_this = ConstPointer;
        bool rc = UnsafeNativeMethods.CRhinoInsertCommandArgs_GetBool(
            ptr_this,
            false,
            UnsafeNativeMethods.InsertCommandArgsBoolConsts.UniformlyScale);

        return rc;
      }
      set
      {
        IntPtr ptr_this = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetBool(
            ptr_this,
            value,
            UnsafeNativeMethods.InsertCommandArgsBoolConsts.UniformlyScale);
      }
    }

    /// <summary>
    /// The numeric values are passed to native code as-is, so they must stay 0, 1 and 2.
    /// </summary>
    public enum InsertAsMode
    {
      Block = 0,
      ObjectsInGroup = 1,
      Objects = 2
    }


    /// <summary>
    /// Gets or set a the insert as mode (<see cref="InsertAsMode"/>).
    /// </summary>
    public InsertAsMode InsertAs
    {
      get
      {
        IntPtr ptr_this = ConstPointer;
        int rc = UnsafeNativeMethods.CRhinoInsertCommandArgs_GetInt(
            ptr_this,
            0,
            UnsafeNativeMethods.InsertCommandArgsIntConsts.InsertAs);

        switch (rc)
        {
          case (int)(InsertAsMode.Block):
            return InsertAsMode.Block;
          case (int)(InsertAsMode.ObjectsInGroup):
            return InsertAsMode.ObjectsInGroup;
          case (int)(InsertAsMode.Objects):
            return InsertAsMode.Objects;
        }
        // Any native value outside the three known modes is reported as Block.
        return InsertAsMode.Block;
      }
      set
      {
        IntPtr ptr_this = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetInt(
            ptr_this,
            (int)value,
            UnsafeNativeMethods.InsertCommandArgsIntConsts.InsertAs);
      }
    }

    /// <summary>
    /// Gets or set the  <see cref="InstanceDefinitionLayerStyle"/>.
    /// </summary>
    public InstanceDefinitionLayerStyle LayerStyle
    {
      get
      {
        IntPtr ptr_this = ConstPointer;
        int rc = UnsafeNativeMethods.CRhinoInsertCommandArgs_GetInt(
            ptr_this,
            0,
            UnsafeNativeMethods.InsertCommandArgsIntConsts.LayerStyle);

        switch (rc)
        {
          case (int)(InstanceDefinitionLayerStyle.None):
            return InstanceDefinitionLayerStyle.None;
          case (int)(InstanceDefinitionLayerStyle.Active):
            return InstanceDefinitionLayerStyle.Active;
          case (int)(InstanceDefinitionLayerStyle.Reference):
            return InstanceDefinitionLayerStyle.Reference;
        }
        // Unknown native values are reported as Active, even though the fallback passed to native
        // code is 0.
        return InstanceDefinitionLayerStyle.Active;
      }
      set
      {
        IntPtr ptr_this = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetInt(
            ptr_this,
            (int)value,
            UnsafeNativeMethods.InsertCommandArgsIntConsts.LayerStyle);
      }
    }

    /// <summary>
    /// Gets or set the <see cref="InstanceDefinitionUpdateType"/>.
    /// </summary>
    public InstanceDefinitionUpdateType UpdateType
    {
      get
      {
        IntPtr ptr_this = ConstPointer;
        // Static is the value asked for when the native setting is absent, and it is also the
        // fallback for unknown values.
        int def = (int)(InstanceDefinitionUpdateType.Static);
        int rc = UnsafeNativeMethods.CRhinoInsertCommandArgs_GetInt(
            ptr_this,
            def,
            UnsafeNativeMethods.InsertCommandArgsIntConsts.UpdateType);

        switch (rc)
        {
          case (int)(InstanceDefinitionUpdateType.LinkedAndEmbedded):
            return InstanceDefinitionUpdateType.LinkedAndEmbedded;
          case (int)(InstanceDefinitionUpdateType.Static):
            return InstanceDefinitionUpdateType.Static;
          case (int)(InstanceDefinitionUpdateType.Linked):
            return InstanceDefinitionUpdateType.Linked;
        }
        return InstanceDefinitionUpdateType.Static;
      }
      set
      {
        IntPtr ptr_this = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetInt(
            ptr_this,
            (int)value,
            UnsafeNativeMethods.InsertCommandArgsIntConsts.UpdateType);
      }
    }


    /// <summary>
    /// Gets or set the <see cref="RhinoDoc.RuntimeSerialNumber"/>.
    /// </summary>
    public uint DocumentId
    {
      get
      {
        IntPtr ptr_this = ConstPointer;
        uint rc = UnsafeNativeMethods.CRhinoInsertCommandArgs_DocSerialNumber(ptr_this);
        return rc;
      }
      set
      {
        IntPtr ptr_this = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetDocSerialNumber(ptr_this, value);
      }
    }


    /// <summary>
    /// Gets or set the <see cref="Rhino.Geometry.Point3d"/>.
    /// </summary>
    public Point3d InsertionPoint
    {
      get
      {
        IntPtr ptr_this = ConstPointer;
        // Stays Unset if the native call does not write a point.
        Point3d rc = Point3d.Unset;

        UnsafeNativeMethods.CRhinoInsertCommandArgs_GetPoint(
            ptr_this,
            ref rc,
            UnsafeNativeMethods.InsertCommandArgsPointConsts.InsertionPoint
            );

        return rc;
      }
      set
      {
        IntPtr ptr_this = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetPoint(
            ptr_this,
            value,
            UnsafeNativeMethods.InsertCommandArgsPointConsts.InsertionPoint
            );
      }
    }

    /// <summary>
    /// Gets or set the <see cref="Rhino.Geometry.Point3d"/>.
    /// </summary>
    public Point3d Scale
    {
      get
      {
        IntPtr ptr_this = ConstPointer;
        Point3d rc = Point3d.Unset;

        UnsafeNativeMethods.CRhinoInsertCommandArgs_GetPoint(
            ptr_this,
            ref rc,
            UnsafeNativeMethods.InsertCommandArgsPointConsts.Scale
            );

        return rc;
      }
      set
      {
        IntPtr ptr_this = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetPoint(
            ptr_this,
            value,
            UnsafeNativeMethods.InsertCommandArgsPointConsts.Scale
            );
      }
    }

    /// <summary>
    /// Gets or set the <see cref="Guid"/>.
    /// </summary>
    public Guid BlockId
    {
      get
      {
        IntPtr ptr_this = ConstPointer;
        System.Guid rc = UnsafeNativeMethods.CRhinoInsertCommandArgs_GetBlockId(ptr_this);
        return rc;
      }
      set
      {
        IntPtr ptr_this = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetBlockId(ptr_this, value);
      }
    }

    /// <summary>
    /// Gets or set a rotation angle in radians.
    /// </summary>
    public double RotationAngle
    {
      get
      {
        IntPtr ptr_this = ConstPointer;
        double rc = UnsafeNativeMethods.CRhinoInsertCommandArgs_GetRotation(ptr_this);
        return rc;
      }
      set
      {
        IntPtr ptr_this = NonConstPointer;
        UnsafeNativeMethods.CRhinoInsertCommandArgs_SetRotation(ptr_this, value);

      }
    }

    public int AttributeValueCount
    {
      get
      {
        return UnsafeNativeMethods.CRhinoInsertCommandArgs_GetInt(
          ConstPointer,
          0,
          UnsafeNativeMethods.InsertCommandArgsIntConsts.AttributeValuesCount);
      }
    }

    public string GetAttributeValue(int index)
    {
      IntPtr const_ptr = ConstPointer;
      using (var sh = new StringHolder())
      {
        IntPtr ptr_string = sh.NonConstPointer();
        UnsafeNativeMethods.CRhinoInsertCommandArgs_GetStringWithIndex(const_ptr, ptr_string, UnsafeNativeMethods.InsertCommandArgsStringConsts.AttributeValue, index);
        // Returns an empty string rather than null when no value is stored at the index.
        return sh.ToString() ?? string.Empty;
      }
    }

    public void AddAttributeValue(string value)
    {
      IntPtr ptr = NonConstPointer;
      // Null is stored as an empty string. Each call passes one value to the native AttributeValue
      // string.
      UnsafeNativeMethods.CRhinoInsertCommandArgs_SetString(ptr, value ?? string.Empty, UnsafeNativeMethods.InsertCommandArgsStringConsts.AttributeValue);
    }

    internal IntPtr NonConstPointer
    {
      get { return m_pointer; }
    }

    internal IntPtr ConstPointer
    {
      get { return m_pointer; }
    }
  }
}
