/*
 * Builds one subject filter from the first selected message's subject.
 */
using System;
using MyOE.Plugins;
using MyOE.Data.Messages;

namespace SubjectMatchFilter
{
	public class SubjectMatchGenerator : IMatchFilterGenerator
	{
		public MyOE.Plugins.MatchFilter[] GenerateMatchFilters(IMessageItem[] item)
		{
			SubjectMatch filter;
			filter = new SubjectMatch();

			if (item[0].Subject != null)
			{
				string s_condition = item[0].Subject;
				// Turns literal stars into '?' so each matches exactly one character, a star
				// included, rather than any run: "a*b" becomes "a?b".
				s_condition = s_condition.Replace("*", "?");
				filter.MatchingText = s_condition;
			}

			return new MatchFilter[] { filter };
		}
	}
}
