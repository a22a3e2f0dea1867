/*
 * Exposes a file that already exists on disk as an attachment, with no in-memory bytes, no content
 * ID and no temporary flag; its name and size are read from the stored path.
 */
using MyOE.Utils.Message;
using System.IO;

namespace MyOE.Data.RSS {
	class RSSAttachment : IAttachment {
		private string _filename;

		public RSSAttachment(string filename) {
            _filename = filename;
		}

		#region IAttachment Members

		public bool IsInlineImage(){
			return false;
		}

		public string ContentID {
			get { return null; }
		}

		public byte[] Attachment {
			get { return null; }
		}

		public int AttachmentLength {
			get {
                // A new FileInfo is made on each read, so the size is whatever the file holds at
                // that moment; the long length is cast to int.
                FileInfo info = new FileInfo(LocalFileName);
                return (int)info.Length;
			}
		}

		public string FileName {
			get { return Path.GetFileName(LocalFileName); }
		}

		public string LocalFileName {
			get { return _filename; }
		}

		public bool IsTemporary {
			get { return false; }
		}

		#endregion
	}
}
