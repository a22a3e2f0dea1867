/*
 * Turns a short free-text event phrase, such as "lunch tomorrow at 12h to 14h", into a start, an
 * end, a whole-day flag and a description. EventInfo splits the phrase into Token objects linked
 * both ways. Each Token decides when it is built whether its word is a date (today, tomorrow, a
 * weekday, a slash date) or a time (14:30, 14h, 3pm, a number after an at-word), in English or
 * French. Roles such as start or end are computed lazily from neighbouring tokens: a to-word makes
 * the following date or time an end value. Words with no role form the description, and every
 * EventInfo property rescans the tokens on each read.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace MyOE.Data.Events
{
    /// <summary>
    /// Entry point only; all parsing happens in the EventInfo constructor and its properties.
    /// </summary>
    public class EventParser
    {
        /// <summary>
        /// Parses the event information string and returns
        /// EventInfo object.
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public static EventInfo GetEventInfo(string p)
        {
            return new EventInfo(p);
        }
    }

    /// <summary>
    /// One space- or comma-separated word of the phrase; Date stays DateTime.MinValue when the word
    /// is neither a date nor a time.
    /// </summary>
    public class Token
    {
        public Token Previous;
        public Token Next;

        private string _str;
        /// <summary>
        /// For a date word this is the calendar day at midnight; for a time word it is the time on
        /// day 1 of the current month, of which EventInfo reads only Hour and Minute.
        /// </summary>
        public DateTime Date;
        /// <summary>
        /// Tells calendar dates (true) from times of day (false), since both are stored in Date.
        /// </summary>
        private bool IsDate;
        public string Content
        {
            get { return _str; }
        }

        /// <summary>
        /// A date starts the event unless the word before it is a to-word, so in "monday to friday"
        /// monday is the start date and friday is not.
        /// </summary>
        public bool IsStartDate
        {
            get
            {
                if (Date == DateTime.MinValue || !IsDate)
                    return false;

                if (Previous != null && Previous.IsTo)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Same rule as IsStartDate applied to time words: in "12h to 14h" only 12h is a start
        /// hour.
        /// </summary>
        public bool IsStartHour
        {
            get
            {
                if (Date == DateTime.MinValue || IsDate)
                    return false;

                if (Previous != null && Previous.IsTo)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Because IsStartDate already passed the date checks, this is true exactly for a date
        /// whose previous word is a to-word.
        /// </summary>
        public bool IsEndDate
        {
            get
            {
                if (Date == DateTime.MinValue || !IsDate)
                    return false;

                return !IsStartDate;
            }
        }

        public bool IsEndHour
        {
            get
            {
                if (Date == DateTime.MinValue || IsDate)
                    return false;

                return !IsStartHour;
            }
        }

        /// <summary>
        /// A to-word counts only when the next word has a date or time, so an ordinary "to" stays
        /// in the description. The first branch always yields false, because IsStartDate already
        /// required the previous word not to be a to-word. "à" is in both the to and at lists.
        /// </summary>
        public bool IsTo
        {
            get
            {
                if (IsStartDate && Previous != null)
                    return Previous.IsTo;

                return
                    Array.IndexOf(_toString, Content) >= 0 &&
                    Next != null && Next.Date != DateTime.MinValue;
            }
        }

        /// <summary>
        /// After an at-word, a bare number is read as an hour (see the constructor).
        /// </summary>
        public bool IsAtWord
        {
            get { return Array.IndexOf(_atString, _str) >= 0; }
        }

        /// <summary>
        /// At-words and to-words are excluded too, so connectors never reach EventInfo.Description.
        /// </summary>
        public bool IsNothing
        {
            get
            {
                return !IsStartDate && !IsEndDate && !IsTo && !IsStartHour && !IsEndHour && !IsAtWord;
            }
        }

        /// <summary>
        /// Only Previous is set while this runs; EventInfo links Next afterwards. The checks run in
        /// order, and later matches overwrite earlier values. Any exception, such as DateTime
        /// rejecting a day or hour out of range, is swallowed. Date then keeps whatever was set
        /// before the throw, which is MinValue if nothing had matched.
        /// </summary>
        public Token(string str, Token previous)
        {
            _str = str;
            Previous = previous;

            try
            {
                if (Array.IndexOf(_todayString, str) >= 0)
                {
                    Date = DateTime.Today;
                    IsDate = true;
                }

                if (Array.IndexOf(_tomorowString, str) >= 0)
                {
                    Date = DateTime.Today.AddDays(1);
                    IsDate = true;
                }

                if (Array.IndexOf(_dayOfWeek, str) >= 0)
                {
                    // Index modulo 7 plus one maps Monday to 1 and Sunday to 7, for both full and
                    // short names. Today is counted the same way (DayOfWeek's Sunday 0 becomes 7).
                    // So on a Wednesday (3), "monday" gives -2 days and "sunday" gives +4, and on
                    // a Sunday "sunday" gives today, all within the current Monday-to-Sunday week.
                    int n = Array.IndexOf(_dayOfWeek, str) % 7 + 1;
                    this.Date = DateTime.Today.AddDays(n - ((int)DateTime.Today.DayOfWeek + 6) % 7 - 1);
                    IsDate = true;
                }

                // The first parsed number goes into minutes and becomes the hour argument of the
                // final DateTime; hour becomes its minute argument. A value of -1 in minutes means
                // no time was found.
                int minutes = -1, hour = 0;
                DateTime dtn = DateTime.Today;
                int day = -1, month = dtn.Month, year = dtn.Year;

                // The first number is the month and the second the day, with an optional third
                // number as the year. A first number above 12 is taken as the day instead, so
                // unambiguous day-first input also parses.
                if (_str.IndexOf('/') >= 0)
                {
                    int[] nums = this.ToIntArray(_str, '/');
                    if (nums.Length == 2 || nums.Length == 3)
                    {
                        month = nums[0];
                        day = nums[1];

                        if (month > 12)
                        {
                            month = day;
                            day = nums[0];
                        }
                        if (nums.Length == 3)
                            year = nums[2];
                    }
                }

                // "14:30" gives minutes 14 and hour 30, which the last DateTime call turns into
                // 14:30.
                if (_str.IndexOf(':') >= 0)
                {
                    int[] nums = this.ToIntArray(_str, ':');
                    if (nums.Length == 2)
                    {
                        minutes = nums[0];
                        hour = nums[1];
                    }
                }

                // "14h30" splits into 14 and 30. "14h" splits into "14" and an empty piece; only
                // 14 parses, so it means 14:00.
                if (_str.IndexOf('h') >= 0)
                {
                    int[] nums = this.ToIntArray(_str, 'h');
                    if (nums.Length == 2)
                    {
                        minutes = nums[0];
                        hour = nums[1];
                    }
                    else if (nums.Length == 1)
                    {
                        minutes = nums[0];
                    }
                }

                // Groups as: ends with "pm", or (ends with "am" and is longer than two). For
                // "3:30pm" the colon branch finds only 3 ("30pm" does not parse). This branch then
                // strips the suffix to get 3 and 30, and pm adds 12, giving 15:30; "12pm" stays
                // 12.
                if (_str.EndsWith("pm") || _str.EndsWith("am") && _str.Length > 2)
                {
                    int[] nums = this.ToIntArray(_str.Substring(0, _str.Length - 2), ':');
                    if (nums.Length == 2)
                    {
                        minutes = nums[0];
                        hour = nums[1];
                    }
                    else if (nums.Length == 1)
                    {
                        minutes = nums[0];
                    }

                    if (_str.EndsWith("pm") && minutes != -1 && minutes < 12)
                        minutes += 12;
                }

                // A trailing apostrophe is stripped and the rest is parsed like the colon form.
                if (_str.EndsWith("'") && _str.Length > 1)
                {
                    int[] nums = this.ToIntArray(_str.Substring(0, _str.Length - 1), ':');
                    if (nums.Length == 2)
                    {
                        minutes = nums[0];
                        hour = nums[1];
                    }
                    else if (nums.Length == 1)
                    {
                        minutes = nums[0];
                    }

                    if (_str.EndsWith("pm") && minutes != -1)
                        minutes += 12;
                }

                // A bare number is a time only after an at-word: "at 3" gives 3:00, while a lone
                // "3" stays description.
                if (char.IsDigit(_str[0]))
                {
                    int val;
                    if (int.TryParse(_str, out val))
                    {
                        if (Previous != null && Previous.IsAtWord)
                            minutes = val;
                    }
                }

                // The month and year default to the current ones unless the slash form supplied
                // them.
                if (day != -1)
                {
                    Date = new DateTime(year, month, day);
                    IsDate = true;
                }
                else
                {
                    // no date given: only the hour is used
                    day = 1;
                }

                // A date word that also carries a time is overwritten with the combined date and
                // time; a time-only word is stored on day 1.
                if (minutes != -1)
                    Date = new DateTime(year, month, day, minutes, hour, 0);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Keeps only the pieces that parse as integers, so empty or suffixed pieces drop out and
        /// the array length shows which form matched.
        /// </summary>
        private int[] ToIntArray(string str, char split)
        {
            string[] s = str.Split(split);
            List<int> intlist = new List<int>();
            int temp;

            foreach (string s1 in s)
                if (int.TryParse(s1, out temp))
                    intlist.Add(temp);

            return intlist.ToArray();
        }

        /// <summary>
        /// Array.IndexOf compares exactly and case-sensitively, so only these lower-case spellings
        /// are recognized.
        /// </summary>
        static string[] _todayString = new string[] { "today", "aujourd'hui" };
        static string[] _tomorowString = new string[] { "tomorow", "tomorrow", "demain" };
        static string[] _toString = new string[] { "to", "for", "until", "à" };
        static string[] _atString = new string[] { "at", "@", "de", "à" };
        /// <summary>
        /// Three groups of seven, each in Monday-to-Sunday order, which the modulo 7 in the
        /// constructor relies on.
        /// </summary>
        static string[] _dayOfWeek = new string[] { "monday", "tuesday", "wednesday", "thursday", "friday", "saturday", "sunday",
                                                    "mon", "tue", "wed", "thu", "fri", "sat", "sun", 
                                                    "lundi", "mardi", "mercredi", "jeudi", "vendredi", "samedi", "dimanche" };
    }

    /// <summary>
    /// Holds the linked tokens of one phrase; each property recomputes its value from them on every
    /// read.
    /// </summary>
    public class EventInfo
    {
        private string _str;
        private Token[] _tokens;

        /// <summary>
        /// Keeps the last start date seen before the first start hour, since the loop breaks there,
        /// then adds that hour's time. A time without a date uses today, and neither gives
        /// MinValue. "tomorrow at 9h" gives tomorrow at 9:00.
        /// </summary>
        public DateTime StartDate
        {
            get
            {
                DateTime start = DateTime.MinValue;
                DateTime hour = DateTime.MinValue;

                foreach (Token t in _tokens)
                {
                    if (t.IsStartDate)
                        start = t.Date;
                    if (t.IsStartHour && hour == DateTime.MinValue)
                    {
                        hour = t.Date;
                        break;
                    }
                }

                if (hour != DateTime.MinValue)
                {
                    if (start == DateTime.MinValue)
                        start = DateTime.Today;

                    start = start.AddHours(hour.Hour);
                    start = start.AddMinutes(hour.Minute);
                }

                return start;
            }
        }

        /// <summary>
        /// Starts from the start day and takes the last end date and the last end hour, adding the
        /// hour to the day. A result different from the start day's midnight is returned. Otherwise
        /// a whole-day event ends at its start and a timed one lasts an hour: "lunch at 12h" ends
        /// at 13:00, while "12h to 14h" ends at 14:00 today.
        /// </summary>
        public DateTime EndDate
        {
            get
            {
                DateTime end = StartDate.Date, hour = DateTime.MinValue;

                foreach (Token t in _tokens)
                {
                    if (t.IsEndDate)
                        end = t.Date;
                    if (t.IsEndHour)
                        hour = t.Date;
                }

                if (hour != DateTime.MinValue)
                {
                    if (end == DateTime.MinValue)
                        end = DateTime.Today;

                    end = end.AddHours(hour.Hour);
                    end = end.AddMinutes(hour.Minute);
                }

                if (end != this.StartDate.Date)
                    return end;

                if (WholeDay)
                    return StartDate;

                return StartDate.AddHours(1);
            }
        }

        /// <summary>
        /// Words with no role, in phrase order, separated by single spaces.
        /// </summary>
        public string Description
        {
            get
            {
                StringBuilder build = new StringBuilder();
                foreach (Token t in _tokens)
                {
                    if (t.IsNothing)
                    {
                        build.Append(t.Content);
                        build.Append(' ');
                    }
                }

                return build.ToString().Trim();
            }
        }

        /// <summary>
        /// True when no token is a start or end hour, which includes an empty phrase.
        /// </summary>
        public bool WholeDay
        {
            get
            {
                foreach (Token t in _tokens)
                {
                    if (t.IsStartHour || t.IsEndHour)
                        return false;                    
                }

                return true;
            }
        }

        public EventInfo(string str)
        {
            _str = str.Replace("@", " @ ");
            string[] items = _str.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);

            _tokens = new Token[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                Token t = new Token(items[i], i > 0 ? _tokens[i - 1] : null);
                _tokens[i] = t;
                if (i > 0)
                {
                    _tokens[i - 1].Next = t;
                }
            }
        }

        /// <summary>
        /// Reads every derived property, so each one is recomputed.
        /// </summary>
        public override string ToString()
        {
            return StartDate.ToString() + "\r\n" + EndDate.ToString() + "\r\nWhole day:" + WholeDay + "\r\n" + Description;
        }
    }
}
