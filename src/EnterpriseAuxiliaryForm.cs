using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


using EntServiceAppLib;

namespace BraveLix
{
	/// <summary>
	/// This form needs to be instantiated in order to call EntServiceAppLib.BasicServiceControlClass.Test(),
	/// because it is implemented uding MFC classes, which expect Window messages that can be sent
	/// only to classes whose base classes are from the Forms namespace of .NET Framework.
	/// Passing a handle of other form makes the callback function given to
	/// EntServiceAppLib.BasicServiceControlClass.Test() to not get called from the server!
	/// An MFC application can make CWND objects by combining two objects, so the derived class
	/// can handle the Windows messages.
	/// </summary>
	public class EnterpriseAuxiliaryForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Only a window handle and a message loop are needed. EnterpriseMethodCaller shrinks the
		/// form and moves it off screen.
		/// </summary>
		public EnterpriseAuxiliaryForm()
		{
			InitializeComponent();
			// Called after InitializeComponent, so the designer text already exists and can be
			// replaced by its translation.
			FormExtensions.TranslateControls(this);
		}

		private void EnterpriseAuxiliaryForm_Load(object sender, EventArgs e)
		{

		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.SuspendLayout();
            // 
            // EnterpriseAuxiliaryForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EnterpriseAuxiliaryForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "EnterpriseAuxiliaryForm";
            this.Load += new System.EventHandler(this.EnterpriseAuxiliaryForm_Load);
            this.ResumeLayout(false);

		}
        #endregion
    }
}
