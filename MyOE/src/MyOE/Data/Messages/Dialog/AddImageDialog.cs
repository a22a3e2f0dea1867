using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using MyOE.Data.Servers;

namespace MyOE.Data.Messages.Dialog
{
    /// <summary>
    /// Chooses an image for the composer: a file, sent inside the message or uploaded to an FTP
    /// server and linked, or an image on the web given by its URL. HtmlImageString is the img tag
    /// to insert.
    /// </summary>
    public class AddImageDialog : Form
    {
        private RadioButton _fromFile = new RadioButton();
        private TextBox _file = new TextBox();
        private Button _browse = new Button();
        private CheckBox _upload = new CheckBox();
        private ComboBox _servers = new ComboBox();
        private RadioButton _fromUrl = new RadioButton();
        private TextBox _url = new TextBox();
        private PictureBox _preview = new PictureBox();

        public AddImageDialog()
        {
            Text = "Insert image";
            ClientSize = new Size(440, 330);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;

            Place(_fromFile, "Image file:", 8, 8, 420);
            Place(_file, null, 24, 32, 320);
            Place(_browse, "Browse...", 350, 30, 80);
            Place(_upload, "Upload it to", 24, 58, 100);
            Place(_servers, null, 130, 58, 300);
            Place(_fromUrl, "Image on the web (URL):", 8, 88, 420);
            Place(_url, null, 24, 112, 406);
            Place(_preview, null, 8, 142, 424);
            _preview.Height = 146;
            _preview.SizeMode = PictureBoxSizeMode.Zoom;
            _preview.BorderStyle = BorderStyle.FixedSingle;
            _fromFile.Checked = true;

            _servers.DropDownStyle = ComboBoxStyle.DropDownList;
            _servers.DisplayMember = "Caption";
            foreach (object server in global::GlobalRepositories.Servers.FindAllChildMatchingValue("servertype", "ftp"))
                _servers.Items.Add(server);
            _upload.Enabled = _servers.Items.Count > 0;
            if (_upload.Enabled)
                _servers.SelectedIndex = 0;

            _browse.Click += delegate
            {
                using (OpenFileDialog open = new OpenFileDialog())
                {
                    open.Filter = "Images|*.png;*.jpg;*.jpeg;*.gif;*.bmp|All files|*.*";
                    if (open.ShowDialog(this) == DialogResult.OK)
                        LoadImage(open.FileName);
                }
            };
            _file.TextChanged += delegate
            {
                _fromFile.Checked = true;
                _preview.ImageLocation = File.Exists(_file.Text) ? _file.Text : null;
            };
            _url.TextChanged += delegate { _fromUrl.Checked = true; };

            Button ok = new Button();
            Place(ok, "OK", 264, 298, 80);
            ok.DialogResult = DialogResult.OK;
            Button cancel = new Button();
            Place(cancel, "Cancel", 350, 298, 80);
            cancel.DialogResult = DialogResult.Cancel;
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private void Place(Control c, string text, int x, int y, int width)
        {
            if (text != null)
                c.Text = text;
            c.Location = new Point(x, y);
            c.Width = width;
            Controls.Add(c);
        }

        public void LoadImage(string filename)
        {
            _file.Text = filename;
        }

        /// <summary>
        /// The clipboard's image, when it holds one, is saved as a PNG file in the temporary
        /// folder and chosen as the image file.
        /// </summary>
        public void PasteFromClipboard()
        {
            if (!Clipboard.ContainsImage())
                return;
            string filename = Path.Combine(Path.GetTempPath(), "image" + DateTime.Now.Ticks + ".png");
            using (Image img = Clipboard.GetImage())
                img.Save(filename, ImageFormat.Png);
            LoadImage(filename);
        }

        public bool UploadRequired
        {
            get { return _fromFile.Checked && _upload.Checked && _servers.SelectedItem != null; }
        }

        public string UploadFile
        {
            get { return _file.Text; }
        }

        public ServerItem UploadServer
        {
            get { return _servers.SelectedItem as ServerItem; }
        }

        /// <summary>
        /// The image's address on the web: typed by the user, or set by the caller once it knows
        /// where the uploaded file will be.
        /// </summary>
        public string LinkUrl
        {
            get { return _url.Text; }
            set { _url.Text = value; }
        }

        /// <summary>
        /// An image file that is not uploaded is referred to by its file URI; the composer turns
        /// those into inline parts when the message is built.
        /// </summary>
        public string HtmlImageString
        {
            get
            {
                string src = _fromFile.Checked && !UploadRequired ? new Uri(_file.Text).AbsoluteUri : LinkUrl;
                return "<img src=\"" + System.Web.HttpUtility.HtmlAttributeEncode(src) + "\" />";
            }
        }
    }
}
