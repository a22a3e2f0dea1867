using System.Windows.Forms;
using MyOE.Data;

namespace MyOE.Utils.BugTracker
{
	/// <summary>
	/// Shows the crash report of a BugTracker and asks for the reporter's address and what was
	/// being done; Send mails it through BugTracker.SendBug, Close drops it.
	/// </summary>
	public class BugTrackerDialog : Form
	{
		BugTracker _bugTracker;
		TextBox from = new TextBox(), description = DialogLayout.Text(true), report = DialogLayout.Text(true);

		public BugTrackerDialog(BugTracker bugTracker)
		{
			_bugTracker = bugTracker;
			DialogLayout.Setup(this, bugTracker.Title, 520, 305);
			int y = 10;
			DialogLayout.Row(this, "Your address", from, ref y);
			DialogLayout.Row(this, "What happened", description, ref y);
			DialogLayout.Row(this, "Report", report, ref y);
			report.Height = 150;
			report.Anchor |= AnchorStyles.Bottom;
			report.ReadOnly = true;
			report.WordWrap = false;
			report.ScrollBars = ScrollBars.Both;
			report.Text = bugTracker.GetMessage(null, "");
			FlowLayoutPanel foot = DialogLayout.Foot(this);
			CancelButton = DialogLayout.Button(foot, "Close", delegate { Close(); });
			DialogLayout.Button(foot, "Send", delegate
			{
				_bugTracker.SendBug(_bugTracker.Title, from.Text, description.Text);
				Close();
			});
		}
	}
}
