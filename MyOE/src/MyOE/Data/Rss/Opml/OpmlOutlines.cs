/*
 * A plain list of OpmlOutline entries that holds the children of an outline.
 */
using System.Collections.Generic;

namespace MyOE.Data.Rss.Opml {
    public class OpmlOutlines : List<OpmlOutline> {
        public OpmlOutlines() {}
    }
}
