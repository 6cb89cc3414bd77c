/*
 * Frames another control with two rounded layers: this label sits 4 pixels outside the target, and
 * an inner label sits 2 pixels outside it in the target's back color. Setting TargetControl hooks
 * the target's size, location and visibility events. AlignToTarget and OnTargetVisibleChanged then
 * keep both layers placed, stacked under the target and shown or hidden with it.
 */
namespace ElreMex {

	internal class ControlBorder : RoundedLabel {

		private RoundedLabel innerLabel;

		private System.Windows.Forms.Control targetControl;

		private bool innerLabelAdded = false;

		/// <summary>
		/// The value must be non-null, and the previous target's handlers are removed before the
		/// new ones are attached.
		/// </summary>
		public System.Windows.Forms.Control TargetControl {
			get {
				return targetControl;
			}
			set {
				if (targetControl != null) {
					targetControl.Resize -= new System.EventHandler(AlignToTarget);
					targetControl.LocationChanged -= new System.EventHandler(AlignToTarget);
					this.LocationChanged -= new System.EventHandler(AlignToTarget);
					targetControl.VisibleChanged -= new System.EventHandler(OnTargetVisibleChanged);
				}
				targetControl = value;
				targetControl.Resize += new System.EventHandler(AlignToTarget);
				targetControl.LocationChanged += new System.EventHandler(AlignToTarget);
				this.LocationChanged += new System.EventHandler(AlignToTarget);
				targetControl.VisibleChanged += new System.EventHandler(OnTargetVisibleChanged);
				AlignToTarget(null, null);
			}
		}

		private void OnTargetVisibleChanged(object sender, System.EventArgs e) {
			this.Visible = innerLabel.Visible = targetControl.Visible;
		}

		private void AlignToTarget(object sender, System.EventArgs e) {
			this.AutoSize = false;
			this.Text = "";
			// Example: a target at (20,30) sized 100x20 gives a frame at (16,26) sized 108x28 and
			// an inner label at (18,28) sized 104x24.
			this.Top = targetControl.Top - 4;
			this.Left = targetControl.Left - 4;
			this.Width = targetControl.Width + 8;
			this.Height = targetControl.Height + 8;
			innerLabel.BackColor = targetControl.BackColor;
			innerLabel.Top = targetControl.Top - 2;
			innerLabel.Left = targetControl.Left - 2;
			innerLabel.Width = targetControl.Width + 4;
			innerLabel.Height = targetControl.Height + 4;
			// The inner label is added to the parent only once, at the first alignment after this
			// control has a parent.
			if (!innerLabelAdded && this.Parent != null) {
				this.Parent.Controls.Add(innerLabel);
				innerLabelAdded = true;
			}
			this.BringToFront();
			innerLabel.BringToFront();
			targetControl.BringToFront();
		}

		public ControlBorder() {
			this.Text = "";
			this.AutoSize = false;
			innerLabel = new RoundedLabel();
			innerLabel.AutoSize = false;
			innerLabel.Text = "";
		}
	}
}
