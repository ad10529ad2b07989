/*
 * UI tests that show a real GLSLForm and pump its messages so it paints. They then read screen
 * pixels from the GL view to check the square's colour, place and size after start, after a
 * property-grid edit and after a resize.
 */
using System.Drawing;
using System.Windows.Forms;
using GLSLApp;
using Xunit;

public class GLSLFormTests {

	private static GLSLForm Start() {
		GLSLForm form = new GLSLForm();
		form.Show();
		Pump();
		return form;
	}

	/// <summary>
	/// About one second of message processing (20 × 50 ms), so the form paints before pixels are
	/// read.
	/// </summary>
	private static void Pump() {
		for (int i = 0; i < 20; i++) {
			Application.DoEvents();
			System.Threading.Thread.Sleep(50);
		}
	}

	/// <summary>
	/// Relies on the form's layout: a SplitContainer first, the GL view first in Panel1, and a
	/// PropertyGrid first in Panel2.
	/// </summary>
	private static SplitContainer Split(GLSLForm form) {
		return (SplitContainer)form.Controls[0];
	}

	// The screen's pixel at a fraction of the view's client size.
	private static Color Pixel(GLSLForm form, double x, double y) {
		Control view = Split(form).Panel1.Controls[0];
		Point p = view.PointToScreen(new Point((int)(view.ClientSize.Width * x), (int)(view.ClientSize.Height * y)));
		using (Bitmap bmp = new Bitmap(1, 1)) {
			using (Graphics g = Graphics.FromImage(bmp))
				g.CopyFromScreen(p, Point.Empty, new Size(1, 1));
			Color c = bmp.GetPixel(0, 0);
			// Rebuilt from RGB so alpha is 255 and equality rests on the colour channels only.
			return Color.FromArgb(c.R, c.G, c.B);
		}
	}

	[Fact]
	public void StartDrawsRedSquareInTheViewsCentre() {
		using (GLSLForm form = Start()) {
			Assert.Equal(Color.FromArgb(255, 0, 0), Pixel(form, 0.5, 0.5));
			// With the default Size of 1 the quad covers the middle half, so a point near the
			// corner shows the black background.
			Assert.Equal(Color.FromArgb(0, 0, 0), Pixel(form, 0.05, 0.05));
		}
	}

	[Fact]
	public void GridEditRedrawsWithNewColourPlaceAndSize() {
		using (GLSLForm form = Start()) {
			PropertyGrid grid = (PropertyGrid)Split(form).Panel2.Controls[0];
			object property = grid.SelectedObject;
			property.GetType().GetProperty("FaceColor").SetValue(property, Color.FromArgb(255, 128, 0));
			property.GetType().GetProperty("Position").SetValue(property, new Point(50, 0));
			property.GetType().GetProperty("Size").SetValue(property, 0.5f);
			// The values were set by reflection, so this invokes the grid's protected raiser of
			// PropertyValueChanged, as a user edit would.
			typeof(PropertyGrid).GetMethod("OnPropertyValueChanged", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.Invoke(grid, new object[] { new PropertyValueChangedEventArgs(grid.SelectedGridItem, null) });
			Pump();
			Assert.Equal(Color.FromArgb(255, 128, 0), Pixel(form, 0.75, 0.5));
			Assert.Equal(Color.FromArgb(0, 0, 0), Pixel(form, 0.6, 0.5));
		}
	}

	[Fact]
	public void ResizeKeepsTheSquareInTheViewsNewCentre() {
		using (GLSLForm form = Start()) {
			form.ClientSize = new Size(900, 600);
			Pump();
			Assert.Equal(Color.FromArgb(255, 0, 0), Pixel(form, 0.5, 0.5));
			Assert.Equal(Color.FromArgb(0, 0, 0), Pixel(form, 0.2, 0.2));
		}
	}

	[Fact]
	public void CloseDisposesTheForm() {
		GLSLForm form = Start();
		form.Close();
		Assert.True(form.IsDisposed);
	}
}
