/*
 * Holds one mail address as a display name and an address. It parses header-style text such as a
 * quoted name followed by an address in angle brackets, and formats the parts back for display or
 * for a header. FromString splits a comma-separated list and hands each piece to the DisplayID
 * setter. ArrayToString and ArrayToStringDisplay join instances back into one string. FullID
 * encodes the name through Message.Common.CEncode, and Equals compares instances by FullID.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace MyOE.Utils {
    /// <summary>
    /// Zusammenfassung für MailAdress.
    /// Enthält Informationen über die Mail-Adresse und den Namen des Inhabers
    /// </summary>
    public class MailAddress {
        /// <summary>
        /// These fields start as empty strings, so DisplayID and FullID can call IndexOf and Length
        /// before any setter has run.
        /// </summary>
        private string _name = "";
        private string _mail = "";
        private string _full = "";

        /// <summary>
        /// Copies the fields straight through the private constructor, so no setter runs again; the
        /// Name setter would escape the quotes a second time.
        /// </summary>
        public MailAddress Clone() {
            MailAddress copy = new MailAddress();
            copy._name = _name;
            copy._mail = _mail;
            copy._full = _full;
            return copy;
        }

        /// <summary>
        /// Joins with a comma, CRLF and tab, so each later address starts on a folded header line;
        /// for example, unnamed a@x and b@y give a@x, a line break, a tab, then b@y.
        /// </summary>
        public static string ArrayToString(MailAddress[] address) {
            if (address == null || address.Length == 0) return "";
            string nr = address[0].FullID;
            for (int i = 1; i < address.Length; i++) nr += ",\r\n\t" + address[i].FullID;
            return nr;
        }

        /// <summary>
        /// Joins the entries on one line with comma-space, for showing rather than for writing
        /// headers.
        /// </summary>
        public static string ArrayToStringDisplay(MailAddress[] address) {
            if (address == null || address.Length == 0) return "";
            string nr = address[0].DisplayID;
            for (int i = 1; i < address.Length; i++) nr += ", " + address[i].DisplayID;
            return nr;
        }


        private MailAddress() {}

        public MailAddress(string displayid) {
            this.DisplayID = displayid;
        }

        public MailAddress(string name, string mail) {
            this.Name = name;
            this.Mail = mail;
        }

        public static MailAddress[] FromString(string str) {
            if (null == str) return new MailAddress[]{};
            // Trimming the outer spaces, commas and semicolons keeps a trailing separator from
            // adding an empty last entry; null or blank input returns an empty array.
            str = str.Trim(new char[]{' ',',',';'});
            if (str.Length == 0) return new MailAddress[]{};

            List<MailAddress> addr = new List<MailAddress>();
            bool quote = false;
            StringBuilder current = new StringBuilder();
            for (int i = 0; i < str.Length; i++) {
                // A comma splits only outside double quotes, and each quote flips the flag. For
                // example, with "Doe, J" <j@x>, k@y the first comma stays inside the name and two
                // addresses result. Semicolons between entries do not split.
                if (str[i] == ',' && !quote) {
                    addr.Add( new MailAddress(current.ToString()));
                    current = new StringBuilder();
                } else {
                    current.Append(str[i]);
                    if (str[i] == '"') quote = !quote;
                }
            }
            // The last piece has no comma after it, so it is added after the loop.
            addr.Add(new MailAddress(current.ToString()));

            return addr.ToArray();
        }

        /// <summary>
        /// Bestimmt den anzuzeigenden Wert für diese Instanz von MailAdress
        /// </summary>
        public string DisplayID {
            get { 
                // Gives the bare mail when it has no @ or the name is blank; otherwise it gives
                // the name in quotes and the mail in angle brackets, e.g. "Jo" <j@x>.
                if (_mail.IndexOf("@") == -1 || _name == null || _name.Trim().Length == 0) 
                    return _mail; 
                return "\""
                        // It's important to keep the name without modification
                        // because writing to textbox then can destroy the value without notice
                        + _name + "\" <" + _mail + ">"; 
            }
            set { 

                // The matching below runs on the raw value, not on _full, so the unescaping done
                // here does not reach the parsed parts.
                _full = value;

                // prepare string
                _full = _full.Trim();
                _full = _full.Replace("\\\"", "\"");
                _full = _full.Replace("\\(", "(");
                _full = _full.Replace("\\)", ")");

                // check for name and mail
                Match m = Regex.Match(value, "\"(.*)\".*\\<(.*)\\>");
                if (m.Success) {
                    _name = m.Groups[1].Value.Trim();
                    _mail = m.Groups[2].Value.Trim();
                } else {
                    // check for name and mail
                    m = Regex.Match(value, "(.*)\\<(.*)\\>");
                    if (m.Success) {
                        _name = m.Groups[1].Value.Trim();
                        _mail = m.Groups[2].Value.Trim();
                    } else {
                        // check for mail
                        m = Regex.Match(value, "\\<(.*)\\>");
                        if (m.Success) {
                            _name = "";
                            _mail = m.Groups[1].Value.Trim();
                        } else {
                            _name = "";
                            // Without angle brackets the whole value becomes the mail and the name
                            // stays empty, so DisplayID returns just the mail.
                            _mail = value;
                        }
                    }
                }

                // remove blanks
                _name = _name.Trim();
                _mail = _mail.Trim();

            }
        }

        /// <summary>
        /// Bestimmt den anzuzeigenden Wert für diese Instanz von MailAdress
        /// </summary>
        public string FullID {
            get {
                // Needs an @ after the first character and a non-empty name. The last CEncode
                // argument is 76 minus the mail length minus 6, e.g. 50 for a 20-character mail.
                if (_mail.IndexOf('@') > 0 && _name.Length > 0)
                {
                    string name = _name.Replace("\"", "\\\"");
                    return MyOE.Utils.Message.Common.CEncode(name, null, 70, 76 - _mail.Length - 6) + " <" + _mail + ">";
                }
                else return _mail;
            }
        }

        public string Name {
            get { 
                // Falls back to the mail when no name is set.
                if (_name == null || _name.Length == 0) return _mail; else 
                return _name; 
            }
            set { 
                // Stores the name with a backslash before each double quote and rebuilds _full
                // from the current mail; a null value throws.
                _name = value.Replace("\"","\\\""); 
                _full = "\"" + _name + "\" <" + _mail + ">"; 
            }
        }

        public string Mail {
            get { return _mail; }
            set { 
                // The mail is stored untrimmed and unchecked.
                _mail = value; 
                _full = "\"" + _name + "\" <" + _mail + ">"; 
            }
        }

        /// <summary>
        /// Two instances with the same FullID are equal even if _full differs; any other object
        /// falls back to reference equality.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj is MailAddress) {
                MailAddress mad = obj as MailAddress;
                if (mad.FullID == FullID) return true;
            }
            return base.Equals(obj);
        }
    }
}
