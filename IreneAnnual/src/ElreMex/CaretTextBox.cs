/*
 * A borderless text box that draws its own silver bitmap caret while focused and frames itself
 * with two RoundedLabel controls placed in the same parent. PositionCaption creates both labels
 * the first time the box has a parent, then lays them out again on every size or parent change.
 * The inner label is a 2-pixel border, and the outer one reaches lbWidth further left to show the
 * caption lbText. VisibleChanges keeps both labels' visibility in step with the box. A non-white
 * lbBackColor colours the outer label and gives the box a lighter tint, once only.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Norletia;
using System.Runtime.InteropServices;



namespace ElreMex
{
    /// <summary>
    /// This textbox type lets the programmer integrate a material-like text component.
    /// </summary>
    class CaretTextBox : System.Windows.Forms.TextBox
    {
        /// <summary>
        /// Every instance wires the same handlers, so layout, caret and visibility all follow the
        /// control's own events with no outside calls.
        /// </summary>
        public CaretTextBox()
        {
            this.BorderStyle = System.Windows.Forms.BorderStyle.None;
            // Size and parent changes both re-run PositionCaption, because the labels are sized
            // from the box and live in its parent.
            this.SizeChanged += new System.EventHandler(PositionCaption);
            this.ParentChanged += new System.EventHandler(PositionCaption);
            this.GotFocus += new System.EventHandler(OnFocus);
            this.LostFocus += new System.EventHandler(OffFocus);
            // White is the value that means "no colour" in PositionCaption, so by default no tint
            // is applied.
            lbBackColor = Color.White;
            lbWidth = 0;
            lbText = "";
            this.VisibleChanged += new System.EventHandler(this.VisibleChanges);
        }

        /// <summary>
        /// Only hides the caret; it is recreated on the next focus.
        /// </summary>
        void OffFocus(object sender, EventArgs e)
        {
            HideCaret(this.Handle);
        }

        void OnFocus(object sender, EventArgs e)
        {
            // Builds the shared bitmap on the first focus only; later calls return at once.
            NewCaretBitmap();
            // Removes whatever caret the thread owns before creating this control's bitmap caret.
            DestroyCaret();
            // The caret image comes from caretHbitmap, which is the same handle for all instances.
            CreateCaret(this.Handle, caretHbitmap, 5, 10);
            ShowCaret(this.Handle);
        }

        /// <summary>
        /// Win32 caret functions from user32, called with this control's window handle.
        /// </summary>
        [DllImport("user32", EntryPoint = "CreateCaret", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        private static extern bool CreateCaret(IntPtr hWnd, IntPtr hBitmap, int nWidth, int nHeight);
        [DllImport("user32", EntryPoint = "DestroyCaret", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        private static extern long DestroyCaret();
        [DllImport("user32", EntryPoint = "SetCaretBlinkTime", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        private static extern long SetCaretBlinkTime(long wMSeconds);
        [DllImport("user32", EntryPoint = "SetCaretPos", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        private static extern long SetCaretPos(long x, long y);
        [DllImport("user32", EntryPoint = "ShowCaret", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        private static extern bool ShowCaret(IntPtr hwnd);
        [DllImport("user32", EntryPoint = "HideCaret", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        private static extern long HideCaret(IntPtr hwnd);
        /// <summary>
        /// Static: one caret bitmap and its GDI handle are shared by all CaretTextBox instances and
        /// are never rebuilt.
        /// </summary>
        private static Bitmap caretBitmap;
        private static IntPtr caretHbitmap = IntPtr.Zero;

        /// <summary>
        /// The null check makes this run once per process, and caretHbitmap stays IntPtr.Zero until
        /// then.
        /// </summary>
        private static void NewCaretBitmap()
        {
            if (caretBitmap != null) return;
            caretBitmap = new Bitmap(1, 30);
            Graphics g = Graphics.FromImage(caretBitmap);
            g.FillRectangle(System.Drawing.Brushes.Silver, 0, 0, 3, 30);
            caretHbitmap = caretBitmap.GetHbitmap();
        }

        /// <summary>
        /// Wired to VisibleChanged; it does nothing until PositionCaption has made the labels.
        /// </summary>
        private void VisibleChanges(object sender, EventArgs e)
        {
            // Both labels are created together, so checking the inner one is enough.
            if (innerLabel == null) return;
            innerLabel.Visible = outerLabel.Visible = this.Visible;
            // Keeps the caption label behind the box and the inner frame after its visibility
            // changes.
            outerLabel.SendToBack();
        }

        /// <summary>
        /// Created lazily in PositionCaption and added to the parent's Controls, not to this
        /// control.
        /// </summary>
        RoundedLabel innerLabel;
        /// <summary>
        /// Set once the tint has been applied, so a later lbBackColor change has no effect.
        /// </summary>
        bool colored;
        RoundedLabel outerLabel;
        private Color _lbBackColor;
        public Color lbBackColor
        {
            get
            {
                return _lbBackColor;
            }

            set
            {
                _lbBackColor = value;
            }
        }

        private int _lbWidth;
        /// <summary>
        /// Extra width in pixels that the caption label reaches to the left of the box.
        /// </summary>
        public int lbWidth
        {
            get
            {
                return _lbWidth;
            }

            set
            {
                _lbWidth = value;
            }
        }

        private String _lbText;
        /// <summary>
        /// Caption shown in the outer label, drawn with a leading space.
        /// </summary>
        public String lbText
        {
            get
            {
                return _lbText;
            }

            set
            {
                _lbText = value;
            }
        }

        /// <summary>
        /// Public, so a caller can also re-run the layout after moving the box, since only size and
        /// parent changes trigger it.
        /// </summary>
        public void PositionCaption(object sender, EventArgs e)
        {
            if (this.Parent == null) return;
            if (innerLabel == null)
            {
                innerLabel = new RoundedLabel();
                outerLabel = new RoundedLabel();
                // The labels join the parent at the time of creation; a later parent change moves
                // the box but reuses these same labels.
                this.Parent.Controls.Add(innerLabel);
                this.Parent.Controls.Add(outerLabel);
            }

            innerLabel.AutoSize = false;
            // For a 200×20 box at (100,50), the inner label sits at (98,48) and is 204×24, a
            // 2-pixel frame.
            innerLabel.Top = this.Top - 2;
            innerLabel.Left = this.Left - 2;
            innerLabel.Width = this.Width + 4;
            innerLabel.Height = this.Height + 4;
            innerLabel.BackColor = this.BackColor;
            innerLabel.Font = this.Font;
            innerLabel.Visible = this.Visible;



            outerLabel.AutoSize = false;
            // With lbWidth 60 and the same box, the outer label sits at (36,41) and is 273×38: 4
            // pixels of frame, 5 above, 5 more to the right, and the caption area to the left.
            outerLabel.Top = this.Top - 4 - 5;
            outerLabel.Left = this.Left - 4 - lbWidth;
            outerLabel.Width = this.Width + 8 + lbWidth + 5;
            outerLabel.Height = this.Height + 8 + 10;
            outerLabel.ForeColor = Color.White;
            outerLabel.Text = " " + lbText;
            outerLabel.TextAlign = ContentAlignment.MiddleLeft;
            outerLabel.Font = this.Font;
            outerLabel.Visible = this.Visible;
            // Sending it to the back keeps the inner frame and the box drawn above the caption
            // background.
            outerLabel.SendToBack();



            if (lbBackColor != System.Drawing.Color.White && !colored)
            {
                colored = true;
                outerLabel.BackColor = lbBackColor;
                // Each channel is averaged with two parts white, so lbBackColor (0,0,128) gives
                // (170,170,212). innerLabel copied BackColor earlier, so it takes on this tint
                // only on the next positioning.
                this.BackColor = System.Drawing.Color.FromArgb((lbBackColor.R + 255 + 255) / 3, (lbBackColor.G + 255 + 255) / 3, (lbBackColor.B + 255 + 255) / 3);
            }
        }
    }
}
