/*
 * Hosts a native renderer in a Windows Forms window. The constructor builds a split layout with a
 * GLSLView on the left and a property grid bound to a GLSLProperty on the right. It then allocates
 * and constructs a GLSLMain in unmanaged memory, bound to the view's window handle. Paint, resize
 * and grid edits each redraw at the view's current client size. Dispose destructs and frees the
 * native object.
 */
using System;
using System.Windows.Forms;

namespace GLSLApp {

	public partial class GLSLForm : System.Windows.Forms.Form {

		private unsafe GLSLMain* m_pGL;
		private GLSLView m_view;
		private GLSLProperty m_property;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.PropertyGrid propertyGrid1;

		public unsafe GLSLForm() {
			try {
				this.InitializeComponent();

				m_view = new GLSLView();
				m_view.Dock = System.Windows.Forms.DockStyle.Fill;
				m_view.SizeChanged += new System.EventHandler(GLSLForm_SizeChanged);
				m_view.Paint += new System.Windows.Forms.PaintEventHandler(GLSLForm_Paint);
				splitContainer1.Panel1.Controls.Add(m_view);
				
				// If Construct throws, the finally block frees the raw block. If Allocate returns
				// null, m_pGL stays null and every handler skips drawing.
				GLSLMain* pMem = (GLSLMain*)GLSLMain.Allocate((uint)sizeof(GLSLMain));
				GLSLMain* pGL = null;
				bool constructed = false;
				try {
					if (pMem != null)
						pGL = GLSLMain.Construct(pMem, (void*)m_view.Handle);
					constructed = true;
				}
				finally {
					if (!constructed)
						GLSLMain.Free(pMem);
				}
				m_pGL = pGL;
				
				m_property = new GLSLProperty();
				propertyGrid1.SelectedObject = m_property;
			}
			catch {
				// Any failure disposes the form before rethrowing.
				base.Dispose(true);
				throw;
			}
		}

		private System.ComponentModel.Container components = null;

		private void InitializeComponent() {
			splitContainer1 = new System.Windows.Forms.SplitContainer();
			propertyGrid1 = new System.Windows.Forms.PropertyGrid();
			((System.ComponentModel.ISupportInitialize)(splitContainer1)).BeginInit();
			splitContainer1.Panel2.SuspendLayout();
			splitContainer1.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer1
			// 
			splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			splitContainer1.Location = new System.Drawing.Point(0, 0);
			splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel2
			// 
			splitContainer1.Panel2.Controls.Add(propertyGrid1);
			splitContainer1.Size = new System.Drawing.Size(492, 273);
			splitContainer1.SplitterDistance = 273;
			splitContainer1.TabIndex = 0;
			// 
			// propertyGrid1
			// 
			propertyGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
			propertyGrid1.Location = new System.Drawing.Point(0, 0);
			propertyGrid1.Name = "propertyGrid1";
			propertyGrid1.Size = new System.Drawing.Size(215, 273);
			propertyGrid1.TabIndex = 0;
			propertyGrid1.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(propertyGrid1_PropertyValueChanged);
			// 
			// GLSLForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(492, 273);
			this.Controls.Add(splitContainer1);
			this.Name = "GLSLForm";
			this.Text = "GLSLForm";
			splitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(splitContainer1)).EndInit();
			splitContainer1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Left empty so no background is erased under the native drawing.
		/// </summary>
		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e) {
		}

		private unsafe void GLSLForm_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
			if (m_pGL != null) {
				System.Drawing.Size sz = m_view.ClientSize;
				m_pGL->Draw(sz.Width, sz.Height);
			}
		}

		private unsafe void GLSLForm_SizeChanged(object sender, System.EventArgs e) {
			if (m_pGL != null) {
				System.Drawing.Size sz = m_view.ClientSize;
				m_pGL->Draw(sz.Width, sz.Height);
			}
		}

		private unsafe void propertyGrid1_PropertyValueChanged(object s, System.Windows.Forms.PropertyValueChangedEventArgs e) {
			if (m_pGL != null) {
				// Parameters are copied before drawing so the new frame shows the edit.
				m_property.Set(m_pGL->Param);

				System.Drawing.Size sz = m_view.ClientSize;
				m_pGL->Draw(sz.Width, sz.Height);
			}
		}

		private unsafe void ReleaseResources() {
			if (components != null)
				components.Dispose();
			if (m_pGL != null) {
				// Destruct runs before Free, reversing Construct then Allocate. Nulling the field
				// makes a second release a no-op and stops handlers from using freed memory.
				GLSLMain.Destruct(m_pGL);
				GLSLMain.Free(m_pGL);
				m_pGL = null;
			}
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing) {
			if (disposing) {
				try {
					ReleaseResources();
				}
				finally {
					// Runs even if the native release throws.
					base.Dispose(true);
				}
			}
			else
				base.Dispose(false);
		}
	}
}
