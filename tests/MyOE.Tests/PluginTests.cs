using Xunit;

namespace MyOE.Tests
{
    public class PluginTests
    {
        [Fact]
        public void WildcardMatchesItsPatterns()
        {
            Assert.True(Common.Wildcard.Match("*@example.org", "Ann@Example.org"));
            Assert.True(Common.Wildcard.Match("re: ?ello*", "Re: Hello Bob"));
            Assert.True(Common.Wildcard.Match("a*c", "abbc"));
            Assert.True(Common.Wildcard.Match("a*b*", "aXbY"));
            Assert.False(Common.Wildcard.Match("a*c", "abcd"));
            Assert.False(Common.Wildcard.Match("a?c", "abbc"));
            Assert.False(Common.Wildcard.Match("abc", "abd"));
            Assert.False(Common.Wildcard.Match("ABC", "abc", true));
        }
    }
}
