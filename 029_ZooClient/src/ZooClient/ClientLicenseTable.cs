using System;
using System.Collections.Generic;
using System.IO;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;

using System.Runtime.InteropServices;
using System.Net.Http.Headers;
using System.Net.Http;
using Eto.Forms;
using Rhino.UI;

namespace ZooClient
{
  /// <summary>
  /// In-memory set of licenses, keyed in practice by product. AddLicense allows at most one license
  /// per product id.
  /// </summary>
  class ClientLicenseTable : ConcurrentList<ZooCommon.ZooLicense>
  {
    public ClientLicenseTable()
    {
    }

    public int LoadAllLicenses()
    {
      return LoadAllLicensesByFileDate();
    }

    /// <summary>
    /// Clears the table, then loads one file per file name stem. Pass 0 reads checkout files from
    /// the user folder, pass 1 reads license files from the user folder, pass 2 reads license files
    /// from the other folder. Unreadable folders are skipped silently.
    /// </summary>
    public int LoadAllLicensesByFileDate()
    {
      this.Clear();

      var dict = new Dictionary<string, List<LicenseFileInfo>>();

      string checkout_ext;

      for(int i = 0; i < 3; i++)
      {
        bool b_user = (0 == i || 1 == i);
        var ext = string.Format(".{0}", (i == 0) ? ZooCommon.ZooClientSettings.LicenseCheckoutExtension() : ZooCommon.ZooClientSettings.LicenseExtension());
        var dir = ZooCommon.ZooClientSettings.LicenseFolder(b_user, false);
        try 
        {
          if (false == Directory.Exists(dir))
            continue;
          var search = string.Format("*{0}", ext);
          var files = Directory.GetFiles(dir, search);
          foreach(var fn in files)
          {
            // The wildcard pattern can match longer extensions, for example "*.lic" also matches
            // "x.lic2", so the exact extension is checked again here.
            if (false == string.Equals(ext, Path.GetExtension(fn), StringComparison.OrdinalIgnoreCase))
              continue;

            LicenseFileInfo lfi = new LicenseFileInfo();

            lfi.filename = fn;
            lfi.filedate = File.GetLastWriteTime(fn);
            lfi.bUser = b_user;

            var key = Path.GetFileNameWithoutExtension(fn);
            if (dict.ContainsKey(key))
              dict[key].Add(lfi);
            else
            {
              List<LicenseFileInfo> list = new List<LicenseFileInfo>();
              list.Add(lfi);
              dict.Add(key, list);
            }
          }
        }
        catch { }
      }

      checkout_ext = string.Format(".{0}", ZooCommon.ZooClientSettings.LicenseCheckoutExtension());

      foreach (var kv in dict)
      {
        LicenseFileInfo lfi = new LicenseFileInfo();
        // Sentinel date older than any real file, so the first candidate always wins the date
        // comparison.
        lfi.filedate = new DateTime(1980, 1, 1);

        foreach(var v in kv.Value)
        {
          // A checkout file overrides any newer license file with the same stem. Checkout files
          // are added first, so this break is reached before any date comparison.
          if (string.Equals(checkout_ext, Path.GetExtension(v.filename), StringComparison.OrdinalIgnoreCase))
          {
            lfi = v;
            break;
          }
          if (DateTime.Compare(v.filedate, lfi.filedate) > 0)
            lfi = v;
        }
        LoadLicense(lfi.filename, lfi.bUser);
      }

      return Count;
    }

    /// <summary>
    /// A file whose name does not match the client file name in its own header is deleted from disk
    /// and not loaded.
    /// </summary>
    public bool LoadLicense(string filename, bool bUser)
    {
      if (string.IsNullOrEmpty(filename))
        return false;
      if (File.Exists(filename) == false)
        return false;
      ZooCommon.ZooLicense file_license = ZooCommon.ZooLicense.ReadFile(filename, bUser);
      if (null == file_license)
        return false;
      var fn = Path.GetFileNameWithoutExtension(filename);
      var id = file_license.Header.ClientFileName();
      if (string.Equals(fn, id, StringComparison.OrdinalIgnoreCase) == false)
      {
        ZooCommon.ZooLicense.Delete(filename);
        return false;
      }
      
      var status = file_license.Data.IsLicenseExpired();

      return AddLicense(file_license);
    }

   
    struct LicenseFileInfo
    {
      public string filename;
      public DateTime filedate;
      public bool bUser;
    }

    
    /// <summary>
    /// Picks the newer of the user-folder and other-folder copies of filename.ext. If neither copy
    /// exists, filename stays null and ReloadLicense returns null.
    /// </summary>
    public ZooCommon.ZooLicense ReloadLicenseByFileDate(string filename)
    {
      if (string.IsNullOrEmpty(filename))
        return null;

      LicenseFileInfo lfi = new LicenseFileInfo() { filedate = new DateTime(1980, 1, 1), filename = null, bUser = false };
      var search = string.Format("{0}.{1}", filename, ZooCommon.ZooClientSettings.LicenseExtension());

      for(int i = 0; i < 2; i++)
      {
        bool bUser = (0 == i);
        var dir = ZooCommon.ZooClientSettings.LicenseFolder(bUser, false);
        var fn = Path.Combine(dir, search);
        try
        {
          if (Directory.Exists(dir) && File.Exists(fn))
          {
            var date = File.GetLastWriteTime(fn);
            if (DateTime.Compare(date, lfi.filedate) > 0)
            {
              lfi.filename = fn;
              lfi.filedate = date;
              lfi.bUser = bUser;
            }
          }
        }
        catch { }
      }
      return ReloadLicense(lfi.filename, lfi.bUser);
    }

