using System;
using System.Drawing;
using System.Windows.Forms;


    /// <summary>
    /// Summary description for SmoothProgressBar.
    /// </summary>
namespace MyOE.UI.Controls {
    /// <summary>
    /// Draws its own fill and border on every paint, with no system background, so changes of
    /// value, range or size repaint without flicker.
    /// </summary>
    public class SmoothProgressBar : System.Windows.Forms.UserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;

        long _min;
        long _max;
        long _current;

        public SmoothProgressBar()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            // Set the optimized double buffer to true.
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            // Set the UserPaint flag to true and AllPaintingInWmPaint to true.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            // Set the UserPaint flag to true.
            this.SetStyle(ControlStyles.UserPaint, true);
            // Set the Opaque flag to true. Pay close attention to the flag as this is opposite to the other style flags.
            this.SetStyle(ControlStyles.Opaque, true);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        public long Minimum
        {
            get{
                return _min;
            }
            set{
                _min = value;
                this.Invalidate(false);
            }
        }


        public long Value
        {
            get{
                return _current;
            }
            // The value is clamped only here; changing Minimum or Maximum later leaves it as it
            // is. If Minimum exceeds Maximum, Maximum wins.
            set{
                _current = value;
                if (_current < Minimum)
                    _current = Minimum;
                if (_current > Maximum)
                    _current = Maximum;
                this.Invalidate(false);
            }

        }


        public long Maximum
        {
            get{
                return _max;
            }
            set{
                _max = value;
                this.Invalidate(false);
            }
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Name = "SmoothProgressBar";
            this.Size = new System.Drawing.Size(328, 16);
            this.Resize += new EventHandler(SmoothProgressBar_Resize);
            this.Paint += new PaintEventHandler(SmvoothProgress_Paint);
        }
        #endregion

        private void SmvoothProgress_Paint(object sender, PaintEventArgs e)
        {
            // The Opaque style stops the system from erasing the background, so the whole area is
            // cleared here first.
            e.Graphics.FillRectangle(new SolidBrush(this.BackColor), this.ClientRectangle);
		
            long p = 0;
            // A zero or negative range leaves the fill empty and avoids dividing by zero. For
            // example, width 328, range 0 to 100 and value 50 give 164 pixels.
            if (Maximum - Minimum > 0)
                p = (this.Width * (Value - Minimum)) / (Maximum - Minimum);
            

            Rectangle rect = this.ClientRectangle;
            rect.Width = (int)p;

            // The clip keeps the gradient to the filled share; it is reset so the border spans the
            // full control.
            e.Graphics.SetClip(rect);
            MyOE.UI.Helper.MyOERenderer.DrawGradientBackSelected(e.Graphics, this.ClientRectangle);
            e.Graphics.ResetClip();
            MyOE.UI.Helper.MyOERenderer.DrawGradientBorderSelected(e.Graphics, this.ClientRectangle);
        }

        private Color _progressColor = SystemColors.Highlight;

        private void SmoothProgressBar_Resize(object sender, EventArgs e) {
            // The filled width depends on Width, so the whole control is repainted.
            this.Invalidate();
        }

        public Color ProgressColor {
            get {
                return this._progressColor;
            }
            set {
                this._progressColor = value;
            }
        }
    }
}
