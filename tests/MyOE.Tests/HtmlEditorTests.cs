/*
 * Changes an element through the editor's DOM by its id. The change must show in
 * GetDocumentSource, which must equal the body's innerHTML. The pattern accepts the id with or
 * without quotes.
 */
using quavitra;
using Xunit;

namespace MyOE.Tests
{
    public class HtmlEditorTests
    {
        [Fact]
        public void ElementChangedByIdIsInTheDocumentSource()
        {
            using (HtmlControlEditor content = new HtmlControlEditor())
            {
                content.LoadDocument("<div id=x>a</div>");
                content.Editor.GetElementById("x").innerHTML = "b";
                Assert.Equal(content.GetDocumentSource(), content.Editor.GetBody().innerHTML);
                Assert.Matches("^<div id=\"?x\"?>b</div>$", content.GetDocumentSource());
            }
        }
    }
}
