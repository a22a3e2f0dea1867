/*
 * Sends a report as a mail message through an SMTP connection configured from the default
 * identity. SendRFE and SendBug are wrappers that differ only in the tracker id string they pass
 * to SendSFTracker.
 */
namespace MyOE.Utils.BugTracker
{
    using MyOE.Net.SMTP;
    using MyOE.Utils.Message;

    /// <summary>
    /// The SourceForgeHelper sends bugs/RFE by mail through the default identity's SMTP server.
    /// </summary>
    public class SourceForgeHelper
    {
        private const string sourceForgeTrackerUrl = "http://sourceforge.net/tracker/index.php";
        private const string group_id = "76207";
        
        public static void SendSFTracker(string atid, string summary, string description, string filename)
        {
            // The using block disposes the connection whether posting succeeds or throws. Connect
            // must run after FromServerParameter, so the server settings are in place first.
            using (SMTPConnection connection = new SMTPConnection())
            {
                connection.FromServerParameter(GlobalRepositories.Identities.DefaultIdentity.SMTPServer);
                connection.Connect();
                MessageWriter mw = new MessageWriter();
                mw.From = new MailAddress("reporter@project.example");
				mw.To = new MailAddress[] { new MailAddress("maintainer@project.example") };
                mw.Subject = summary;
                mw.Content = description;
                // The envelope recipient is taken from the first To entry, so the header and
                // envelope stay the same.
                connection.PostMessage("reporter@project.example", new string[] { mw.To[0].Mail }, mw.FullMessage, null, true);
            }
        }

        public static void SendRFE(string summary, string description, string filename)
        {
            // Any exception from connecting or posting is caught and dropped, so callers get no
            // indication of failure.
            try
            {
                SendSFTracker("546387", summary, description, filename);
            }
            catch
            {
            }
        }

        public static void SendBug(string summary, string description, string filename)
        {
            try
            {
                SendSFTracker("546384", summary, description, filename);
            }
            catch
            {
            }
        }
    }
}
