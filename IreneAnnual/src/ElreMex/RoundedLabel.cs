/*
 * A label clipped to rounded corners by RoundedPainter on every paint.
 */
namespace ElreMex {

	internal class RoundedLabel : System.Windows.Forms.Label {

		public RoundedLabel() {
			this.Paint += new System.Windows.Forms.PaintEventHandler(RoundedPainter.PaintRoundedBorder);
		}
	}
}
