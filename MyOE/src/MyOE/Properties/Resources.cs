using System.Drawing;
using System.IO;

namespace MyOE.Properties
{
    /// <summary>
    /// The program's images. The art is not in the tree: each one is the blank placeholder
    /// (Resources/blank.png), read once and handed out as a new Bitmap on every read.
    /// </summary>
    internal static partial class Resources
    {
        static byte[] _blank;

        internal static Bitmap Blank
        {
            get
            {
                if (_blank == null)
                {
                    using (Stream s = typeof(Resources).Assembly.GetManifestResourceStream("MyOE.Resources.blank.png"))
                    {
                        _blank = new byte[s.Length];
                        s.Read(_blank, 0, _blank.Length);
                    }
                }
                return new Bitmap(new MemoryStream(_blank));
            }
        }

        internal static Bitmap cancel { get { return Blank; } }
        internal static Bitmap contact { get { return Blank; } }
        internal static Bitmap edit { get { return Blank; } }
        internal static Bitmap forward { get { return Blank; } }
        internal static Bitmap header { get { return Blank; } }
        internal static Bitmap infoicon { get { return Blank; } }
        internal static Bitmap next { get { return Blank; } }
        internal static Bitmap reply { get { return Blank; } }
        internal static Bitmap save { get { return Blank; } }
        internal static Bitmap spellCheck_icon { get { return Blank; } }
        internal static Bitmap warnicon { get { return Blank; } }
        internal static Bitmap welcome { get { return Blank; } }
    }
}
