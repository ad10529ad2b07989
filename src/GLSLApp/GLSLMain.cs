/*
 * Drives OpenGL through P/Invoke into libGL and libX11. Construct opens the default X display,
 * creates a GLX context on a caller-given window and links a two-stage GLSL program. Draw then
 * renders one quad with that program, using the values Param points at, and swaps buffers. Calls
 * run in the order Allocate, Construct, any number of Draws, Destruct, then Free.
 */
using System.Runtime.InteropServices;

/// <summary>
/// Uniform values that Draw sends each frame. Size scales the quad, Position moves it in clip
/// space, and FaceColor becomes its RGB with alpha 1.
/// </summary>
internal struct GLSLShaderParam {
	public float Size, PositionX, PositionY, PositionZ, FaceColorR, FaceColorG, FaceColorB;
}

// The native GL part: a GLX context on the view's X window and a GLSL program that draws one quad.
internal unsafe struct GLSLMain {

	private const string GL = "libGL.so.1", X11 = "libX11.so.6";
	[DllImport(X11)] private static extern System.IntPtr XOpenDisplay(System.IntPtr name);
	[DllImport(X11)] private static extern int XDefaultScreen(System.IntPtr dpy);
	[DllImport(X11)] private static extern int XFree(System.IntPtr data);
	[DllImport(X11)] private static extern int XCloseDisplay(System.IntPtr dpy);
	[DllImport(GL)] private static extern System.IntPtr glXChooseVisual(System.IntPtr dpy, int screen, int[] attribs);
	[DllImport(GL)] private static extern System.IntPtr glXCreateContext(System.IntPtr dpy, System.IntPtr vis, System.IntPtr share, bool direct);
	[DllImport(GL)] private static extern bool glXMakeCurrent(System.IntPtr dpy, System.IntPtr drawable, System.IntPtr ctx);
	[DllImport(GL)] private static extern void glXSwapBuffers(System.IntPtr dpy, System.IntPtr drawable);
	[DllImport(GL)] private static extern void glXDestroyContext(System.IntPtr dpy, System.IntPtr ctx);
	[DllImport(GL)] private static extern uint glCreateShader(uint type);
	[DllImport(GL)] private static extern void glShaderSource(uint shader, int count, string[] source, int[] length);
	[DllImport(GL)] private static extern void glCompileShader(uint shader);
	[DllImport(GL)] private static extern uint glCreateProgram();
	[DllImport(GL)] private static extern void glAttachShader(uint program, uint shader);
	[DllImport(GL)] private static extern void glLinkProgram(uint program);
	[DllImport(GL)] private static extern void glDeleteProgram(uint program);
	[DllImport(GL)] private static extern void glUseProgram(uint program);
	[DllImport(GL)] private static extern int glGetUniformLocation(uint program, string name);
	[DllImport(GL)] private static extern void glUniform1f(int location, float v);
	[DllImport(GL)] private static extern void glUniform3f(int location, float x, float y, float z);
	[DllImport(GL)] private static extern void glViewport(int x, int y, int width, int height);
	[DllImport(GL)] private static extern void glClear(uint mask);
	[DllImport(GL)] private static extern void glRectf(float x1, float y1, float x2, float y2);

	/// <summary>
	/// Construct creates the display and context, and Destruct releases them. The window handle is
	/// only stored here: it is never created or destroyed.
	/// </summary>
	private System.IntPtr m_display, m_window, m_context;
	private uint m_program;
	private GLSLShaderParam m_param;
	/// <summary>
	/// Points at m_param in the same block, so edits made through it are seen by the next Draw. It
	/// stays valid only as long as that block does.
	/// </summary>
	public GLSLShaderParam* Param;

	public static void* Allocate(uint size) {
		return (void*)Marshal.AllocHGlobal((int)size);
	}

	public static void Free(void* p) {
		Marshal.FreeHGlobal((System.IntPtr)p);
	}

	/// <summary>
	/// Fills a block from Allocate. The context is made current before any gl call, because those
	/// calls act on whichever context is current.
	/// </summary>
	public static GLSLMain* Construct(GLSLMain* p, void* hwnd) {
		p->m_display = XOpenDisplay(System.IntPtr.Zero);
		p->m_window = (System.IntPtr)hwnd;
		System.IntPtr vis = glXChooseVisual(p->m_display, XDefaultScreen(p->m_display), new int[] { 4, 5, 12, 24, 0 });
		p->m_context = glXCreateContext(p->m_display, vis, System.IntPtr.Zero, true);
		XFree(vis);
		glXMakeCurrent(p->m_display, p->m_window, p->m_context);
		p->m_program = glCreateProgram();
		// Vertex stage. With Size 0.5 and Position (0.5, 0, 0), corner x -0.5 becomes 0.25 and 0.5
		// becomes 0.75.
		Attach(p->m_program, 0x8B31, "uniform float Size; uniform vec3 Position; void main() { gl_Position = vec4(gl_Vertex.xyz * Size + Position, 1.0); }");
		Attach(p->m_program, 0x8B30, "uniform vec3 FaceColor; void main() { gl_FragColor = vec4(FaceColor, 1.0); }");
		glLinkProgram(p->m_program);
		// Defaults give a red quad at the origin that spans the middle half of the view on each
		// axis.
		p->m_param = new GLSLShaderParam { Size = 1.0f, FaceColorR = 1.0f };
		p->Param = &p->m_param;
		return p;
	}

	private static void Attach(uint program, uint type, string source) {
		uint shader = glCreateShader(type);
		glShaderSource(shader, 1, new string[] { source }, null);
		glCompileShader(shader);
		glAttachShader(program, shader);
	}

	/// <summary>
	/// Tears down in reverse. The program is deleted while its context is still current, and the
	/// display is closed last because the other calls use it.
	/// </summary>
	public static void Destruct(GLSLMain* p) {
		glDeleteProgram(p->m_program);
		glXMakeCurrent(p->m_display, System.IntPtr.Zero, System.IntPtr.Zero);
		glXDestroyContext(p->m_display, p->m_context);
		XCloseDisplay(p->m_display);
	}

	public void Draw(int width, int height) {
		// Made current on every call, so drawing lands on this window even if another context was
		// current in between.
		glXMakeCurrent(m_display, m_window, m_context);
		glViewport(0, 0, width, height);
		glClear(0x4100);
		glUseProgram(m_program);
		glUniform1f(glGetUniformLocation(m_program, "Size"), Param->Size);
		glUniform3f(glGetUniformLocation(m_program, "Position"), Param->PositionX, Param->PositionY, Param->PositionZ);
		glUniform3f(glGetUniformLocation(m_program, "FaceColor"), Param->FaceColorR, Param->FaceColorG, Param->FaceColorB);
		glRectf(-0.5f, -0.5f, 0.5f, 0.5f);
		glXSwapBuffers(m_display, m_window);
	}
}
