/// <summary>
/// A control with no background erase that gives the native renderer its window.
/// </summary>
internal class GLSLView : System.Windows.Forms.Control {


	public GLSLView() {
	}

	protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e) {
	}
}
