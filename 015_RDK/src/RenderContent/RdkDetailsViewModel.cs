/*
 * Holds string copies of the first render content's identifiers for the details section and raises
 * a change notification only when a value really changes. DisplayData reads the first item from
 * the collection reader and fills the properties. The render engine id comes from a
 * CustomRenderContentAttribute declared on the item's runtime type. OnXMLClick writes the first
 * item's XML to a fixed file in the temp folder and opens it through the shell. UpdateDataSource
 * does nothing, so edits never flow back to the content.
 */
using System;
using System.IO;
using System.Linq;

using Rhino.Render;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace RDK.RenderContent
{
  [Guid("788A9511-AA00-46A1-939E-E33A69FFA3B2")]
  class RdkDetailsViewModel : RdkSectionViewModel
  {

    #region Properties

    private string m_category;
    public string Category
    {
      get { return m_category; }
      set
      {
        // Equal strings raise no notification, so refreshing with the same content leaves the
        // section untouched.
        if (value != m_category)
        {
          m_category = value;
          OnPropertyChanged("Category");
        }
      }
    }

    private string m_instance_id;
    public string InstanceId
    {
      get { return m_instance_id; }
      set
      {
        if (value != m_instance_id)
        {
          m_instance_id = value;
          OnPropertyChanged("InstanceId");
        }
      }
    }

    private string m_content_type_id;
    public string ContentTypeId
    {
      get { return m_content_type_id; }
      set
      {
        if (value != m_content_type_id)
        {
          m_content_type_id = value;
          OnPropertyChanged("ContentTypeId");
        }
      }
    }

    private string m_render_id;
    public string RenderId
    {
      get { return m_render_id; }
      set
      {
        if (value != m_render_id)
        {
          m_render_id = value;
          OnPropertyChanged("RenderId");
        }
      }
    }

    private string m_group_id;
    public string GroupId
    {
      get { return m_group_id; }
      set
      {
        if (value != m_group_id)
        {
          m_group_id = value;
          OnPropertyChanged("GroupId");
        }
      }
    }
    #endregion

    #region Constructor, Destructor

    public RdkDetailsViewModel()
    {
    }

    #endregion

    #region Methods - display data

    public override void DisplayData()
    {
      // Control events stay unregistered while the properties are filled, and the finally block
      // restores them even when reading throws. Any exception is swallowed, and the properties
      // keep whatever values they already had.
      UnRegisterControlEvents();

      try {
        var content_data = RenderContentCollectionReader;
        if (content_data != null)
        {
          var iterator = content_data.Iterator();
          // Only the first item is used; further items are ignored. When the collection is empty,
          // nothing is assigned.
          var first_item = iterator.First();

          if (first_item != null) {
            Category = first_item.Category;
            InstanceId = first_item.Id.ToString();
            ContentTypeId = first_item.TypeId.ToString();
            GroupId = first_item.GroupId.ToString();

            // Get the render engine id from the content type
            var cri_v = first_item.GetType().GetCustomAttributes(
              typeof(CustomRenderContentAttribute), false
            );

            if (cri_v.Length > 0) {
              var ca = cri_v[0] as CustomRenderContentAttribute;
              if (ca != null) RenderId = ca.RenderEngineId.ToString();
            }            
          }            

          iterator?.Dispose();
        }
      }
      catch
      {
      }
      finally
      {
        RegisterControlEvents();
      }
    }

    public void OnXMLClick()
    {
      // Starts empty, so when there is no reader or no item, an empty out.xml is still written and
      // opened.
      var xml = "";

      try
      {
        var content_data = RenderContentCollectionReader;
        if (content_data != null)
        {
          var iterator = content_data.Iterator();
          var first_item = iterator.First();

          if (first_item != null) {
            xml = first_item.Xml;
          }

          iterator?.Dispose();
        }

        var temp_path = Path.GetTempPath();
        // Path.GetTempPath ends with a directory separator, so plain concatenation forms the file
        // path. Each click overwrites the same file.
        File.WriteAllText(temp_path + "out.xml", xml);

        // UseShellExecute opens the file with whatever application is associated with it. The
        // second argument is passed as its command line.
        Process.Start(new ProcessStartInfo(temp_path + "out.xml", "--no-first-run") { UseShellExecute = true });
      }
      catch
      {
      }

    }

    /// <summary>
    /// Empty because this view only displays values.
    /// </summary>
    protected override void UpdateDataSource(string memberName)
    {
    }

    #endregion
  }
}
