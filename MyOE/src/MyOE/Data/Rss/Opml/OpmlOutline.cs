/*
 * Holds one OPML outline entry. Title and description default to empty strings, text and type to
 * null, and the HTML and XML addresses are Uri values. Child entries go in an OpmlOutlines list,
 * so outlines can nest into a tree.
 */
using System;

namespace MyOE.Data.Rss.Opml {
    public class OpmlOutline {
	    private string _title = string.Empty;
	    private string _description = string.Empty;
	    private Uri _htmlUrl;
	    private Uri _xmlUrl;
	    private OpmlOutlines _outlines;
	    private string _text;
	    private string _type;

	    public string Description {
		    get { return _description; }
		    set { _description = value; }
	    }
	    public string Title {
		    get { return _title; }
		    set { _title = value; }
	    }

        public string Type {
            get { return _type; }
            set { _type = value; }
        }
        
        public string Text {
            get { return _text; }
            set { _text = value; }
        }

	    public Uri HtmlUrl {
		    get { return _htmlUrl; }
		    set { _htmlUrl = value; }
	    }

	    public Uri XmlUrl {
		    get { return _xmlUrl; }
		    set { _xmlUrl = value; }
	    }

	    public OpmlOutlines Outlines {
		    get { return _outlines; }
		    set { _outlines = value; }
	    }

	    public OpmlOutline() {
		    // The child list is created here, so Outlines is non-null until someone assigns null.
		    _outlines = new OpmlOutlines();
	    }
    }
}
