/*
 * A base user control for a field: ShowField keeps a flag that also shows or hides the control and
 * raises ShowFieldChanged only when the flag really changes. Caption, SelectItem, Text, Picture
 * and Menu return empty values and ignore assignments, so derived fields override the ones they
 * use.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using MyOE;
using MyOE.Data.Messages;
using MyOE.Utils;


namespace MyOE.UI.Controls.Field
{
	public class Field : System.Windows.Forms.UserControl
	{
        /// <summary>
        /// Backing flag for ShowField; it starts as true.
        /// </summary>
        bool _show = true;


        #region Constructor

        public Field()
		{
		}

		#endregion Constructor
        
        #region Events

        /// <summary>
        /// Raised with null EventArgs.
        /// </summary>
        public event EventHandler ShowFieldChanged;

        public bool ShowField
        {
            get
            {
                return _show;
            }
            // Visible is assigned on every set, but the event fires only when the value actually
            // changed.
            set
            {
                bool oldValue = _show;
                _show = value;

                this.Visible = _show;

                if (oldValue != _show)
                {
                    if (ShowFieldChanged != null)
                        ShowFieldChanged(this, null);
                }
            }
        }

		#endregion Events

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.SuspendLayout();
            // 
            // Field
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.Name = "Field";
            this.Load += new System.EventHandler(this.Field_Load);
            this.ResumeLayout(false);

		}
		#endregion

        private void Field_Load(object sender, EventArgs e)
        {

        }
        #region Paint
        /// <summary>
        /// The empty override paints nothing, and because base.OnPaint is not called, the Paint
        /// event is not raised.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
        }

        #endregion Paint

        #region Properties        

        #region Caption

        virtual public string Caption
        {
            get
            {
                return "";
            }
            set
            {
            }
        }

        #endregion Caption

        #region SelectItem

        virtual public Item SelectItem
        {
            get { return null; }
            set { }
        }

        #endregion SelectItem

        #region Text

        /// <summary>
        /// Overrides Control.Text so reads always return an empty string and assigned text is
        /// discarded.
        /// </summary>
        override public string Text
        {
			get{return "";}
			set{}
		}

		#endregion Text

        #region Picture

        virtual public Image Picture
        {
			get{return null;}
			set{}
		}

		#endregion Picture

        #region Menu

        virtual public MenuItemEx Menu
        {
            get { return null; }
            set { }
        }

        #endregion Menu

        #endregion Properties      
	}
}
