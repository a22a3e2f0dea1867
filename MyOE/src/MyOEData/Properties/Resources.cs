/*
 * Gives the data layer one bitmap per icon name. Each getter returns
 * MyOE.Properties.Resources.Blank, so code that asks for folder, mail, feed or status icons always
 * receives the same placeholder image.
 */
using System.Drawing;

namespace MyOEData.Properties
{
    /// <summary>
    /// The data layer's icons; each one is the program's blank placeholder.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The leading underscore makes the name a plain identifier, since event alone is a C#
        /// keyword.
        /// </summary>
        internal static Bitmap _event { get { return MyOE.Properties.Resources.Blank; } }
        internal static Bitmap arrowdown { get { return MyOE.Properties.Resources.Blank; } }
        internal static Bitmap arrowright { get { return MyOE.Properties.Resources.Blank; } }
        internal static Bitmap arrowup { get { return MyOE.Properties.Resources.Blank; } }
        internal static Bitmap attachment { get { return MyOE.Properties.Resources.Blank; } }
        internal static Bitmap contact { get { return MyOE.Properties.Resources.Blank; } }
        internal static Bitmap dynamicfolder { get { return MyOE.Properties.Resources.Blank; } }
        internal static Bitmap folder { get { return MyOE.Properties.Resources.Blank; } }
        internal static Bitmap folderdraft { get { return MyOE.Properties.Resources.Blank; } }
        /// <summary>
        /// Inbox, outbox, draft, junk and feed folders return the same image as the plain folder,
        /// so a folder's kind cannot be told from its icon.
        /// </summary>
        internal static Bitmap folderinbox { get { return MyOE.Properties.Resources.Blank; } }
        internal static Bitmap folderjunk { get { return MyOE.Properties.Resources.Blank; } }
        internal static Bitmap folderoutbox { get { return MyOE.Properties.Resources.Blank; } }
        internal static Bitmap folderrss { get { return MyOE.Properties.Resources.Blank; } }
        internal static Bitmap headerpost { get { return MyOE.Properties.Resources.Blank; } }
        internal static Bitmap imap { get { return MyOE.Properties.Resources.Blank; } }
        internal static Bitmap loadedpost { get { return MyOE.Properties.Resources.Blank; } }
        internal static Bitmap lowimportance { get { return MyOE.Properties.Resources.Blank; } }
        /// <summary>
        /// Read and unread mail, and replied posts, share that image too, so a message's state
        /// shows nothing in its icon.
        /// </summary>
        internal static Bitmap readmail { get { return MyOE.Properties.Resources.Blank; } }
        internal static Bitmap replied { get { return MyOE.Properties.Resources.Blank; } }
        internal static Bitmap repliedpost { get { return MyOE.Properties.Resources.Blank; } }
        internal static Bitmap rss_icon { get { return MyOE.Properties.Resources.Blank; } }
        internal static Bitmap rssitem { get { return MyOE.Properties.Resources.Blank; } }
        internal static Bitmap trash { get { return MyOE.Properties.Resources.Blank; } }
        internal static Bitmap unreadmail { get { return MyOE.Properties.Resources.Blank; } }
        /// <summary>
        /// Blank is read again on each call; these getters keep no image of their own.
        /// </summary>
        internal static Bitmap warning { get { return MyOE.Properties.Resources.Blank; } }
    }
}
