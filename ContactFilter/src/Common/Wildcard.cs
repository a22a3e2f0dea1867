using System;

namespace Common
{
	/// <summary>
	/// Static helper: '*' matches any run of characters, '?' exactly one.
	/// </summary>
	public class Wildcard
	{

		private Wildcard()
		{
		}

		/// <summary>
		/// Show if the string matches the wildcard
		/// </summary>
		/// <param name="pattern">Wilcard string</param>
		/// <param name="s">String to match</param>
		/// <returns>True if it match, false if it not</returns>
		public static bool Match(string pattern, string s)
		{
			return Match(pattern,s,false);
		}

		/// <summary>
		/// Show if the string matches the wildcard
		/// </summary>
		/// <param name="pattern">Wilcard string</param>
		/// <param name="s">String to match</param>
		/// <param name="caseSensitive">Is the match case sensitive?</param>
		/// <returns>True if it match, false if it not</returns>
		public static bool Match(string pattern, string s, bool caseSensitive)
		{
			// Case-insensitive by default through ToLower; a null pattern or string throws.
			if (!caseSensitive)
			{
				pattern = pattern.ToLower();
				s = s.ToLower();
			}
			// the normal case
			if(pattern.IndexOfAny(Wildcards)==-1) 
				return s==pattern;

			int patternOffset=0;
			int offset=0;
			// Matches the literal prefix before the first '*' character by character.
			while (offset < s.Length && (patternOffset < pattern.Length && pattern[patternOffset]!='*'))
			{
				if (pattern[patternOffset] != s[offset] && pattern[patternOffset] != '?')
					return false;
				++offset;
				++patternOffset;
			}
			// here wee reach the end of a string or end of pattern or a '*'
			if (patternOffset == pattern.Length)
				return s.Length==pattern.Length;
			
			// search for all deferants ...
			int cp=0;
			int mp=0;
			// mp is the pattern position after the last '*', cp where the next retry starts in s.
			// On a mismatch the pattern restarts at mp one character later. Example: "a*c" against
			// "abbc" retries at 2 and 3, then matches 'c'.
			while(offset<s.Length)
			{
				if (patternOffset < pattern.Length && pattern[patternOffset] == '*')
				{
					// A trailing '*' matches the rest.
					if (++patternOffset >= pattern.Length)
						return true;
					mp = patternOffset;
					cp = offset+1;
				}
				else 
				{
					if (patternOffset < pattern.Length && (pattern[patternOffset]==s[offset] || pattern[patternOffset]=='?'))
					{
						patternOffset++;
						offset++;
					}
					else
					{
						patternOffset = mp;
						offset = cp++;
					}
				}
			}
			// We look for a '*' at the end of the pattern string
			while(patternOffset<pattern.Length && pattern[patternOffset] == '*')
			{ ++patternOffset;} 
			// if there one '*' at the end search algorithm is too permissive
			return patternOffset >= pattern.Length;
		}

		private static char[] Wildcards = new char[] {'*','?'};

	
	}
}
