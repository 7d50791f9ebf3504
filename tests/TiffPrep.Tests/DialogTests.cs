/*
 * Drives a visible MainForm through the Ui helper to check document naming and the smaller
 * dialogs. Each test seeds HKCU settings and opens a generated TIFF through the file dialog. It
 * then clicks controls by field name, with answers queued for the dialogs they raise. The checks
 * compare the list rows, as "name:pages", and the texts of the dialogs noted in Seen.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace TiffPrep.Tests
{
	public class DialogTests
	{
		/// <summary>
		/// The invalid-pattern test expects this twice: once after the pattern box is left, and
		/// once after New Document.
		/// </summary>
		const string invalid = "Invalid output filename pattern: Output filename pattern is not a valid regular expression.";

		[Fact]
		public void ARegularExpressionPatternNamesDocumentsThroughTheDialog()
		{
			using (Ui ui = new Ui("OutputFilenamePattern", "inv[0-9]+"))
			{
				ui.Open(Ui.MakeTif("regex.tif", 7));
				// The first name, "inv.tif", is refused and its message noted; "inv12.tif" is then
				// typed and accepted.
				ui.Click("cmdNewDocument", Ui.Names("inv.tif", "inv12.tif"));
				Assert.Equal("inv12.tif:1", ui.Documents());
				Assert.Contains("Filename: The filename does not match the pattern inv[0-9]+.tif", ui.Seen);
				ui.Get<NumericUpDown>("numPagesPerDocument").Value = 2;
				// After the one queued name, Split's next dialog is cancelled. The expected list
				// then holds one row covering pages 1 and 2.
				ui.Click("cmdSplit", Ui.Names("inv1.tif"), f => Ui.Press(f, "Cancel"));
				Assert.Equal("inv1.tif:1,2", ui.Documents());
			}
		}

		[Fact]
		public void AnInvalidPatternIsReportedAndNotStoredAValidOneIsKept()
		{
			using (Ui ui = new Ui())
			{
				string source = Ui.MakeTif("pattern.tif", 2);
				TextBox box = ui.Get<TextBox>("txtOutputNamePattern");
				ui.Open(source);
				box.Text = "inv[";
				// OnLeave is called by reflection, because no real focus change happens here.
				Ui.Call(box, "OnLeave", EventArgs.Empty);
				ui.Click("cmdNewDocument");
				// The FilenameDialog closes itself with Abort in its Load: whether the helper saw it is left out.
				Assert.Equal(new[] { invalid, invalid }, ui.Seen.Skip(1).Where(s => !s.StartsWith("Document filename:")));
				Assert.Equal("", ui.Documents());
				// The invalid pattern must not have been written to HKCU.
				using (RegistryKey k = Registry.CurrentUser.OpenSubKey(@"Software\RalraVio\TiffPrep"))
					Assert.Null(k.GetValue("OutputFilenamePattern"));
				box.Text = "inv[0-9]";
				Ui.Call(box, "OnLeave", EventArgs.Empty);
				box.Text = "";
				// The box is cleared first, so reopening must restore the stored valid pattern.
				ui.Open(source);
				Assert.Equal("inv[0-9]", box.Text);
			}
		}

		[Fact]
		public void ALiteralPatternInTheListAlreadyGetsANumber()
		{
			using (Ui ui = new Ui("OutputFilenamePattern", "inv"))
			{
				ui.Open(Ui.MakeTif("literal.tif", 3));
				ui.Click("cmdNewDocument");
				ui.Click("cmdNewDocument");
				// The second document gets "_001" because "inv.tif" is already in the list.
				Assert.Equal("inv.tif:1 inv_001.tif:2", ui.Documents());
			}
		}

		[Fact]
		public void RenameFromTheListMenuAndExportRefusesDuplicateNames()
		{
			using (Ui ui = new Ui())
			{
				ui.Open(Ui.MakeTif("rename.tif", 2));
				ui.Click("cmdSplit");
				ui.Get<ListView>("listFiles").Items[1].Selected = true;
				ui.Answers.Enqueue(Ui.Names("rename_001.tif"));
				// With the second row selected, the rename handler is called directly and answered
				// with the first row's name.
				Ui.Call(ui.Form, "contextRenameDocument", null, EventArgs.Empty);
				Assert.Equal("rename_001.tif:1 rename_001.tif:2", ui.Documents());
				ui.Click("cmdExportDocuments");
				Assert.Contains("Duplicate file names: Duplicate filenames detected:\n    rename_001.tif\nPlease rename the file(s) so they are unique.\n(You can rename a file by right-clicking on it.)", ui.Seen);
				// The refusal means no file is written to the test folder.
				Assert.False(File.Exists(Path.Combine(Ui.Dir, "rename_001.tif")));
			}
		}

		[Fact]
		public void AboutOpensAndCloses()
		{
			using (Ui ui = new Ui())
			{
				ui.Click("menuHelpAbout", f => Ui.Press(f, "OK"));
				Assert.Equal(new[] { "About TiffPrep: TiffPrep\nVersion 1.0.0\n\nRalraVio" }, ui.Seen);
				// After OK, only MainForm stays open.
				Assert.Single(Application.OpenForms);
			}
		}
	}
}
