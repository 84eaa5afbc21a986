/*
 * Drives the tutorials window. It downloads an XML index of topics for the current Rhino major
 * version and UI language, and builds topic and item view models from it. When an item is opened,
 * it downloads that item's file into a per-topic folder under the local profile. PopulateTopics
 * starts the index download, and DownloadTopicsCompleted replaces Topics with the result. A
 * successful download leaves the local path in FileToOpen for TutorialsCommand.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq.Expressions;
using System.Net;
using System.Net.Cache;
using System.Xml;
using Rhino;
using Rhino.ApplicationSettings;
using Rhino.UI;
using RhinoWindows.Input;
using RhinoWindows.ViewModels;

namespace Tutorials.ViewModels
{
  class TutorialsWindowViewModel : ViewModelBase
  {
    public DelegateCommand OpenFileCommand
    {
      // The command can run only while the selected item has a non-blank file name.
      get { return m_openfile_command ?? (m_openfile_command = new DelegateCommand(OpenSelectedFile, ()=> !string.IsNullOrWhiteSpace(SelectedFileUrl))); }
    }

    private DelegateCommand m_openfile_command;

    private static string IndexURL()
    {
      // Combines the major version with the lower-cased culture name, for example en-us, so each
      // language has its own index.
      return string.Format("http://tutorials.example/rhino/{0}/training-command/{1}/index.xml", RhinoBuildConstants.MAJOR_VERSION, m_culture_info.Name.ToLower()); 
    }

    /// <summary>
    /// Returns the topic's download folder. It returns null for a missing or blank topic, or for
    /// one whose full path falls outside the Downloads folder, such as a name containing "..\" or a
    /// rooted path. The separator appended before the prefix test also stops a sibling folder like
    /// DownloadsOld from matching.
    /// </summary>
    private static string CacheDirectory(HelpTopicViewModel topicViewModel)
    {
      if (topicViewModel == null || string.IsNullOrWhiteSpace(topicViewModel.Topic))
        return null;

      string appdata_dir = FileSettings.LocalProfileDataFolder;
      string downloads_dir = Path.GetFullPath(Path.Combine(appdata_dir, "Tutorials", m_culture_info.Name, "Downloads"));
      string topic_dir = Path.GetFullPath(Path.Combine(downloads_dir, topicViewModel.Topic));
      if (!topic_dir.StartsWith(downloads_dir.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
        return null;
      return topic_dir;
    }

    private void OpenSelectedFile()
    {
      string remote_url = SelectedFileUrl;
      if (SelectedItem == null || string.IsNullOrEmpty(remote_url))
        return;

      string cache_directory = CacheDirectory(SelectedItem.ParentTopic);
      // The item's FileName is a URL, and its last segment becomes the local file name.
      string destination_filename = Path.GetFileName(remote_url);
      if (String.IsNullOrWhiteSpace(cache_directory) || String.IsNullOrWhiteSpace(destination_filename))
        return;

      // Topic selection is disabled while the modal download runs and is restored afterwards, even
      // on failure.
      TopicsSelectable = false;

      if (!Directory.Exists(cache_directory))
        Directory.CreateDirectory(cache_directory);

      string destination_file = Path.Combine(cache_directory, destination_filename);

      try
      {
        var downloader = new DownloadingWindowViewModel(remote_url, destination_file);
        // FileToOpen is set only when the download dialog returns Success, so a cancelled or
        // failed download leaves it unchanged.
        if (downloader.ShowDialog("DownloadingWindow", Window) == Rhino.Commands.Result.Success)
          FileToOpen = destination_file;
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
        System.Windows.MessageBox.Show(string.Format(Localization.LocalizeString("Error downloading file: \n{0}", 4), ex.Message), Localization.LocalizeString("Download Error", 5), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
      }

      TopicsSelectable = true;
      // OK is signalled in every case that gets this far; TutorialsCommand uses FileToOpen to
      // decide whether anything opens.
      OK?.Execute(null);
    }

    /// <summary>
    /// Expects TopicList/HelpTopic elements, each with a Topic and an optional Items list whose
    /// children carry Description and FileName. HelpTopics without a Topic are skipped, and missing
    /// item fields become empty strings.
    /// </summary>
    private static ObservableCollection<HelpTopicViewModel> ParseXmlFile(string xml, FileIcons iconCache )
    {
      var xml_document = new XmlDocument();
      // A null resolver stops the parser from fetching external DTDs or entities named in the
      // downloaded XML.
      xml_document.XmlResolver = null;
      xml_document.LoadXml(xml);

      XmlNodeList help_topic_nodes = xml_document.SelectNodes("/TopicList/HelpTopic");
      if (help_topic_nodes == null ) return null;

      var topics = new ObservableCollection<HelpTopicViewModel>();
      foreach (XmlNode help_topic_node in help_topic_nodes)
      {
        XmlNode node_topic = help_topic_node.SelectSingleNode("Topic");
        if (node_topic == null)
          continue;

        string topic = node_topic.InnerText;

        var items = new ObservableCollection<ItemViewModel>();
        
        XmlNode items_node = help_topic_node.SelectSingleNode("Items");
        // The items collection is handed over before it is filled; the topic keeps the same
        // instance, so the items added below appear in it.
        HelpTopicViewModel topicViewModel = new HelpTopicViewModel(topic, items);

        if( items_node != null )
        {
          foreach (XmlNode item_node in items_node)
          {
            XmlNode xml_description = item_node.SelectSingleNode("Description");
            string description = xml_description == null ? string.Empty : xml_description.InnerText;
            XmlNode xml_filename = item_node.SelectSingleNode("FileName");
            string filename = xml_filename == null ? String.Empty : xml_filename.InnerText;
            items.Add(new ItemViewModel(topicViewModel, description, filename, iconCache));
          }
        }
        topics.Add(topicViewModel);
      }
      return topics;
    }

    public void PopulateTopics()
    {
      Topics.Clear();
      // A single placeholder topic with no items is shown until the asynchronous download
      // finishes.
      Topics.Add(new HelpTopicViewModel(Localization.LocalizeString("Loading...", 6), null));
      TopicsSelectable = false;
      var index_url = new Uri(IndexURL());

      var web_client = new WebClient();
      web_client.DownloadStringCompleted += DownloadTopicsCompleted;

      web_client.CachePolicy = new RequestCachePolicy(RequestCacheLevel.Revalidate);
      try
      {
        // Only failures raised while starting the request are caught here; errors during the
        // transfer arrive in DownloadTopicsCompleted.
        web_client.DownloadStringAsync(index_url);
      }
      catch (Exception ex)
      {
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
        Topics.Clear();
        Topics.Add(new HelpTopicViewModel(Localization.LocalizeString("Error contacting " + IndexURL(), 7), null));
      }
    }

    private void DownloadTopicsCompleted(object sender, DownloadStringCompletedEventArgs e)
    {
      TopicsSelectable = false;
      Topics.Clear();
      if (e.Cancelled)
      {
        Topics.Add(new HelpTopicViewModel(Localization.LocalizeString("Download cancelled", 8), null));
        return;
      }

      if (e.Error != null)
      {
        Topics.Add(new HelpTopicViewModel(Localization.LocalizeString("Error contacting " + IndexURL(), 9), null));
        return;
      }

      try
      {
        // Topics is replaced rather than refilled, so the setter raises the change. Selection is
        // enabled only after a successful parse.
        Topics = ParseXmlFile(e.Result, m_icon_cache);
        TopicsSelectable = true;
      }
      catch (Exception ex)
      {
        // On a parse failure, the already-cleared old collection gets a single error entry.
        Topics.Add(new HelpTopicViewModel(Localization.LocalizeString("Error: unable to read tutorials at " + IndexURL(), 10), null));
        Rhino.Runtime.HostUtils.ExceptionReport(ex);
      }
    }

    public string FileToOpen { get; set; }

    private ObservableCollection<HelpTopicViewModel> m_topics = new ObservableCollection<HelpTopicViewModel>();
    private readonly FileIcons m_icon_cache = new FileIcons();


    public ObservableCollection<HelpTopicViewModel> Topics
    {
      get { return m_topics; }
      set
      {
        m_topics = value;
        RaisePropertyChanged<ObservableCollection<HelpTopicViewModel>>(() => Topics);
      }
    }


    private ItemViewModel m_selected_item_view_model;

    /// <summary>
    /// Read once when the type is first used, so a later language change affects neither the index
    /// URL nor the cache paths for the life of the process.
    /// </summary>
    private static CultureInfo m_culture_info = new CultureInfo(AppearanceSettings.LanguageIdentifier);

    public ItemViewModel SelectedItem
    {
      get { return m_selected_item_view_model; }
      set
      {
        if (ReferenceEquals(value, m_selected_item_view_model))
            return;

        m_selected_item_view_model = value;
        RaisePropertyChanged(() => SelectedItem);
        // Keeps the command's enabled state in step with the new selection.
        OpenFileCommand.Enabled = !string.IsNullOrWhiteSpace(SelectedFileUrl);
      }
    }

    private string SelectedFileUrl
    {
      get { return SelectedItem?.FileName; }
    }

    private bool m_topics_selectable;
    public bool TopicsSelectable
    {
      get { return m_topics_selectable; }
      set { SetProperty(value, ref m_topics_selectable, "TopicsSelectable"); }
    }
  }


  class HelpTopicViewModel : ViewModelBase
  {
    private readonly string m_topic;
    private readonly ObservableCollection<ItemViewModel> m_items;

    public HelpTopicViewModel(string topic, ObservableCollection<ItemViewModel> items)
    {
      m_topic = topic;
      m_items = items;
    }
    
    public string Topic { get { return m_topic; } }
    public ObservableCollection<ItemViewModel> Items { get { return m_items; } }
  }

  class ItemViewModel : ViewModelBase
  {
    private readonly HelpTopicViewModel m_parent_topic_view_model;
    private readonly string m_description;
    private readonly string m_file_name;
    private readonly FileIcons m_file_icons;

    public ItemViewModel(HelpTopicViewModel parentTopic, string description, string fileName, FileIcons iconCache)
    {
      m_parent_topic_view_model = parentTopic;
      m_description = description;
      m_file_name = fileName;
      m_file_icons = iconCache;
    }

    public HelpTopicViewModel ParentTopic { get { return m_parent_topic_view_model; } }

    public string Description { get { return m_description; } }
    public string FileName { get { return m_file_name; } }
    /// <summary>
    /// Resolved through the shared cache on every read, so items with the same extension share one
    /// icon, and a name without an extension gives null.
    /// </summary>
    public System.Windows.Media.ImageSource Image { get { return m_file_icons.IconFromFilename(FileName); } }
  }
}
