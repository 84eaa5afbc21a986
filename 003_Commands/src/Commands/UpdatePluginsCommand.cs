/*
 * Finds plug-ins registered for version 5.0 that are absent from the 6.0 registry and sends them
 * to an update web page. GetPluginsThatNeedToUpdate fills one dictionary from the 5.0 keys and an
 * exclusion dictionary from fixed IDs plus the 6.0 keys, both through GetPlugins. A plug-in is
 * reported when it is not excluded and has a non-blank website, update URL or phone. RunCommand
 * either reports that nothing needs updating or passes the list to OpenUpdatePluginsPage, which
 * posts it as JSON from a temporary self-submitting HTML page.
 */
using Rhino;
using Rhino.Commands;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Diagnostics;
using Newtonsoft.Json;
using Rhino.UI;
using System.Net;
using System;
using System.IO;

namespace Commands.Commands
{
  public class UpdatePluginsCommand : Command
  {
    static UpdatePluginsCommand self;
    public override string EnglishName { get { return Rhino.UI.LOC.COMMANDNAME("UpdatePlugins"); } } //Rhino 6 + OSX localization

    public UpdatePluginsCommand()
    {
      self = this;
    }

    internal static UpdatePluginsCommand TheUpdatePluginsCommand
    {
      get { return self; }
    }

    /// <summary>
    /// Reads each GUID-named subkey under registryPath into a PluginEntry and merges it into list;
    /// a missing path or a subkey that cannot be opened is skipped. The first entry seen for a GUID
    /// is kept, and later sources only fill its blank or whitespace values, so the order of calls
    /// sets precedence.
    /// </summary>
    static void GetPlugins(ref Dictionary<string, PluginEntry> list, RegistryKey root, string registryPath)
    {
      if (root.OpenSubKey(registryPath) is RegistryKey key)
      {
        foreach(string guidString in key.GetSubKeyNames())
        {
          if (key.OpenSubKey(guidString) is RegistryKey plugin)
          {
            PluginEntry entry = new PluginEntry(); 
            // Lowercasing lets the same GUID, written in different case under different keys,
            // merge into one entry.
            string lowercaseGuid = guidString.ToLowerInvariant();
            entry.Add("ID", lowercaseGuid);
            // Absent registry values are stored as null, which the merge below treats as blank.
            entry.Add("Name", (string)plugin.GetValue("Name"));
            entry.Add("UpdateUrl", (string)plugin.GetValue("UpdateUrl"));
            entry.Add("Organization", (string)plugin.GetValue("Organization"));
            entry.Add("Email", (string)plugin.GetValue("Email"));
            entry.Add("Phone", (string)plugin.GetValue("Phone"));
            // The registry value WebSite is stored under the key Website, the name the update
            // check reads.
            entry.Add("Website", (string)plugin.GetValue("WebSite"));
            entry.Add("Country", (string)plugin.GetValue("Country"));
            if (!list.ContainsKey(lowercaseGuid))
            {
              list.Add(lowercaseGuid, entry);
            }
            else
            {
              PluginEntry existing = list[lowercaseGuid];
              foreach(string name in entry.Keys)
              {
                // Entries seeded with no keys, such as the fixed exclusion IDs, take nothing from
                // the merge.
                if (!existing.ContainsKey(name)) continue;
                // replace existing blank values with the new filled in value
                if (string.IsNullOrWhiteSpace(existing[name]) && !string.IsNullOrWhiteSpace(entry[name]))
                  existing[name] = entry[name];
              }
            }
          }
        }
      }
    }

