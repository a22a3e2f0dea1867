/*
 * Static helpers for message handling: they pull the body out of HTML, convert between bytes and
 * strings in two ways, double SQL quotes, format short display dates, parse mail date headers
 * tolerantly and strip HTML to plain text. Apart from ParseDate wrapping TryParseDate, which
 * retries itself recursively, and ConvertHtmlToText using RemoveEntities through a cached
 * evaluator, the methods stand alone.
 */
using HtmlCleaner;
using System;
using System.Web;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

using MIL.Html;

namespace MyOE.Utils
{
    public class Util
    {
        public static string ExtractBodyContent(string htmltext)
        {
            HtmlDomainTreeParser parser = new HtmlDomainTreeParser();
            parser.IgnoreErrors = true;
            parser.IgnoreUnbalancedClosing = true;
            HtmlDocument doc = parser.Parse(htmltext);
            HtmlElementCollection bodynodes = doc.Nodes.FindByName("body");
            // Only exactly one body element yields its inner HTML; zero or several return the
            // input unchanged.
            if (bodynodes.Count == 1)
            {
                htmltext = bodynodes[0].InnerHTML;
            }
            return htmltext;
        }

        /// <summary>
        /// Each byte becomes the char with the same code from 0 to 255, with no decoding, so 0xE9
        /// becomes U+00E9.
        /// </summary>
        public static string StringFromByteZExtend(byte[] str)
        {
            char[] result = new char[str.Length];

            for (int i = 0; i < str.Length; i++)
            {
                result[i] = (char)str[i];
            }
            return new string(result);
        }

        public static byte[] ByteFromStringZExtend(string str)
        {
            byte[] result = new byte[str.Length];
            for (int i = 0; i < str.Length; i++)
            {
                // The cast keeps only the low 8 bits, so U+0100 becomes 0; only chars up to 255
                // round-trip through StringFromByteZExtend.
                result[i] = (byte)str[i];
            }
            return result;
        }

        public static string CSharpize(string str)
        {
            // "hELLO" gives "Hello"; an empty string throws, since Substring(0, 1) exceeds its
            // length.
            return str.Substring(0, 1).ToUpper() + str.Substring(1).ToLower();
        }

        public static byte[] ByteFromString(string str)
        {
            return System.Text.Encoding.UTF8.GetBytes(str);
        }

        public static string StringFromByte(byte[] b)
        {
            return System.Text.Encoding.UTF8.GetString(b, 0, b.Length);
        }

        public static string SQLize(string str)
        {
            // Empty input returns a single space rather than an empty string; otherwise quotes are
            // doubled, so "O'Neil" becomes "O''Neil" for an SQL literal.
            if (str.Length == 0) return " ";
            return str.Replace("'", "''");
        }

        public static string FormatSmartDate(DateTime Date)
        {
            TimeSpan d;
            // d runs from Date to today's midnight, so any time today is negative and shows only
            // the time. Dates earlier this week show the weekday: on Thursday (4) the limit is 3,
            // and Monday 09:00 gives 2.625, so "ddd HH:mm". On Sunday the limit is -1, so that
            // branch never applies.
            d = DateTime.Today.Subtract(Date);
            if (d.TotalDays < 0)
                return Date.ToString("HH:mm");
            else
            if (d.TotalDays < ((int)DateTime.Today.DayOfWeek - 1))
                return Date.ToString("ddd HH:mm");
            else
            if (Date.Year == DateTime.Today.Year)
                return Date.ToString("dd-MM HH:mm");
            else
                return Date.ToString("dd-MM-yy HH:mm");
        }

