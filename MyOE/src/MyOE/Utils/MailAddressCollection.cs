/*
 * A typed list of MailAddress built on CollectionBase, with an enumerator that walks it by index.
 * Contains, IndexOf and Remove go through the inner list, which uses MailAddress.Equals, so they
 * match entries by FullID. GetEnumerator returns the typed enumerator, so foreach yields
 * MailAddress items without a cast.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace MyOE.Utils
{
    public class MailAddressCollection : CollectionBase
    {
        #region access methods
        public MailAddress this[int p_index]
        {
            get { return (MailAddress)List[p_index]; }
            set { List[p_index] = value; }
        }
        public int Add(MailAddress p_mailAddress)
        {
            return List.Add(p_mailAddress);
        }
        public void Insert(int p_index, MailAddress p_mailAddress)
        {
            List.Insert(p_index, p_mailAddress);
        }
        public int IndexOf(MailAddress p_mailAddress)
        {
            return List.IndexOf(p_mailAddress);
        }
        public bool Contains(MailAddress p_mailAddress)
        {
            // Matches any entry whose FullID equals that of the argument, not only the same
            // instance.
            return List.Contains(p_mailAddress);
        }
        public void Remove(MailAddress p_mailAddress)
        {
            List.Remove(p_mailAddress);
        }
        public void CopyTo(MailAddress[] p_array, int p_index)
        {
            List.CopyTo(p_array, p_index);
        }
        #endregion

        public MailAddressEnumerator GetEnumerator()
        {
            return new MailAddressEnumerator(this);
        }
    }

    public class MailAddressEnumerator : IEnumerator
    {
        private MailAddressCollection _mailAddressCollection;
        /// <summary>
        /// A value of -1 means before the first element, so MoveNext must run before Current.
        /// </summary>
        private int _position = -1;

        /// Creates a new MailAddressEnumerator for the specified MailAddressCollection.
        public MailAddressEnumerator(MailAddressCollection p_mailAddressCollection)
        {
            _mailAddressCollection = p_mailAddressCollection;
        }

        /// Gets the current element in the collection.
        public MailAddress Current
        {
            // Reads the collection at the current index on each call, so changes made since
            // MoveNext show up; at -1 the indexer throws.
            get { return _mailAddressCollection[_position]; }
        }
        object IEnumerator.Current
        {
            get { return this.Current; }
        }

        /// Advances the enumerator to the next element in the collection.
        public bool MoveNext()
        {
            // Advances only while another element remains; with 3 items the position goes 0, 1, 2,
            // then the call returns false and the position stays at 2.
            if (_position < _mailAddressCollection.Count - 1)
            {
                _position++;
                return true;
            }
            return false;
        }
        /// Sets the enumerator to its initial position, which is before the first element in the collection.
        public void Reset()
        {
            _position = -1;
        }

    }
}
