/*
 * A combo box filled from an ItemList, where each entry shows one named property of its Item.
 * SetContent rebuilds the list, and SelectedRepositoryItem reads the chosen Item or selects one by
 * matching ID.
 */
using System;
using System.Windows.Forms;
using MyOE.Data;
namespace MyOE.UI.Controls
{
    public class ItemsComboBox : ComboBox
    {
        public ItemsComboBox()
        {
        }

        public void SetContent(ItemList list, String field)
        {
            Items.Clear();
            // Any exception raised while filling is caught and ignored, so a failing cast leaves
            // only the entries added before it.
            try
            {
                // A null or empty list leaves the box empty and disabled.
                if (list == null || list.Count==0)
                {
                    Enabled = false;
                    return;
                }
                Enabled = true;
                foreach (IItem i in list)
                {
                    Item ichk = (Item)i;
                    Items.Add(new ComboItem(ichk,field));
                }
                // The first entry is selected after filling.
                SelectedIndex = 0;
            }
            catch (Exception)
            {
            }
        }

        public Item SelectedRepositoryItem
        {
            get
            {
                if (SelectedItem == null)
                    return null;
                else
                    return ((ComboItem)SelectedItem).item;
            }
            set
            {
                // Matching is by ID, not by reference; if no entry matches, the current selection
                // stays as it was.
                foreach (ComboItem ci in Items)
                {
                    if (ci.item.ID == value.ID)
                    {
                        SelectedItem = ci;
                        break;
                    }
                }
            }
        }

        private class ComboItem
        {
            public Item item;

            private String _fieldname;
            public ComboItem(Item i,String field)
            {
                item = i;
                _fieldname = field;
            }

            /// <summary>
            /// The display text is the named property of the Item, cast to string, so that
            /// property's value must be a string or null.
            /// </summary>
            public override string ToString()
            {
                return (string)item.Properties[_fieldname];
            }
        }
    }

}
