/*
 * Gets the Windows shell's icon for a file name, whether or not the file exists. SHGetFileInfo is
 * called with SHGFI_USEFILEATTRIBUTES and FILE_ATTRIBUTE_NORMAL, so the shell judges by the name
 * alone, as for "report.pdf". The icon handle it writes into the natively laid-out SHFILEINFO is
 * wrapped in an Icon. If the shell call cannot be loaded, a stock application icon is returned
 * instead.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace MyOE.Utils
{
    /// <summary>
    /// The shell's icon for a file name (the file need not exist).
    /// </summary>
    public class ExtractIcon
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr SHGetFileInfo(string path, uint attributes, ref SHFILEINFO info, uint size, uint flags);

        const uint FILE_ATTRIBUTE_NORMAL = 0x80, SHGFI_ICON = 0x100, SHGFI_USEFILEATTRIBUTES = 0x10, SHGFI_SMALLICON = 0x1;

        public static Icon GetIcon(string file, bool small)
        {
            SHFILEINFO info = new SHFILEINFO();
            try
            {
                // When small is set, SHGFI_SMALLICON is added to ask for the small icon; otherwise
                // the shell returns the large one.
                SHGetFileInfo(file, FILE_ATTRIBUTE_NORMAL, ref info, (uint)Marshal.SizeOf(info), SHGFI_ICON | SHGFI_USEFILEATTRIBUTES | (small ? SHGFI_SMALLICON : 0));
            }
            catch (TypeLoadException)
            {
                // No Windows shell (Mono): a plain icon.
                return SystemIcons.Application;
            }
            return Icon.FromHandle(info.hIcon);
        }
    }
}
