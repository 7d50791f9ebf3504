/*
 * Shows the program's name, version and maker from the application's product settings in a fixed
 * dialog, closed by OK with either Enter or Escape.
 */
using System;
using System.Windows.Forms;

namespace TiffPrep
{
	/// <summary>
	/// Help > About: the program's name, version and maker.
	/// </summary>
	public class About : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblAbout;
		private System.Windows.Forms.Button cmdOK;

		public About()
		{
			InitializeComponent();
			// InitializeComponent must run first, because it creates the label.
			this.lblAbout.Text = Application.ProductName + "\nVersion " + Application.ProductVersion + "\n\n" + Application.CompanyName;
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.lblAbout = new System.Windows.Forms.Label();
			this.cmdOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblAbout
			// 
			this.lblAbout.Location = new System.Drawing.Point(12, 12);
			this.lblAbout.Name = "lblAbout";
			this.lblAbout.Size = new System.Drawing.Size(240, 64);
			this.lblAbout.TabIndex = 0;
			this.lblAbout.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// cmdOK
			// 
			this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.cmdOK.Location = new System.Drawing.Point(95, 84);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(75, 23);
			this.cmdOK.TabIndex = 1;
			this.cmdOK.Text = "OK";
			// 
			// About
			// 
			this.AcceptButton = this.cmdOK;
			this.CancelButton = this.cmdOK;
			this.ClientSize = new System.Drawing.Size(264, 119);
			this.Controls.Add(this.lblAbout);
			this.Controls.Add(this.cmdOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "About";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About TiffPrep";
			this.ResumeLayout(false);
		}

		#endregion
	}
}
