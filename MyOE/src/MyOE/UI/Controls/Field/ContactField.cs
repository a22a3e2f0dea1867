using System;
using MyOE.Utils;

namespace MyOE.UI.Controls.Field
{
    /// <summary>
    /// A captioned text box of mail addresses separated by commas, read and written as
    /// MailAddress[].
    /// </summary>
    public class ContactField : EditField
    {
        /// <summary>
        /// FullID shows each address with its name, as MailAddress.DisplayID writes it; Mail
        /// shows the bare address. Both read back the same addresses.
        /// </summary>
        public enum ContactDisplayTypes { FullID, Mail }

        private ContactDisplayTypes _displayType = ContactDisplayTypes.FullID;

        public ContactDisplayTypes ContactDisplayType
        {
            get { return _displayType; }
            set { _displayType = value; }
        }

        public MailAddress[] SelectedContact
        {
            get { return MailAddress.FromString(Content.Text); }
            set
            {
                string[] parts = new string[value == null ? 0 : value.Length];
                for (int i = 0; i < parts.Length; i++)
                    parts[i] = _displayType == ContactDisplayTypes.FullID ? value[i].DisplayID : value[i].Mail;
                Content.Text = String.Join(", ", parts);
            }
        }
    }
}
