/*
 * Hidden self-check command that writes a fixed UTF-8 text to a temporary file and compares
 * several hashes of it. It checks the SHA-1 digest from SHA1OpenNURBS against the content hash of
 * ContentHash.CreateFromFile and against .NET's SHA1Managed. It then checks
 * NameHash.CreateFilePathHash against the name hash stored in the ContentHash. Each check prints a
 * message, and on a mismatch it also throws ApplicationException, so the first failing check ends
 * the command. Success is returned only when all three comparisons match.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Linq;

using Rhino.FileIO;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MeshCommands
{
  [CommandStyle(Style.Hidden)]
  public class TestBrabedorDotNetHashingCommand : Command
  {
    public override string EnglishName => "TestBrabedorDotNetHashing";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var path = Path.GetTempFileName();
      // Every hasher below reads the same bytes from this file, including any encoding preamble,
      // so all of them hash identical input.
      File.WriteAllText(path, "This is a test file content. This content will be hashed.", Encoding.UTF8);

      byte[] shasumopennurbs;
      using (var alg = new SHA1OpenNURBS())
      {
        shasumopennurbs = alg.ComputeHash(File.ReadAllBytes(path));
      }

      var contentHash = ContentHash.CreateFromFile(path);
      var sha1ContentHash = contentHash.Sha1ContentHash;
      var sha1NameHash = contentHash.Sha1NameHash;

      // SequenceEqual is true only when both arrays have the same length and equal bytes at every
      // position.
      if (sha1ContentHash.SequenceEqual(shasumopennurbs))
        RhinoApp.WriteLine("Content hash bytes and OpenNURBS hasher bytes coincide.");
      else
      {
        var an_exception_message = "Content hash bytes and OpenNURBS hasher bytes DO NOT coincide.";
        RhinoApp.WriteLine(an_exception_message);
        throw new ApplicationException(an_exception_message);
      }

      byte[] sha1managed;
      using (var alg = new SHA1Managed())
      {
        sha1managed = alg.ComputeHash(File.ReadAllBytes(path));
      }

      // SHA-1 is a fixed standard, so a correct OpenNURBS hasher must match the .NET
      // implementation byte for byte on the same input.
      if (sha1managed.SequenceEqual(shasumopennurbs))
        RhinoApp.WriteLine(".Net hash bytes and OpenNURBS hasher bytes coincide.");
      else
      {
        var an_exception_message = ".Net hash bytes and OpenNURBS hasher bytes DO NOT coincide.";
        RhinoApp.WriteLine(an_exception_message);
        throw new ApplicationException(an_exception_message);
      }

      // The path hash is built on its own from the same path, to check that ContentHash derives
      // its name hash the same way.
      var filenameHash = NameHash.CreateFilePathHash(path);
      if (filenameHash.Sha1Hash.SequenceEqual(sha1NameHash))
        RhinoApp.WriteLine("NameHash bytes and ContentHash.NameHash bytes coincide.");
      else
      {
        var an_exception_message = "NameHash bytes and ContentHash.NameHash bytes DO NOT coincide.";
        RhinoApp.WriteLine(an_exception_message);
        throw new ApplicationException(an_exception_message);
      }

      return Result.Success;
    }
  }
}