        public static DateTime ParseDate(string date)
        {
            Boolean sucess;
            DateTime result = TryParseDate(date, out sucess);
            // On failure the current time is returned, so callers cannot tell it from a parsed
            // date.
            return sucess ? result : DateTime.Now;
        }
        /// <summary>
        ///		Returns a <see cref="DateTime"/> object representing the date/time encapsulated  
        ///     in a Received header.
        /// </summary>
        /// <param name="date">The string to parse</param>
        /// <returns>A DateTime object</returns>
        public static DateTime TryParseDate(string date, out bool success)
        {
            string str = date;
            DateTime parsed;
            int index;
            try
            {
                // success starts false, so an empty input returns the current time and reports
                // failure.
                success = false;
                if (str == null || str.Length == 0)
                    return DateTime.Now;

                // The general parser runs first; header trimming runs only when it fails.
                if (DateTime.TryParse(str, out parsed))
                {
                    success = true;
                    return parsed;
                }

                // Take the bit before the last "+" sign (to remove the timezone information)
                // force all huge dates do be shortened

                if (str.LastIndexOf("+") < 0 && str.LastIndexOf("-") < 0)
                {
                    // With no '+' or '-' present, the string is cut two characters after the last
                    // ':', dropping text after the seconds, as in a trailing " GMT"; with no ':'
                    // or '.', only two characters remain.
                    if (str.LastIndexOf(":") > 0)
                        str = str.Substring(0, str.LastIndexOf(":") + 3);
                    else
                        str = str.Substring(0, str.LastIndexOf(".") + 3);
                }

                if (str.LastIndexOf("+") > 0 || str.LastIndexOf("-") > 0)
                {
                    // A "+0000" offset is cut away by the same seconds truncation, leaving a time
                    // with no zone.
                    if (str[str.LastIndexOf("+") + 1] == '0' &&
                        str[str.LastIndexOf("+") + 2] == '0' &&
                        str[str.LastIndexOf("+") + 3] == '0' &&
                        str[str.LastIndexOf("+") + 4] == '0')
                    {
                        if (str.LastIndexOf(":") > 0)
                            str = str.Substring(0, str.LastIndexOf(":") + 3);
                        else
                            str = str.Substring(0, str.LastIndexOf(".") + 3);
                    }
                }

                // Text more than four characters past the last '+' is cut, so "+0200 (CEST)"
                // becomes "+0200"; the > 5 test skips an absent '+' (-1 + 5 = 4) or one near the
                // start.
                if (str.LastIndexOf("+") + 5 < str.Length && str.LastIndexOf("+") + 5 > 5)
                {
                    str = str.Substring(0, str.LastIndexOf("+") + 5);
                }

                // The same trim applies after the last '-'.
                if (str.LastIndexOf("-") + 5 < str.Length && str.LastIndexOf("-") + 5 > 5)
                {
                    str = str.Substring(0, str.LastIndexOf("-") + 5);
                }

                // Strips a leading weekday, and AllowWhiteSpaces then absorbs the space left
                // behind; strings under 4 characters throw here and reach the catch.
                if (str.Substring(0, 4) == "Mon,") str = str.Remove(0, 4);
                if (str.Substring(0, 4) == "Tue,") str = str.Remove(0, 4);
                if (str.Substring(0, 4) == "Wed,") str = str.Remove(0, 4);
                if (str.Substring(0, 4) == "Thu,") str = str.Remove(0, 4);
                if (str.Substring(0, 4) == "Fri,") str = str.Remove(0, 4);
                if (str.Substring(0, 4) == "Sat,") str = str.Remove(0, 4);
                if (str.Substring(0, 4) == "Sun,") str = str.Remove(0, 4);

                // Everything from "GMT(" onward is removed.
                index = str.IndexOf("GMT(");
                if (index > 0)
                {
                    str = str.Remove(index, (str.Length - index));
                }
                // new DateTimeFormatInfo() is culture-invariant, so the month and day names in
                // these formats match English abbreviations.
                string[] formats = new string[] {
"ddd, d MMM yyyy HH:mm:ss zzz",
"d MMM yyyy HH:mm:ss zzz",
"ddd, d MMM yyyy HH:mm:ss",
"d MMM yyyy HH:mm:ss",

"ddd, d MMM yyyy HH.mm.ss zzz",
"d MMM yyyy HH.mm.ss zzz",
"ddd, d MMM yyyy HH.mm.ss",
"d MMM yyyy HH.mm.ss",

"ddd, d MMM yyyy H:mm:ss zzzz",
"d MMM yyyy H:mm:ss zzz",

"ddd, d MMM yyyy HH:mm:ss",
"d MMM yyyy H:mm:ss",

"ddd, d MMM yyyy HH.mm.ss zzz",
"d MMM yyyy H.mm.ss zzz",

"ddd, d MMM yyyy HH.mm.ss",
"d MMM yyyy H.mm.ss",

"d/M/yyyy H:MM:ss",
"ddd, d MMM yy H:mm:ss zzzz",
"yyyyMMdd\\THHmmzz",
"ddd, d MMM yyyy HH:mm:ss zzzz",
"ddd, d MMM yyyy HH:mm:ss +zzz",
"dd MMM yyyy HH:mm:ss \\G\\M\\Tz",
"M/d/yyyy HH:mm:ss", "d MMM y HH:mm:ss",
"dddd, d MMM yyyy HH:mm:ss zzzz", "d MMM y H:mm:ss",
"ddd MMM d HH:mm:ss",
"MM/dd/yy HH:mm:ss",
"dd/MM/yyyy HH:mm",
"dddd, dd MMM yyyy HH:mm:ss",
"dd/MM/yy HH:mm",
};
                // Updated parsing options - More tolerant of whitespace characters.
                DateTime dt = DateTime.ParseExact(str, formats, new DateTimeFormatInfo(), DateTimeStyles.AllowWhiteSpaces);
                success = true;
                return dt;
            }
            catch
            {
                // clean keeps the string as trimmed when the exception occurred, for the change
                // check below.
                string clean = str;
                // The à character is the most common, so replace it first
                str = str.Replace('à', ' ');
                StringBuilder sb = new StringBuilder();
                // Remove any invalid characters
                foreach (char ch in str.ToCharArray())
                    if (Char.IsDigit(ch) ||
                        ch == '-' ||
                        ch == '/' ||
                        ch == ':' ||
                        ch == '.' ||
                        ch == '+' ||
                        ch == '-' ||
                        ch == 'T' ||
                        ch == ' ' ||
                        ch == 't')
                        sb.Append(ch);
                // Only digits, separators, signs, 'T', 't' and spaces survive; "3 Jun 2008
                // 11:05:30" becomes "3  2008 11:05:30", and the next line merges the double space.
                str = sb.ToString();
                // Replace any multiple spaces with a single space
                str = str.Replace("  ", " ");
                // If the string has changed then you didn't find it, so try again
                if (str != clean)
                    return TryParseDate(str, out success);
                // Reached when filtering leaves the string unchanged. Each retry only removes
                // characters, merges spaces or replaces 'à' once, so the recursion ends.
                success = false;
                return DateTime.Now;
            }
        }

