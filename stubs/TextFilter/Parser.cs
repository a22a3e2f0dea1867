// Stands in for TextFilter, the Windows IFilter text extraction that IndexingService runs on
// attachments (Windows only): a file without NUL bytes is text and is read as it is.
using System;
using System.IO;

namespace TextFilter
{
    public static class Parser
    {
        public static bool IsParseable(string file)
        {
            return Array.IndexOf(File.ReadAllBytes(file), (byte)0) < 0;
        }

        public static string Parse(string file)
        {
            return File.ReadAllText(file);
        }
    }
}
