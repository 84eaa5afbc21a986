/*
 * Loads a helper assembly that sits beside this one, choosing the 64-bit or 32-bit file by pointer
 * size, and caches its Util type on first access. A load failure throws to the caller, and a null
 * type lookup leaves the cache empty so the next access loads again.
 */
using Rhino.UI;
using System;

namespace ValidationClient.UI
{
  internal static class LicenseUtil
  {
    static Type m_products_util;

    static Type util
    {
      get
      {
        if (m_products_util == null)
        {
          string path = System.Reflection.Assembly.GetExecutingAssembly().Location;
          path = System.IO.Path.GetDirectoryName(path);
          string products_util_dllname = "";
          if (8 == IntPtr.Size)
            products_util_dllname = System.IO.Path.Combine(path, "TelteRaProductsUtil64.dll"); // win 64-bit
          else
            products_util_dllname = System.IO.Path.Combine(path, "TelteRaProductsUtil32.dll"); // win 32-bit
          var products_util_dll = System.Reflection.Assembly.LoadFrom(products_util_dllname);
          m_products_util = products_util_dll.GetType("TelteRaProductsUtil.Util");
        }
        return m_products_util;
      }
    }
  }
}