        /// <summary>
        /// Cached evaluator, created on the first call to ConvertHtmlToText.
        /// </summary>
        private static MatchEvaluator me;
        //--------------------------------------------------------------------
        public static string ConvertHtmlToText(string p)
        {
            // Source line breaks are dropped first, so only markup drives breaks; only exact
            // "<br/>" forms become breaks, while "<br>" is simply stripped below.
            p = p.Replace("\r\n", String.Empty);
            p = p.Replace("<br/>", "\r\n");
            p = p.Replace("</div>", "\r\n");
            p = p.Replace("</p>", "\r\n\r\n");
            p = p.Replace("<BR/>", "\r\n");
            p = p.Replace("</DIV>", "\r\n");
            p = p.Replace("</P>", "\r\n\r\n");

            // The lazy match removes each tag separately, and (.|\n) lets a tag span lines.
            p = Regex.Replace(p, @"<(.|\n)*?>", String.Empty);
            if (me == null) 
                me = new MatchEvaluator(RemoveEntities);
            MatchEvaluator m = me;
            // Only decimal numeric entities like "&#65;" are converted; named ones such as "&amp;"
            // stay as text.
            p = Regex.Replace(p, @"\&\#[0-9]+\;", m);

            return p.Trim(' ', '\r', '\n');
        }
        //--------------------------------------------------------------------
        private static String RemoveEntities(Match m)
        {
            string num;
            int code;
            string ret;

            try
            {
                // Drops the "&#" prefix and ";" suffix, so "&#65;" gives 65 and then "A"; digits
                // beyond int range fail to parse and yield an empty string.
                num = m.ToString().Substring(2, m.Length - 3);
                code = int.Parse(num);
                ret = ((char)code).ToString();
            }
            catch
            {
                ret = String.Empty;
            }
            return ret;
        }
    }
}
