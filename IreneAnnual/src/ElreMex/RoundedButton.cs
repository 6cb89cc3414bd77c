/*
 * A flat button whose shape is clipped and outlined by RoundedPainter on every paint.
 */
namespace ElreMex {

	internal class RoundedButton : System.Windows.Forms.Button {

		/// <summary>
		/// Each Rect flag makes the two corners on that side square. RoundedPainter combines the
		/// flags, so RectTop plus RectLeft squares three corners.
		/// </summary>
		private bool rectTop = false;

		private bool rectLeft = false;

		private bool rectRight = false;

		private bool rectBottom = false;

		public bool RectTop {
			get {
				return rectTop;
			}
			set {
				rectTop = value;
			}
		}

		public bool RectLeft {
			get {
				return rectLeft;
			}
			set {
				rectLeft = value;
			}
		}

		public bool RectRight {
			get {
				return rectRight;
			}
			set {
				rectRight = value;
			}
		}

		public bool RectBottom {
			get {
				return rectBottom;
			}
			set {
				rectBottom = value;
			}
		}

		public RoundedButton() {
			this.Paint += new System.Windows.Forms.PaintEventHandler(RoundedPainter.PaintRoundedBorder);
			this.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
		}
	}
}
