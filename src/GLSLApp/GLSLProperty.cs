/// <summary>
/// Holds the values edited in the property grid. Set converts them into a native shader parameter
/// block: size unchanged, position scaled by 0.01 with Z fixed at 0, and color channels mapped from
/// 0–255 to 0–1.
/// </summary>
internal class GLSLProperty {

	private float m_size;
	private System.Drawing.Point m_position;
	private System.Drawing.Color m_faceColor;

	public GLSLProperty() {
		m_size = 1.0f;
		m_position = new System.Drawing.Point(0, 0);
		m_faceColor = System.Drawing.Color.Red;
	}

	public unsafe void Set(GLSLShaderParam* param) {
		// A null block is left untouched.
		if (param != null) {
			param->Size = m_size;
			// For example, Point(150, -20) becomes 1.5 and -0.2.
			param->PositionX = m_position.X * 0.01f;
			param->PositionY = m_position.Y * 0.01f;
			param->PositionZ = 0.0f;
			// For example, R 255 gives 1.0 and 128 gives about 0.502.
			param->FaceColorR = (float)(m_faceColor.R / 255.0);
			param->FaceColorG = (float)(m_faceColor.G / 255.0);
			param->FaceColorB = (float)(m_faceColor.B / 255.0);
		}
	}

	public float Size {
		set {
			m_size = value;
		}
		get {
			return m_size;
		}
	}
	public System.Drawing.Point Position {
		set {
			m_position = value;
		}
		get {
			return m_position;
		}
	}
	public System.Drawing.Color FaceColor {
		set {
			m_faceColor = value;
		}
		get {
			return m_faceColor;
		}
	}
}