    /// <summary>
    /// Unlike LoadLicense, this also deletes files that cannot be read. It only refreshes a license
    /// already in the table for the same product and never adds one.
    /// </summary>
    public ZooCommon.ZooLicense ReloadLicense(string filename, bool bUser)
    {
      if (string.IsNullOrEmpty(filename))
        return null;
      if (File.Exists(filename) == false)
        return null;
      ZooCommon.ZooLicense file_license = ZooCommon.ZooLicense.ReadFile(filename, bUser);
      if (null == file_license)
      {
        ZooCommon.ZooLicense.Delete(filename);
        return null;
      }
      var fn = Path.GetFileNameWithoutExtension(filename);
      var id = file_license.Header.ClientFileName();
      if (string.Equals(fn, id, StringComparison.OrdinalIgnoreCase) == false)
      {
        ZooCommon.ZooLicense.Delete(filename);
        return null;
      }
      var status = file_license.Data.IsLicenseExpired();
      var lic = FindLicenseByProductId(file_license.Header.ProductId);
      if (null != lic)
      {
        lic.Create(file_license);
        return lic;
      }
      return null;
    }

    /// <summary>
    /// Adds only if no license with this id and none for this product exists. An existing Temp
    /// license is replaced only by a non-Temp one. All other duplicates are rejected.
    /// </summary>
    public bool AddLicense(ZooCommon.ZooLicense license)
    {
      if (ZooCommon.ZooLicense.IsNotValid(license))
        return false;

      var lic = FindLicenseByLicenseId(license.Header.LicenseId);
      if (null == lic)
      {
        // No license with this Id - add it if there aren't any licenses for this product
        lic = FindLicenseByProductId(license.Header.ProductId);
        if (null == lic)
        {
          this.Add(license);
          return true;
        }
      }
      else if (ZooCommon.LicenseBuildType.Temp == lic.Header.BuildType)
      {
        if (ZooCommon.LicenseBuildType.Temp != license.Header.BuildType)
          return ReplaceLicense(license);
      }
      return false;
    }

    /// <summary>
    /// Overwrites the existing license for the product in place with Create, so references already
    /// held elsewhere see the new data.
    /// </summary>
    public bool ReplaceLicense(ZooCommon.ZooLicense license)
    {
      if (ZooCommon.ZooLicense.IsNotValid(license))
        return false;

      var lic = FindLicenseByProductId(license.Header.ProductId);
      if (null == lic)
        this.Add(license);
      else
        lic.Create(license);
      return true;
    }

    public bool RemoveLicense(ZooCommon.ZooLicense license)
    {
      if (ZooCommon.ZooLicense.IsNotValid(license))
        return false;

      return this.Remove(license);
    }

    public ZooCommon.ZooLicense FindLicenseByLicenseId(Guid licenseId)
    {
      foreach (var lic in this)
      {
        if (lic.Header.LicenseId.Equals(licenseId))
          return lic;
      }
      return null;
    }

    public ZooCommon.ZooLicense FindLicenseByProductId(Guid productId)
    {
      foreach (var lic in this)
      {
        if (lic.Header.ProductId.Equals(productId))
          return lic;
      }
      return null;
    }

    /// <summary>
    /// The Unknown build type means any build, matched by product id alone. Other values are cast
    /// straight to LicenseBuildType.
    /// </summary>
    public ZooCommon.ZooLicense FindLicense(Guid productId, int productBuildType)
    {
      if ((int)ZooCommon.LicenseBuildType.Unknown == productBuildType)
        return FindLicenseByProductId(productId);
      else
        return FindLicense(productId, (ZooCommon.LicenseBuildType)productBuildType);
    }

    public ZooCommon.ZooLicense FindLicense(Guid productId, ZooCommon.LicenseBuildType productBuildType)
    {
      foreach (var lic in this)
      {
        if (lic.Header.ProductId.Equals(productId))
        {
          if (lic.Header.BuildType.Equals(productBuildType))
            return lic;
        }
      }
      return null;
    }

    // find shared network loaned licenses
    public ZooCommon.ZooLicense FindLoanedOutLicense(Guid productId)
    {
      foreach (var lic in this)
      {
        if (lic.IsNetworkLoanedOut())
        {
          if (lic.Header.ProductId.Equals(productId))
            return lic;
        }
      }
      return null;
    }

    // find shared network check out licenses
    public ZooCommon.ZooLicense FindCheckedOutLicense(Guid productId)
    {
      foreach (var lic in this)
      {
        if (lic.IsNetworkCheckedOut())
        {
          if (lic.Header.ProductId.Equals(productId))
            return lic;
        }
      }
      return null;
    }

    public int LoanedOutLicenseCount()
    {
      int count = 0;
      foreach (var lic in this)
      {
        if (lic.IsNetworkLoanedOut())
          count++;
      }
      return count;
    }

    public int CheckedOutLicenseCount()
    {
      int count = 0;
      foreach (var lic in this)
      {
        if (lic.IsNetworkCheckedOut())
          count++;
      }
      return count;
    }

  }
}
