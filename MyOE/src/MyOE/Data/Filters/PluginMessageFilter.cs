using System;
using MyOE.Data.Messages;
using MyOE.UI.Controls;
using MyOE.Plugins;
using MyOE.Utils;
using MyOE.Data;
using MyOE.Net.IMAP;


namespace MyOE.Data.Filters {
	/// <summary>
	/// Message filter from plugins.
	/// </summary>
	public class PluginMessageFilter : MessageFilter {

		private FilterAction _action;
		private MatchFilter _match;

		/// <summary>
		/// Action.
		/// </summary>
		public FilterAction Action {
			get {
				if (_action == null) {
					// The action is built once; when no loaded plugin type has this name it stays
					// null and later calls throw.
					string s = FilterParam["action.classname"];
					foreach (Type t in PluginManager.FilterActionType) {
						if (t.FullName == s) {
							_action = (FilterAction) t.Assembly.CreateInstance(t.FullName, false,
								System.Reflection.BindingFlags.CreateInstance,
								null, new object[0], null, null);
							_action.Parameter = new XMLParam(FilterParam["action.parameter"]);
						}
					}
				}
				return _action;
			}
			set {
				// The setter updates the stored parameters and the cached field, so the
				// getter returns the new instance.
				FilterParam["action.classname"] = value.GetType().FullName;
				FilterParam["action.parameter"] = value.Parameter.ToString();
				_action = value;
			}
		}

		/// <summary>
		/// Match.
		/// </summary>
		public MatchFilter Match {
			get {
				if (_match == null) {
					string s = FilterParam["match.classname"];
					foreach (Type t in PluginManager.FilterMatchType) {
						if (t.FullName == s) {
							_match = (MatchFilter) t.Assembly.CreateInstance(t.FullName, false,
								System.Reflection.BindingFlags.CreateInstance,
								null, new object[0], null, null);
							_match.Parameter = new XMLParam(FilterParam["match.parameter"]);
						}
					}
				}
				return _match;
			}
			set {
				FilterParam["match.classname"] = value.GetType().FullName;
				FilterParam["match.parameter"] = value.Parameter.ToString();
				_match = value;
			}
		}

		/// <summary>
		/// Default Constructor.
		/// </summary>
		public PluginMessageFilter() {
			// Stores this type's name so FilterRepository can recreate the filter through
			// reflection.
			Properties["filtertype"] = typeof(PluginMessageFilter).FullName;
		}

		/// <summary>
		/// Constructor from XML data.
		/// </summary>
		/// <param name="hash">Hashtable.</param>
		/// <param name="parent">Parent.</param>
		public PluginMessageFilter(System.Collections.Hashtable hash, Repository parent) : base(hash, parent) {
			Properties["filtertype"] = typeof(PluginMessageFilter).FullName;
		}

		/// <summary>
		/// Filters the message.
		/// </summary>
		/// <param name="message">MessageItem.</param>
		/// <param name="rep">Repository.</param>
		/// <returns>Return value.</returns>
		public override FilterReturn Filter(MessageItem message, Repository rep) {
			// The action runs only when the match succeeds, and the message is saved only if the
			// action reports a change.
			if (Match.Match(message) && Action.Apply(message)) {
				message.UpdateDB();
				return FilterReturn.ContinueProcessing;
			}
			return FilterReturn.ContinueNoProcessing;
		}

		/// <summary>
		/// Update row.
		/// </summary>
		/// <param name="row">Row.</param>
		public override void UpdateRow(System.Data.DataRow row) {
			// Each plugin's current parameters are copied into the XML before the row is written,
			// so edits made on the instances are kept.
			FilterParam["match.parameter"] = Match.Parameter.ToString();
			FilterParam["action.parameter"] = Action.Parameter.ToString();
			base.UpdateRow(row);
		}

		/// <summary>
		/// ToString.
		/// </summary>
		/// <returns>FilterParam string.</returns>
		public override string ToString() {
			return Match.ToString();
		}
	}
}
