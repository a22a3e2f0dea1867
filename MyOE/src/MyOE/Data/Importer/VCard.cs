using System;
using System.Text;
using System.IO;
using System.Collections;
using System.Globalization;
using MyOE.Data;
using MyOE.Data.Contacts;
using MyOE.Utils;
using MyOE.Utils.Message;

namespace MyOE.Data.Importer
{
	public class VCard {

		IContactItem item = new ContactItem(new Hashtable(), GlobalRepositories.Contacts);

		/// <summary>
		/// Each '\n'-separated line is treated as one content line.
		/// </summary>
		public void FromString(string str){
			AddVCard(str.Split('\n'));
		}

		public VCard(string file)
		{
			
			// FileShare.None makes opening fail while another process holds the file. The reader
			// uses the system ANSI code page, not UTF-8. A line end followed by a tab or a space
			// folds a long line, and is dropped.
			FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.None);
			StreamReader f = new StreamReader(fs, System.Text.Encoding.Default);		  
			string strdoc = f.ReadToEnd();
			strdoc = strdoc.Replace("\r\n\t","").Replace("\r\n ","").Replace("\r\n","\n");
			fs.Close();
		
			FromString(strdoc);

		}

		/// <summary>
		/// Keeps digits only and puts the first two in brackets as a country code, e.g. "+33 1 23"
		/// gives "(+33)123". Fewer than two digits throws.
		/// </summary>
		public string ParsePhone(string str) {
			StringBuilder sb = new StringBuilder(str.Length);
			foreach (char c in str) {
				if (char.IsDigit(c)) {
					sb.Append(c);
				}
			}
			string tmp = sb.ToString();
			return "(+"+tmp.Substring(0,2)+")"+tmp.Substring(2,tmp.Length-2);
		}

		/// <summary>
		/// Empty lines are skipped. Only N, FN and EMAIL fill fields, and any other line calls
		/// UpdateDB. The contact is then added to the contacts.
		/// </summary>
		public void AddVCard(string[] str) {
			foreach (string s in str) {
				if (s.Length == 0) {
					continue;
				}
				VCardInformation vcardinfo = new VCardInformation(s);
				if (vcardinfo.findInKnowtype("N")) {
					// N is "family;given;...": the first part goes to Name and the second to
					// Firstname.
					string[] n = vcardinfo.getValue().Split(new char[] {';'});
					if (n.Length >=2) {
						item.Name = n[0];
						item.Firstname = n[1];
					}
				} else if (vcardinfo.findInKnowtype("FN")) {
					// FN overwrites Name with the full formatted name.
					item.Name = vcardinfo.getValue();
				} else if (vcardinfo.findInKnowtype("EMAIL")) {
					// Each EMAIL line replaces the earlier addresses instead of adding to them, so
					// only the last one is kept.
					item.Email = new string[] {vcardinfo.getValue()};
				} else {
					item.UpdateDB();
				}
			}
			GlobalRepositories.Contacts.Add(item);
		}
		internal class VCardInformation {

			private string group = "";//EVENT.ver, EVENT0.ver or EVENT3.ver
			private string encoding = "";//BASE64 or QUOTED-PRINTABLE
			private string charset = ""; //ex: CHARSET=UTF-8
			private ArrayList knowtype = new ArrayList(); //EMAIL, PREF ...
			private string values = ""; //contains values of BEGIN:..., VERSION:..., N:..., ...

			/// <summary>
			/// Splits "group.TYPE;PARAM=x:value". Only the first ':' divides name from value, so
			/// colons inside the value stay. A line with no ':' throws.
			/// </summary>
			public VCardInformation(string toparse)
			{
				string[] table = toparse.Split(new char[] {':'},2);
				values = table[1];
				table = table[0].Split(new char[] {'.'},2);
				if(table.Length == 2)
				{
					group = table[0];
					table = table[1].Split(new char[] {';'});
				}
				else
				{
					table = table[0].Split(new char[] {';'});
				}
				for(int i=0; i<table.Length; i++)
				{
					// Parameters with no '=' are bare type tokens such as PREF or the property
					// name itself, and are added to knowtype.
					if(table[i].Split(new char[] {'='},2).Length == 2)
					{
						if(table[i].ToUpper().StartsWith("ENCODING"))
						{
							encoding = table[i].Split(new char[] {'='},2)[1];
						}
						else if(table[i].ToUpper().StartsWith("VALUE"))
						{}
						else if(table[i].ToUpper().StartsWith("CHARSET"))
						{
							charset = table[i].Split(new char[] {'='},2)[1];
						}
						else if(table[i].ToUpper().StartsWith("LANGUAGE"))
						{}
						else if(table[i].ToUpper().StartsWith("X-MYOE"))
						{
							knowtype.Add("X-MYOE");
							// An X-MYOE parameter adds two entries: the marker and then its value.
							knowtype.Add(table[i].Split(new char[] {'='},2)[1]);
						}
					}
					else
					{
						knowtype.Add(table[i]);
					}
				}
			}

			public bool findOnlyOneInKnowtype(string type)
			{
				// Throws when knowtype is empty, because the first element is read before the
				// count is tested.
				if(((string)knowtype[0]).ToUpper().Equals(type.ToUpper()) && knowtype.Count == 1)
				{
					return true;
				}
				return false;
			}

			/// <summary>
			/// Case-insensitive; true when any token, property name or parameter, equals type.
			/// </summary>
			public bool findInKnowtype(string type)
			{
				bool find = false;
				for(int i=0; i<knowtype.Count; i++)
				{
					if(((string)knowtype[i]).ToUpper().Equals(type.ToUpper()))
					{
						return find = true;
					}
				}
				return find;
			}

			public string getValue()
			{
				if (encoding.ToLower(CultureInfo.InvariantCulture).Equals("base64")) {
					return Util.StringFromByte(Convert.FromBase64String(values));
				} else if (encoding.ToLower(CultureInfo.InvariantCulture).Equals("quoted-printable")) {
					MyOE.Utils.Message.Common.QDecode(System.Text.Encoding.Unicode, values);
					return values;
				} else {
					return values;
				}
			}
		}
	}
}