    public static List<PluginEntry> GetPluginsThatNeedToUpdate()
    {
      // get list of all plugins from 5.x
      Dictionary<string, PluginEntry> PreviousPlugins = new Dictionary<string, PluginEntry>();
      // Get list of plugins that will not be loading in Rhino 6.0
      Dictionary<string, PluginEntry> exceptList = new Dictionary<string, PluginEntry>();
      // These IDs are excluded outright; only their keys matter, so their entries stay empty.
      exceptList.Add("04a29790-cf0f-470e-a4ce-8ce7bc0065e5", new PluginEntry());
      exceptList.Add("25df0d20-8083-42ff-84ff-0a40b3526ea9", new PluginEntry());
      exceptList.Add("3322ef67-8146-4866-b609-2d953845c6a3", new PluginEntry());
      exceptList.Add("4abd7c30-7fd8-48ec-9a40-58e2c6a3c3a9", new PluginEntry());
      exceptList.Add("6cf42118-3658-4ce0-a510-a87c2e902040", new PluginEntry());
      exceptList.Add("8825f355-bb7e-49af-8dc5-6eca8bc2f47a", new PluginEntry());
      exceptList.Add("88d20d72-dd57-4a57-8e07-0b38693b4d65", new PluginEntry());
      exceptList.Add("a4a8dd30-0e15-4de5-89e6-6a08ac99c894", new PluginEntry());
      exceptList.Add("ac301a89-07c7-4605-98b8-3770406c5de5", new PluginEntry());
      exceptList.Add("b4edcc7a-89c5-4c72-a499-1e96a5d4e630", new PluginEntry());
      exceptList.Add("c99ca4f2-b59d-4e2a-9c39-8cc8db8f68ad", new PluginEntry());
      exceptList.Add("e3b81849-2819-4ad2-8440-f8d93ece995e", new PluginEntry());
      exceptList.Add("f4a6db6b-2a3b-4956-8c01-d53cb419e873", new PluginEntry());
      exceptList.Add("f636ee7c-e0f0-4a21-a3a9-d458b2a28a9f", new PluginEntry());
      exceptList.Add("f96394e9-8b7a-4224-a18f-7dff5bfba268", new PluginEntry());
      exceptList.Add("bd60abe5-e68c-42d2-a8ef-4291f802928b", new PluginEntry());
      exceptList.Add("2c15be4c-deb4-4704-913a-1f20159538de", new PluginEntry());

      // add *x64 before 5.11
      GetPlugins(ref PreviousPlugins, Registry.CurrentUser, "Software\\TelteRa\\Rhinoceros\\5.0x64\\Plug-ins");
      // Read order sets precedence: the current-user x64 key is read first, then these three, so
      // earlier sources win for any value they fill.
      GetPlugins(ref PreviousPlugins, Registry.LocalMachine, "Software\\TelteRa\\Rhinoceros\\5.0\\Plug-ins");
      GetPlugins(ref PreviousPlugins, Registry.CurrentUser, "Software\\TelteRa\\Rhinoceros\\5.0\\Plug-ins");
      GetPlugins(ref PreviousPlugins, Registry.LocalMachine, "Software\\Wow6432Node\\TelteRa\\Rhinoceros\\5.0\\Plug-ins");

      // add plugins from Rhino 6 to the except list
      GetPlugins(ref exceptList, Registry.CurrentUser, "Software\\TelteRa\\Rhinoceros\\6.0\\Plug-ins");
      GetPlugins(ref exceptList, Registry.LocalMachine, "Software\\TelteRa\\Rhinoceros\\6.0\\Plug-ins");

      List<PluginEntry> missingPlugins = new List<PluginEntry>();
      // Example: a 5.0 plug-in with only a phone number and no 6.0 key is reported; one with all
      // three values blank is not, even if it is missing from 6.0.
      foreach (string guid in PreviousPlugins.Keys)
      {
        // if plugin doesn't exist in 6.0's registry, and it has a website, update url or phone defined, add it to the missing plugins list
        if (!exceptList.ContainsKey(guid))
          if (PreviousPlugins[guid].ValueExistsAndIsNotEmpty("Website") ||
                PreviousPlugins[guid].ValueExistsAndIsNotEmpty("UpdateUrl") ||
                PreviousPlugins[guid].ValueExistsAndIsNotEmpty("Phone"))
            missingPlugins.Add(PreviousPlugins[guid]);
      }

      return missingPlugins;
    }

    internal static void OpenUpdatePluginsPage(List<PluginEntry> missingPlugins)
    {
      Dictionary<string, object> jsonObject = new Dictionary<string, object>();
      jsonObject.Add("plugins", missingPlugins);
      jsonObject.Add("userId", Rhino.Runtime.Analytics.UserId);
      string pluginDataJSON = JsonConvert.SerializeObject(jsonObject);

      // Create a form submittion with POST and submit from a temp html page
      string pluginDataEncoded = WebUtility.HtmlEncode(pluginDataJSON);
      // The encoded JSON goes into a single-quoted value attribute, and HtmlEncode escapes quotes
      // and angle brackets so the data cannot end the attribute early. The script submits the form
      // as soon as the page loads.
      string outputString = "<html><head><meta charset='utf-8'></head><body><form id='update-form' method='post' action='https://updates.example/6/update-plugins'>" +
        "<input type='hidden' name='pluginData' value='" + pluginDataEncoded + "'></input" +
        "<input type='submit' name='submit_button' value='Check now for updated plug-ins...'/></form>" +
        "<script language='javascript'>document.getElementById('update-form').submit();</script></body></html>";
      // GetTempFileName creates an empty file with a unique name; it is deleted and the name
      // reused with .html appended so the shell opens it as a web page.
      string tempFileName = Path.GetTempFileName();
      File.Delete(tempFileName);
      tempFileName += ".html";
      File.WriteAllText(tempFileName, outputString);
      // With UseShellExecute the path is opened by the handler registered for .html files instead
      // of being run as a program.
      ProcessStartInfo si = new ProcessStartInfo(tempFileName);
      si.UseShellExecute = true;
      Process.Start(si);

    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      List<PluginEntry> missingPlugins = GetPluginsThatNeedToUpdate();
      // With nothing to update, interactive runs show a message box and scripted runs print to the
      // command line.
      if (missingPlugins.Count == 0)
      {
        string msg = Rhino.UI.Localization.LocalizeString("All plug-ins are up-to-date.", 1552);
        if (mode == RunMode.Interactive)
          Eto.Forms.MessageBox.Show(msg, Rhino.UI.Localization.LocalizeString("Plug-in Updates", 1562));
        else
          RhinoApp.WriteLine(msg);
        return Result.Success;
      }

      OpenUpdatePluginsPage(missingPlugins);
      return Result.Success;
    }
  }


  public class PluginEntry : Dictionary<string, string>
  {
    /// <summary>
    /// False for a missing key and for a null, empty or whitespace value.
    /// </summary>
    public bool ValueExistsAndIsNotEmpty(string name)
    {
      if (!ContainsKey(name))
        return false;
      if (string.IsNullOrWhiteSpace(this[name]))
        return false;
      return true;
    }
  }
}
