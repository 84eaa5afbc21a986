/*
 * Wizard step that shows an HTML document in a web view, with Next captioned Agree. Its text comes
 * from an embedded resource chosen by the current language and m_type, falling back to the en-us
 * resource. That text is then replaced by whatever m_url returns when the download succeeds. Agree
 * pops this step off the controller; the link instead skips registration and closes the wizard
 * with StandaloneRemoveValidation.
 */
using System;
using System.IO;
using System.Linq;
using Eto.Forms;
using ValidationClient.UI.Models;
using Rhino.UI;
using System.Reflection;
using System.Globalization;

namespace ValidationClient.UI.ViewModels
{
  class HtmlViewModel : BaseValidationStep
  {
    string m_type;
    string m_url;
    public HtmlViewModel(LicenseUiModel uiModel, string Type, string Url) : base(uiModel)
    {
      Title = "";
      m_type = Type;
      m_url = Url;
      NextButtonText = Localization.LocalizeString("Agree", 508);
    }

    public override bool OnNextButtonClicked()
    {
      Controller.Pop();
      return true;
    }

    public override void OnLinkClicked()
    {
      UiModel.SkipRegistration = true;
      UiModel.Result = LicenseUiModelResult.StandaloneRemoveValidation;
      Controller.Close();
    }

    public override bool CanGoNext
    {
      get { return true; }
    }

    public string ReadResource(string name)
    {
      Assembly assembly = Assembly.GetExecutingAssembly();
      string resourceName = name;

      // Resources are matched by name suffix. Single throws when no resource or more than one
      // matches, which the first catch in GetMainContent turns into the English fallback.
      resourceName = assembly.GetManifestResourceNames().Single(str => str.EndsWith(name));

      using (Stream stream = assembly.GetManifestResourceStream(resourceName))
      using (StreamReader reader = new StreamReader(stream))
      {
        return reader.ReadToEnd();
      }
    }

    public override Control GetMainContent()
    {
      var culture = CultureInfo.GetCultureInfo(Rhino.ApplicationSettings.AppearanceSettings.LanguageIdentifier);
      var language = culture.Name;
      // For example, language de-DE and type "terms" give "de-de terms.htm".
      var filename = string.Format("{0} {1}.htm", language.ToLower(), m_type);
      string html;
      try
      {
        html = ReadResource(filename);
      }
      catch
      {
        // make sure english is available
        filename = string.Format("en-us {0}.htm", m_type);
        html = ReadResource(filename);
      }
      try
      {
        // The server copy, requested with the same language in Accept-Language, replaces the
        // embedded text. Any failure keeps the embedded text.
        using (var client = new System.Net.WebClient() { Headers = { ["Accept-Language"] = culture.Name.ToLower() } })
        {
          var data = client.DownloadData(m_url);
          html = System.Text.Encoding.UTF8.GetString(data);
        }
      }
      catch
      {
        // cant connect, stick with lacal resource
      }
      var webview = new WebView();
      var scrollable = new Scrollable
      {
        Content = webview
      };
      webview.LoadHtml(html);
      return scrollable;
    }
  }
}
