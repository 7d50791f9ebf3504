using System;
using System.Windows.Forms;

namespace TiffPrep
{
	/// <summary>
	/// The licence check that MainForm shows before anything else. It asks ActiveLock for the licence: with one it
	/// closes and MainForm goes on; without one it shows the reason, and closing it ends the program.
	/// </summary>
	public class ActiveLockFrm : System.Windows.Forms.Form
	{
		private Boolean licensed = false;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.Button cmdOK;

		public ActiveLockFrm()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.lblStatus = new System.Windows.Forms.Label();
			this.cmdOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblStatus
			// 
			this.lblStatus.Location = new System.Drawing.Point(12, 12);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(360, 84);
			this.lblStatus.TabIndex = 0;
			// 
			// cmdOK
			// 
			this.cmdOK.Location = new System.Drawing.Point(297, 100);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(75, 23);
			this.cmdOK.TabIndex = 1;
			this.cmdOK.Text = "OK";
			this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
			// 
			// ActiveLockFrm
			// 
			this.AcceptButton = this.cmdOK;
			this.ClientSize = new System.Drawing.Size(384, 135);
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.cmdOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ActiveLockFrm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "TiffPrep Licence";
			this.Load += new System.EventHandler(this.ActiveLockFrm_Load);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ActiveLockFrm_FormClosed);
			this.ResumeLayout(false);
		}

		#endregion

		private void ActiveLockFrm_Load(object sender, System.EventArgs e)
		{
			ActiveLock.LicenceLock licenceLock = new ActiveLock.LicenceLock();
			licenceLock.SoftwareName = Application.ProductName;
			licenceLock.SoftwareVersion = Application.ProductVersion;
			String reason;

			this.licensed = licenceLock.Acquire(out reason);
			if (this.licensed)
			{
				this.DialogResult = DialogResult.OK;
				return;
			}
			this.lblStatus.Text = "TiffPrep is not licensed.\n\n" + reason;
		}

		private void cmdOK_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void ActiveLockFrm_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Without a licence the program ends through Application.Exit, as MainForm does on a registry failure,
			// once the message loop runs: under Mono, Exit disposes every form, and the main window is still loading.
			if (!this.licensed)
			{
				Timer exitTimer = new Timer();
				exitTimer.Interval = 1;
				exitTimer.Tick += delegate { exitTimer.Dispose(); Application.Exit(); };
				exitTimer.Start();
			}
		}
	}
}
