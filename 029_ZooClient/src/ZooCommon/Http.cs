/*
 * Builds the HTTP pieces used to hand a license validation back to the licensing server.
 * GetOptions turns command-line style arguments into a dictionary with lowercase keys.
 * DictionaryToHttpPost encodes a dictionary as a form body, and GetProxyAwareHttpClient makes a
 * client that goes through the system proxy. The two ReturnValidation methods combine these: they
 * skip a blank key or code, post CDKey and ValidationCode as a form to the invalidate endpoint,
 * and ask for a JSON response. The synchronous version blocks and discards every outcome, while
 * the async one reports only whether the status code was a success.
 */
using System;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace ZooCommon
{
	internal static class Http
	{
		/// <summary>
		/// An argument containing '=' is split at the first '=' only, so "/Key=a=b" gives key "key"
		/// with value "a=b". Slashes are trimmed from both ends of the key, and a later pair
		/// overwrites an earlier one. An argument without '=' maps to itself lowercased; because it
		/// goes in through Add, a repeated one throws ArgumentException.
		/// </summary>
		public static Dictionary<string, string> GetOptions(List<string> args)
		{
			var d = new Dictionary<string, string>();

			for (var i = 0; i < args.Count; i++)
			{
				if (args[i].IndexOf("=", StringComparison.Ordinal) > -1)
				{
					var kv = args[i].Split(new[] { '=' }, 2);
					if (kv.Length == 2)
					{
						d[kv[0].ToLowerInvariant().Trim('/')] = kv[1];
					}
				}
				else
				{
					d.Add(args[i].ToLowerInvariant(), args[i].ToLowerInvariant());
				}
			}

			return d;
		}

		internal static HttpClient GetProxyAwareHttpClient(int timeoutSeconds)
		{
			var handler = new HttpClientHandler() { Proxy = WebRequest.GetSystemWebProxy() };
			var client = new HttpClient(handler);
			// Zero or a negative value leaves HttpClient's default timeout in place.
			if(timeoutSeconds > 0)
			{
				client.Timeout = new TimeSpan(0, 0, timeoutSeconds);
			}
			return client; 
		}

		internal static string DictionaryToHttpPost(Dictionary<string, string> data)
		{
			var sb = new StringBuilder();
			foreach (var key in data.Keys)
			{
				var val = data[key];
				// Entries with null or empty values are left out entirely, and only values are
				// escaped, so {a:"x y", b:""} encodes as "a=x%20y".
				if (string.IsNullOrEmpty(val)) continue;
				if (sb.Length > 0)
				{
					sb.Append("&");
				}
				sb.Append(key).Append("=").Append(Uri.EscapeDataString(val));
			}
			return sb.ToString();
		}

		internal static void ReturnValidation(string licenseKey, string validationCode)
		{
			try
			{
				if (string.IsNullOrWhiteSpace(licenseKey)) return;
				if (string.IsNullOrWhiteSpace(validationCode)) return;
				using (var client = GetProxyAwareHttpClient(/*timeoutSeconds*/10))
				{
					var post = new Dictionary<string, string>
					{
						{"CDKey", licenseKey},
						{"ValidationCode", validationCode}
					};
					var content = new StringContent(DictionaryToHttpPost(post), Encoding.UTF8, "application/x-www-form-urlencoded");
					client.DefaultRequestHeaders.Add("x-response-format", "application/json");
					// Blocks on .Result until the post finishes; the response is never read, and
					// the empty catch makes any failure, including a timeout after 10 seconds,
					// silent.
					var result = client.PostAsync("https://api.licensing.example/license/invalidate", content).Result;
				}
			}
			catch {}
		}

		internal static async Task<bool> ReturnValidationAsync(string licenseKey, string validationCode)
		{
			if (string.IsNullOrWhiteSpace(licenseKey)) return false;
			if (string.IsNullOrWhiteSpace(validationCode)) return false;

			using (var client = GetProxyAwareHttpClient(/*timeoutSeconds*/10))
			{
				// Overrides the 10 seconds just set, so this request may wait up to 20 seconds;
				// Timeout can be changed here because no request has been sent yet.
				client.Timeout = TimeSpan.FromSeconds(20);  

				var post = new Dictionary<string, string>
					{
						{"CDKey", licenseKey},
						{"ValidationCode", validationCode}
					};
				var content = new StringContent(DictionaryToHttpPost(post), Encoding.UTF8, "application/x-www-form-urlencoded");
				client.DefaultRequestHeaders.Add("x-response-format", "application/json");
				var result = await client.PostAsync("https://api.licensing.example/license/invalidate", content);
				// Network failures and timeouts are not caught here and surface as exceptions from
				// the awaited task.
				return result.IsSuccessStatusCode;
			}
		}
	}
}
