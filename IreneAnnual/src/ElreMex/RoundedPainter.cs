/*
 * A paint handler shared by RoundedButton and RoundedLabel that reshapes the control's Region into
 * a rounded rectangle, or into a circle for a marked 60x60 control. For a RoundedButton with a
 * border, it also draws a gray outline. Corner flags are read only from RoundedButton, so a label
 * gets four rounded corners unless the circle case applies.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ElreMex {
	internal static class RoundedPainter {

		internal static void PaintRoundedBorder(object sender, PaintEventArgs e) {
			bool squareTopLeft = false;
			bool squareBottomLeft = false;
			bool squareTopRight = false;
			bool squareBottomRight = false;
			Control control = (Control)sender;
			if (control is RoundedButton) {
				RoundedButton box = (RoundedButton)control;
				if (box.RectTop) {
					squareTopLeft = (squareTopRight = true);
				}
				if (box.RectBottom) {
					squareBottomLeft = (squareBottomRight = true);
				}
				if (box.RectLeft) {
					squareTopLeft = (squareBottomLeft = true);
				}
				if (box.RectRight) {
					squareTopRight = (squareBottomRight = true);
				}
			}
			// Each corner is a 90-degree arc inside a 10x10 box, and the box moves clockwise:
			// top-left, top-right, bottom-right, bottom-left.
			float radius = 10f;
			RectangleF bounds = default(RectangleF);
			bounds.Location = new PointF(0f, 0f);
			bounds.Size = new SizeF(radius, radius);
			GraphicsPath path = new GraphicsPath();
			path.StartFigure();
			// Only an exact 60x60 control whose AccessibleDescription is "ellipse" becomes a
			// circle.
			if (control.AccessibleDescription == "ellipse" && control.Width == 60 && control.Height == 60) {
				path.AddEllipse(0, 0, 60, 60);
			} else {
				if (squareTopLeft) {
					Point topLeft = new Point((int)bounds.X, (int)bounds.Y);
					// A square corner adds a zero-length line at the corner point, so the figure
					// still passes through that point.
					path.AddLine(topLeft, topLeft);
				} else {
					path.AddArc(bounds, 180f, 90f);
				}
				// Example: a width of 100 moves the box to x=90, and a height of 40 then moves it
				// to y=30.
				bounds.X = control.Width - radius;
				if (squareTopRight) {
					Point topRight = new Point((int)(bounds.X + radius), (int)bounds.Y);
					path.AddLine(topRight, topRight);
				} else {
					path.AddArc(bounds, 270f, 90f);
				}
				bounds.Y = control.Height - radius;
				if (squareBottomRight) {
					Point bottomRight = new Point((int)(bounds.X + radius), (int)(bounds.Y + radius));
					path.AddLine(bottomRight, bottomRight);
				} else {
					path.AddArc(bounds, 0f, 90f);
				}
				bounds.X = 0f;
				if (squareBottomLeft) {
					Point bottomLeft = new Point((int)bounds.X, (int)(bounds.Y + radius));
					path.AddLine(bottomLeft, bottomLeft);
				} else {
					path.AddArc(bounds, 90f, 90f);
				}
			}
			path.CloseFigure();
			// The region is rebuilt from the current Width and Height on every paint.
			control.Region = new Region(path);
			path.Dispose();
			if (control is RoundedButton) {
				RoundedButton button = (RoundedButton)control;
				if (button.FlatAppearance.BorderSize >= 1) {
					int arcSize = 10;
					Rectangle rect = new Rectangle(new Point(0, 0), new Size(arcSize, arcSize));
					// The pen width is the border size plus 2. Arcs are drawn only at rounded
					// corners, followed by a rectangle along all four edges.
					Pen pen = new Pen(Color.FromArgb(198, 198, 198), button.FlatAppearance.BorderSize + 2f);
					if (!squareTopLeft) {
						e.Graphics.DrawArc(pen, rect, 180f, 90f);
					}
					rect.X = control.Width - arcSize;
					if (!squareTopRight) {
						e.Graphics.DrawArc(pen, rect, 270f, 90f);
					}
					rect.Y = control.Height - arcSize;
					if (!squareBottomRight) {
						e.Graphics.DrawArc(pen, rect, 0f, 90f);
					}
					rect.X = 0;
					if (!squareBottomLeft) {
						e.Graphics.DrawArc(pen, rect, 90f, 90f);
					}
					e.Graphics.DrawRectangle(pen, 0, 0, control.Width, control.Height);
					pen.Dispose();
				}
			}
		}
	}
}
