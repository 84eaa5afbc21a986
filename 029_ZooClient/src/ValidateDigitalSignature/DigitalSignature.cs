/*
 * Checks whether a file's certificate was signed by the embedded root certificate and whether any
 * revocation list it points to revokes it. IsFileSignedByTelteRa reads the file's certificate,
 * verifies it against the root's public key, then walks the certificate's CRL distribution points.
 * GetCrl turns each point into a URL and returns a CRL either from a registry cache or by
 * downloading and caching it. Each CRL must itself verify against the root key before its entries
 * count. A failure to read or verify the certificate maps to NotSigned, while a CRL that cannot be
 * fetched or verified is skipped.
 */
using System;
using System.Reflection;
using System.Net;
using System.Security.Cryptography.X509Certificates;

using System.IO;


using Org.BouncyCastle.X509;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Security;

namespace ValidateDigitalSignature
{
  static class DigitalSignature
  {
    public enum ValidateDigitalSignatureReturnCodes
    {
      Valid,
      NotSigned,
      CertificateRevoked,
      TrustedRootNotFound
    }

    public static ValidateDigitalSignatureReturnCodes IsFileSignedByTelteRa(string filename)
    {
      var parser = new X509CertificateParser();

      Org.BouncyCastle.X509.X509Certificate bc_cert;
      {
        try
        {
          // Any exception reading the file or parsing its certificate is treated as not signed, so
          // an unsigned file and an unreadable one give the same code.
          var cert = new X509Certificate2(filename);
          bc_cert = parser.ReadCertificate(cert.RawData);
        }
        catch (Exception)
        {
          // Unable to parse or read certificate from file
          return ValidateDigitalSignatureReturnCodes.NotSigned;
        }
      }

      Org.BouncyCastle.X509.X509Certificate bc_embedded_root;
      {
        var certificate2 = GetEmbeddedRootCertificate();
        if (certificate2 == null)
          return ValidateDigitalSignatureReturnCodes.TrustedRootNotFound;
        bc_embedded_root = parser.ReadCertificate(certificate2.RawData);
      }
      if (bc_embedded_root == null)
        return ValidateDigitalSignatureReturnCodes.TrustedRootNotFound;

      try
      {
        // Verify throws when the certificate's signature was not made with the root key, so only
        // certificates issued directly by the embedded root pass.
        bc_cert.Verify(bc_embedded_root.GetPublicKey());
      }
      catch (Exception)
      {
        return ValidateDigitalSignatureReturnCodes.NotSigned;
      }

      var distribution_points = GetDistributionPoints(bc_cert);
      // Revocation is checked only after the signature passes; if no CRL can be obtained the loop
      // finds nothing and the result is Valid.
      foreach (var distribution_point in distribution_points)
      {
        var crl = GetCrl(distribution_point);
        if(crl != null)
        {
          try
          {
            // A CRL counts only if the same root key signed it, so a list from any other signer
            // cannot mark the certificate revoked.
            crl.Verify(bc_embedded_root.GetPublicKey());
          }
          catch (Exception)
          {
            continue; // Something is wrong with this crl. Move on to the next.
          }
          if (crl.IsRevoked(bc_cert))
            return ValidateDigitalSignatureReturnCodes.CertificateRevoked;
        }
      }

      return ValidateDigitalSignatureReturnCodes.Valid;
    }

    static DistributionPoint[] GetDistributionPoints(Org.BouncyCastle.X509.X509Certificate cert)
    {
      // The extension value arrives wrapped in an octet string, and its contents are decoded as
      // the CRL distribution point sequence.
      var ext_value = cert.GetExtensionValue(X509Extensions.CrlDistributionPoints).GetOctets();
      var crl_dist_point = CrlDistPoint.GetInstance(Asn1Object.FromByteArray(ext_value));
      var dist_points = crl_dist_point.GetDistributionPoints();
      return dist_points;
    }

    // get a crl for the given distribution point. if there is no URI in this distribution point, return null.
    static X509Crl GetCrl(DistributionPoint distributionPoint)
    {
      var distributionPointName = distributionPoint.DistributionPointName;
      // Only a distribution point naming exactly one general name is accepted; any other count
      // throws out through the caller.
      var names = GeneralNames.GetInstance(distributionPointName.Name).GetNames();
      if(names.Length != 1)
        throw new Exception("Unexpected DistributionPointName: " + distributionPointName.Name);
      return GetCrl(names[0].Name.ToString());
    }

