/*
 * Reports the end of an export and can open the first file written by passing its path to
 * Process.Start. OK or Escape closes the dialog.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace TiffPrep
{
	/// <summary>
	/// Shown when an export ends: the result message, and a button that opens the first file written.
	/// </summary>
	public class ProcessingResult : System.Windows.Forms.Form
	{
		private String firstOutputFile;
		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.Button cmdOpen;
		private System.Windows.Forms.Button cmdOK;

		public ProcessingResult(String message, String firstOutputFile)
		{
			InitializeComponent();
			this.lblMessage.Text = message;
			this.firstOutputFile = firstOutputFile;
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.lblMessage = new System.Windows.Forms.Label();
			this.cmdOpen = new System.Windows.Forms.Button();
			this.cmdOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblMessage
			// 
			this.lblMessage.Location = new System.Drawing.Point(12, 12);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(360, 90);
			this.lblMessage.TabIndex = 0;
			// 
			// cmdOpen
			// 
			this.cmdOpen.Location = new System.Drawing.Point(12, 110);
			this.cmdOpen.Name = "cmdOpen";
			this.cmdOpen.Size = new System.Drawing.Size(110, 23);
			this.cmdOpen.TabIndex = 1;
			this.cmdOpen.Text = "Open first file";
			this.cmdOpen.Click += new System.EventHandler(this.cmdOpen_Click);
			// 
			// cmdOK
			// 
			this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.cmdOK.Location = new System.Drawing.Point(297, 110);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(75, 23);
			this.cmdOK.TabIndex = 2;
			this.cmdOK.Text = "OK";
			// 
			// ProcessingResult
			// 
			this.AcceptButton = this.cmdOK;
			this.CancelButton = this.cmdOK;
			this.ClientSize = new System.Drawing.Size(384, 145);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.cmdOpen);
			this.Controls.Add(this.cmdOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProcessingResult";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Processing Result";
			this.ResumeLayout(false);
		}

		#endregion

		private void cmdOpen_Click(object sender, System.EventArgs e)
		{
			// A missing file gets a plain message and the start is not attempted.
			if (!File.Exists(this.firstOutputFile))
			{
				MessageBox.Show(this, this.firstOutputFile + " does not exist", "Error");
				return;
			}

			Process proc = new Process();
			proc.StartInfo.FileName = this.firstOutputFile;
			proc.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
			try
			{
				// Any failure to start is shown as its message, and the dialog stays open.
				proc.Start();
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Error");
			}
			// This frees only the Process object; a program it started keeps running.
			proc.Dispose();
		}
	}
}
