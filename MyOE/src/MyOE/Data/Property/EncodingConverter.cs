/*
 * Lets a property grid edit an Encoding as a choice from a drop-down. The drop-down lists the
 * display names of the installed encodings, and a chosen name is mapped back to its Encoding;
 * "None" stands for null in both directions.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Text;

namespace MyOE.Data.Property
{
    /// <summary>
    /// Converts between an Encoding and its display name (Encoding.EncodingName); "None" stands
    /// for no encoding. The standard values are "None" and the names of every installed encoding.
    /// </summary>
    public class EncodingConverter : TypeConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            ArrayList names = new ArrayList();
            foreach (EncodingInfo info in Encoding.GetEncodings())
            {
                string name = info.GetEncoding().EncodingName;
                // Several encodings can share one display name, so only the first is kept and the
                // list has no duplicates.
                if (!names.Contains(name))
                    names.Add(name);
            }
            names.Sort();
            // Inserted after sorting, so that "None" stays at the top of the list.
            names.Insert(0, "None");
            return new StandardValuesCollection(names);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string name = value as string;
            if (name == null)
                return base.ConvertFrom(context, culture, value);
            if (name == "None")
                return null;
            foreach (EncodingInfo info in Encoding.GetEncodings())
            {
                Encoding enc = info.GetEncoding();
                // The first encoding with that display name wins, which matches the single entry
                // the standard values kept.
                if (enc.EncodingName == name)
                    return enc;
            }
            // Falls back to treating the text as a code page or web name; Encoding.GetEncoding
            // throws ArgumentException when nothing has that name.
            return Encoding.GetEncoding(name);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
                return value == null ? "None" : ((Encoding)value).EncodingName;
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
