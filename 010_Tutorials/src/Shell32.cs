/*
 * Fetches the Windows shell icon for a file name through SHGetFileInfo and turns it into a frozen
 * WPF bitmap. SHGFI_USEFILEATTRIBUTES is passed with a normal-file attribute, so the named file
 * does not have to exist on disk. The native icon handle is copied into a BitmapSource and then
 * destroyed with UnsafeNativeMethods.DestroyIcon. Exceptions propagate to FileIcons, which caches
 * null in their place.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using RhinoWindows.Forms;

namespace Tutorials
{
    internal class Shell32
    {
        struct SHFILEINFO
        {
            private const int NAMESIZE = 80;
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = NAMESIZE)]
            public string szTypeName; 
        };
        private const int MAX_PATH = 256;
        [DllImport("Shell32.dll", EntryPoint = "SHGetFileInfo")]
        private static extern IntPtr SHGetFileInfo(
            string pszPath,
            uint dwFileAttributes,
            ref SHFILEINFO psfi,
            uint cbFileInfo,
            uint uFlags
            );

        public enum IconSize
        {
            Large=0,
            Small=1
        };
        const uint SHGFI_ICON = 0x000000100;
        const uint SHGFI_LARGEICON = 0x000000000;
        const uint SHGFI_SMALLICON = 0x000000001;
        const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;
        const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;

        public static ImageSource GetFileIcon(string name)
        {
            // The scale is read as a percentage, so 150 becomes 1.5. A zero result falls back to 1
            // so the divisions below never divide by zero.
            double device_pixel_scale = Dpi.DpiScale() / 100.0;
            if (0 == device_pixel_scale)
                device_pixel_scale = 1;

            SHFILEINFO shinfo = new SHFILEINFO();
            uint file_info_flags = SHGFI_USEFILEATTRIBUTES | SHGFI_ICON;
            // At scale 1 the small icon is used at its own size. Otherwise the large icon is
            // requested and the divisor is doubled, so at 1.5 a 32-pixel icon would be sized to
            // (int)(32 / 3.0) = 10.
            if (1 == device_pixel_scale)
            {
                file_info_flags |= SHGFI_SMALLICON;
            }
            else
            {
                file_info_flags |= SHGFI_LARGEICON;
                device_pixel_scale = 2 * device_pixel_scale;
            }
            SHGetFileInfo(name, FILE_ATTRIBUTE_NORMAL, ref shinfo, (uint) Marshal.SizeOf(shinfo), file_info_flags);

            Icon shicon = Icon.FromHandle(shinfo.hIcon);
            BitmapSource iconSource = Imaging.CreateBitmapSourceFromHIcon(shinfo.hIcon, new Int32Rect(0, 0, shicon.Width, shicon.Height), BitmapSizeOptions.FromWidthAndHeight((int)(shicon.Width / device_pixel_scale), (int)(shicon.Height / device_pixel_scale)));

            // The handle is released only after the bitmap has been built from it.
            UnsafeNativeMethods.DestroyIcon(shinfo.hIcon);
            iconSource.Freeze();
            return iconSource;
        }
    }
}
