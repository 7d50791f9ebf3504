/*
 * Asks for a document file name that must match the whole of a caller-supplied pattern. The caller
 * sets pattern and filename before showing the dialog. Load copies both into the boxes and
 * compiles the pattern. OK stores the typed name back in filename only when it matches; Cancel
 * leaves filename unchanged.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace TiffPrep
{
	/// <summary>
	/// Asks for a document's file name that matches the whole of a regular-expression pattern. OK is accepted only
	/// for a matching name; an invalid pattern answers DialogResult.Abort.
	/// </summary>
	public class FilenameDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Both are set by the caller before ShowDialog; after OK, filename holds the accepted
		/// name.
		/// </summary>
		public String pattern;
		public String filename;
		private Regex regex;
		private System.Windows.Forms.Label lblPattern;
		private System.Windows.Forms.TextBox txtPattern;
		private System.Windows.Forms.Label lblFilename;
		private System.Windows.Forms.TextBox txtFilename;
		private System.Windows.Forms.Button cmdOK;
		private System.Windows.Forms.Button cmdCancel;

		public FilenameDialog()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.lblPattern = new System.Windows.Forms.Label();
			this.txtPattern = new System.Windows.Forms.TextBox();
			this.lblFilename = new System.Windows.Forms.Label();
			this.txtFilename = new System.Windows.Forms.TextBox();
			this.cmdOK = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblPattern
			// 
			this.lblPattern.Location = new System.Drawing.Point(12, 15);
			this.lblPattern.Name = "lblPattern";
			this.lblPattern.Size = new System.Drawing.Size(60, 16);
			this.lblPattern.TabIndex = 0;
			this.lblPattern.Text = "Pattern";
			// 
			// txtPattern
			// 
			this.txtPattern.Location = new System.Drawing.Point(78, 12);
			this.txtPattern.Name = "txtPattern";
			this.txtPattern.ReadOnly = true;
			this.txtPattern.Size = new System.Drawing.Size(250, 20);
			this.txtPattern.TabIndex = 1;
			this.txtPattern.TabStop = false;
			// 
			// lblFilename
			// 
			this.lblFilename.Location = new System.Drawing.Point(12, 44);
			this.lblFilename.Name = "lblFilename";
			this.lblFilename.Size = new System.Drawing.Size(60, 16);
			this.lblFilename.TabIndex = 2;
			this.lblFilename.Text = "Filename";
			// 
			// txtFilename
			// 
			this.txtFilename.Location = new System.Drawing.Point(78, 41);
			this.txtFilename.Name = "txtFilename";
			this.txtFilename.Size = new System.Drawing.Size(250, 20);
			this.txtFilename.TabIndex = 3;
			// 
			// cmdOK
			// 
			this.cmdOK.Location = new System.Drawing.Point(172, 72);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(75, 23);
			this.cmdOK.TabIndex = 4;
			this.cmdOK.Text = "OK";
			this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(253, 72);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(75, 23);
			this.cmdCancel.TabIndex = 5;
			this.cmdCancel.Text = "Cancel";
			// 
			// FilenameDialog
			// 
			this.AcceptButton = this.cmdOK;
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(340, 107);
			this.Controls.Add(this.lblPattern);
			this.Controls.Add(this.txtPattern);
			this.Controls.Add(this.lblFilename);
			this.Controls.Add(this.txtFilename);
			this.Controls.Add(this.cmdOK);
			this.Controls.Add(this.cmdCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FilenameDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Document filename";
			this.Load += new System.EventHandler(this.FilenameDialog_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private void FilenameDialog_Load(object sender, System.EventArgs e)
		{
			this.txtPattern.Text = this.pattern;
			this.txtFilename.Text = this.filename;
			try
			{
				// The name must match the whole pattern, not a part of it.
				this.regex = new Regex("^(?:" + this.pattern + ")$");
			}
			catch (ArgumentException)
			{
				// Setting DialogResult during Load ends the modal dialog before the user can type,
				// and regex stays null.
				this.DialogResult = DialogResult.Abort;
			}
		}

		private void cmdOK_Click(object sender, System.EventArgs e)
		{
			// The pattern is wrapped as ^(?:pattern)$, so with "inv[0-9]+" the name "inv12"
			// matches, while "inv" and "xinv1" do not.
			if (!this.regex.IsMatch(this.txtFilename.Text))
			{
				MessageBox.Show(this, "The filename does not match the pattern " + this.pattern, "Filename");
				// DialogResult stays None here, so the dialog stays open for another try.
				this.txtFilename.Focus();
				return;
			}
			this.filename = this.txtFilename.Text;
			this.DialogResult = DialogResult.OK;
		}
	}
}
