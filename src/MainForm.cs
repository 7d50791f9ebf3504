/*
 * Opens a multi-page TIFF in an image viewer control, lets the user page through it, rotate pages
 * and group them into named output documents, then writes each document as a TIF or PDF file. Main
 * either creates registry keys (for the "install" argument) or runs the form. The constructor
 * opens a required machine-wide key and a per-user key that it creates if needed, and loadSettings
 * reads each setting from the user key first, falling back to the machine key. Opening a file
 * fills aPageList with one row per page, indexed by curPageNum-1, which holds its rotation count;
 * navigation reloads a page and reapplies that count. The composition buttons edit a
 * comma-separated page list in each listFiles row, and export bakes rotations into temporary
 * per-page files, assembles each document from them and can then move the source away.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;
using System.Security.AccessControl;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Diagnostics;
using SCRIBBLELib;
using TiffPrep.Properties;


namespace TiffPrep
{
	/// <summary>
	/// Holds all application state in instance fields; registry handles opened in the constructor
	/// stay open until Dispose closes them.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Column indexes into each aPageList row; the value 0 also selects the single status bar
		/// panel during export.
		/// </summary>
		private const int iFileIndex = 0;
		/// <summary>
		/// Value 1 is also used during split and export as the ListView sub-item index of the Pages
		/// column.
		/// </summary>
		private const int iPageRotateIndex = 1;
		private const int iPageStatusIndex = 2;
		/// <summary>
		/// Page status markers kept in column 2 of aPageList; every page is marked as included when
		/// a file is opened.
		/// </summary>
		private const string PAGE_INCLUDE = "I";
		private const string PAGE_SKIP = "S";
		/// <summary>
		/// One-based number of the page on screen; the matching aPageList row is curPageNum-1.
		/// </summary>
		private short curPageNum;
		private String inputFilename;
		private String overrideDestDir;
		private String processedDir;
		private Boolean moveWhenDone;
		private Boolean sendToDest;
		/// <summary>
		/// One row per page of the open file, all values stored as strings: a file number, a
		/// rotation count from "0" to "3" (quarter turns applied with the viewer's Rotate90), and a
		/// status flag.
		/// </summary>
		private string[,] aPageList;
		/// <summary>
		/// Pixel size of the first page as reported by the viewer after a successful open, shown as
		/// "WxH".
		/// </summary>
		private short iImageHorz;
		private short iImageVert;
		/// <summary>
		/// Counter for generated output names; it is reset to 1 on open and split and
		/// post-incremented, so a ticket of 7 gives the suffix "_007".
		/// </summary>
		private int filenameTicket = 1;
        private enum ImageFileFormat
        {
            undefined,
            PDF,
            TIF,
        };

        /// <summary>
        /// Per-user keys are opened writable, created if absent and hold every value this form
        /// writes.
        /// </summary>
        private RegistryKey HKCUsoftwareNexus = null;
        private RegistryKey HKCUcorpNexus = null;
        private RegistryKey HKCUappNexus = null;
		/// <summary>
		/// Machine-wide application key, opened read-only; its values serve as defaults when the
		/// user key has none.
		/// </summary>
		private RegistryKey HKLMappNexus = null;
        /// <summary>
        /// True while a file is being opened, so the page box's Validated handler does not navigate
        /// while its text is rewritten.
        /// </summary>
        Boolean bLoading = false;
        /// <summary>
        /// Set from the defaultImageFileFormat registry value; stays undefined unless the value is
        /// "pdf" or "tif".
        /// </summary>
        private MainForm.ImageFileFormat defaultImageFormat = ImageFileFormat.undefined;
	    /// <summary>
	    /// When true, the output format and filename pattern are reset to their stored values and
	    /// the format group stays disabled.
	    /// </summary>
	    private Boolean imageFormatIsLocked = false;

		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem menuFile;
		private System.Windows.Forms.MenuItem menuFileOpen;
		private System.Windows.Forms.MenuItem menuFileClose;
		private System.Windows.Forms.MenuItem menuFileSep1;
		private System.Windows.Forms.MenuItem menuFileExit;
		private System.Windows.Forms.MenuItem menuHelp;
		private System.Windows.Forms.MenuItem menuHelpAbout;
		private System.Windows.Forms.GroupBox grpImg;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.StatusBar statusBar;
		private System.Windows.Forms.GroupBox grpNavigation;
		private System.Windows.Forms.ComboBox cmbZoom;
		private System.Windows.Forms.Label lblViewSize;
		private System.Windows.Forms.Label lblPageOf;
		private System.Windows.Forms.TextBox txtCurPage;
		private System.Windows.Forms.TextBox txtPages;
		private System.Windows.Forms.Label lblPage;
		private System.Windows.Forms.Button cmdBMLast;
		private System.Windows.Forms.Button cmdBMNext;
		private System.Windows.Forms.Button cmdBMPrev;
		private System.Windows.Forms.Button cmdBMFirst;
		private System.Windows.Forms.ComboBox cmbOutputFormat;
		private System.Windows.Forms.Button cmdRotateLeft;
		private System.Windows.Forms.Button cmdRotateFlip;
		private System.Windows.Forms.Button cmdRotateRight;
		private System.Windows.Forms.Label labelImageSize;
		private System.Windows.Forms.TextBox txtImageSize;
		private System.Windows.Forms.GroupBox grpComposition;
		private System.Windows.Forms.ListView listFiles;
		private System.Windows.Forms.ColumnHeader colFile;
		private System.Windows.Forms.ColumnHeader colPages;
		private System.Windows.Forms.Button cmdRemovePageFromDocument;
		private System.Windows.Forms.Button cmdAddPageToDocument;
		private System.Windows.Forms.Button cmdNewDocument;
		private System.Windows.Forms.GroupBox grpFormat;
		private System.Windows.Forms.MenuItem menuHelpSep1;
		private System.Windows.Forms.MenuItem menuHelpContents;
		private System.Windows.Forms.Button cmdRemoveDocument;
		private System.Windows.Forms.RadioButton rdoPDF;
		private System.Windows.Forms.RadioButton rdoTIFF;
		private System.Windows.Forms.Label lblPageDocuments;
		private System.Windows.Forms.NumericUpDown numPagesPerDocument;
		private System.Windows.Forms.Label lblSplitInto;
		private System.Windows.Forms.Button cmdSplit;
		private System.Windows.Forms.Button cmdExportDocuments;
		private AxSCRIBBLELib.AxImageViewer axImageViewer1;
		private System.Windows.Forms.Label lblOutputFilePattern;
		private System.Windows.Forms.TextBox txtOutputNamePattern;
		private System.Windows.Forms.PictureBox pictOutputFilenamePattern;
		private System.Windows.Forms.StatusBarPanel statusBarPanel1;
		private System.ComponentModel.IContainer components;

	    /// <summary>
	    /// A filename pattern containing any of these characters is treated as a regular expression
	    /// and prompts a dialog; "." is not in the list, so "scan_[0-9]+" is a pattern but
	    /// "report.v2" is literal text.
	    /// </summary>
	    private static readonly char[] MetaChars = new char[] { '^', '$', '*', '?', '+', '[', '\\', '|' };
	    /// <summary>
	    /// Reads as true when the viewer has a non-empty FileName; writing it enables or disables
	    /// the navigation, composition and image groups together.
	    /// </summary>
	    private Boolean imageLoaded 
        {
	        get
	        {
	            return axImageViewer1.FileName != null && axImageViewer1.FileName.Length > 0;
	        }
	        set 
            {
                // In locked mode the radios are forced to the default even on close; if the
                // default is undefined, both radios end up unchecked.
                if (imageFormatIsLocked)
                {
                    // force the selection of the default (or explicitly configured) output format
                    this.grpFormat.Enabled = true;
                    this.rdoPDF.Checked = false;
                    this.rdoTIFF.Checked = false;
                    if (defaultImageFormat == ImageFileFormat.PDF) 
                        this.rdoPDF.Checked = true;
                    if (defaultImageFormat == ImageFileFormat.TIF) 
                        this.rdoTIFF.Checked = true;

                    // The pattern text box is reloaded from the registry so a locked setup always
                    // uses the stored pattern.
                    this.txtOutputNamePattern.Text = this.storedOutputFilenamePattern;
                    this.grpFormat.Enabled = false;
                }
                else
                {
                    // Unlocked: the default format is applied only when a file has loaded; on
                    // close only the group is disabled.
                    if (value) 
                    {
                        this.rdoPDF.Checked = false;
                        this.rdoTIFF.Checked = false;
                        if (defaultImageFormat == ImageFileFormat.PDF) 
                            this.rdoPDF.Checked = true;
                        if (defaultImageFormat == ImageFileFormat.TIF) 
                            this.rdoTIFF.Checked = true;
                        this.axImageViewer1.Visible = true; 
                    }
                    this.grpFormat.Enabled = value;
                }
                this.grpNavigation.Enabled = value;
                this.grpComposition.Enabled = value; 
                this.grpImg.Enabled = value;
            }
	    }

		/// <summary>
		/// Windows Forms and the viewer control require a single-threaded apartment on the UI
		/// thread.
		/// </summary>
		[STAThread]
		static void Main(string[] args) 
		{
			bool bInstall = false;
			
			try 
			{
				// The argument test is case-insensitive, so "INSTALL" also selects install mode;
				// any other argument starts the form.
				if (args.Length > 0 && args[0].Length > 0 && args[0].ToLower().Equals("install"))
				{
					bInstall = true;
				}
				
			}
			catch (Exception p)
			{
				MessageBox.Show("Exception processing the command line arguments\n"+p.StackTrace, "TiffPrep Exception");
				return;
			}
            if (bInstall)
            {
                RegistryKey targeted;
				RegistrySecurity acl;

				// On 64-bit Windows the Wow6432Node key holds the 32-bit registry view; when it
				// does not exist, HKLM\Software itself is used.
				targeted = Registry.LocalMachine.OpenSubKey("Software", false).OpenSubKey("Wow6432Node", true);
				if (targeted == null)
				{
					targeted = Registry.LocalMachine.OpenSubKey("Software", true);
				}
				
				try
				{
					// Grants the built-in Users group full control, inherited by subkeys, so that
					// accounts without admin rights can later use the keys created below.
					acl = targeted.GetAccessControl();
					acl.AddAccessRule(new RegistryAccessRule("Users", RegistryRights.FullControl, InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow));
				}
				catch (PlatformNotSupportedException)
				{
					// No registry ACLs on this platform (Mono): the keys are created without one.
					acl = null;
				}
				
				// CreateSubKey opens the key if it already exists, so running install twice does
				// not fail; each level gets the same access rule.
				targeted = targeted.CreateSubKey("RalraVio", RegistryKeyPermissionCheck.Default, acl);
				targeted.Flush();
				
				targeted = targeted.CreateSubKey("TiffPrep", RegistryKeyPermissionCheck.Default, acl);
				targeted.Flush();

				targeted = targeted.CreateSubKey("ActiveLock", RegistryKeyPermissionCheck.Default, acl);
				// The rule is applied again explicitly on the innermost key, which already exists
				// on a repeat install.
				if (acl != null)
					targeted.SetAccessControl(acl);
				// Writes the key's default (unnamed) value.
				targeted.SetValue(null, "Created by installer");
				targeted.Flush();
            }
            else
            {
            Application.Run(new MainForm());
            }
            
		}

			
		/// <summary>
		/// Opens the machine key chain read-only, then the per-user chain writable; where records
		/// the path reached so far for the error message.
		/// </summary>
		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			string where = null;

			try 
			{
				RegistryKey targeted;

				where = @"HKLM/Software/Wow6432Node";
				// If an intermediate key is absent, OpenSubKey returns null and the next call
				// throws, which the catch below reports using the current where.
				targeted = Registry.LocalMachine.OpenSubKey("Software", /* writable */ false).OpenSubKey("Wow6432Node", /* writable */ false);
				if (targeted == null) 
				{
					where = @"HKLM/Software";
					targeted = Registry.LocalMachine.OpenSubKey("Software", /* writable */ false);
				}
				where = where + @"/RalraVio";
				targeted = targeted.OpenSubKey("RalraVio", /* writable */ false);
				where = where + @"/TiffPrep";
				HKLMappNexus = targeted.OpenSubKey("TiffPrep", /* writable */ false);
				if (HKLMappNexus == null)
				{
					// specified registry key must exist
					throw new ApplicationException(where + " not found");
				}
				where = @"HKCU/SOFTWARE";
				// These fields are always null at this point; CreateSubKey below creates the
				// company and application keys for a new user.
				if (HKCUsoftwareNexus == null)
				{
					/* open the given location as writable */
					HKCUsoftwareNexus = Registry.CurrentUser.OpenSubKey("SOFTWARE", /* writable */ true);
				}
				where = where + @"/RalraVio";
				if (HKCUcorpNexus == null)
				{
					// open with create option
					HKCUcorpNexus = HKCUsoftwareNexus.CreateSubKey("RalraVio");	
				}
				where = where + @"/TiffPrep";
				if (HKCUappNexus == null)
				{
					// open with create option
					HKCUappNexus = HKCUcorpNexus.CreateSubKey("TiffPrep");
				}
			}
			catch (Exception re)
			{
				// Any registry failure ends the process with exit code 1, so loadSettings never
				// runs against null keys.
				MessageBox.Show("Cannot access registry key: " + where + "\n"+re.Message, "Exception", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				Application.Exit();
				// Application.Exit does not stop a form that is still being constructed.
				Environment.Exit(1);
			}

            loadSettings();
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( HKCUappNexus != null )
			{
				HKCUappNexus.Close();
				HKCUappNexus.Dispose();
				HKCUappNexus = null;
			}

			if ( HKCUcorpNexus != null )
			{
				HKCUcorpNexus.Close();
				HKCUcorpNexus.Dispose();
				HKCUcorpNexus = null;
			}

			if ( HKCUsoftwareNexus != null )
			{
				HKCUsoftwareNexus.Close();
				HKCUsoftwareNexus.Dispose();
				HKCUsoftwareNexus = null;
			}
			if ( HKLMappNexus != null )
			{
				HKLMappNexus.Close();
				HKLMappNexus.Dispose();
				HKLMappNexus = null;
			}


			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}

        /// <summary>
        /// Each setting is read from the user key first and from the machine key only when the user
        /// value is absent; for example, a machine moveWhenDone of 1 with no user value gives true.
        /// </summary>
        private void loadSettings()
        {
                var v = (string)HKCUappNexus.GetValue("defaultImageFileFormat");
                if (v == null)
                    v = (string)HKLMappNexus.GetValue("defaultImageFileFormat");
                // The lock flag is only read when a default format value exists, so without one
                // the format is never locked.
                if (v != null)
                {
                    if (v.Equals("pdf", StringComparison.OrdinalIgnoreCase))
                        defaultImageFormat = ImageFileFormat.PDF;
                    if (v.Equals("tif", StringComparison.OrdinalIgnoreCase))
                        defaultImageFormat = ImageFileFormat.TIF;

                    object val = null;
                    if (HKCUappNexus != null) val = HKCUappNexus.GetValue("imageFormatIsLocked");
                    if (val == null && HKLMappNexus != null) val = HKLMappNexus.GetValue("imageFormatIsLocked");
                    // DWORD values arrive as int; any nonzero value counts as true.
                    if (val != null) imageFormatIsLocked = ((int)val) != 0;
                }
                // Destination and processed directories may stay null if neither key has them.
                if (HKCUappNexus != null) 
                    overrideDestDir = (string)HKCUappNexus.GetValue("lastDestDir");
                if (overrideDestDir == null && HKLMappNexus != null) 
                    overrideDestDir = (string)HKLMappNexus.GetValue("lastDestDir");
                if (HKCUappNexus != null) 
                    processedDir = (string)HKCUappNexus.GetValue("lastDoneDir");
                if (processedDir == null && HKLMappNexus != null)
                    processedDir = (string)HKLMappNexus.GetValue("lastDoneDir");
                object obj = null;
                if (HKCUappNexus != null) obj = HKCUappNexus.GetValue("moveWhenDone");
                if (obj == null && HKLMappNexus != null) obj = HKLMappNexus.GetValue("moveWhenDone");
                if (obj != null) moveWhenDone = ((int)obj) != 0;
                // Menu check marks mirror the loaded flags so the toggle handlers start in the
                // right state.
                this.menuSetMove.Checked = moveWhenDone;
                obj = null;
                if (HKCUappNexus != null) obj = HKCUappNexus.GetValue("sendToDest");
                if (obj == null && HKLMappNexus != null) obj = HKLMappNexus.GetValue("sendToDest");
                if (obj != null) sendToDest = ((int)obj) != 0;
                this.menuSetDestination.Checked = sendToDest;
           
        }

        #region Windows Form Designer generated code

		/// <summary>
		/// Declared inside the designer region, so designer regeneration manages them.
		/// </summary>
		private MenuItem menuSetDestination;
		private FolderBrowserDialog folderBrowserDialog1;
		private MenuItem menuSetMove;

        /// <summary>
        /// Designer layout: the three tool groups start disabled until a file loads and TIFF is the
        /// checked radio. Zoom items put "100%" at index 6 and "Best Fit" at 10; compression items
        /// follow the order setTIFCompression expects; pages per document range from 1 to 20. The
        /// file column header text and width come from app settings keys, which must exist for the
        /// form to build.
        /// </summary>
        private void InitializeComponent()
        {
        	this.components = new System.ComponentModel.Container();
        	System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TiffPrep.MainForm));
        	System.Configuration.AppSettingsReader configurationAppSettings = new System.Configuration.AppSettingsReader();
        	this.grpImg = new System.Windows.Forms.GroupBox();
        	this.axImageViewer1 = new AxSCRIBBLELib.AxImageViewer();
        	this.mainMenu = new System.Windows.Forms.MainMenu(this.components);
        	this.menuFile = new System.Windows.Forms.MenuItem();
        	this.menuFileOpen = new System.Windows.Forms.MenuItem();
        	this.menuSetDestination = new System.Windows.Forms.MenuItem();
        	this.menuSetMove = new System.Windows.Forms.MenuItem();
        	this.menuFileClose = new System.Windows.Forms.MenuItem();
        	this.menuFileSep1 = new System.Windows.Forms.MenuItem();
        	this.menuFileExit = new System.Windows.Forms.MenuItem();
        	this.menuHelp = new System.Windows.Forms.MenuItem();
        	this.menuHelpContents = new System.Windows.Forms.MenuItem();
        	this.menuHelpSep1 = new System.Windows.Forms.MenuItem();
        	this.menuHelpAbout = new System.Windows.Forms.MenuItem();
        	this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
        	this.statusBar = new System.Windows.Forms.StatusBar();
        	this.statusBarPanel1 = new System.Windows.Forms.StatusBarPanel();
        	this.grpNavigation = new System.Windows.Forms.GroupBox();
        	this.labelImageSize = new System.Windows.Forms.Label();
        	this.txtImageSize = new System.Windows.Forms.TextBox();
        	this.cmdRotateRight = new System.Windows.Forms.Button();
        	this.cmdRotateFlip = new System.Windows.Forms.Button();
        	this.cmdRotateLeft = new System.Windows.Forms.Button();
        	this.cmdBMLast = new System.Windows.Forms.Button();
        	this.cmdBMNext = new System.Windows.Forms.Button();
        	this.cmdBMPrev = new System.Windows.Forms.Button();
        	this.cmdBMFirst = new System.Windows.Forms.Button();
        	this.lblPageOf = new System.Windows.Forms.Label();
        	this.txtCurPage = new System.Windows.Forms.TextBox();
        	this.txtPages = new System.Windows.Forms.TextBox();
        	this.lblPage = new System.Windows.Forms.Label();
        	this.cmbZoom = new System.Windows.Forms.ComboBox();
        	this.lblViewSize = new System.Windows.Forms.Label();
        	this.grpFormat = new System.Windows.Forms.GroupBox();
        	this.txtOutputNamePattern = new System.Windows.Forms.TextBox();
        	this.pictOutputFilenamePattern = new System.Windows.Forms.PictureBox();
        	this.lblOutputFilePattern = new System.Windows.Forms.Label();
        	this.rdoPDF = new System.Windows.Forms.RadioButton();
        	this.rdoTIFF = new System.Windows.Forms.RadioButton();
        	this.cmbOutputFormat = new System.Windows.Forms.ComboBox();
        	this.grpComposition = new System.Windows.Forms.GroupBox();
        	this.lblPageDocuments = new System.Windows.Forms.Label();
        	this.numPagesPerDocument = new System.Windows.Forms.NumericUpDown();
        	this.lblSplitInto = new System.Windows.Forms.Label();
        	this.cmdSplit = new System.Windows.Forms.Button();
        	this.cmdExportDocuments = new System.Windows.Forms.Button();
        	this.cmdRemoveDocument = new System.Windows.Forms.Button();
        	this.listFiles = new System.Windows.Forms.ListView();
        	this.colFile = new System.Windows.Forms.ColumnHeader();
        	this.colPages = new System.Windows.Forms.ColumnHeader();
        	this.cmdRemovePageFromDocument = new System.Windows.Forms.Button();
        	this.cmdAddPageToDocument = new System.Windows.Forms.Button();
        	this.cmdNewDocument = new System.Windows.Forms.Button();
        	this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
        	this.grpImg.SuspendLayout();
        	((System.ComponentModel.ISupportInitialize)(this.axImageViewer1)).BeginInit();
        	((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).BeginInit();
        	this.grpNavigation.SuspendLayout();
        	this.grpFormat.SuspendLayout();
        	((System.ComponentModel.ISupportInitialize)(this.pictOutputFilenamePattern)).BeginInit();
        	this.grpComposition.SuspendLayout();
        	((System.ComponentModel.ISupportInitialize)(this.numPagesPerDocument)).BeginInit();
        	this.SuspendLayout();
        	// 
        	// grpImg
        	// 
        	this.grpImg.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
        	            | System.Windows.Forms.AnchorStyles.Left)
        	            | System.Windows.Forms.AnchorStyles.Right)));
        	this.grpImg.Controls.Add(this.axImageViewer1);
        	this.grpImg.Location = new System.Drawing.Point(5, 4);
        	this.grpImg.Name = "grpImg";
        	this.grpImg.Size = new System.Drawing.Size(486, 691);
        	this.grpImg.TabIndex = 1;
        	this.grpImg.TabStop = false;
        	// 
        	// axImageViewer1
        	// 
        	this.axImageViewer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
        	            | System.Windows.Forms.AnchorStyles.Left)
        	            | System.Windows.Forms.AnchorStyles.Right)));
        	this.axImageViewer1.Enabled = true;
        	this.axImageViewer1.Location = new System.Drawing.Point(6, 18);
        	this.axImageViewer1.Name = "axImageViewer1";
        	this.axImageViewer1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axImageViewer1.OcxState")));
        	this.axImageViewer1.Size = new System.Drawing.Size(474, 666);
        	this.axImageViewer1.TabIndex = 0;
        	// 
        	// mainMenu
        	// 
        	this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
        	        	this.menuFile,
        	        	this.menuHelp});
        	// 
        	// menuFile
        	// 
        	this.menuFile.Index = 0;
        	this.menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
        	        	this.menuFileOpen,
        	        	this.menuSetDestination,
        	        	this.menuSetMove,
        	        	this.menuFileClose,
        	        	this.menuFileSep1,
        	        	this.menuFileExit});
        	this.menuFile.Text = "&File";
        	// 
        	// menuFileOpen
        	// 
        	this.menuFileOpen.Index = 0;
        	this.menuFileOpen.Text = "&Open...";
        	this.menuFileOpen.Click += new System.EventHandler(this.menuFileOpen_Click);
        	// 
        	// menuSetDestination
        	// 
        	this.menuSetDestination.Index = 1;
        	this.menuSetDestination.Text = "Set &Destination...";
        	this.menuSetDestination.Click += new System.EventHandler(this.menuSetDestination_Click);
        	// 
        	// menuSetMove
        	// 
        	this.menuSetMove.Index = 2;
        	this.menuSetMove.Text = "&Move After Processed...";
        	this.menuSetMove.Click += new System.EventHandler(this.menuSetMove_Click);
        	// 
        	// menuFileClose
        	// 
        	this.menuFileClose.Index = 3;
        	this.menuFileClose.Text = "&Close";
        	this.menuFileClose.Click += new System.EventHandler(this.menuFileClose_Click);
        	// 
        	// menuFileSep1
        	// 
        	this.menuFileSep1.Index = 4;
        	this.menuFileSep1.Text = "-";
        	// 
        	// menuFileExit
        	// 
        	this.menuFileExit.Index = 5;
        	this.menuFileExit.Text = "E&xit";
        	this.menuFileExit.Click += new System.EventHandler(this.menuFileExit_Click);
        	// 
        	// menuHelp
        	// 
        	this.menuHelp.Index = 1;
        	this.menuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
        	        	this.menuHelpContents,
        	        	this.menuHelpSep1,
        	        	this.menuHelpAbout});
        	this.menuHelp.Text = "&Help";
        	// 
        	// menuHelpContents
        	// 
        	this.menuHelpContents.Index = 0;
        	this.menuHelpContents.Text = "C&ontents...";
        	this.menuHelpContents.Click += new System.EventHandler(this.menuHelpContents_Click);
        	// 
        	// menuHelpSep1
        	// 
        	this.menuHelpSep1.Index = 1;
        	this.menuHelpSep1.Text = "-";
        	// 
        	// menuHelpAbout
        	// 
        	this.menuHelpAbout.Index = 2;
        	this.menuHelpAbout.Text = "&About...";
        	this.menuHelpAbout.Click += new System.EventHandler(this.menuHelpAbout_Click);
        	// 
        	// statusBar
        	// 
        	this.statusBar.Location = new System.Drawing.Point(0, 701);
        	this.statusBar.Name = "statusBar";
        	this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
        	        	this.statusBarPanel1});
        	this.statusBar.ShowPanels = true;
        	this.statusBar.Size = new System.Drawing.Size(754, 20);
        	this.statusBar.TabIndex = 2;
        	// 
        	// statusBarPanel1
        	// 
        	this.statusBarPanel1.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
        	this.statusBarPanel1.Name = "statusBarPanel1";
        	this.statusBarPanel1.Width = 737;
        	// 
        	// grpNavigation
        	// 
        	this.grpNavigation.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        	this.grpNavigation.Controls.Add(this.labelImageSize);
        	this.grpNavigation.Controls.Add(this.txtImageSize);
        	this.grpNavigation.Controls.Add(this.cmdRotateRight);
        	this.grpNavigation.Controls.Add(this.cmdRotateFlip);
        	this.grpNavigation.Controls.Add(this.cmdRotateLeft);
        	this.grpNavigation.Controls.Add(this.cmdBMLast);
        	this.grpNavigation.Controls.Add(this.cmdBMNext);
        	this.grpNavigation.Controls.Add(this.cmdBMPrev);
        	this.grpNavigation.Controls.Add(this.cmdBMFirst);
        	this.grpNavigation.Controls.Add(this.lblPageOf);
        	this.grpNavigation.Controls.Add(this.txtCurPage);
        	this.grpNavigation.Controls.Add(this.txtPages);
        	this.grpNavigation.Controls.Add(this.lblPage);
        	this.grpNavigation.Controls.Add(this.cmbZoom);
        	this.grpNavigation.Controls.Add(this.lblViewSize);
        	this.grpNavigation.Enabled = false;
        	this.grpNavigation.Location = new System.Drawing.Point(497, 88);
        	this.grpNavigation.Name = "grpNavigation";
        	this.grpNavigation.Size = new System.Drawing.Size(254, 189);
        	this.grpNavigation.TabIndex = 3;
        	this.grpNavigation.TabStop = false;
        	this.grpNavigation.Text = "Navigation";
        	// 
        	// labelImageSize
        	// 
        	this.labelImageSize.Location = new System.Drawing.Point(49, 80);
        	this.labelImageSize.Name = "labelImageSize";
        	this.labelImageSize.Size = new System.Drawing.Size(64, 16);
        	this.labelImageSize.TabIndex = 51;
        	this.labelImageSize.Text = "Horz x Vert";
        	// 
        	// txtImageSize
        	// 
        	this.txtImageSize.Enabled = false;
        	this.txtImageSize.Location = new System.Drawing.Point(121, 76);
        	this.txtImageSize.Name = "txtImageSize";
        	this.txtImageSize.Size = new System.Drawing.Size(97, 20);
        	this.txtImageSize.TabIndex = 50;
        	// 
        	// cmdRotateRight
        	// 
        	this.cmdRotateRight.Image = ((System.Drawing.Image)(resources.GetObject("cmdRotateRight.Image")));
        	this.cmdRotateRight.Location = new System.Drawing.Point(161, 141);
        	this.cmdRotateRight.Name = "cmdRotateRight";
        	this.cmdRotateRight.Size = new System.Drawing.Size(47, 40);
        	this.cmdRotateRight.TabIndex = 48;
        	this.cmdRotateRight.Click += new System.EventHandler(this.cmdRotateRight_Click);
        	// 
        	// cmdRotateFlip
        	// 
        	this.cmdRotateFlip.Image = ((System.Drawing.Image)(resources.GetObject("cmdRotateFlip.Image")));
        	this.cmdRotateFlip.Location = new System.Drawing.Point(113, 133);
        	this.cmdRotateFlip.Name = "cmdRotateFlip";
        	this.cmdRotateFlip.Size = new System.Drawing.Size(39, 48);
        	this.cmdRotateFlip.TabIndex = 47;
        	this.cmdRotateFlip.Click += new System.EventHandler(this.cmdRotateFlip_Click);
        	// 
        	// cmdRotateLeft
        	// 
        	this.cmdRotateLeft.Image = ((System.Drawing.Image)(resources.GetObject("cmdRotateLeft.Image")));
        	this.cmdRotateLeft.Location = new System.Drawing.Point(57, 141);
        	this.cmdRotateLeft.Name = "cmdRotateLeft";
        	this.cmdRotateLeft.Size = new System.Drawing.Size(47, 40);
        	this.cmdRotateLeft.TabIndex = 46;
        	this.cmdRotateLeft.Click += new System.EventHandler(this.cmdRotateLeft_Click);
        	// 
        	// cmdBMLast
        	// 
        	this.cmdBMLast.Image = ((System.Drawing.Image)(resources.GetObject("cmdBMLast.Image")));
        	this.cmdBMLast.Location = new System.Drawing.Point(206, 106);
        	this.cmdBMLast.Name = "cmdBMLast";
        	this.cmdBMLast.Size = new System.Drawing.Size(39, 30);
        	this.cmdBMLast.TabIndex = 38;
        	this.cmdBMLast.Click += new System.EventHandler(this.cmdBMLast_Click);
        	// 
        	// cmdBMNext
        	// 
        	this.cmdBMNext.Image = ((System.Drawing.Image)(resources.GetObject("cmdBMNext.Image")));
        	this.cmdBMNext.Location = new System.Drawing.Point(162, 106);
        	this.cmdBMNext.Name = "cmdBMNext";
        	this.cmdBMNext.Size = new System.Drawing.Size(39, 30);
        	this.cmdBMNext.TabIndex = 37;
        	this.cmdBMNext.Click += new System.EventHandler(this.cmdBMNext_Click);
        	// 
        	// cmdBMPrev
        	// 
        	this.cmdBMPrev.Image = ((System.Drawing.Image)(resources.GetObject("cmdBMPrev.Image")));
        	this.cmdBMPrev.Location = new System.Drawing.Point(65, 106);
        	this.cmdBMPrev.Name = "cmdBMPrev";
        	this.cmdBMPrev.Size = new System.Drawing.Size(39, 30);
        	this.cmdBMPrev.TabIndex = 36;
        	this.cmdBMPrev.Click += new System.EventHandler(this.cmdBMPrev_Click);
        	// 
        	// cmdBMFirst
        	// 
        	this.cmdBMFirst.Image = ((System.Drawing.Image)(resources.GetObject("cmdBMFirst.Image")));
        	this.cmdBMFirst.Location = new System.Drawing.Point(22, 106);
        	this.cmdBMFirst.Name = "cmdBMFirst";
        	this.cmdBMFirst.Size = new System.Drawing.Size(39, 30);
        	this.cmdBMFirst.TabIndex = 35;
        	this.cmdBMFirst.Click += new System.EventHandler(this.cmdBMFirst_Click);
        	// 
        	// lblPageOf
        	// 
        	this.lblPageOf.Location = new System.Drawing.Point(130, 52);
        	this.lblPageOf.Name = "lblPageOf";
        	this.lblPageOf.Size = new System.Drawing.Size(16, 16);
        	this.lblPageOf.TabIndex = 32;
        	this.lblPageOf.Text = "of";
        	// 
        	// txtCurPage
        	// 
        	this.txtCurPage.Enabled = false;
        	this.txtCurPage.Location = new System.Drawing.Point(90, 48);
        	this.txtCurPage.MaxLength = 3;
        	this.txtCurPage.Name = "txtCurPage";
        	this.txtCurPage.Size = new System.Drawing.Size(36, 20);
        	this.txtCurPage.TabIndex = 33;
        	this.txtCurPage.TextChanged += new System.EventHandler(this.txtCurPage_TextChanged);
        	this.txtCurPage.Validated += new System.EventHandler(this.txtCurPage_Validated);
        	this.txtCurPage.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtCurPage_KeyUp);
        	// 
        	// txtPages
        	// 
        	this.txtPages.Enabled = false;
        	this.txtPages.Location = new System.Drawing.Point(155, 48);
        	this.txtPages.Name = "txtPages";
        	this.txtPages.Size = new System.Drawing.Size(36, 20);
        	this.txtPages.TabIndex = 34;
        	// 
        	// lblPage
        	// 
        	this.lblPage.Location = new System.Drawing.Point(54, 52);
        	this.lblPage.Name = "lblPage";
        	this.lblPage.Size = new System.Drawing.Size(32, 16);
        	this.lblPage.TabIndex = 31;
        	this.lblPage.Text = "Page";
        	// 
        	// cmbZoom
        	// 
        	this.cmbZoom.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        	this.cmbZoom.Items.AddRange(new object[] {
        	        	"10%",
        	        	"20%",
        	        	"25%",
        	        	"35%",
        	        	"50%",
        	        	"75%",
        	        	"100%",
        	        	"125%",
        	        	"150%",
        	        	"200%",
        	        	"Best Fit",
        	        	"Fit to Window"});
        	this.cmbZoom.Location = new System.Drawing.Point(107, 20);
        	this.cmbZoom.Name = "cmbZoom";
        	this.cmbZoom.Size = new System.Drawing.Size(111, 21);
        	this.cmbZoom.TabIndex = 30;
        	this.cmbZoom.SelectedIndexChanged += new System.EventHandler(this.cmbZoom_SelectedIndexChanged);
        	// 
        	// lblViewSize
        	// 
        	this.lblViewSize.Location = new System.Drawing.Point(50, 22);
        	this.lblViewSize.Name = "lblViewSize";
        	this.lblViewSize.Size = new System.Drawing.Size(60, 19);
        	this.lblViewSize.TabIndex = 29;
        	this.lblViewSize.Text = "View Size";
        	// 
        	// grpFormat
        	// 
        	this.grpFormat.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        	this.grpFormat.Controls.Add(this.txtOutputNamePattern);
        	this.grpFormat.Controls.Add(this.pictOutputFilenamePattern);
        	this.grpFormat.Controls.Add(this.lblOutputFilePattern);
        	this.grpFormat.Controls.Add(this.rdoPDF);
        	this.grpFormat.Controls.Add(this.rdoTIFF);
        	this.grpFormat.Controls.Add(this.cmbOutputFormat);
        	this.grpFormat.Enabled = false;
        	this.grpFormat.Location = new System.Drawing.Point(497, 4);
        	this.grpFormat.Name = "grpFormat";
        	this.grpFormat.Size = new System.Drawing.Size(253, 76);
        	this.grpFormat.TabIndex = 8;
        	this.grpFormat.TabStop = false;
        	this.grpFormat.Text = "Output Format";
        	// 
        	// txtOutputNamePattern
        	// 
        	this.txtOutputNamePattern.Location = new System.Drawing.Point(101, 45);
        	this.txtOutputNamePattern.Name = "txtOutputNamePattern";
        	this.txtOutputNamePattern.Size = new System.Drawing.Size(124, 20);
        	this.txtOutputNamePattern.TabIndex = 5;
        	this.txtOutputNamePattern.Leave += new System.EventHandler(this.txtOutputNamePattern_Leave);
        	// 
        	// pictOutputFilenamePattern
        	// 
        	this.pictOutputFilenamePattern.Image = global::TiffPrep.Properties.Resources.qmark;
        	this.pictOutputFilenamePattern.Location = new System.Drawing.Point(231, 48);
        	this.pictOutputFilenamePattern.Name = "pictOutputFilenamePattern";
        	this.pictOutputFilenamePattern.Size = new System.Drawing.Size(16, 16);
        	this.pictOutputFilenamePattern.TabIndex = 53;
        	this.pictOutputFilenamePattern.TabStop = false;
        	this.pictOutputFilenamePattern.DoubleClick += new System.EventHandler(this.pictOutputFilenamePattern_DoubleClick);
        	this.pictOutputFilenamePattern.Click += new System.EventHandler(this.pictOutputFilenamePattern_Click);
        	// 
        	// lblOutputFilePattern
        	// 
        	this.lblOutputFilePattern.Location = new System.Drawing.Point(12, 48);
        	this.lblOutputFilePattern.Name = "lblOutputFilePattern";
        	this.lblOutputFilePattern.Size = new System.Drawing.Size(92, 16);
        	this.lblOutputFilePattern.TabIndex = 52;
        	this.lblOutputFilePattern.Text = "Filename pattern";
        	// 
        	// rdoPDF
        	// 
        	this.rdoPDF.AutoSize = true;
        	this.rdoPDF.Location = new System.Drawing.Point(15, 22);
        	this.rdoPDF.Name = "rdoPDF";
        	this.rdoPDF.Size = new System.Drawing.Size(46, 17);
        	this.rdoPDF.TabIndex = 4;
        	this.rdoPDF.Text = "PDF";
        	this.rdoPDF.UseVisualStyleBackColor = true;
        	// 
        	// rdoTIFF
        	// 
        	this.rdoTIFF.AutoSize = true;
        	this.rdoTIFF.Checked = true;
        	this.rdoTIFF.Location = new System.Drawing.Point(91, 21);
        	this.rdoTIFF.Name = "rdoTIFF";
        	this.rdoTIFF.Size = new System.Drawing.Size(47, 17);
        	this.rdoTIFF.TabIndex = 3;
        	this.rdoTIFF.TabStop = true;
        	this.rdoTIFF.Text = "TIFF";
        	this.rdoTIFF.UseVisualStyleBackColor = true;
        	this.rdoTIFF.CheckedChanged += new System.EventHandler(this.OutputFormatChanged);
        	// 
        	// cmbOutputFormat
        	// 
        	this.cmbOutputFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        	this.cmbOutputFormat.Items.AddRange(new object[] {
        	        	"LZW",
        	        	"CCITT3",
        	        	"CCITT4",
        	        	"RLE",
        	        	"None"});
        	this.cmbOutputFormat.Location = new System.Drawing.Point(144, 18);
        	this.cmbOutputFormat.Name = "cmbOutputFormat";
        	this.cmbOutputFormat.Size = new System.Drawing.Size(103, 21);
        	this.cmbOutputFormat.TabIndex = 2;
        	// 
        	// grpComposition
        	// 
        	this.grpComposition.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
        	            | System.Windows.Forms.AnchorStyles.Right)));
        	this.grpComposition.Controls.Add(this.lblPageDocuments);
        	this.grpComposition.Controls.Add(this.numPagesPerDocument);
        	this.grpComposition.Controls.Add(this.lblSplitInto);
        	this.grpComposition.Controls.Add(this.cmdSplit);
        	this.grpComposition.Controls.Add(this.cmdExportDocuments);
        	this.grpComposition.Controls.Add(this.cmdRemoveDocument);
        	this.grpComposition.Controls.Add(this.listFiles);
        	this.grpComposition.Controls.Add(this.cmdRemovePageFromDocument);
        	this.grpComposition.Controls.Add(this.cmdAddPageToDocument);
        	this.grpComposition.Controls.Add(this.cmdNewDocument);
        	this.grpComposition.Enabled = false;
        	this.grpComposition.Location = new System.Drawing.Point(497, 283);
        	this.grpComposition.Name = "grpComposition";
        	this.grpComposition.Size = new System.Drawing.Size(253, 412);
        	this.grpComposition.TabIndex = 41;
        	this.grpComposition.TabStop = false;
        	this.grpComposition.Text = "Composition";
        	// 
        	// lblPageDocuments
        	// 
        	this.lblPageDocuments.Location = new System.Drawing.Point(124, 22);
        	this.lblPageDocuments.Name = "lblPageDocuments";
        	this.lblPageDocuments.Size = new System.Drawing.Size(88, 16);
        	this.lblPageDocuments.TabIndex = 57;
        	this.lblPageDocuments.Text = "page documents";
        	// 
        	// numPagesPerDocument
        	// 
        	this.numPagesPerDocument.Location = new System.Drawing.Point(81, 20);
        	this.numPagesPerDocument.Maximum = new decimal(new int[] {
        	        	20,
        	        	0,
        	        	0,
        	        	0});
        	this.numPagesPerDocument.Minimum = new decimal(new int[] {
        	        	1,
        	        	0,
        	        	0,
        	        	0});
        	this.numPagesPerDocument.Name = "numPagesPerDocument";
        	this.numPagesPerDocument.Size = new System.Drawing.Size(38, 20);
        	this.numPagesPerDocument.TabIndex = 56;
        	this.numPagesPerDocument.Value = new decimal(new int[] {
        	        	1,
        	        	0,
        	        	0,
        	        	0});
        	// 
        	// lblSplitInto
        	// 
        	this.lblSplitInto.Location = new System.Drawing.Point(54, 22);
        	this.lblSplitInto.Name = "lblSplitInto";
        	this.lblSplitInto.Size = new System.Drawing.Size(28, 16);
        	this.lblSplitInto.TabIndex = 55;
        	this.lblSplitInto.Text = "into";
        	// 
        	// cmdSplit
        	// 
        	this.cmdSplit.Image = ((System.Drawing.Image)(resources.GetObject("cmdSplit.Image")));
        	this.cmdSplit.Location = new System.Drawing.Point(10, 20);
        	this.cmdSplit.Name = "cmdSplit";
        	this.cmdSplit.Size = new System.Drawing.Size(42, 20);
        	this.cmdSplit.TabIndex = 54;
        	this.cmdSplit.Click += new System.EventHandler(this.cmdSplit_Click);
        	// 
        	// cmdExportDocuments
        	// 
        	this.cmdExportDocuments.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
        	this.cmdExportDocuments.Enabled = false;
        	this.cmdExportDocuments.Image = ((System.Drawing.Image)(resources.GetObject("cmdExportDocuments.Image")));
        	this.cmdExportDocuments.Location = new System.Drawing.Point(62, 384);
        	this.cmdExportDocuments.Name = "cmdExportDocuments";
        	this.cmdExportDocuments.Size = new System.Drawing.Size(134, 21);
        	this.cmdExportDocuments.TabIndex = 53;
        	this.cmdExportDocuments.Click += new System.EventHandler(this.cmdExportDocuments_Click);
        	// 
        	// cmdRemoveDocument
        	// 
        	this.cmdRemoveDocument.Enabled = false;
        	this.cmdRemoveDocument.Image = ((System.Drawing.Image)(resources.GetObject("cmdRemoveDocument.Image")));
        	this.cmdRemoveDocument.Location = new System.Drawing.Point(65, 101);
        	this.cmdRemoveDocument.Name = "cmdRemoveDocument";
        	this.cmdRemoveDocument.Size = new System.Drawing.Size(134, 20);
        	this.cmdRemoveDocument.TabIndex = 52;
        	this.cmdRemoveDocument.Click += new System.EventHandler(this.cmdRemoveDocument_Click);
        	// 
        	// listFiles
        	// 
        	this.listFiles.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
        	            | System.Windows.Forms.AnchorStyles.Left)));
        	this.listFiles.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
        	        	this.colFile,
        	        	this.colPages});
        	this.listFiles.FullRowSelect = true;
        	this.listFiles.HideSelection = false;
        	this.listFiles.Location = new System.Drawing.Point(12, 127);
        	this.listFiles.MultiSelect = false;
        	this.listFiles.Name = "listFiles";
        	this.listFiles.Size = new System.Drawing.Size(235, 253);
        	this.listFiles.TabIndex = 49;
        	this.listFiles.UseCompatibleStateImageBehavior = false;
        	this.listFiles.View = System.Windows.Forms.View.Details;
        	this.listFiles.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listFiles_SelectionChanged);
        	this.listFiles.MouseClick += new System.Windows.Forms.MouseEventHandler(this.listFiles_MouseClick);
        	// 
        	// colFile
        	// 
        	this.colFile.Text = ((string)(configurationAppSettings.GetValue("colFile.Text", typeof(string))));
        	this.colFile.Width = ((int)(configurationAppSettings.GetValue("colFile.Width", typeof(int))));
        	// 
        	// colPages
        	// 
        	this.colPages.Text = "Pages";
        	this.colPages.Width = 100;
        	// 
        	// cmdRemovePageFromDocument
        	// 
        	this.cmdRemovePageFromDocument.Enabled = false;
        	this.cmdRemovePageFromDocument.Image = ((System.Drawing.Image)(resources.GetObject("cmdRemovePageFromDocument.Image")));
        	this.cmdRemovePageFromDocument.Location = new System.Drawing.Point(135, 76);
        	this.cmdRemovePageFromDocument.Name = "cmdRemovePageFromDocument";
        	this.cmdRemovePageFromDocument.Size = new System.Drawing.Size(90, 20);
        	this.cmdRemovePageFromDocument.TabIndex = 48;
        	this.cmdRemovePageFromDocument.Click += new System.EventHandler(this.cmdRemovePageFromDocument_Click);
        	// 
        	// cmdAddPageToDocument
        	// 
        	this.cmdAddPageToDocument.Enabled = false;
        	this.cmdAddPageToDocument.Image = ((System.Drawing.Image)(resources.GetObject("cmdAddPageToDocument.Image")));
        	this.cmdAddPageToDocument.Location = new System.Drawing.Point(39, 76);
        	this.cmdAddPageToDocument.Name = "cmdAddPageToDocument";
        	this.cmdAddPageToDocument.Size = new System.Drawing.Size(90, 20);
        	this.cmdAddPageToDocument.TabIndex = 47;
        	this.cmdAddPageToDocument.Click += new System.EventHandler(this.cmdAddPageToDocument_Click);
        	// 
        	// cmdNewDocument
        	// 
        	this.cmdNewDocument.Image = ((System.Drawing.Image)(resources.GetObject("cmdNewDocument.Image")));
        	this.cmdNewDocument.Location = new System.Drawing.Point(65, 49);
        	this.cmdNewDocument.Name = "cmdNewDocument";
        	this.cmdNewDocument.Size = new System.Drawing.Size(134, 20);
        	this.cmdNewDocument.TabIndex = 46;
        	this.cmdNewDocument.Click += new System.EventHandler(this.cmdNewDocument_Click);
        	// 
        	// MainForm
        	// 
        	this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
        	this.ClientSize = new System.Drawing.Size(754, 721);
        	this.Controls.Add(this.grpFormat);
        	this.Controls.Add(this.grpNavigation);
        	this.Controls.Add(this.statusBar);
        	this.Controls.Add(this.grpImg);
        	this.Controls.Add(this.grpComposition);
        	this.Menu = this.mainMenu;
        	this.MinimumSize = new System.Drawing.Size(770, 759);
        	this.Name = "MainForm";
        	this.Text = "TiffPrep -- RalraVio TIF Image Splitter";
        	this.Load += new System.EventHandler(this.Form1_Load);
        	this.grpImg.ResumeLayout(false);
        	((System.ComponentModel.ISupportInitialize)(this.axImageViewer1)).EndInit();
        	((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).EndInit();
        	this.grpNavigation.ResumeLayout(false);
        	this.grpNavigation.PerformLayout();
        	this.grpFormat.ResumeLayout(false);
        	this.grpFormat.PerformLayout();
        	((System.ComponentModel.ISupportInitialize)(this.pictOutputFilenamePattern)).EndInit();
        	this.grpComposition.ResumeLayout(false);
        	((System.ComponentModel.ISupportInitialize)(this.numPagesPerDocument)).EndInit();
        	this.ResumeLayout(false);
        }

        #endregion

		/// <summary>
		/// Prompts for a TIFF, remembers its folder, loads page 1 into the viewer and resets the
		/// page table and document list.
		/// </summary>
		private void menuFileOpen_Click(object sender, System.EventArgs e)
		{
			// Set the FileDialog options here
			String lastdir = null;

			try 
			{
				// Registry read errors are ignored; the dialog then falls back to the Desktop
				// folder.
				lastdir = (String) HKCUappNexus.GetValue("lastSourceDir");

				if (lastdir == null && HKLMappNexus != null) {
					lastdir = (String) HKLMappNexus.GetValue("lastSourceDir");
				}
			}
			catch (System.Exception )
			{
			}
			

			if (lastdir != null && lastdir.Length > 0) 
			{
				openFileDialog1.InitialDirectory = lastdir;
			} 
			else 
			{
				openFileDialog1.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
			}

			openFileDialog1.Title = "Select file to open (opens directory)";
			openFileDialog1.FileName = null;
			openFileDialog1.DefaultExt = "tif";
			openFileDialog1.Filter = "TIFF (*.tif)|*.tif";
			openFileDialog1.FilterIndex = 0;
			
			//Show the Dialog
			DialogResult result;
			result = openFileDialog1.ShowDialog();
				
			// Cancel or an empty selection leaves the current file and list untouched.
			if (result == DialogResult.Cancel || openFileDialog1.FileName == null || openFileDialog1.FileName.Length == 0)
				return;
			inputFilename = openFileDialog1.FileName;
			
			String newdir = Path.GetDirectoryName(inputFilename);

			// The source folder is written only when it differs from the stored one.
			if (lastdir == null || ! lastdir.Equals(newdir)) {
				try 
				{
					if (HKCUappNexus != null) {
						HKCUappNexus.SetValue("lastSourceDir", newdir);
					}
				}
				catch (System.Exception re)
				{
					// On a write failure all per-user keys are closed and set to null; later reads
					// check for null before use.
					if (HKCUappNexus != null) {
						HKCUappNexus.Close();
						HKCUappNexus.Dispose();
						HKCUappNexus = null;
					}
					
					if (HKCUcorpNexus != null) {
						HKCUcorpNexus.Close();
						HKCUcorpNexus.Dispose();
						HKCUcorpNexus = null;
					}

					if (HKCUsoftwareNexus != null) {
						HKCUsoftwareNexus.Close();
						HKCUsoftwareNexus.Dispose();
						HKCUsoftwareNexus = null;
					}

					MessageBox.Show(re.ToString(), "Exception", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					// Application.Exit only asks the message loops to end, so the rest of this
					// handler still runs.
					Application.Exit();
				}
			}


			try 
			{
				int i;
                // The document list and name counter are reset before the load, so an open that
                // fails also leaves an empty list.
                bLoading = true;
                this.listFiles.Items.Clear();
				filenameTicket = 1;
				
				Console.WriteLine("opening file: " + inputFilename);
				// Only a ".tif" extension (any case) is accepted; ".tiff" is reported as not a TIF
				// file.
				if((Path.GetExtension(inputFilename)).ToLower() == ".tif")
				{
					grpImg.Text = inputFilename;
					axImageViewer1.FileName = null;
					grpImg.Visible = true;
					setImageZoom();
					
					// Loads page 1; the result 1 is treated as success and anything else as a
					// failed open.
					i = axImageViewer1.LoadMultiPage(inputFilename, 1);
					
					if(i == 1)
					{
						iImageHorz = axImageViewer1.FileWidth;
						iImageVert = axImageViewer1.FileHeight;
						txtImageSize.Text = iImageHorz.ToString() + "x" + iImageVert.ToString();

						curPageNum = 1;
						txtPages.Text = axImageViewer1.GetTotalPage().ToString();
						txtCurPage.Text = curPageNum.ToString();

						// The page count is read from the viewer, and each row starts with no
						// rotation and included status.
						aPageList = new String[axImageViewer1.GetTotalPage(),3];

						for(int l = 0;l < axImageViewer1.GetTotalPage();l++)
						{
							aPageList[l,iFileIndex]		= "1";          // file number, as initial default filename index
							aPageList[l,iPageRotateIndex]	= "0";    // number of 90 degree rotations
							aPageList[l,iPageStatusIndex] = PAGE_INCLUDE; // page status: is it part of current document?
						}
					
						// Setting imageLoaded after the table is filled enables the groups only
						// once page data exists.
						setImageZoom();
						imageLoaded = true;
					}
					else
					{
						MessageBox.Show(this, "Failed to open: " + inputFilename);
						imageLoaded = false;
					}
					// The page box is enabled even when the open failed.
					txtCurPage.Enabled = true;
				} 
				else 
				{
					MessageBox.Show(this, "Not a TIF file: " + inputFilename);
					imageLoaded = false;
				}
				this.Cursor = Cursors.Default;
			}
			catch (System.Exception re) 
			{
				MessageBox.Show(this, re.Message);
			}

            // Reloads the stored pattern on each open and clears bLoading only after all text
            // boxes are set.
            String n = storedOutputFilenamePattern;
            txtOutputNamePattern.Text = n;
            bLoading = false;

            this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Applies the zoom combo choice; "75%" drops its last character and becomes a view size of
		/// 75.
		/// </summary>
		private void setImageZoom() 
		{
			double d;
			String s;

			// With no selected item the combo text is used; that text needs a trailing character
			// to strip unless it is one of the two fit modes.
			if (cmbZoom.SelectedIndex != -1) 
			{
				s = cmbZoom.Items[cmbZoom.SelectedIndex].ToString();
			}
			else 
			{
				s = cmbZoom.Text;
			}
			if (s.Equals("Best Fit")) {
				axImageViewer1.View = (short) ImageViewerViewOption.ivScaleToBestFit;
				return;
			} else if (s.Equals("Fit to Window")) {
				axImageViewer1.View = (short) ImageViewerViewOption.ivScaleToFitWindow;
				return;
			}
			
			d = Convert.ToDouble(s.Substring(0, s.Length-1));
					
			axImageViewer1.View = (short) ImageViewerViewOption.ivScaleToViewSize;
			axImageViewer1.ViewSize = d;
		}

		/// <summary>
		/// Shows a modal startup dialog before the main form is usable, then picks default zoom and
		/// compression.
		/// </summary>
		private void Form1_Load(object sender, System.EventArgs e)
		{
			ActiveLockFrm lockfrm = new ActiveLockFrm();

			lockfrm.ShowDialog();
			lockfrm.Dispose();

			// Index 10 is "Best Fit"; setting it raises SelectedIndexChanged, which applies the
			// zoom to the empty viewer.
			this.cmbZoom.SelectedIndex = 10;
			// Compression is found by item text, so reordering the list does not change the
			// default.
			this.cmbOutputFormat.SelectedIndex = this.cmbOutputFormat.Items.IndexOf("CCITT4");
		}

		private void cmdBMFirst_Click(object sender, System.EventArgs e)
		{
			moveToFirstPage();
		}

		/// <summary>
		/// Reloading a page discards the viewer's rotation, so each navigation method reapplies the
		/// stored count and then the zoom.
		/// </summary>
		private void moveToFirstPage() 
		{
            if (inputFilename == null)
                return;
            // The viewer is hidden during the reload and shown again afterwards, even when the
            // page does not change.
            axImageViewer1.Visible = false;
			if (curPageNum > 1) {
				curPageNum = 1;
				axImageViewer1.LoadMultiPage(inputFilename, curPageNum);
				txtCurPage.Text = curPageNum.ToString();
				// For page 3 with a stored "1", row 2 is read and the page gets one Rotate90.
				SetRotationAngle(curPageNum-1,Convert.ToInt32(aPageList[curPageNum-1, iPageRotateIndex]));
				setImageZoom();
			}
			axImageViewer1.Visible = true;
		}

		private void cmdBMPrev_Click(object sender, System.EventArgs e)
		{
			moveToPreviousPage();
		}

		private void moveToPreviousPage() 
		{
            if (inputFilename == null)
                return;
            axImageViewer1.Visible = false;
		    if (curPageNum > 1) 
		    {
			curPageNum = (short)(curPageNum -1);
			axImageViewer1.LoadMultiPage(inputFilename, curPageNum);
			txtCurPage.Text = curPageNum.ToString();
			SetRotationAngle(curPageNum-1,Convert.ToInt32(aPageList[curPageNum-1, iPageRotateIndex]));
			setImageZoom();
		    }
		    axImageViewer1.Visible = true;
		}

		/// <summary>
		/// Performs no range check; txtCurPage_Validated clamps the value before calling.
		/// </summary>
		private void moveToPage(short gotoPage) 
		{
            if (inputFilename == null)
                return;
            axImageViewer1.Visible = false;
			if (curPageNum != gotoPage) {
				curPageNum = gotoPage;
				axImageViewer1.LoadMultiPage(inputFilename, curPageNum);
				txtCurPage.Text = curPageNum.ToString();
				SetRotationAngle(curPageNum-1,Convert.ToInt32(aPageList[curPageNum-1, iPageRotateIndex]));
				setImageZoom();
			}
			axImageViewer1.Visible = true;
		}

		private void cmdBMNext_Click(object sender, System.EventArgs e)
		{
			moveToNextPage();
		}

		private void moveToNextPage() 
		{
            if (inputFilename == null)
                return;
            axImageViewer1.Visible = false;
			// The upper bound comes from the total shown in txtPages, not from the viewer.
			if (curPageNum < Convert.ToInt32(txtPages.Text)) {
				curPageNum = (short)(curPageNum + 1);
				axImageViewer1.LoadMultiPage(inputFilename, curPageNum);
				txtCurPage.Text = curPageNum.ToString();
				SetRotationAngle(curPageNum-1,Convert.ToInt32(aPageList[curPageNum-1, iPageRotateIndex]));
				setImageZoom();
			}
			axImageViewer1.Visible = true;
		}

		/// <summary>
		/// Maps a rotation count to viewer calls: 1 is Rotate90, 2 is Rotate180, 3 is Rotate180
		/// plus Rotate90. Any other value rotates nothing but still refreshes.
		/// </summary>
		private void SetRotationAngle(int curPage, int angle)
		{
			if (angle != 0)
			{
				if (angle == 1){
					axImageViewer1.Rotate90();
				} else if(angle == 2) {
					axImageViewer1.Rotate180();
				} else if(angle == 3) {
					axImageViewer1.Rotate180();
					axImageViewer1.Rotate90();
				}
			} 
			axImageViewer1.Refresh();
		}

		private void cmdBMLast_Click(object sender, System.EventArgs e)
		{
			moveToLastPage();
		}

		/// <summary>
		/// Jumps to the page count shown in txtPages; on the last page nothing is reloaded.
		/// </summary>
		private void moveToLastPage() 
		{
            if (inputFilename == null)
                return;
            axImageViewer1.Visible = false;
			Int16 gotoPage = (short)Convert.ToInt16(txtPages.Text);

			if (curPageNum < gotoPage) {
				curPageNum = gotoPage;
				axImageViewer1.LoadMultiPage(inputFilename, curPageNum);
				txtCurPage.Text = curPageNum.ToString();
				SetRotationAngle(curPageNum-1,Convert.ToInt32(aPageList[curPageNum-1, iPageRotateIndex]));
				setImageZoom();
			}

			axImageViewer1.Visible = true;
		}

		/// <summary>
		/// Clearing inputFilename makes the navigation, rotation and export handlers return early;
		/// aPageList keeps its old rows until the next open.
		/// </summary>
		private void menuFileClose_Click(object sender, System.EventArgs e)
		{
			inputFilename = null;
			grpImg.Text = null;
			axImageViewer1.FileName = null;
			txtCurPage.Text = null;
			txtPages.Text = null;
			listFiles.Items.Clear();
			txtImageSize.Text = null;
			// Disables the tool groups through the imageLoaded setter, which in locked mode also
			// resets format and pattern.
			imageLoaded = false;
		    this.statusBarPanel1.Text = null;
		}

		private void menuFileExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
			Application.Exit();
		}

		private void cmbZoom_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			setImageZoom();
		}

		/// <summary>
		/// Indexes 0 to 4 must stay in the same order as the cmbOutputFormat items; any other
		/// index, including -1 for no selection, gives CCITT4.
		/// </summary>
		public void setTIFCompression() 
		{
			switch(cmbOutputFormat.SelectedIndex)
			{
				case 0:
					axImageViewer1.TIFCompression =TIF_COMPRESSION.icTifComp_LZW;
					break;
				case 1:
					axImageViewer1.TIFCompression = TIF_COMPRESSION.icTifComp_CCITTFAX3;
					break;
				case 2:
					axImageViewer1.TIFCompression = TIF_COMPRESSION.icTifComp_CCITTFAX4;
					break;
				case 3:
					axImageViewer1.TIFCompression = TIF_COMPRESSION.icTifComp_RLE;
					break;
				case 4:
					axImageViewer1.TIFCompression = TIF_COMPRESSION.icTifComp_None;
					break;
				default:
					axImageViewer1.TIFCompression = TIF_COMPRESSION.icTifComp_CCITTFAX4;
					break;
			}
		}

		/// <summary>
		/// Key value 13 is Enter, so pressing Enter navigates without leaving the box.
		/// </summary>
		private void txtCurPage_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyValue == 13) {
				txtCurPage_Validated(sender, e);
			}
		}

		private void txtCurPage_TextChanged(object sender, System.EventArgs e)
		{
		}

		private void setLastProcessedPage()
		{
			
		}

		/// <summary>
		/// Rebuilds the document list by chunking all pages: 7 pages at 3 per document gives
		/// "1,2,3", "4,5,6" and "7".
		/// </summary>
		private void cmdSplit_Click(object sender, System.EventArgs e)
		{
			// The control limits this to 1 to 20, so the modulo below never divides by zero.
			int nPagesPerDocument = Decimal.ToInt32(numPagesPerDocument.Value);
			int nTotalPages = axImageViewer1.GetTotalPage();
									
			this.listFiles.Items.Clear();
			filenameTicket = 1;
			
			ListViewItem item = null;
			
			for (int i = 0; i < nTotalPages; i++) {
				if (i%nPagesPerDocument == 0) {
					String filename = getFilename();

					// A cancelled name dialog stops the split and keeps the documents built so
					// far.
					if (filename == null)
						break;

					item = new ListViewItem(filename);
					item.Name = filename;
					
					item.SubItems.Add((i+1).ToString());
					this.listFiles.Items.Add(item);
				} else {
					// Index 1 is the Pages column of the item created for this chunk.
					item.SubItems[iPageRotateIndex].Text += ","+(i+1).ToString();
				}
				
			}
			this.cmdExportDocuments.Enabled = true;
			
		}
		/// <summary>
		/// Starts a document holding the current page, selects it and advances, so the next Add
		/// lands on the following page.
		/// </summary>
		private void cmdNewDocument_Click(object sender, System.EventArgs e) 
		{
		    if (inputFilename == null)
			    return;
            this.Cursor = Cursors.WaitCursor;
			// The name is also stored as the item key that getFilename checks for duplicates.
			String thisfilename = getFilename();
			
			if (thisfilename == null) {
               	this.Cursor = Cursors.Default;
				return;
			}

			ListViewItem item = new ListViewItem(thisfilename);
			item.Name = thisfilename;
			item.SubItems.Add(txtCurPage.Text);
			item.Selected = true;
			this.listFiles.Items.Add(item);
			// Selecting the last item raises ItemSelectionChanged, which enables the add, remove
			// and export buttons.
			this.listFiles.Items[listFiles.Items.Count-1].Selected = true;
			
			listFiles.Select();
			
			this.moveToNextPage();
			
		    this.Cursor = Cursors.Default;
        	this.cmdAddPageToDocument.Enabled = true;
			this.cmdRemoveDocument.Enabled = true;
 			this.cmdRemovePageFromDocument.Enabled = true;
        }

		/// <summary>
		/// Appends the current page to the selected document's comma list; pages are kept in click
		/// order, which is the order they are written on export.
		/// </summary>
		private void cmdAddPageToDocument_Click(object sender, System.EventArgs e) 
		{
			if (listFiles.Items.Count == 0) {
				this.cmdRemoveDocument.Enabled = false;
				this.cmdAddPageToDocument.Enabled = false;
				this.cmdRemovePageFromDocument.Enabled = false;
				this.cmdExportDocuments.Enabled = false;
				return;
			}
			// With MultiSelect off, SelectedItems[0] below is the only selected document.
			if (listFiles.SelectedIndices.Count == 0) {
				MessageBox.Show(this,  "No document selected.", "Add Page");
				this.cmdRemoveDocument.Enabled = false;
				this.cmdAddPageToDocument.Enabled = false;
				this.cmdRemovePageFromDocument.Enabled = false;
				return;
			}
	        this.Cursor = Cursors.WaitCursor;
			String curPageStr = this.txtCurPage.Text;
			String rangeStr = (String)this.listFiles.Items[this.listFiles.SelectedItems[0].Index].SubItems[1].Text;

			if (rangeStr.Length == 0) 
			{
				rangeStr = curPageStr;
			} 
			else 
			{
				// Membership is an exact string match on split parts, so "1,2" plus page 5 becomes
				// "1,2,5" and adding 2 again is refused.
				if (! rangeStr.Split(',').Contains(curPageStr)) 
				{
					rangeStr += "," + curPageStr;
				} 
				else 
				{
	               	this.Cursor = Cursors.Default;
					MessageBox.Show(this, "Page " + curPageStr + " is already included in the current document", "Add Page");
					return;
				}
			}

			this.listFiles.Items[this.listFiles.SelectedItems[0].Index].SubItems[1].Text = rangeStr;


			// Advances so repeated clicks add consecutive pages.
			this.moveToNextPage();

		    this.Cursor = Cursors.Default;
        	this.cmdRemovePageFromDocument.Enabled = true;
        }

		/// <summary>
		/// Removes the current page from the selected document's list; "1,5,2" minus 5 becomes
		/// "1,2".
		/// </summary>
		private void cmdRemovePageFromDocument_Click(object sender, System.EventArgs e) 
		{	
			System.Collections.ArrayList alist;
 
			if (listFiles.Items.Count == 0) {
				this.cmdRemoveDocument.Enabled = false;
				this.cmdAddPageToDocument.Enabled = false;
				this.cmdRemovePageFromDocument.Enabled = false;
				this.cmdExportDocuments.Enabled = false;
				return;
			}
			if (listFiles.SelectedIndices.Count == 0) {
				MessageBox.Show(this,  "No document selected.", "Remove Page");
				this.cmdRemoveDocument.Enabled = false;
				this.cmdAddPageToDocument.Enabled = false;
				this.cmdRemovePageFromDocument.Enabled = false;
				return;
			}
	        this.Cursor = Cursors.WaitCursor;
			String curPageStr = this.txtCurPage.Text;
			String rangeStr = (String)this.listFiles.Items[this.listFiles.SelectedItems[0].Index].SubItems[1].Text;
			
			// ArrayList.Remove removes only the first matching entry.
			alist = new System.Collections.ArrayList(rangeStr.Split(','));
			
			if (alist.Contains(curPageStr)) 
			{
				alist.Remove(curPageStr);
				if (alist.Count > 0) 
				{
					this.listFiles.Items[this.listFiles.SelectedItems[0].Index].SubItems[1].Text = String.Join(",", (String[])alist.ToArray(typeof(String)));
				} 
				else 
				{
					// A document left with no pages keeps its row; export refuses to run until it
					// gets pages or is removed.
					this.listFiles.Items[this.listFiles.SelectedItems[0].Index].SubItems[1].Text = null;
					this.cmdRemovePageFromDocument.Enabled = false;
				}
			} 
			else 
			{
	           	this.Cursor = Cursors.Default;
				MessageBox.Show(this, "Page " + curPageStr + " does not exist in current document", "Remove Page");
				return;
			}

		    this.Cursor = Cursors.Default;
        }

		/// <summary>
		/// Deletes the selected document and selects the one before it, or the new first item when
		/// the first was deleted.
		/// </summary>
		private void cmdRemoveDocument_Click(object sender, System.EventArgs e) 
		{
			if (listFiles.Items.Count == 0) {
				this.cmdRemoveDocument.Enabled = false;
				this.cmdAddPageToDocument.Enabled = false;
				this.cmdRemovePageFromDocument.Enabled = false;
				this.cmdExportDocuments.Enabled = false;
				return;
			}
			if (listFiles.SelectedIndices.Count == 0) {
				MessageBox.Show(this,  "No document selected.", "Delete Document");
				this.cmdRemoveDocument.Enabled = false;
				this.cmdAddPageToDocument.Enabled = false;
				this.cmdRemovePageFromDocument.Enabled = false;
				return;
			}
			int idx = listFiles.SelectedItems[0].Index;
			listFiles.Items[idx].Remove();
			// Removing index 0 of three documents selects the new index 0, formerly index 1.
			idx--;
			if (idx < 0)
				idx = 0;
			if (listFiles.Items.Count > 0)
			{
				listFiles.Items[idx].Selected = true;
				listFiles.Select();
			}
			else 
			{
				this.cmdRemoveDocument.Enabled = false;
				this.cmdAddPageToDocument.Enabled = false;
				this.cmdRemovePageFromDocument.Enabled = false;
				this.cmdExportDocuments.Enabled = false;
			}
		
		}

		/// <summary>
		/// Same removal logic as the Delete button, run from the right-click menu.
		/// </summary>
		private void contextRemoveDocument(object sender, System.EventArgs e) 
		{
			SendKeys.Send("{ESC}"); // hack to close menu properly
			if (listFiles.Items.Count == 0) {
				this.cmdRemoveDocument.Enabled = false;
				this.cmdAddPageToDocument.Enabled = false;
				this.cmdRemovePageFromDocument.Enabled = false;
				this.cmdExportDocuments.Enabled = false;
				return;
			}
			if (listFiles.SelectedIndices.Count == 0) {
				MessageBox.Show(this,  "No document selected.", "Delete Document");
				this.cmdRemoveDocument.Enabled = false;
				this.cmdAddPageToDocument.Enabled = false;
				this.cmdRemovePageFromDocument.Enabled = false;
				return;
			}
			int idx = listFiles.SelectedItems[0].Index;
			listFiles.Items[idx].Remove();
			idx--;
			if (idx < 0)
				idx = 0;
			if (listFiles.Items.Count > 0)
			{
				listFiles.Items[idx].Selected = true;
				listFiles.Select();
			}
			else 
			{
				this.cmdRemoveDocument.Enabled = false;
				this.cmdAddPageToDocument.Enabled = false;
				this.cmdRemovePageFromDocument.Enabled = false;
				this.cmdExportDocuments.Enabled = false;
			}
		
		}

		/// <summary>
		/// Renames the selected document; a regex pattern with the checked format's extension
		/// constrains the new name, otherwise ".*" allows any name.
		/// </summary>
		private void contextRenameDocument(object sender, System.EventArgs e)
		{
            int idx = listFiles.SelectedItems[0].Index;
		    ListViewItem item = listFiles.Items[idx];

            FilenameDialog dlgFilenamePattern = new FilenameDialog();
            if (txtOutputNamePattern.TextLength == 0) {
		        dlgFilenamePattern.pattern = ".*";
		    } else if (ContainsMetaCharacters(txtOutputNamePattern.Text)) {
                dlgFilenamePattern.pattern = txtOutputNamePattern.Text;
                if (this.rdoTIFF.Checked)
                    dlgFilenamePattern.pattern += tifExtension;
                if (rdoPDF.Checked)
                    dlgFilenamePattern.pattern += pdfExtension;
            } else {
		        dlgFilenamePattern.pattern = ".*";
		    }
            // Only the shown Text changes; item.Name keeps the old key used by getFilename's
            // duplicate check, while export compares Text.
            dlgFilenamePattern.filename = item.Text;
		    DialogResult dr = dlgFilenamePattern.ShowDialog();
		    if (dr == DialogResult.OK) {
		        item.Text = dlgFilenamePattern.filename;
		    }
		}

		/// <summary>
		/// Output format is decided per document by these suffixes during export.
		/// </summary>
		private const string pdfExtension = ".pdf";
		private const string tifExtension = ".tif";

		/// <summary>
		/// Checks the list, then writes each document to the destination folder by assembling its
		/// pages from temporary per-page files, converting to PDF where the name asks for it.
		/// </summary>
		private void cmdExportDocuments_Click(object sender, System.EventArgs e) 
		{
			int intCurDocPage;
			
			if (inputFilename == null)
				return;

            if (listFiles.Items.Count == 0)
            {
                MessageBox.Show(this, "No documents have been specified.",
                    "File Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                this.cmdRemoveDocument.Enabled = false;
                this.cmdAddPageToDocument.Enabled = false;
                this.cmdRemovePageFromDocument.Enabled = false;
                this.cmdExportDocuments.Enabled = false;
                return;
            }

			// Each name seen again is listed once per extra occurrence; names compare
			// case-sensitively here.
			var hs = new HashSet<string>();
			var sb = new StringBuilder();
			foreach (ListViewItem itmListItem in listFiles.Items)
			{
				var s = itmListItem.Text;
				// A document whose last page was removed has no pages to write.
				if (String.IsNullOrEmpty(itmListItem.SubItems[1].Text))
				{
					MessageBox.Show(this, s + " has no pages.\nPlease add pages to it or remove it.",
					                "Empty document", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return;
				}
				if (hs.Contains(s))
				{
					sb.Append("\n    ");
					sb.Append(s);
				}
				hs.Add(s);
			}
			if (sb.Length > 0)
			{
				MessageBox.Show(this, "Duplicate filenames detected:" + sb.ToString()
				                      + "\nPlease rename the file(s) so they are unique.\n(You can rename a file by right-clicking on it.)",
				                "Duplicate file names",
				                MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}

		    // The zoom is saved so it can be restored after the viewer has been used for assembly.
		    int curZoomIndex = cmbZoom.SelectedIndex;
			int totPages = axImageViewer1.GetTotalPage();

			// Clears the viewer so its pages can be replaced with document pages.
			axImageViewer1.RemoveAllTIF();
			axImageViewer1.FileName = null;
			axImageViewer1.Visible = false;

			this.setTIFCompression();
			// Index 6 is "100%"; the change handler applies it at once.
			cmbZoom.SelectedIndex = 6;
									
			String destinationDir =null;
            // The chosen destination is used only when sending is on and a folder is stored;
            // otherwise output goes beside the source file.
            if (this.sendToDest && this.overrideDestDir != null)
                destinationDir = this.overrideDestDir;
            else
                destinationDir = Path.GetDirectoryName(inputFilename);

			Cursor.Current = Cursors.WaitCursor;
			
			this.statusBar.Panels[iFileIndex].Text = "Creating temporary TIF files";
			Application.DoEvents();
						
			// Must run before the loop, which reads page files with rotations already applied.
			String exploded = explodeTIF();
			String firstOutputFile = null;

			for(int curDoc = 0; curDoc < listFiles.Items.Count; curDoc++) 
			{
				String curOutputFilename = listFiles.Items[curDoc].Text;
				String curOutputFile = Path.Combine(destinationDir, curOutputFilename);
				if (curDoc == 0) firstOutputFile = curOutputFile;
				// Existing outputs with the same name are deleted, not kept.
				if (File.Exists(curOutputFile))
				{
					File.Delete(curOutputFile);
				    Application.DoEvents();
				}
				Console.WriteLine(" processing file: " + curOutputFilename);
				// Column 1 holds the page list, for example "2,5".
				String[] pages = listFiles.Items[curDoc].SubItems[iPageRotateIndex].Text.Split(',');
				axImageViewer1.RemoveAllTIF();
				
				// A name ending ".pdf" in any case produces a PDF even if the TIFF radio is
				// checked.
				bool isPDF = curOutputFilename.EndsWith(pdfExtension, StringComparison.OrdinalIgnoreCase);

				var tifOutputFile = curOutputFile;
				// For a ".tif" name this equals the output path; for "a.pdf" it is "a.tif" in the
				// same folder.
				tifOutputFile = Path.ChangeExtension(curOutputFile, "tif");
				if (File.Exists(tifOutputFile))
				{
					File.Delete(tifOutputFile);
				    Application.DoEvents();
				}

				axImageViewer1.FileName = tifOutputFile;
				
				for (intCurDocPage = 0; intCurDocPage < pages.Length; intCurDocPage++)
				{
					Console.WriteLine(" add page: " + pages[intCurDocPage]);
					// Page "5" maps to "page4.tif", since exported page files are numbered from 0.
					var p = Path.Combine(exploded, "page" + Convert.ToInt16(Convert.ToInt16(pages[intCurDocPage]) - 1).ToString() + ".tif");
					axImageViewer1.AddTIF(p);
					axImageViewer1.Refresh();

				}
				
				if (isPDF)
				{
					this.statusBar.Panels[iFileIndex].Text = "writing file: " + curOutputFile.Substring(0, curOutputFile.Length - 3) + "pdf";
				}
				else
				{
					this.statusBar.Panels[iFileIndex].Text = "writing file: " + curOutputFilename;
				}
				// The viewer's TIFCompression set above applies to this save.
				axImageViewer1.SaveTIF(tifOutputFile);
                Application.DoEvents();

                // The intermediate TIF becomes the converter input and is deleted after it
                // returns.
                if (isPDF)
                {
                    this.writePDF(tifOutputFile, curOutputFile); // output PDF
                    File.Delete(tifOutputFile);
                    Application.DoEvents();
                }
			}	
			
			axImageViewer1.RemoveAllTIF();
			// Counted before the move below closes the source, which empties listFiles.
			int docCount = listFiles.Items.Count;
			// Moving closes the source first, which clears the list and viewer, and then moves it
			// into the processed folder under its own name.
			if (this.moveWhenDone)
			{
				var fn = inputFilename;
				this.menuFileClose_Click(null, null);
				File.Move(fn, Path.Combine(this.processedDir, Path.GetFileName(fn)));
                this.statusBarPanel1.Text = fn + " processed and moved";
                inputFilename = null;
			}
			else
			{
				// Without a move the source is reloaded at page 1 with that page's rotation and
				// the saved zoom.
				axImageViewer1.LoadMultiPage(inputFilename, (short) 1);
				curPageNum = 1;
				txtCurPage.Text = "1";
				SetRotationAngle(0, Convert.ToInt32(aPageList[0, iPageRotateIndex]));
				cmbZoom.SelectedIndex = curZoomIndex;
				setImageZoom();
				axImageViewer1.Visible = true;        // unHide image
				this.statusBarPanel1.Text = inputFilename + " processed";
			}
			this.Refresh();

			String fileplural = " files were ";
			// A single document selects the singular wording.
			if (docCount == 1)
				fileplural = " file was ";

			// The first path gets its last three characters replaced, assuming a three-letter
			// extension.
			if (rdoPDF.Checked)
                    firstOutputFile = firstOutputFile.Substring(0, firstOutputFile.Length - 3) + "pdf";

			// The result dialog is modal, so the temporary folder is only deleted after the user
			// closes it.
			ProcessingResult pr = new ProcessingResult(
				  "Processing complete.\n\n" + docCount + fileplural +
				  "created in:\n    " + destinationDir, firstOutputFile);
			pr.ShowDialog();

			// Finalizers are run first so that viewer file handles they release are closed before
			// the folder is deleted.
			GC.Collect();
            GC.WaitForPendingFinalizers();
            try
            {
                Directory.Delete(exploded, true);     // clean up the temporary page files
            }
            catch (IOException )
            {
                // whatever, get a little messy
            }

		}

        /// <summary>
        /// Converts one TIF to PDF by running tiff2pdf.exe from the application folder and blocking
        /// until it exits.
        /// </summary>
        private void writePDF(string inTif, string outPdf)
        {
            String outputArg = "\"" + outPdf + "\"";
            String inputArg = "\"" + inTif + "\"";

            Process proc = new Process();
            proc.StartInfo.WindowStyle = ProcessWindowStyle.Minimized;
            proc.StartInfo.WorkingDirectory = Application.StartupPath;
            proc.StartInfo.FileName = Path.Combine(Application.StartupPath, "tiff2pdf.exe");
            // Paths are wrapped in quotes so spaces survive; -o names the output, and the input
            // comes last.
            proc.StartInfo.Arguments = "-z -o " + outputArg + " " + inputArg;
            proc.Start();
            proc.WaitForExit();
            proc.Close();
            proc.Dispose();
        }

		private void menuHelpAbout_Click(object sender, System.EventArgs e)
		{
			About abt = new About();
			abt.ShowDialog();
			abt.Dispose();
			abt = null;
		}

		/// <summary>
		/// Decrements the stored count with wrap (0 becomes 3) and turns the viewer three quarter
		/// turns to match.
		/// </summary>
		private void cmdRotateLeft_Click(object sender, System.EventArgs e)
		{
            if (inputFilename == null)
                return;
		    this.Cursor = Cursors.WaitCursor;
			axImageViewer1.Visible = false;
			// Reads the row of the page on screen; stored counts and display stay in step because
			// every reload reapplies the count.
			int angle = Convert.ToInt32(aPageList[curPageNum-1, iPageRotateIndex]);
			
			if (angle == 0) 
			{
				aPageList[curPageNum-1, iPageRotateIndex] = "3";
			} 
			else 
			{
				angle--;
				aPageList[curPageNum-1, iPageRotateIndex] = angle.ToString();
			}

			axImageViewer1.Rotate180();
			axImageViewer1.Rotate90();

			axImageViewer1.Focus();
			axImageViewer1.Visible = true;
	        this.Cursor = Cursors.Default;
        }

		/// <summary>
		/// Adds two to the count modulo 4 (0↔2, 1↔3) and turns the viewer 180 degrees.
		/// </summary>
		private void cmdRotateFlip_Click(object sender, System.EventArgs e)
		{
            if (inputFilename == null)
                return;
		    this.Cursor = Cursors.WaitCursor;
            axImageViewer1.Visible = false;
			int angle = Convert.ToInt32(aPageList[curPageNum-1, iPageRotateIndex]);

			switch (angle) {
				case 0:
					aPageList[curPageNum-1, iPageRotateIndex] = "2";
					break;
				case 1:
					aPageList[curPageNum-1, iPageRotateIndex] = "3";
					break;
				case 2:
					aPageList[curPageNum-1, iPageRotateIndex] = "0";
					break;
				case 3:
					aPageList[curPageNum-1, iPageRotateIndex] = "1";
					break;
			}

			axImageViewer1.Rotate180();

			axImageViewer1.Focus();
			axImageViewer1.Visible = true;
	        this.Cursor = Cursors.Default;
        }

		/// <summary>
		/// Increments the count with wrap (3 becomes 0) and applies one Rotate90.
		/// </summary>
		private void cmdRotateRight_Click(object sender, System.EventArgs e)
		{
            if (inputFilename == null)
                return;
		    this.Cursor = Cursors.WaitCursor;
            axImageViewer1.Visible = false;
			int angle = Convert.ToInt32(aPageList[curPageNum-1, iPageRotateIndex]);
			
			if (angle == 3) 
			{
				aPageList[curPageNum-1, iPageRotateIndex] = "0";
			} 
			else 
			{
				angle++;
				aPageList[curPageNum-1, iPageRotateIndex] = angle.ToString();
			}
			
			axImageViewer1.Rotate90();

			axImageViewer1.Focus();
			axImageViewer1.Visible = true;
	        this.Cursor = Cursors.Default;
        }

		/// <summary>
		/// Splits the source into one file per page inside a "&lt;source&gt;.tmp" folder beside it,
		/// for example "batch.tif.tmp", and bakes each page's rotation into its file.
		/// </summary>
		private String explodeTIF() 
		{
			string path = inputFilename + ".tmp";
			
			// CreateDirectory does not fail if the folder already exists.
			DirectoryInfo di = Directory.CreateDirectory(path);
						
			short totPages = axImageViewer1.GetTotalPage();

			// Exports pages 0 to n-1 as "page0.tif", "page1.tif" and so on, the names export later
			// reads.
			axImageViewer1.TIFExportPages(inputFilename, 0, (short) (totPages-1), path);

			for (short pageNum=0; pageNum < totPages; pageNum++) {
				int angle = Convert.ToInt32(aPageList[pageNum, iPageRotateIndex]);
				if (angle != 0)
				{
					String filename = Path.Combine(path, ("page" + Convert.ToInt16(pageNum).ToString() + ".tif"));

					// rotate the exported page image in place
					axImageViewer1.RemoveAllTIF();
					// Each rotated page is loaded alone, rotated with SetRotationAngle and saved
					// back under the same name.
					axImageViewer1.FileName = filename;
					axImageViewer1.LoadMultiPage(filename, 1);
					
					SetRotationAngle(0, angle);
					// The ".tif" suffix is cut because Save takes the name and the "TIF" type
					// separately.
					axImageViewer1.Save(filename.Substring(0,filename.Length-4), "TIF");
					
					axImageViewer1.RemoveAllTIF();
					axImageViewer1.FileName = null;
				}
			}

			return path;
		}

		/// <summary>
		/// Clamps the typed page to the range 1 to total, then navigates; for a 12-page file "0"
		/// becomes 1 and "99" becomes 12, each with a message.
		/// </summary>
		private void txtCurPage_Validated(object sender, System.EventArgs e)
		{
			if (inputFilename == null)
				return;
			
			// Skipped during open, when the box text is set by code.
			if (bLoading)
				return;
			
			try 
			{
				// Non-numeric or out-of-Int16 text throws here and is reported by the outer catch.
				Int16 newpage = (short)Convert.ToInt16(txtCurPage.Text);
			
				if (newpage < 1) 
				{
					MessageBox.Show(this, "Page specified is less than 1", "Error");
					txtCurPage.Text = "1";
					newpage = 1;
				} 

				if (newpage > Convert.ToInt16(txtPages.Text)) 
				{
					MessageBox.Show(this,  "Page specified is greater than number of pages in file", "Error");
					txtCurPage.Text = txtPages.Text;
					newpage = Convert.ToInt16(txtCurPage.Text);

				} 

				// Navigation errors are ignored and the current page stays.
				try 
				{
					moveToPage(newpage);

				} 
				catch(System.Exception )
				{
					// out of bounds
				}
			}
			catch (System.Exception re) 
			{
				MessageBox.Show(this, re.Message);
			}
		}

		private void menuHelpContents_Click(object sender, System.EventArgs e)
		{
			this.execDocument(Path.Combine(Application.StartupPath, @"TiffPrep.pdf"));
                     
		}

		/// <summary>
		/// Opens a file with its associated program after checking that it exists; start failures
		/// are shown, not thrown.
		/// </summary>
		private void execDocument(String file) 
		{
			if (! File.Exists(file)) 
			{
				MessageBox.Show(this, file + " does not exist", "Error");
				return;
			}

			Process Proc1 = new Process();
			
			Proc1.StartInfo.FileName = file;
			Proc1.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
			try 
			{
				Proc1.Start();
			} 
			catch(Exception ex) 
			{
				MessageBox.Show(this, ex.Message, "Error");
			}
			Proc1.Dispose();
		}

		/// <summary>
		/// Compression only applies to TIFF output, so the combo is disabled for PDF.
		/// </summary>
		private void OutputFormatChanged(object sender, System.EventArgs e)
		{
			if (rdoTIFF.Checked) {
				this.cmbOutputFormat.Enabled = true;
			} else {
				this.cmbOutputFormat.Enabled = false;
            }
            		
		}

		/// <summary>
		/// Runs on both selection and deselection; export needs only a non-empty list, while the
		/// edit buttons need a selected document.
		/// </summary>
		private void listFiles_SelectionChanged(object sender, System.Windows.Forms.ListViewItemSelectionChangedEventArgs e)
		{

			if (listFiles.Items.Count == 0) 
			{
				this.cmdRemoveDocument.Enabled = false;
				this.cmdAddPageToDocument.Enabled = false;
				this.cmdRemovePageFromDocument.Enabled = false;
				this.cmdExportDocuments.Enabled = false;
				return;
			}

			this.cmdExportDocuments.Enabled = true;

			if (listFiles.SelectedIndices.Count == 0) 
			{
				this.cmdRemoveDocument.Enabled = false;
				this.cmdAddPageToDocument.Enabled = false;
				this.cmdRemovePageFromDocument.Enabled = false;
				return;
			}

			this.cmdRemoveDocument.Enabled = true;
			this.cmdAddPageToDocument.Enabled = true;
			this.cmdRemovePageFromDocument.Enabled = true;
		}

		/// <summary>
		/// Returns a new document name, or null when a pattern dialog is not confirmed.
		/// </summary>
		private String getFilename() 
		{
			String name = null;

			// With no pattern the name is the source base plus a padded ticket, e.g.
			// "batch_004.pdf" for ticket 4 with PDF chosen.
			if (txtOutputNamePattern.TextLength == 0) 
			{
				String prefix = Path.GetFileNameWithoutExtension(inputFilename);
				name = prefix + "_" + (filenameTicket++).ToString().PadLeft(3, '0');
				if (this.rdoPDF.Checked)
					name += pdfExtension;
				if (rdoTIFF.Checked)
					name += tifExtension;
			} 
			else if (ContainsMetaCharacters(txtOutputNamePattern.Text)) 
			{
				// For a regex pattern the dialog starts with the pattern text as the name and the
				// checked format's extension added to both.
				FilenameDialog dlgFilenamePattern = new FilenameDialog();
				dlgFilenamePattern.pattern = txtOutputNamePattern.Text;
				dlgFilenamePattern.filename = txtOutputNamePattern.Text;
				if (rdoPDF.Checked) 
				{
					dlgFilenamePattern.filename += ".pdf";
					dlgFilenamePattern.pattern += ".pdf";
				}
				if (rdoTIFF.Checked) 
				{
					dlgFilenamePattern.filename += ".tif";
					dlgFilenamePattern.pattern += ".tif";
				}

				DialogResult result = dlgFilenamePattern.ShowDialog();

				if (result == DialogResult.OK) 
				{
					name = dlgFilenamePattern.filename;
				}
				
				// Abort reports an invalid expression; this and any result other than OK return
				// null.
				if (result == DialogResult.Abort) 
				{
					MessageBox.Show("Output filename pattern is not a valid regular expression.", "Invalid output filename pattern",
					                MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			} 
			else 
			{
				// A literal pattern is used as written plus the extension; if neither radio is
				// checked no extension is added.
				name = txtOutputNamePattern.Text;
				if (rdoPDF.Checked)
					name += ".pdf";
				if (rdoTIFF.Checked)
					name += tifExtension;

			    // If that name is already a list key, a ticket is added, e.g. "invoice" becomes
			    // "invoice_002.tif" when the ticket is 2.
			    if (this.listFiles.Items.ContainsKey(name)) 
			    {
		            name = txtOutputNamePattern.Text + "_" + (filenameTicket++).ToString().PadLeft(3, '0');
					if (rdoPDF.Checked)
						name += ".pdf";
					if (rdoTIFF.Checked)
						name += tifExtension;
				}
			}
			return name;
		}

		/// <summary>
		/// Null or empty text counts as literal.
		/// </summary>
		private static bool ContainsMetaCharacters(string s)
		{
			if (String.IsNullOrEmpty(s))
			    return false;
			return s.IndexOfAny(MetaChars) >= 0;
		}

		private void pictOutputFilenamePattern_Click(object sender, System.EventArgs e)
		{
            this.execDocument(Path.Combine(Application.StartupPath, @"Filename Pattern help.pdf"));
		}

		private void pictOutputFilenamePattern_DoubleClick(object sender, System.EventArgs e)
		{
            this.execDocument(Path.Combine(Application.StartupPath, @"Filename Pattern help.pdf"));
		}

		/// <summary>
		/// A pattern with metacharacters must compile as a Regex; an invalid one keeps focus and is
		/// not stored.
		/// </summary>
		private void txtOutputNamePattern_Leave(object sender, System.EventArgs e)
		{
			if (txtOutputNamePattern.TextLength > 0 && 
                ContainsMetaCharacters(txtOutputNamePattern.Text)) 
            {
				try 
				{
					new System.Text.RegularExpressions.Regex(txtOutputNamePattern.Text);
				} 
				catch (Exception )
				{
					MessageBox.Show("Output filename pattern is not a valid regular expression.", "Invalid output filename pattern",
					                MessageBoxButtons.OK, MessageBoxIcon.Hand);
					txtOutputNamePattern.Focus();
					return;
				}
			}
            // Any accepted text, including an empty one, is persisted so the next open restores
            // it.
            this.storedOutputFilenamePattern = txtOutputNamePattern.Text;
		}

	    /// <summary>
	    /// Read from the user key, then the machine key; read errors are shown and give null.
	    /// Writes go only to the user key, and only while it is open.
	    /// </summary>
	    private String storedOutputFilenamePattern 
        {
	        get  
            {
	            try 
	            {
	                String val = null;

	              if (HKCUappNexus != null)
	              {
					  val = (String) HKCUappNexus.GetValue("OutputFilenamePattern");
	              }
	              if (val == null && HKLMappNexus != null) {
				  		val = (String) HKLMappNexus.GetValue("OutputFilenamePattern");
					}
					return val;
				}
				catch (Exception e)
				{
					MessageBox.Show(e.ToString());
				}
				return null;
			}
	        
			set
            {
				if (HKCUappNexus != null)
				{
					HKCUappNexus.SetValue("OutputFilenamePattern", value);
				}
			}
		}

		/// <summary>
		/// A right-click over a listed item shows a Rename and Delete menu built anew for each
		/// click.
		/// </summary>
		private void listFiles_MouseClick(object sender, MouseEventArgs e)
		{

			if (e.Button == MouseButtons.Right)
        	{
        		MenuItem[] popupMain;

        	    MenuItem menuRename = new MenuItem("Rename");
        	    menuRename.Click += new EventHandler(this.contextRenameDocument);
        	            
        	    MenuItem menuDelete = new MenuItem("Delete");
        	    menuDelete.Click += new EventHandler(this.contextRemoveDocument);
        	    
        	    popupMain =	new MenuItem[]{menuRename, menuDelete};
        	    
        		Point pr = new Point(e.X, e.Y);

                // Hit-testing against each item's bounds keeps the menu from showing over empty
                // space.
                bool showMenu = false;
				foreach (ListViewItem li in listFiles.Items)
				{
				    if (li.Bounds.Contains(pr))
				    {
						showMenu = true;
						break;
					}
				}

				if (showMenu) {
	        		listFiles.ContextMenu = new ContextMenu(popupMain);
	        		listFiles.ContextMenu.Show(listFiles, pr);
	        		// The menu is detached after Show returns, so the list has no context menu of
	        		// its own between clicks.
	        		listFiles.ContextMenu = null;
				}
        	}
        	
		}

	    /// <summary>
	    /// Unchecking turns sending off and stores 0; checking asks for a folder and turns sending
	    /// on only if the dialog returns OK.
	    /// </summary>
	    private void menuSetDestination_Click(object sender, EventArgs e) 
		{
	        if (((MenuItem)sender).Checked) 
	        {
	            ((MenuItem)sender).Checked = false;
	            this.sendToDest = false;
	            HKCUappNexus.SetValue("sendToDest", 0);
	            return;
	        }
		    
	        this.folderBrowserDialog1.Description = "Select the destination directory.";
            this.folderBrowserDialog1.SelectedPath = overrideDestDir;

            DialogResult dr = this.folderBrowserDialog1.ShowDialog();
		    // Folder and flag are both saved as user values, the flag as a DWORD that loadSettings
		    // reads back as int.
		    if (dr == DialogResult.OK) 
		    {
		        this.overrideDestDir = folderBrowserDialog1.SelectedPath;
				HKCUappNexus.SetValue("lastDestDir", overrideDestDir);

	            ((MenuItem)sender).Checked = true;
		        this.sendToDest = true;
	            HKCUappNexus.SetValue("sendToDest", 1);
	        }
		}

		/// <summary>
		/// Same toggle as the destination menu, storing the processed folder and the move flag
		/// instead.
		/// </summary>
		private void menuSetMove_Click(object sender, EventArgs e) 
		{
	        if (((MenuItem)sender).Checked) 
	        {
	            ((MenuItem)sender).Checked = false;
	            this.moveWhenDone = false;
	            HKCUappNexus.SetValue("moveWhenDone", 0);
	            return;
	        }
		    
	        this.folderBrowserDialog1.Description = "Select the processed directory.";
            this.folderBrowserDialog1.SelectedPath = this.processedDir;

            DialogResult dr = this.folderBrowserDialog1.ShowDialog();
		    if (dr == DialogResult.OK) 
		    {
		        this.processedDir = this.folderBrowserDialog1.SelectedPath;
				HKCUappNexus.SetValue("lastDoneDir", this.processedDir);

	            ((MenuItem)sender).Checked = true;
		        this.moveWhenDone = true;
	            HKCUappNexus.SetValue("moveWhenDone", 1);
	        }

		}

	}
}
