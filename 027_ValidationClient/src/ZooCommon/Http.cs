/*
 * Helpers for talking to the license server over HTTP: parsing command-line style options,
 * building a client that uses the system proxy, form-encoding a dictionary, and posting a key and
 * validation code to the invalidate endpoint. The posting comes in a blocking form and an async
 * form, and both share the client factory and the form encoder.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Text;
using System.Net.Http;
using System.Net;
using System.Threading.Tasks;

namespace ZooCommon
{
  static class Http
  {
    /// <summary>
    /// Turns arguments into a lower-cased key map. "/Mode=Fast" splits at the first '=' into key
    /// "mode", with slashes trimmed from both ends, and value "Fast" with its case kept. A bare
    /// "Verbose" maps "verbose" to itself. A repeated key=value overwrites the earlier value, while
    /// a repeated bare flag makes Dictionary.Add throw.
    /// </summary>
    public static Dictionary<string, string> GetOptions(List<string> args)
    {
      Dictionary<string, string> keyValueData = new Dictionary<string, string>();
      for (int i = 0; i < args.Count; i++)
      {
        if (args[i].IndexOf("=", StringComparison.Ordinal) > -1)
        {
          char[] splitter = { '=' };
          string[] splitArgs = args[i].Split(splitter, 2);
          if (splitArgs.Length == 2)
          {
            string argName = splitArgs[0].ToLowerInvariant().Trim(new char[] { '/' });
            keyValueData[argName] = splitArgs[1];
          }
        }
        else
          keyValueData.Add(args[i].ToLowerInvariant(), args[i].ToLowerInvariant());
      }
      return keyValueData;
    }

    internal static HttpClient GetProxyAwareHttpClient(int timeoutSeconds)
    {
      // create the HttpClient that will be used to communicate with the server
      HttpClient httpClient = new HttpClient(new HttpClientHandler
      {
        Proxy = WebRequest.GetSystemWebProxy(),
      });
      // A timeout of zero or below keeps HttpClient's default timeout.
      if (timeoutSeconds > 0)
        httpClient.Timeout = new TimeSpan(0, 0, timeoutSeconds);
      return httpClient;
    }

    /// <summary>
    /// Joins pairs as key=value with '&amp;', skipping null or empty values and escaping values but
    /// not keys. For example, {a:"x y", b:""} gives a=x%20y.
    /// </summary>
    internal static string DictionaryToHttpPost(Dictionary<string, string> data)
    {
      var stringBuilder = new StringBuilder();
      foreach (var key in data.Keys)
      {
        var value = data[key];
        if(string.IsNullOrEmpty(value))
          continue;
        if(stringBuilder.Length > 0)
          stringBuilder.Append("&");
        stringBuilder.Append(key).Append("=").Append(Uri.EscapeDataString(value));
      }
      return stringBuilder.ToString();
    }

    /// <summary>
    /// Blocks until the post completes and ignores every failure, including a non-success status. A
    /// blank key or code returns without sending anything.
    /// </summary>
    internal static void ReturnValidation(string licenseKey, string validationCode)
    {
      try
      {
        if (string.IsNullOrWhiteSpace(licenseKey))
          return;
        if (string.IsNullOrWhiteSpace(validationCode))
          return;

        using (var client = GetProxyAwareHttpClient(timeoutSeconds: 10))
        {
          var encodedPost = new StringContent(
            DictionaryToHttpPost(new Dictionary<string, string>
            {
              {"CDKey", licenseKey},
              {"ValidationCode", validationCode}
            }), Encoding.UTF8, "application/x-www-form-urlencoded");
          client.DefaultRequestHeaders.Add("x-response-format", "application/json");
          var post =
            client.PostAsync(
              "https://api.teltera.com/license/invalidate", encodedPost).Result;
        }
      }
      catch
      {
        // most likely a timeout exception
      }

    }

    internal static async Task<bool> ReturnValidationAsync(string licenseKey, string validationCode)
    {
      if (string.IsNullOrWhiteSpace(licenseKey))
        return false;
      if (string.IsNullOrWhiteSpace(validationCode))
        return false;

      using (var client = GetProxyAwareHttpClient(timeoutSeconds: 10))
      {
        // This replaces the 10 seconds set by the factory, so the request can take up to 20
        // seconds.
        client.Timeout = TimeSpan.FromSeconds(20);
        var encodedPost = new StringContent(
          DictionaryToHttpPost(new Dictionary<string, string>
          {
            {"CDKey", licenseKey},
            {"ValidationCode", validationCode}
          }), Encoding.UTF8, "application/x-www-form-urlencoded");
        client.DefaultRequestHeaders.Add("x-response-format", "application/json");
        var post =
          await client.PostAsync(
            "https://api.teltera.com/license/invalidate", encodedPost);
        // Network failures and timeouts reach the caller as exceptions. Only a completed reply is
        // turned into true or false.
        return post.IsSuccessStatusCode;
      }
    }
  }
}
