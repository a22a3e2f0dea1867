using System;
using System.Collections;
using System.Windows.Forms;
using MyOE.Data.Messages;
using MyOE.Utils;
using MyOE.Data;


namespace MyOE.Plugins {
	/// <summary>
	/// Manage a spam filter.
	/// </summary>
	public class SpamFilterManager : SpamFilter {
		private ArrayList _spamFilterPlugins = new ArrayList();

		/// <summary>
		/// SpamFilterPlugins.
		/// </summary>
		public ArrayList SpamFilterPlugins {
			get { return _spamFilterPlugins; }
		}

		/// <summary>
		/// Define a message as "not spam".
		/// </summary>
		/// <param name="msg">Message.</param>
		public override void ChangeToNormal(IMessageItem msg) {
			foreach (SpamFilter plugin in SpamFilterPlugins) {
				try {
					plugin.ChangeToNormal(msg);
				} catch (Exception) {
				}
			}
		}

		/// <summary>
		/// Define a message as "spam".
		/// </summary>
		/// <param name="msg">Message.</param>
		public override void ChangeToSpam(IMessageItem msg) {
			foreach (SpamFilter plugin in SpamFilterPlugins) {
				try {
					plugin.ChangeToSpam(msg);
				} catch (Exception) {
				}
			}
		}

		/// <summary>
		/// Define if a message is likely to be a spam.
		/// </summary>
		/// <param name="msg">Message.</param>
		/// <param name="currentscore">Current score.</param>
		/// <returns>0.0f&lt;x&lt;1.0f or -1 if always spam, -2 if always normal.</returns>
		public override float IsSpam(IMessageItem msg, float currentscore) {
			// With no plugins the verdict is neutral.
			if (SpamFilterPlugins.Count == 0)
				return 0.5f;

			float sum = 0;
			float count = 0;
			bool forceTrash = false;
			msg.MessageParam["spam-info"] = "";

			foreach (SpamFilter plugin in SpamFilterPlugins) {
				try {
					// Each plugin receives the running average of the scores so far, or 0.5 before
					// any score counts.
					float result = plugin.IsSpam(msg, count == 0 ? 0.5f : sum / count);

					// -1 means never spam: it wins over everything, including an earlier "always"
					// result, and the remaining plugins are skipped.
					if (result == -1) {
						msg.MessageParam["spam-info"] += plugin.PluginInfo + " - probability: never, stop\r\n";
						return 0; // no need to continue filters
					} else if (result == 2) {
						msg.MessageParam["spam-info"] += plugin.PluginInfo + " - probability: always\r\n";
						forceTrash = true;
					} else if (result != -2) {
						msg.MessageParam["spam-info"] += plugin.PluginInfo + " - probability: " + result + "\r\n";
						sum += result;
						count++;
					} else {
						msg.MessageParam["spam-info"] += plugin.PluginInfo + " - probability: ignore\r\n";
					}
				} catch {
				}
			}

			if (forceTrash) {
				msg.MessageParam["spam-info"] += "\r\nSpam result: forced";
				return 1.0f;
			} else if (count > 0) {
				msg.MessageParam["spam-info"] += "\r\nSpam result: " + (sum / count);
				return sum / count;
			} else {
				msg.MessageParam["spam-info"] += "\r\nSpam result: no filter applied.";
				return 0.5f;
			}
		}

		/// <summary>
		/// PluginInfo.
		/// </summary>
		public override PluginInfo PluginInfo {
			get {
				return null;
			}
		}

		/// <summary>
		/// Initialize params for a "draft" email.
		/// </summary>
		/// <param name="msg">Message.</param>
		/// <param name="proba">Manager's probability.</param>
		public override void InitializeMessageTo(IMessageItem msg, float proba) {
			foreach (SpamFilter plugin in SpamFilterPlugins) {
				try {
					plugin.InitializeMessageTo(msg, proba);
				} catch (Exception) {
				}
			}
		}

	}
}
