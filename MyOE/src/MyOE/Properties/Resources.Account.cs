using System.IO;

namespace MyOE.Properties
{
    internal partial class Resources
    {
        /// <summary>
        /// The template of a new database (account.sql): the Jet DDL and rows at the version
        /// before BDUpdater's first step; the database's IDataBase makes it a database on first open.
        /// </summary>
        internal static byte[] account
        {
            get
            {
                using (Stream s = typeof(Resources).Assembly.GetManifestResourceStream("MyOE.Properties.account.sql"))
                {
                    byte[] b = new byte[s.Length];
                    s.Read(b, 0, b.Length);
                    return b;
                }
            }
        }
    }
}
