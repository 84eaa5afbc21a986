/*
 * Asks a web service whether an issue id is included in the commit this build was made from. The
 * build's version-control revision and the upper-cased issue id form the request address. The JSON
 * reply is read into a dictionary, and its id, state and committed fields are printed. A missing
 * revision, a non-OK response or a WebException each end the command with Failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web.Script.Serialization;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.UI;

namespace Commands.Commands
{
  public class GetIssueStateCommand : Command
  {
    public override string EnglishName => LOC.COMMANDNAME("GetIssueState");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var commit = RhinoApp.VersionControlRevision;
      if (String.IsNullOrWhiteSpace(commit))
      {
        RhinoApp.WriteLine(Localization.LocalizeString("Error: No git commit hash set for this build", 1760));
        return Result.Failure;
      }

      var issue = "";
      // false means an empty entry is not accepted; a cancel or any other non-success result is
      // returned as is.
      var rc = RhinoGet.GetString(Localization.LocalizeString("Issue Id", 361), false, ref issue);
      if (rc != Result.Success) return rc;
      // Ids are sent in upper case whatever the user typed, e.g. "abc-12" becomes "ABC-12".
      issue = issue.ToUpperInvariant();

      var url = $"https://api.vendor.example/issues/committed/{commit}/{issue}";

      var request = WebRequest.CreateHttp(url);

      var generalErrorMsg = Localization.LocalizeString("Error occured communicating with server", 384);
      try
      {
        using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
        {
          // GetResponse throws WebException for error statuses, which the catch below handles, so
          // this check covers success responses other than 200.
          if (response.StatusCode != HttpStatusCode.OK)
          {
            RhinoApp.WriteLine(generalErrorMsg);
            return Result.Failure;
          }
          var stream = response.GetResponseStream();
          var reader = new StreamReader(stream);
          var responseData = reader.ReadToEnd();
          var serializer = new JavaScriptSerializer();
          var result = serializer.Deserialize<Dictionary<string, object>>(responseData);
          RhinoApp.WriteLine(Localization.LocalizeString("{0} ({1}): git commit in this build = {2}", 437), result["id"], result["state"], result["committed"]);
        }
      }
      catch (WebException)
      {
        RhinoApp.WriteLine(generalErrorMsg);
        return Result.Failure;
      }
      return Result.Success;
    }
  }
}
