/*
 * Defines a user control with a title whose OK and Cancel subscribers sit in private delegates,
 * and only code in this assembly can raise them through the internal Fire methods.
 */
using System;
using System.Windows.Forms;

namespace PropertyDialog {
	public class PropertyPage : UserControl {
		public event EventHandler OnOk {
			add {
				ok += value;
			}
			remove {
				ok -= value;
			}
		}
		public event EventHandler OnCancel {
			add {
				cancel += value;
			}
			remove {
				cancel -= value;
			}
		}

		private EventHandler ok;
		private EventHandler cancel;

		//Fire the OnOk and OnCancel events
		internal void FireOk(object sender, EventArgs args) {
			// Raising an event with no subscribers would dereference null, so this check skips it.
			if (ok != null)
				ok(sender, args);
		}
		internal void FireCancel(object sender, EventArgs args) {
			if (cancel != null)
				cancel(sender, args);
		}

		private string _title;
		public string Title {
			get {
				return _title;
			}
			set {
				_title = value;
			}
		}

		public PropertyPage() {
		}
	}
}
