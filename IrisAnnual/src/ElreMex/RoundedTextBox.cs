/*
 * Draws a rounded frame around a borderless text box by placing two RoundedLabel controls behind
 * it in the parent's control collection. An inner label sits just outside the box and an outer
 * label extends further left to show a caption. PositionOverlays creates the labels the first time
 * a parent exists and refits them on every size or parent change. OnVisibleChanged keeps their
 * visibility in step with the box. Focus handlers replace the system caret with a silver bitmap
 * caret that all instances share.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace ElreMex
{
    class RoundedTextBox : System.Windows.Forms.TextBox
    {
        RoundedLabel innerLabel = null;
        RoundedLabel outerLabel = null;
        /// <summary>
        /// Shared by every instance and built once by NewCaretBitmap; caretHbitmap is the GDI
        /// handle taken from this bitmap.
        /// </summary>
        static Bitmap caretBitmap = null;
        static IntPtr caretHbitmap = IntPtr.Zero;
        /// <summary>
        /// Makes the lbBackColor tint run only once per instance, so changing lbBackColor after
        /// that first application has no effect on the colours.
        /// </summary>
        bool colorApplied = false;
        # region Propiedades Propias
        public int lbWidth { get; set; }
        public string lbText { get; set; }
        # endregion

        [DllImport( "user32.dll", SetLastError = true, PreserveSig = true, CharSet = CharSet.Ansi, ExactSpelling = true )]
        private static extern bool CreateCaret(IntPtr hWnd, IntPtr hBitmap, int nWidth, int nHeight);

        [DllImport( "user32.dll", SetLastError = true, PreserveSig = true, CharSet = CharSet.Ansi, ExactSpelling = true )]
        private static extern long DestroyCaret();

        [DllImport( "user32.dll", SetLastError = true, PreserveSig = true, CharSet = CharSet.Ansi, ExactSpelling = true )]
        private static extern long SetCaretBlinkTime(long wMSeconds);

        [DllImport( "user32.dll", SetLastError = true, PreserveSig = true, CharSet = CharSet.Ansi, ExactSpelling = true )]
        private static extern long SetCaretPos(long x, long y);

        [DllImport( "user32.dll", SetLastError = true, PreserveSig = true, CharSet = CharSet.Ansi, ExactSpelling = true )]
        private static extern bool ShowCaret(IntPtr hwnd);

        [DllImport( "user32.dll", SetLastError = true, PreserveSig = true, CharSet = CharSet.Ansi, ExactSpelling = true )]
        private static extern long HideCaret(IntPtr hwnd);

        public RoundedTextBox() : base()
        {
            // With no native border, the labels placed behind the box form the only visible frame.
            this.BorderStyle = System.Windows.Forms.BorderStyle.None;
            // A size change and a parent change both refit the overlays, so the labels follow the
            // box once it is placed on a form.
            this.SizeChanged += new EventHandler( PositionOverlays );
            this.ParentChanged += new EventHandler( PositionOverlays );
            this.GotFocus += new EventHandler( OnGotFocus );
            this.LostFocus += new EventHandler( OnLostFocus );
            lbBackColor = Color.White;
            lbWidth = 0;
            lbText = "";
            this.VisibleChanged +=new EventHandler( OnVisibleChanged );
        }
        private void OnLostFocus( object sender, EventArgs e )
        {
            HideCaret(this.Handle);
        }

        System.Drawing.Color _lbBackColor;
        public System.Drawing.Color lbBackColor
        {
            get { return _lbBackColor; }
            set { 
                _lbBackColor = value;
            }
        }
        const int caretHeight = 30;

        private void OnGotFocus( object sender, EventArgs e )
        {
            NewCaretBitmap();

            DestroyCaret();
            // The shared bitmap is passed as the caret shape, and any earlier caret was destroyed
            // first so this one replaces it.
            CreateCaret(this.Handle, caretHbitmap, 5, 10);
            ShowCaret(this.Handle);
        }

        private static void NewCaretBitmap()
        {
            // Every instance reuses the bitmap and handle made on the first focus.
            if(caretBitmap != null)
                return;

            caretBitmap = new Bitmap( 1, caretHeight );
            Graphics g = Graphics.FromImage(caretBitmap);
            // here you can draw whatever you want 
            g.FillRectangle( Brushes.Silver, 0, 0, 3, caretHeight );
            caretHbitmap = caretBitmap.GetHbitmap();
        }

        private void OnVisibleChanged( object sender, EventArgs e )
        {
            // The labels exist only after PositionOverlays has run with a parent, so before that
            // nothing needs syncing.
            if ( innerLabel != null )
            {
                innerLabel.Visible = outerLabel.Visible = this.Visible;
                // Restacking keeps the outer label behind the inner label and the text box.
                outerLabel.SendToBack();
            }
        }

        public void PositionOverlays(object sender, EventArgs e)
        {
            if ( this.Parent != null )
            {
                // The labels are created once and added as siblings in the parent, not as children
                // of the text box.
                if ( innerLabel == null )
                {
                    innerLabel = new RoundedLabel();
                    outerLabel = new RoundedLabel();
                    this.Parent.Controls.Add( innerLabel );
                    this.Parent.Controls.Add( outerLabel );
                }

                innerLabel.AutoSize = false;
                innerLabel.Top = this.Top - 2;
                innerLabel.Left = this.Left - 2;
                innerLabel.Width = this.Width + 4;
                innerLabel.Height = this.Height + 4;
                innerLabel.BackColor = this.BackColor;
                innerLabel.Font = this.Font;
                innerLabel.Visible = this.Visible;

                outerLabel.AutoSize = false;
                // Example: a box at Left 100, Top 50, 200×20 with lbWidth 60 gives an outer label
                // at Left 36, Top 41, 273×38, and an inner label at Left 98, Top 48, 204×24.
                outerLabel.Top = this.Top - 4 - 5;
                outerLabel.Left = this.Left - 4 - lbWidth;
                outerLabel.Width = this.Width + 8 + lbWidth + 5;
                outerLabel.Height = this.Height + 8 + 10;
                outerLabel.ForeColor = Color.White;
                outerLabel.Text = " " + lbText;
                outerLabel.TextAlign = ContentAlignment.MiddleLeft;
                outerLabel.Font = this.Font;
                outerLabel.Visible = this.Visible;
                outerLabel.SendToBack();

                if ( lbBackColor != Color.White && !colorApplied )
                {
                    colorApplied = true;
                    outerLabel.BackColor = lbBackColor;
                    // Aquí me toyo calcular el color intermedio entre el nuevo y White
                    this.BackColor = Color.FromArgb( ( lbBackColor.R + 255 + 255 ) / 3, ( lbBackColor.G + 255 + 255 ) / 3, ( lbBackColor.B + 255 + 255 ) / 3 );
                    innerLabel.BackColor = this.BackColor;
                }
            }
        }
    }
}
