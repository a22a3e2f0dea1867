/*
 * Tests a message's addresses against a pattern for a chosen header field, and gives readable
 * labels for those fields. The message overload lowercases the pattern, picks the address lists
 * the field selects, and passes each address to the string overload before it calls
 * Wildcard.Match.
 */
using System;
using System.Linq;
using MyOE.Data.Messages;

namespace Common
{
    public class Util
    {
        public enum MatchField
        {
            From,
            To,
            CC,
            BCC,
            AnyTo,
            Anywhere
        }

        public static String GetMatchFieldDescription(MatchField match)
        {
            switch (match)
            {
                case MatchField.From: return "from";
                case MatchField.To: return "sent directly to";
                case MatchField.CC: return "sent as copy to";
                case MatchField.BCC: return "sent as blind copy to";
                case MatchField.AnyTo: return "sent to (to, cc or bcc)";
                case MatchField.Anywhere: return "from or sent to";
            }

            // Reached only for values outside the named members, such as a cast integer, so the
            // enum's name or number is returned.
            return match.ToString();
        }

        public static bool Match(String value, String pattern)
        {
            // Null or empty on either side yields false, whatever the pattern.
            if (String.IsNullOrEmpty(pattern) || String.IsNullOrEmpty(value))
                return false;
            return Wildcard.Match(pattern, value);
        }

        public static bool Match(IMessageItem msg, MatchField field, String compareto)
        {
            if (compareto.Length == 0)
                return false;
            // Only the pattern is lowercased; addresses are compared as stored.
            compareto = compareto.ToLower();
            if (field == MatchField.From)
                return Match(msg.From.Mail, compareto);

            // AnyTo passes through all three list checks, To, then CC, then BCC, and returns at
            // the first matching address.
            if (field == MatchField.To || field == MatchField.AnyTo)
                foreach (MyOE.Utils.MailAddress ma in msg.To)
                    if (Match(ma.Mail, compareto))
                        return true;

            if (field == MatchField.CC || field == MatchField.AnyTo)
                foreach (MyOE.Utils.MailAddress ma in msg.CC)
                    if (Match(ma.Mail, compareto))
                        return true;

            if (field == MatchField.BCC || field == MatchField.AnyTo)
                foreach (MyOE.Utils.MailAddress ma in msg.BCC)
                    if (Match(ma.Mail, compareto))
                        return true;

            // Anywhere recurses, checking recipients through AnyTo, then From.
            if (field == MatchField.Anywhere)
            {
                if (Match(msg, MatchField.AnyTo, compareto))
                    return true;
                if (Match(msg, MatchField.From, compareto))
                    return true;
            }
            return false;

        }


    }



}
