/*
 * Plain data object describing a machine and the running program: identifiers, name, language,
 * operating system details, the top-level executable and its version, and the processor count,
 * serialized through Newtonsoft.Json.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TelteRa.CloudZoo
{
  public class Device
  {
    public Guid   Id                       { get; set; }
    public Guid   UserDeviceId             { get; set; }
    public String Name                     { get; set; }
    public String LanguageId               { get; set; }
    /// <summary>
    /// Written as the enum member's name rather than its number, and it can be null.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public PlatformID? Platform                 { get; set; }
    public String OSInstallationType       { get; set; }
    public String OSName                   { get; set; }
    public String OSVersion                { get; set; }
    public String TopLevelExecutable       { get; set; }
    public Version TopLevelExecutableVersion { get; set; }
    public Int32 ProcessorCount            { get; set; }
  }
}
