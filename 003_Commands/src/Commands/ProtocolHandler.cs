/*
 * Handles a protocol URL passed in as the named parameter url: the host chooses the action and the
 * path gives its verb. A package host with a search verb runs the package manager's search with
 * the q or name query value. A file host downloads the file named by the url query value into a
 * temporary folder with status-bar progress, waits for it to finish and then hands the verb and
 * saved path to a native open call. NextAvailableFilename builds numbered names that avoid
 * existing files.
 */
using Rhino;
using Rhino.Runtime;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Web;

namespace Commands.Commands
{
  internal class ProtocolHandler
  {
    /// <summary>
    /// Handler for anything is being trying to accomplish with a protocol
    /// </summary>
    public static void HandleProtocolUrl(object sender, NamedParametersEventArgs args)
    {
      // Wait for handlers to be registered.
      RhinoApp.Wait();

      string url;
      if (args.TryGetString("url", out url))
      {
        // Surrounding double quotes are stripped so only the URL itself reaches the Uri
        // constructor.
        url = url.Trim("\"".ToCharArray());
        RhinoApp.WriteLine("Handling url: " + url);


        Uri uri = new Uri(url);
        // Empty segments are dropped, so a local path of /search/ yields the single segment
        // search.
        string[] path = uri.LocalPath.Split("/".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
        NameValueCollection query = HttpUtility.ParseQueryString(uri.Query);

        // Hosts other than package and file are ignored.
        switch (uri.Host.ToLower())
        {
          case "package":
            HandlePackageUri(path, query);
            break;

          case "file":
            NameValueCollection udata = new NameValueCollection();
            udata["noun"] = uri.Host.ToString().ToLower();
            // The verb is the whole local path without leading or trailing slashes, so /open
            // becomes open; it travels with the download in the user token.
            udata["verb"] = uri.LocalPath.Trim('/');
            DownloadFile(query.Get("url"), FileProtocolHandler_DownloadComplete, udata);
            break;
        }
      }
    }

    private static void HandlePackageUri(string[] path, NameValueCollection query)
    {
      // must have a verb
      if (path.Length != 1)
        return;

      var verb = path[0].ToLower();
      switch (verb)
      {
        case "search":
          // require parameter
          string packageName = query.Get("q");
          // q is preferred; name is read only when q is missing or blank, and a blank result ends
          // the search.
          if (string.IsNullOrWhiteSpace(packageName))
            packageName = query.Get("name");
          if (string.IsNullOrWhiteSpace(packageName))
            return;
          // keep the search text a single quoted argument of the command
          var searchText = new string(packageName.Where(ch => ch != '"' && !char.IsControl(ch)).ToArray());
          RhinoApp.RunScript("_-PackageManager _Search \"" + searchText + "\"", true);
          break;
      }
    }

    private static string numberPattern = " ({0})";

    /// <summary>
    /// Downloads a file from a given url
    /// </summary>
    /// <param name="url"></param>
    private static string DownloadFile(string url, AsyncCompletedEventHandler handler, NameValueCollection userToken)
    {
      if (string.IsNullOrWhiteSpace(url))
        return null;

      string downloads = GetDownloadsFolder();
      string name = System.IO.Path.GetFileName(url);
      string tempfolder = System.IO.Path.Combine(downloads, "Rhino");
      Directory.CreateDirectory(tempfolder);
      string filename = System.IO.Path.Combine(tempfolder, name);

      WebClient webClient = new WebClient();
      webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(DownloadFileProgressChanged);
      webClient.DownloadFileCompleted += DownloadFileComplete;
      webClient.DownloadFileCompleted += FileProtocolHandler_DownloadComplete;

      Rhino.UI.StatusBar.ShowProgressMeter(0, 100, name, true, true);
      // The target path goes into the user token so the completion handler can read it back from
      // UserState.
      userToken["filename"] = filename;
      webClient.DownloadFileAsync(new Uri(url), filename, userToken);

      // Pumping RhinoApp.Wait while the client is busy makes this method return only after the
      // asynchronous download has ended.
      while (webClient.IsBusy)
        RhinoApp.Wait();

      return filename;
    }

    static void DownloadFileComplete(object sender, AsyncCompletedEventArgs e)
    {
      Rhino.UI.StatusBar.HideProgressMeter();
    }

    static void DownloadFileProgressChanged(object sender, DownloadProgressChangedEventArgs e)
    {
      Rhino.UI.StatusBar.UpdateProgressMeter(e.ProgressPercentage, true);
    }

    static void FileProtocolHandler_DownloadComplete(object sender, AsyncCompletedEventArgs e)
    {
      if (e.Cancelled || e.Error != null)
        return;
      var udata = e.UserState as NameValueCollection;
      UnsafeNativeMethods.RHC_RhOpenFileFromProtocolHandler(udata.Get("verb"), udata.Get("filename"));
    }

    public static string GetDownloadsFolder()
    {
      return Path.Combine(Path.GetTempPath(), "TelteRa", "Rhino", string.Format("V{0}", RhinoApp.Version.Major), "ProtocolHandler", "Downloads");
    }

    public static string NextAvailableFilename(string path)
    {
      // Short-cut if already available
      if (!File.Exists(path))
        return path;

      // If path has extension then insert the number pattern just before the extension and return next filename
      if (Path.HasExtension(path))
        return GetNextFilename(path.Insert(path.LastIndexOf(Path.GetExtension(path)), numberPattern));

      // Otherwise just append the pattern to the path and return next filename
      return GetNextFilename(path + numberPattern);
    }

    static string GetNextFilename(string pattern)
    {
      // A pattern without a {0} placeholder formats to itself, which is rejected.
      string firstFilename = string.Format(pattern, 1);
      if (firstFilename == pattern)
        throw new ArgumentException("The pattern must include an index place-holder", "pattern");

      if (!File.Exists(firstFilename))
        return firstFilename; // short-circuit if no matches

      int min = 1, max = 2; // min is inclusive, max is exclusive/untested

      // Doubling finds a missing number, then bisection narrows the gap. With files (1) to (5)
      // present, max goes 2, 4, 8, then pivots 6 and 5 leave min 5 and max 6, so (6) is returned.
      while (File.Exists(string.Format(pattern, max)))
      {
        min = max;
        max *= 2;
      }

      while (max != min + 1)
      {
        int pivot = (max + min) / 2;
        if (File.Exists(string.Format(pattern, pivot)))
          min = pivot;
        else
          max = pivot;
      }

      return string.Format(pattern, max);
    }
  }
}
