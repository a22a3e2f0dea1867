using System;
using System.Collections;
using System.IO;

namespace MyOE.Utils
{
	/// <summary>
	/// A read cursor over the window from MinimumPosition up to (not including) MaximumPosition of
	/// a string, which child streams share; every bound is an absolute index into that string.
	/// </summary>
	public class TextStream : TextReader, ICloneable
	{
		private string _str;

        private int _minpos;
		public int MinimumPosition
		{
			get
			{
				return _minpos;
			}
			set
			{
				_minpos = value;
			}
		}

		public void Reset()
		{
			CurrentPosition = MinimumPosition;
		}

        private int _maxpos;
		public int MaximumPosition
		{
			get
			{
				return _maxpos;
			}
			set
			{
				_maxpos = value;
			}
		}

		public int Length
		{
			get
			{
				return MaximumPosition-MinimumPosition;
			}
		}

        private int _pos;
		public int CurrentPosition
		{
			get
			{
				return _pos;
			}
			// Clamps into the window: with bounds 5 and 10, setting 12 stores 10 and setting 2
			// stores 5.
			set
			{
				if(value < MinimumPosition)
				{
					_pos = MinimumPosition;
					return;
				}
				if(value > MaximumPosition)
				{
					_pos = MaximumPosition;
					return;
				}
				_pos = value;
			}
		}

		public TextStream(ref string str)
		{
			_str = str;
			MinimumPosition = 0;
			MaximumPosition = (str == null ? 0 : str.Length);
			CurrentPosition = 0;
		}

        public TextStream Extract(int index, int length)
        {
            // The child shares the same string and starts reading at index.
            return new TextStream(ref _str, index, index + length);
        }

        public TextStream[] SplitFirst(string split)
        {
            ArrayList al = new ArrayList(4);
            // For "ab,cd" and ",", i is 2 and the pieces are "ab" and ",cd": the separator stays
            // at the start of the second piece.
            int i = _str.IndexOf(split, Math.Max(MinimumPosition, 1));

            if (i >= 0 && i < MaximumPosition)
            {
                al.Add(Extract(MinimumPosition, i - MinimumPosition));
                al.Add(Extract(i, MaximumPosition - i));
            }
            else
                if (i == -1 || i >= MaximumPosition)
                {
                    return new TextStream[] { this };
                }
                else
                {
                    throw new Exception("not found");
                }

            return (TextStream[])(al.ToArray(typeof(TextStream)));
        }

        public TextStream[] Split(string split)
        {
            ArrayList al = new ArrayList(4);
            int i = MinimumPosition, j = MinimumPosition;

            // Each search starts one past the last match and each next piece starts one past it.
            // For "a,b,c" this yields "a" and "b"; text after the last separator is not returned.
            while ((i = _str.IndexOf(split, i + 1)) != -1 && i < MaximumPosition)
            {
                al.Add(Extract(j, i - j));
                j = i + 1;
            }

            return (TextStream[])(al.ToArray(typeof(TextStream)));
        }
		public TextStream(ref string str, int min, int max)
		{
			_str = str;
			MinimumPosition = min;
			MaximumPosition = max;
			CurrentPosition = min;
		}

		public override string ReadLine()
		{
			if(CurrentPosition >= MaximumPosition)
				return null;

			int j = _pos;
			// For "ab\r\ncd", i is 3, the cursor moves to 4, and the '\r' before i is dropped to
			// give "ab".
			int i = _str.IndexOf('\n', CurrentPosition);
			if(i == -1)
				i = MaximumPosition;
			if(i > MaximumPosition)
				i = MaximumPosition;
			_pos = i+1;
			if( _pos >= MaximumPosition)
				_pos = MaximumPosition;

			if(i > j && _str[i-1] == '\r')
				return _str.Substring(j, i-j-1);
			else
				return _str.Substring(j, i-j);
		}

		public override int Peek()
		{
			if(_pos < MaximumPosition)
				return _str[_pos];
			else
				return -1;
		}

		public override int Read(char[] buffer, int index, int count)
		{
			return ReadBlock(buffer, index, count);
		}

		public override int Read()
		{	
			if(_pos >= MaximumPosition)
				return -1;
			return _str[_pos++];
		}

		public override int ReadBlock(char[] buffer, int index, int count)
		{
			// Limits count to what remains, so at the end this copies nothing and returns 0.
			if(_pos+count > MaximumPosition)
				count = MaximumPosition - _pos;
			for(int i=0;i<count;i++)
				buffer[index+i] = _str[_pos+i];
			_pos += count;
			return count;
		}

		public override string ToString()
		{
			// Spans the whole window, whatever the cursor position.
			return _str.Substring(MinimumPosition, MaximumPosition-MinimumPosition);
		}
	
		public override string ReadToEnd()
		{
			// Returns the whole underlying string when the window and the cursor cover all of it.
			if(CurrentPosition == 0 && MaximumPosition == _str.Length)
				return _str;
			
			if(CurrentPosition >= MaximumPosition)
				return null;

			string s = _str.Substring(CurrentPosition, MaximumPosition-CurrentPosition);
			CurrentPosition = MaximumPosition;
			return s;
		}
	
		public object Clone()
		{
			// The copy shares the string and window, with its cursor at MinimumPosition.
			return Extract(MinimumPosition, MaximumPosition-MinimumPosition);
		}

	}
}