    static X509Crl GetCachedCrl(string url)
    {
      if (string.IsNullOrEmpty(url))
        return null;

      // Cached CRLs are binary values under a current-user registry key, one value per URL,
      // written by SetCachedCrl.
      var crlKey  = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\TelteRa\\CrlCache");
      if (crlKey == null)
        return null;

      var value = (byte[])crlKey.GetValue(url);
      if (value == null)
        return null;

      var parser = new X509CrlParser();
      var crl = parser.ReadCrl(value);
      // A cached CRL is used only inside its validity window: if ThisUpdate is still ahead or
      // NextUpdate has passed, null is returned and GetCrl downloads a fresh copy. A list issued
      // yesterday with its next update due tomorrow is returned as is.
      if(crl.ThisUpdate > DateTime.Now.ToUniversalTime())
        return null;
      if (crl.NextUpdate.Value < DateTime.Now.ToUniversalTime())
        return null;

      return crl;
    }

    static void SetCachedCrl(string url, X509Crl crl)
    {
      var crlKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\TelteRa\\CrlCache");
      if (crlKey == null)
        return; // That's okay. Just don't cache then.

      crlKey.SetValue(url, crl.GetEncoded(), Microsoft.Win32.RegistryValueKind.Binary);
    }

    // Gets the crl from the web or from cache on the computer.
    static X509Crl GetCrl(string url)
    {
      // This check runs before the cache lookup, so with internet access off even a cached CRL is
      // not returned.
      if (!Rhino.RhinoApp.IsInternetAccessAllowed)
        return null;
      if (string.IsNullOrEmpty(url))
        return null;

      var crl_from_cache = GetCachedCrl(url);
      if (crl_from_cache != null)
        return crl_from_cache;

      var new_file_name = Path.GetTempFileName();
      var client = new WebClient();
      try
      {
        // The CRL is downloaded to a temporary file, parsed, the file deleted, and the parsed list
        // cached before it is returned.
        client.DownloadFile(url, new_file_name);

        var parser = new X509CrlParser();
        var crl_file_reader = new StreamReader(new_file_name);
        var crl = parser.ReadCrl(crl_file_reader.BaseStream);
        crl_file_reader.Close();
        File.Delete(new_file_name);

        SetCachedCrl(url, crl);
        return crl;
      }
      catch (Exception)
      {
        // Any download or parse failure gives null, and the caller then moves on to the next
        // distribution point.
        return null; // let's just say it's okay.
      }
    }

    static bool AreByteArraysIdentical(byte[] a, byte[] b)
    {
      if (a.Length != b.Length)
        return false;

      for(int i = 0; i < a.Length; i++)
      {
        if (a[i] != b[i])
          return false;
      }

      return true;
    }

    static X509Certificate2 GetEmbeddedRootCertificate()
    {
      var assembly = Assembly.GetExecutingAssembly();
      var resource_names = assembly.GetManifestResourceNames();
      foreach (var name in resource_names)
      {
        // The first manifest resource whose name ends with the root file name is used; if none
        // matches, the method returns null.
        if (name.EndsWith("TelteRaCA.crt"))
        {
          var stream = assembly.GetManifestResourceStream(name);
          var reader = new StreamReader(stream);
          var content = reader.ReadToEnd();
          var buffer = System.Text.Encoding.Unicode.GetBytes(content);
          reader.Close();
          stream.Close();
          return new X509Certificate2(buffer);
        }
      }

      return null;
    }

    static bool CheckCrl(X509Certificate2 certificate)
    {
      var chain = new X509Chain
      {
        ChainPolicy = {
          RevocationMode = X509RevocationMode.Online,
          RevocationFlag = X509RevocationFlag.ExcludeRoot,
          UrlRetrievalTimeout = new TimeSpan(1000),
          VerificationFlags = X509VerificationFlags.NoFlag,
          VerificationTime = DateTime.Now,
        }
      };

      chain.Build(certificate);

      foreach (var chainStatus in chain.ChainStatus)
        Console.WriteLine("{0} = {1}", chainStatus.Status, chainStatus.StatusInformation);

      return false;
    }
  }
}
