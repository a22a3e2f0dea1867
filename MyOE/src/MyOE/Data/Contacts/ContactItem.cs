/*
 * Holds one contact in a keyed property table: name, first name, comment, picture bytes, a
 * comma-joined list of mail addresses, and a category reached through ParentID. The item also
 * draws itself in a ListCtrl as a two-line card, with a header band, an optional category swatch
 * and a tilted thumbnail of the picture. Static helpers look contacts up in
 * GlobalRepositories.Contacts by id, mail address or display name. InlineTextBox edits one
 * property of an item in place and writes it back when it loses focus.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using MyOE.UI.Controls;
using MyOE.UI.Helper;
using MyOE.Data.Messages.Categories;
using MyOE.Data.Identities;
using MyOE.Utils;

namespace MyOE.Data.Contacts
{
	public class ContactItem : CheckRepositoryItem, IContactItem, IItem, IImageComboBoxItem
	{
		public string _tmpCollapsed = "";

		/// <summary>
		/// Longest side, in pixels, that a stored picture may keep; the ContactImage setter scales
		/// larger images down to fit.
		/// </summary>
		const int IMAGE_SIZE = 128;
		/// <summary>
		/// Tilt of the thumbnail in degrees, fixed once per instance: Next(0,6) yields 0 to 5, so
		/// the angle is a whole number from -3 to 2.
		/// </summary>
		internal float pictureAngle = (float)new Random().Next(0,6)-3;

		/// <summary>
		/// Name is trimmed, so a blank or whitespace-only name throws here rather than returning
		/// false; only then are the base checks applied.
		/// </summary>
		public override bool IsValid() {
			if (Name == "") {
				throw(new ItemValidityException("Invalid (empty?) name for contact"));
			}
			return base.IsValid();
		}

		
		/// <summary>
		/// ParentID values "0", "-1" and null mean no category. These, and an ID that is not found
		/// among the contact categories, all fall back to the default category. The setter stores
		/// the default category's ID for null.
		/// </summary>
		public CategoryItem Category {
			get {
				if (ParentID!="0" && ParentID != "-1" && ParentID != null) {
					CategoryItem cat = GlobalRepositories.ContactCategories.GetItemFromField("id", ParentID) as CategoryItem;
					if (cat == null) {
						return GlobalRepositories.ContactCategories.DefaultCategory;
					}
					return cat;
				} else {
					return GlobalRepositories.ContactCategories.DefaultCategory;
				}
			}
			set {
				if (value == null) {
					ParentID = GlobalRepositories.ContactCategories.DefaultCategory.ID;
				} else {
					ParentID = value.ID;
				}
			}
		}

		/// <summary>
		/// The picture is kept as bytes under "picture". A missing entry, an empty string, an empty
		/// array, or bytes that fail to decode all give null. Each read decodes a new Image.
		/// </summary>
		public Image ContactImage{
			get{
				if(Properties["picture"] == null || (Properties["picture"] as string) == "")
				{
					return null;
				}
				else
				{
					byte[] pictureAsByteArray = (byte[])Properties["picture"];
					if(pictureAsByteArray.Length == 0)
					{
						return null;
					}
					else
					{
						try{
							return Image.FromStream(new System.IO.MemoryStream((byte[])Properties["picture"]));
						}
						catch{
							return null;
						}
					}
				}
			}
			set{
				if(value == null){
					// An empty array is what the getter reads as having no picture.
					Properties["picture"] = new byte[0];
				}
				else{
					int width = value.Width;
					int height = value.Height;
					Image img = null;
					// Scaling keeps the aspect ratio by using the smaller factor. For example,
					// 256x128 gives xscale 0.5 and yscale 1.0, so scale 0.5 and a 128x64 result.
					if(width > ContactItem.IMAGE_SIZE || height > ContactItem.IMAGE_SIZE){
						float xscale= (float)ContactItem.IMAGE_SIZE/width;
						float yscale= (float)ContactItem.IMAGE_SIZE/height;
						float scale = Math.Min(xscale, yscale);				
							width = (int)(width*scale);
							height = (int)(height*scale);
						Bitmap resized = new Bitmap(width,height);
							using(Graphics graph = Graphics.FromImage(resized))
							{
								graph.SmoothingMode = SmoothingMode.HighQuality;
								graph.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
								graph.DrawImage(value,new Rectangle(0,0,width,height));
							}
							img = resized;
					}
					else{
						img = value;
					}
					// The stored bytes are BMP, whatever the source format was.
					using(System.IO.MemoryStream memorystream = new System.IO.MemoryStream()){
						img.Save(memorystream, System.Drawing.Imaging.ImageFormat.Bmp);
						Properties["picture"] = memorystream.GetBuffer();
					}
				}
			}
		}

		public string Comment{
			get{
				return Properties["comment"] as string;
			}
			set{
				Properties["comment"] = value;
			}
		}

		public DateTime Birthday
		{
			get {
				return DateTime.MinValue;
			}
		}
		
		public ContactItem(Hashtable table, Repository parent):base(table, parent)
		{
		}

		/// <summary>
		/// Builds a closed outline of straight edges joined by quarter arcs, starting on the top
		/// edge. If either side is shorter than two radii, the corner arcs would overlap, so a
		/// plain rectangle is returned instead. For example, width 10 with radius 6 gives a
		/// rectangle.
		/// </summary>
		public GraphicsPath CreateRoundRectPath(float X,float Y, float width,float height, float radius)
		{
			if(height < radius*2.0f || width < radius*2.0f)
			{
				GraphicsPath path = new GraphicsPath();
				path.AddRectangle(new RectangleF(X,Y,width,height));
				return path;
			}

			GraphicsPath roundRect = new GraphicsPath();

			roundRect.AddLine(X+radius,Y,X+width-radius*2.0f,Y);
			roundRect.AddArc(X+width-radius*2.0f,Y,radius*2.0f,radius*2.0f,270.0f,90.0f);

			roundRect.AddLine(X+width,Y+radius,X+width,Y+height-radius*2.0f);
			roundRect.AddArc(X+width-radius*2.0f,Y+height-radius*2.0f,radius*2.0f,radius*2.0f,0.0f,90.0f);

			roundRect.AddLine(X+width-radius*2.0f,Y+height,X+radius,Y+height);
			roundRect.AddArc(X,Y+height-radius*2.0f,radius*2.0f,radius*2.0f,90.0f,90.0f);

			roundRect.AddLine(X,Y+height-radius*2.0f,X,Y+radius);
			roundRect.AddArc(X,Y,radius*2.0f, radius*2.0f,180.0f, 90.0f);

			roundRect.CloseFigure();
			return roundRect;
		}

		/// <summary>
		/// Paints the card in this order: header gradient, category swatch, border, then text. It
		/// also stores the name and mail rectangles in fields, and always returns 1.
		/// </summary>
		public override int CheckedDrawItem(ListCtrl ctrl, Graphics g, int posx, int indent, int posy, MyOE.UI.Controls.Column column, Rectangle ClipBox)
		{
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			
			// The rectangle moves in one pixel at the top and left and two at the right and
			// bottom, so the border stays inside the item's bounds.
			Rectangle ir = ItemRectangle;
			ir.X+=1;
			ir.Y+=1;
			ir.Width -=3;
			ir.Height -=3;
			Rectangle back = ir;
			// Only the top 20 pixels get the selection and hover gradient.
			back.Height = 20;
			if( Selected(ctrl) ){
				if(ctrl.HighlightedItem == this){
					MyOERenderer.DrawGradientBackHighlightSelected(g,back);
				}else{
					MyOERenderer.DrawGradientBackSelected(g,back);
				}
			} 
			else if (ctrl.HighlightedItem == this){
				MyOERenderer.DrawGradientBackHighlighted(g,back);
			}
			else {
				MyOERenderer.DrawGradientBack(g,back, MyOERenderer.ColorsTable.ToolStripGradientBegin);
			}
			
			// Opaque white counts as no colour, so no swatch is drawn. Any other colour gets a
			// 14-pixel square near the right end of the header.
			if( Category.Color != Color.FromArgb(255, 255, 255, 255)) {
				Rectangle sr = new Rectangle(back.Right-17, back.Top+3,14,14);
				MyOERenderer.DrawGradientBack(g,sr, Category.Color);
				MyOERenderer.DrawGradientBorder(g,sr, Category.Color);
			}


			if( Selected(ctrl) ){
				if(ctrl.HighlightedItem == this){
					MyOERenderer.DrawGradientBorderHighlightSelected(g,ir);
				}else{
					MyOERenderer.DrawGradientBorderSelected(g,ir);
				}
			} 
			else if (ctrl.HighlightedItem == this){
				MyOERenderer.DrawGradientBorderHighlighted(g,ir);
			}
			else {
				MyOERenderer.DrawGradientBorder(g,ir, MyOERenderer.ColorsTable.ToolStripGradientBegin);
			}

			// The name line starts 5 pixels in, plus the column's indent steps. The mail line sits
			// one base row lower and 5 pixels further in.
			_namePosition = new Rectangle(5 + posx + indent + _IndentValue * column.Indent, posy + 2, ir.Width-5, base.Height);
			_mailPosition = new Rectangle(10 + posx + indent + _IndentValue * column.Indent, 4 + posy + base.Height, ir.Width-5, base.Height);
				
			// With a picture, a square Height-8 pixels wide is carved from the start of the name
			// line, and both text rectangles shift right by that width. For example, a base height
			// of 16 gives Height 50 and a 42-pixel thumbnail.
			if(DrawContactImage){
				float thumbSize = Height-8;
				Rectangle thumbRectangle = _namePosition;
				thumbRectangle.Width = (int)thumbSize;
				thumbRectangle.Height = (int)thumbSize;

				_namePosition.X += (int)thumbSize;
				_namePosition.Width -= (int)thumbSize;
				_mailPosition.X += (int)thumbSize;
				_mailPosition.Width -= (int)thumbSize;

				DrawImage(g, thumbRectangle);
			}

			Brush BrushText = SystemBrushes.WindowText;
			g.DrawString(DisplayName, _boldFont, BrushText, _namePosition);
			if(Email.Length>0){
				g.DrawString(Email[0], _normalFont, BrushText, _mailPosition);
			}
			else {
				// With no address, the mail rectangle becomes a 1-pixel box off-screen at -10,-10.
				_mailPosition = new Rectangle(-10, -10, 1, 1);
			}

			return 1;
		}

		/// <summary>
		/// Each read decodes the stored picture to test it.
		/// </summary>
		public virtual bool DrawContactImage {
			get { return (ContactImage != null); }
		}

		/// <summary>
		/// Draws the picture rotated by pictureAngle into the rectangle. Because the check and the
		/// draw each decode the bytes again, one card decodes them several times.
		/// </summary>
		public virtual void DrawImage(Graphics g, Rectangle ir) {
			if(DrawContactImage){
				MyOE.UI.Controls.PhotoPictureBox.DrawRotatedImage(g, ContactImage, ir, pictureAngle, 2,2);
			}
		}

		public string Firstname{
			get {
				return Properties["firstname"] as string;
			}
			set {
				Properties["firstname"] = value;
			}
		}

		/// <summary>
		/// Reading a missing name stores "" in the table. The returned value is trimmed, but the
		/// stored one is not.
		/// </summary>
		public string Name{
			get {
				if (Properties["name"] == null) {
					Properties["name"]="";
				}
				return((string)Properties["name"]).Trim();
			}
			set {
				Properties["name"]=value;
			}
		}

		[Browsable(false)]
		public MailAddress[] MailAddress {
			get {
				MailAddress[] ret = new MailAddress[Email.Length];
				for(int i = 0; i<ret.Length; i++) {
					ret[i] = new MailAddress(DisplayName, Email[i]);
				}
				return ret;
			}
		}

		/// <summary>
		/// Gives the first name and name joined by a space, or the name alone when there is no
		/// first name.
		/// </summary>
		public virtual string DisplayName{
			get {
				if (!string.IsNullOrEmpty(Firstname)) {
					return Firstname +" "+Name;
				} 
				return Name;
			}
		}

		/// <summary>
		/// Compares case-insensitively through ToLower against every stored address.
		/// </summary>
		public bool HasThisMail(string mail) {
			foreach( string s in Email) {
				if (mail.ToLower()== s.ToLower()) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// An address already present, ignoring case, is skipped. Otherwise the address is appended
		/// last, the list is written back, and the item is committed at once.
		/// </summary>
		public void AddMail(string mail) {
			if (HasThisMail(mail)) {
				return;
			}

			string[] s = new string[Email.Length+1];
			for(int i = 0; i<s.Length-1; i++) {
				s[i] = Email[i];
			}
			s[s.Length-1] = mail;
			Email = s;
			Commit();
		}
		
		/// <summary>
		/// Addresses are stored as one string, each followed by a comma. For example, {"a@x","b@y"}
		/// becomes "a@x,b@y,", and reading it back splits on commas and drops the empty tail.
		/// </summary>
		public string[] Email {
			get {
				if (Properties["mail"]==null) {
					Properties["mail"]="";
				}
				string s = (string)Properties["mail"];
				return s.Split(new Char [] {','}, StringSplitOptions.RemoveEmptyEntries);
			}
			set {
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				foreach(string s in value) {
					sb.Append(s);
					sb.Append(",");
				}
				Properties["mail"]=sb.ToString();
			}
		}

		/// <summary>
		/// True when any of this contact's addresses equals any identity's mail, ignoring case.
		/// </summary>
		public bool IsMyself { 
			get {
				foreach (PosterIdentityItem item in GlobalRepositories.Identities) {
					foreach (MailAddress ma in MailAddress) {
						if (item.Mail.ToLower() == ma.Mail.ToLower()) {
							return true;
						}
					}
				}
				return false;
			}
		}

		/// <summary>
		/// A card is two base rows plus 18 pixels; for example, a base height of 16 gives 50.
		/// </summary>
		public override int Height
		{
			get {
				return base.Height*2+18;
			}
		}
		
		/// <summary>
		/// Rewritten by CheckedDrawItem on every paint.
		/// </summary>
		private Rectangle _namePosition;
		private Rectangle _mailPosition;
	
		public bool Match(MailAddress ma) {
			return HasThisMail(ma.Mail);			
		}

		InlineTextBox _editBox;

		/// <summary>
		/// Looks the contact up by its "id" field. A found item that is not a ContactItem makes the
		/// cast throw.
		/// </summary>
		public static ContactItem FromString(string id) {
			return (ContactItem) GlobalRepositories.Contacts.GetItemFromField("id", id);
		}

		public override bool OnButtonDown(ListCtrl ctrl, int x, int y, MouseButtons button, int clicks)
		{
 			return base.OnButtonDown (ctrl, x, y, button, clicks);
		}

		/// <summary>
		/// Takes the inline editor off the current list control, if there is one, before dropping
		/// the reference.
		/// </summary>
		public override void OnDeselect()
		{
			if (Owner.CurrentListCtrl != null) {
				Owner.CurrentListCtrl.Controls.Remove(_editBox);
			}
			_editBox = null;
			base.OnDeselect ();
		}

		/// <summary>
		/// Scans every contact in the flat list and returns the first with a matching address,
		/// ignoring case, or null.
		/// </summary>
		public static ContactItem FromMail(string mail) {
			foreach (ContactItem ci in GlobalRepositories.Contacts.GetFlatList()) {
				foreach (string a in ci.Email) {
					if (a.ToLower() == mail.ToLower()) {
						return ci;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Compares display names ignoring case; the first match wins, and null means none matched.
		/// </summary>
		public static ContactItem FromName(string name) {
			foreach (ContactItem ci in GlobalRepositories.Contacts.GetFlatList()) {
				if (ci.DisplayName.ToLower() == name.ToLower()) {
					return ci;
				}
			}
			return null;
		}

		/// <summary>
		/// A loose match: the address's display name must contain this contact's name or first
		/// name, ignoring case. Parts of three characters or fewer are never used, so a name such
		/// as "Li" cannot match.
		/// </summary>
		public bool NameMatch(MailAddress ma) {
			if (!string.IsNullOrEmpty(Name) && Name.Length >3 && ma.Name.ToLower().Contains( Name.ToLower() )) {
				return true;
			}
			if (!string.IsNullOrEmpty(Firstname) && Firstname.Length >3 && ma.Name.ToLower().Contains( Firstname.ToLower() )) {
				return true;
			}
			return false;		
		}

		#region IImageComboBoxItem Members

		/// <summary>
		/// The combo box shows the icon of the contact's category.
		/// </summary>
		System.Drawing.Image MyOE.UI.Controls.IImageComboBoxItem.Image
		{
			get{
				return ((IImageComboBoxItem)this.Category).Image;
			}
		}

		string MyOE.UI.Controls.IImageComboBoxItem.Text
		{
			get{
				return this.DisplayName;
			}
		}
		#endregion
	}

  /// <summary>
  /// A borderless editor for a single property field of a repository item. Leaving it saves the
  /// text unless Escape was pressed last; in both cases the box then removes itself from its
  /// parent.
  /// </summary>
  public class InlineTextBox : TextBox {
		RepositoryItem _item;
		string _field;

		public InlineTextBox(RepositoryItem item, string fieldname)
		{
			_item = item;
			_field = fieldname;
			this.Text = _item.Properties[_field].ToString();
			this.BorderStyle = BorderStyle.None;
		}

		/// <summary>
		/// Starts true, so leaving the box by clicking elsewhere also saves.
		/// </summary>
		private bool wasOk = true;

		protected override void OnLostFocus(EventArgs e)
		{
			// The text is written, then the item is updated in storage, redrawn, and committed, in
			// that order.
			if (wasOk) {
				_item.Properties[_field] = this.Text;
				_item.UpdateDB();
				_item.Invalidate();
				_item.Commit();
			}
			this.Parent.Controls.Remove(this);
		  	base.OnLostFocus (e);
		}

		/// <summary>
		/// Enter and Escape only set the save flag and move focus to the parent; the loss of focus
		/// that follows does the saving or discarding.
		/// </summary>
		protected override void OnKeyUp(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Return) {
				wasOk = true;
				this.Parent.Focus();
				e.Handled = true;
			}
			if (e.KeyCode == Keys.Escape) {
				wasOk = false;
				this.Parent.Focus();
				e.Handled = true;
			}
			base.OnKeyUp (e);
		}

		/// <summary>
		/// Marks the Enter (13) and Escape (27) characters as handled so they are not taken as
		/// typed input.
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if (e.KeyChar == 13 || e.KeyChar == '\r') {
				e.Handled = true;
			}
			if (e.KeyChar == 27) {
				e.Handled = true;
			}
		  	base.OnKeyPress (e);
		}

	}
}
