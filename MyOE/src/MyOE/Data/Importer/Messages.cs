/*
 * Reads mbox files, where each message begins with a line starting "From ", one message at a time
 * from a StreamReader, and rewrites a message so it carries a usable Content-Type header.
 * verifyIfMBoxFormat must be called first: it checks the first line, counts messages, rewinds and
 * consumes the first separator. Each later readOneMail or readOneLibPSTMail call then returns the
 * next message's lines up to the following separator. thereIsAMail turns false once a read reaches
 * end of file, which tells the caller to stop. messagepart is a separate fixed-capacity list of
 * strings joined with CRLF.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace MyOE.Data.Importer
{
    /// <summary>
    /// The constructor's number is the capacity; an addpart beyond it throws
    /// IndexOutOfRangeException.
    /// </summary>
    public class messagepart
    {
        private string[] _part;
        private int _lenght;

        public messagepart(int number)
        {
            _lenght = 0;
            _part = new string[number];
        }

        public void addpart(string part)
        {
            // lenght counts the filled slots, so each part goes into the next free one.
            _part[lenght] = part;
            _lenght++;
        }

        public int lenght
        {
            get
            {
                return (_lenght);
            }
        }

        /// <summary>
        /// Any index below the capacity can be read; slots not yet filled return null.
        /// </summary>
        public string getpart(int index)
        {

            return(_part[index]);
        }

        /// <summary>
        /// Only filled slots are joined, each followed by CRLF.
        /// </summary>
        public string makestring()
        {
            StringBuilder str = new StringBuilder();
            for (int i = 0; i < _lenght; i++)
            {
                str.Append(_part[i] + "\r\n");
            }
            return (str.ToString());
        }
    }

    public class MBoxToEml
    {
        private int _numberOfMails;
        private bool _thereIsAMail;

        public MBoxToEml(string pathname)
        {
        }

        public int numberOfMails
        {
            get
            {
                return (this._numberOfMails);
            }
        }

        public bool thereIsAMail
        {
            get
            {
                return (this._thereIsAMail);
            }
        }

        /// <summary>
        /// Starts at 1 for the separator the caller has already read and adds one for each further
        /// line starting "From ". It then rewinds the underlying stream and reads one line,
        /// consuming the first separator again so the next read starts in the first message's
        /// headers.
        /// </summary>
        private void CountNumberOfMails(StreamReader file)
        {
            string current;
            _numberOfMails = 1;

            while ((current = file.ReadLine()) != null)
            {
                if (current.StartsWith("From "))
                    _numberOfMails++;
            }
            file.BaseStream.Seek(0, SeekOrigin.Begin);
            current = file.ReadLine();
        }

        /// <summary>
        /// Returns "0" for an empty stream, "1" when the first line is not a separator, and "OK"
        /// after counting.
        /// </summary>
        public string verifyIfMBoxFormat(StreamReader file)
        {
            string current = file.ReadLine();

            if (current == null)
                return ("0");
            if (!current.StartsWith("From "))
                return ("1");
            this._thereIsAMail = true;
            CountNumberOfMails(file);
            return ("OK");
        }

        /// <summary>
        /// Reads the next message and splits it at the first blank line. A blank line at the very
        /// start, or none at all, leaves the whole message as header with an empty body.
        /// </summary>
        public string readOneLibPSTMail(StreamReader file)
        {
            string result = readOneMail(file);

            string header = "";
            string body = "";
            //making the header be the first part, but putting the body of the mail in a separate string
            int headerendindex = result.IndexOf("\r\n\r\n");
            if (headerendindex > 0) {
                // The header keeps the blank-line CRLFs, so after splitting on \n it ends with
                // empty entries; the first of these is where a missing Content-Type header is
                // inserted below.
                header = result.Remove(headerendindex + 4, result.Length - headerendindex - 4);
                body = result.Remove(0, headerendindex + 4);
            }else{
                header = result;
                Console.WriteLine("no end of header found :-(");
            }
            //converting it to multilines
            header = header.Replace("\r\n", "\n");
            body = body.Replace("\r\n", "\n");
            string[] headerParts = header.Split('\n');
            string[] bodyParts = body.Split('\n');

            bool foundContentType = false;
            bool foundEndBoundary = false;
            int contentTypeIndex = 0;
            string currentPart = "";
            string boundaryValue = "";
            //Search for the content-type of the mail, notice the end boundary, and search for where to put a content-type if there is not any
            for (int i = 0; i < headerParts.Length; i++) {
                if (!foundContentType) {
                    currentPart = headerParts[i].ToUpper();
                    if (currentPart.StartsWith("CONTENT-TYPE:")) {
                        contentTypeIndex = i;
                        foundContentType = true;
                    }
                }
            }
            //search for end boundary:
            for (int i = 0; !foundEndBoundary && i < bodyParts.Length; i++) {
                if (bodyParts[i].StartsWith("----")) {
                    foundEndBoundary = true;
                    boundaryValue = bodyParts[i];
                }
            }
            if (foundEndBoundary) {
                boundaryValue = boundaryValue.Substring(2, boundaryValue.Length - 2);
            }


            //if there is no contenttype header, make a new one:
            if (!foundContentType) {
                Console.WriteLine("No line with \"content-type\" found :-(");
                string newContHeader = "Content-Type: multipart/mixed; boundary=\"" + boundaryValue + "\"\r\n";
                bool boundaryFound = false;
                
                int cutindex = 0;
                for (int i = 0; i < headerParts.Length && !boundaryFound; i++) {
                    if (headerParts[i].Equals("")) {
                        boundaryFound = true;
                        cutindex = i;
                    }
                }
                // The new header ends with CRLF, so putting it in the empty entry still leaves a
                // blank line between header and body.
                if (boundaryFound)
                    headerParts[cutindex] = newContHeader;
                else
                    Console.WriteLine("no empty line found");
            }else if (currentPart.StartsWith("CONTENT-TYPE: TEXT/HTML")) {
                //if contenttype is text/html make a alternative info
                headerParts[contentTypeIndex] = "Content-Type: multipart/alternative; boundary=\"" + boundaryValue + "\"";
            }else if (currentPart.StartsWith("CONTENT-TYPE: TEXT")) {
                //if there is a content-type !html, make it work with both purelib and libpst
                string finalPart = "Content-Type: text/plain;";
                // The value after the first "=", up to any ";" and without quotes, becomes the charset
                // value, which is upper-case because currentPart was upper-cased.
                int startindex = currentPart.IndexOf("=", 1, currentPart.Length - 1) + 1;
                // IndexOf returns -1 without an "=", so zero here means no charset and only
                // "text/plain;" is written. For "...; CHARSET=\"UTF-8\"" the result is
                // charset="UTF-8".
                if(startindex != 0)
                {
                    string charsetValue = currentPart.Substring(startindex, currentPart.Length-startindex);
                    int endindex = charsetValue.IndexOf(';');
                    if (endindex >= 0)
                        charsetValue = charsetValue.Substring(0, endindex);
                    finalPart += " charset=\"" + charsetValue.Trim().Trim('"') + "\"";
                }
                headerParts[contentTypeIndex] = finalPart;

                bool firstEndboundaryfound = false;
                bool boundaryFound = false;
                int cutindex;
                // Blanks the first dash line and the line after it, then stops at the second dash
                // line. Because the increment runs before the condition is rechecked, cutindex
                // ends one past that second line, or at the body length if there is none.
                for (cutindex = 0; !boundaryFound && cutindex < bodyParts.Length; cutindex++)
                {
                    if (bodyParts[cutindex].StartsWith("----"))
                    {
                        if (!firstEndboundaryfound)
                        {   //delete previous end boundary if not ending type text/plain:
                            bodyParts[cutindex] = "";
                            bodyParts[cutindex + 1] = "";
                            firstEndboundaryfound = true;
                        }
                        else
                        {
                            boundaryFound = true;
                        }
                    }
                }


                //resize the body:
                string[] tempargs = new string[cutindex];
                // Copies the entries before cutindex - 1, so the second dash line and everything
                // after it are dropped. The last slot stays null and is written as an empty line.
                // Without a second dash line, the final body entry is dropped instead.
                for (int i = 0; i < cutindex-1; i++)
                    tempargs[i] = bodyParts[i];
                bodyParts = tempargs;

            }

            // Each header entry gets CRLF, then two more CRLFs separate the header from the body
            // lines.
            StringBuilder finalMail = new StringBuilder();

            for (int i = 0; i < headerParts.Length; i++)
                finalMail.Append(headerParts[i] + "\r\n");
            
            finalMail.Append("\r\n\r\n");

            for (int i = 0; i < bodyParts.Length; i++)
                finalMail.Append(bodyParts[i] + "\r\n");

            return (finalMail.ToString());
        }

        /// <summary>
        /// Collects lines with CRLF until the next "From " line, which is consumed but not
        /// returned, so the next call starts in that message's headers. At end of file the
        /// collected lines are returned and thereIsAMail becomes false.
        /// </summary>
        public string readOneMail(StreamReader file)
        {
            string current = "";
            StringBuilder mail = new StringBuilder();

            while ((current = file.ReadLine()) != null)
            {
                if (current.StartsWith("From "))
                {
                    return (mail.ToString());
                }
                else
                    mail.Append(current + "\r\n");
            }
            this._thereIsAMail = false;
            return (mail.ToString());
        }
    }
}
