using MyOE.UI.Controls;
using MyOE.Data.Messages;
using MyOE.Utils;
using MyOE.Data;


namespace MyOE.Data.Filters {
	/// <summary>
	/// Represents a generic message filter.
	/// </summary>
	public class MessageFilter : RepositoryItem {

		/// <summary>
		/// Item as they are returned by the apply function.
		/// </summary>
		public enum FilterReturn {
			/// <summary>
			/// No positive match, continue to next filter.
			/// </summary>
			ContinueNoProcessing,
			/// <summary>
			/// Match, continue to next filter.
			/// </summary>
			ContinueProcessing,
			/// <summary>
			/// Match, stop processing filter (but process next message).
			/// </summary>
			StopProcessing,
			/// <summary>
			/// No match, stop processing filter.
			/// </summary>
			StopNoProcessing
		};

		/// <summary>
		/// A shared placeholder owner for filters made with the parameterless constructor, before
		/// they join a real repository.
		/// </summary>
		private static FilterRepository _fakeRepository = new FilterRepository("");
		private XMLParam _filterParam;

		/// <summary>
		/// Constructor.
		/// </summary>
		protected MessageFilter() : base(new System.Collections.Hashtable(), _fakeRepository) {
		}

		/// <summary>
		/// Constructor from XML data.
		/// </summary>
		/// <param name="hash">Hashtable.</param>
		/// <param name="parent">Parent.</param>
		public MessageFilter(System.Collections.Hashtable hash, Repository parent) : base(hash, parent) {
		}

		/// <summary>
		/// Apply message filter to message.
		/// </summary>
		/// <param name="message">Mesage to filter.</param>
		/// <param name="rep">Repository.</param>
		/// <returns>Result.</returns>
		public virtual FilterReturn Filter(MessageItem message, Repository rep) {
			return FilterReturn.ContinueNoProcessing;
		}

		/// <summary>
		/// Filter param, if possible.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public virtual XMLParam FilterParam {
			get {
				// Parsed once from filterdata and cached; later changes to that property are not
				// read back in.
				if (_filterParam != null)
					return _filterParam;
				_filterParam = new XMLParam();
				_filterParam.SetXMLString((string) Properties["filterdata"]);

				return _filterParam;
			}
			set {
				_filterParam = value;
				SaveParam();
			}
		}

		/// <summary>
		/// Save Param to DB.
		/// </summary>
		public void SaveParam() {
			// Goes through the FilterParam getter, so an unparsed filter writes back the XML it
			// was read from.
			Properties["filterdata"] = FilterParam.GetXMLString();
		}

		/// <summary>
		/// Name.
		/// </summary>
		[System.ComponentModel.Category("Filter Informations")]
		public string FilterName {
			get { return (string) Properties["filtername"]; }
			set { Properties["filtername"] = value; }
		}

        /// <summary>
        /// Order.
        /// </summary>
		[System.ComponentModel.Browsable(false)]
		public override int Order {
			// Throws if ordering is missing or is not an integer string.
			get { return int.Parse((string)Properties["ordering"]); }
			set { Properties["ordering"] = value.ToString(); }
		}

		/// <summary>
		/// Accepts drop.
		/// </summary>
		/// <param name="objList">Objects list.</param>
		/// <returns>Accept drop behavior.</returns>
		public override Item.InsertionMark AcceptDrop(ItemList objList) {
			if (objList.Count == 1 && objList[0] is MessageFilter) {
				// Only a single dragged filter is accepted, and it is placed after this one.
				return Item.InsertionMark.AfterMe;
			} else {
				return Item.InsertionMark.None;
			}
		}

		/// <summary>
		/// Update row.
		/// </summary>
		/// <param name="row">Row.</param>
		public override void UpdateRow(System.Data.DataRow row) {
			SaveParam();
			base.UpdateRow(row);
		}

	}
}
