/*
 * Callback signature for one newsgroup listing entry: name, max, min, posting flag.
 */
namespace MyOE.Net.NNTP {
    public delegate bool NewsgroupListGroup(string name, int max, int min, bool postAllowed);
}
