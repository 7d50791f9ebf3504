/*
 * Exercises the main window through a Ui helper in xUnit facts. Each test opens a generated
 * multi-page TIF, clicks buttons or sets controls by name, then checks text boxes, the displayed
 * page from Shown(), the documents list, messages gathered in Seen, and files written under
 * Ui.Dir. Generated pages grow one pixel wider per page, so page n shows as (30+n)x50, which lets
 * an assertion tell which page is on screen and whether a turn swapped its sides. Each Ui sits in
 * a using block, so it is disposed even when an assertion throws.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace TiffPrep.Tests
{
	public class ViewerTests
	{
		[Fact]
		public void OpenShowsTheFirstPageOfATifAndRefusesOtherFiles()
		{
			using (Ui ui = new Ui())
			{
				ui.Open(Ui.MakeTif("open.tif", 7));
				// Seven pages, page 1 current, and page 1 is 31 pixels wide, so the joined header
				// reads "7 1 31x50".
				Assert.Equal("7 1 31x50", ui.Text("txtPages") + " " + ui.Text("txtCurPage") + " " + ui.Text("txtImageSize"));
				Assert.Equal("31x50TL", ui.Shown());
				Assert.True(ui.Get<GroupBox>("grpComposition").Enabled);

				// The first file has a .tif name but holds text, so loading fails. The second is a
				// real TIF renamed to .png and is refused by name alone. The two distinct messages
				// keep the cases apart.
				File.WriteAllText(Path.Combine(Ui.Dir, "broken.tif"), "no image");
				File.Copy(Path.Combine(Ui.Dir, "open.tif"), Path.Combine(Ui.Dir, "open.png"));
				ui.Open(Path.Combine(Ui.Dir, "broken.tif"));
				ui.Open(Path.Combine(Ui.Dir, "open.png"));
				Assert.Contains(": Failed to open: " + Path.Combine(Ui.Dir, "broken.tif"), ui.Seen);
				Assert.Contains(": Not a TIF file: " + Path.Combine(Ui.Dir, "open.png"), ui.Seen);
				// The earlier successful open enabled the group, so this shows that the failed
				// opens leave it disabled.
				Assert.False(ui.Get<GroupBox>("grpComposition").Enabled);
			}
		}

		[Fact]
		public void NavigationButtonsAndATypedPageMoveThroughTheFile()
		{
			using (Ui ui = new Ui())
			{
				ui.Open(Ui.MakeTif("nav.tif", 7));
				TextBox page = ui.Get<TextBox>("txtCurPage");
				// A typed page only takes effect on the Enter key, so the helper sets the text and
				// then raises OnKeyUp through Ui.Call.
				Action<string> type = s => { page.Text = s; Ui.Call(page, "OnKeyUp", new KeyEventArgs(Keys.Enter)); };
				ui.Click("cmdBMNext");
				Assert.Equal("2 32x50TL", page.Text + " " + ui.Shown());
				ui.Click("cmdBMLast");
				// Next on the last page is expected to stay on page 7. The same holds for Prev on
				// page 1 below.
				ui.Click("cmdBMNext");
				Assert.Equal("7 37x50TL", page.Text + " " + ui.Shown());
				ui.Click("cmdBMPrev");
				Assert.Equal("6 36x50TL", page.Text + " " + ui.Shown());
				ui.Click("cmdBMFirst");
				ui.Click("cmdBMPrev");
				Assert.Equal("1 31x50TL", page.Text + " " + ui.Shown());
				type("4");
				Assert.Equal("4 34x50TL", page.Text + " " + ui.Shown());
				// Out-of-range pages clamp: 0 goes to page 1 and 9 goes to page 7, and each logs
				// one of the two errors checked at Seen positions 1 and 2.
				type("0");
				Assert.Equal("1 31x50TL", page.Text + " " + ui.Shown());
				type("9");
				Assert.Equal("7 37x50TL", page.Text + " " + ui.Shown());
				Assert.Equal(new[] { "Error: Page specified is less than 1", "Error: Page specified is greater than number of pages in file" }, ui.Seen.GetRange(1, 2));
			}
		}

		[Fact]
		public void ViewSizeSetsTheViewersScale()
		{
			using (Ui ui = new Ui())
			{
				ui.Open(Ui.MakeTif("zoom.tif", 1));
				Control viewer = ui.Get<Control>("axImageViewer1");
				ui.Get<ComboBox>("cmbZoom").SelectedIndex = 4;
				Assert.Equal("2 50", Ui.Prop(viewer, "View") + " " + Ui.Prop(viewer, "ViewSize"));
				ui.Get<ComboBox>("cmbZoom").SelectedIndex = 11;
				Assert.Equal("1", Ui.Prop(viewer, "View").ToString());
			}
		}

		[Fact]
		public void TurnsAreReplayedWhenAPageIsShownAgainAndExported()
		{
			using (Ui ui = new Ui())
			{
				string source = Ui.MakeTif("turn.tif", 3);
				ui.Open(source);
				// A right turn swaps page 1 from 31x50 to 50x31. Page 2 gets a flip and page 3
				// gets a left turn plus a flip, which leaves it at 50x33TR.
				ui.Click("cmdRotateRight");
				Assert.Equal("50x31TR", ui.Shown());
				ui.Click("cmdBMNext");
				ui.Click("cmdRotateFlip");
				ui.Click("cmdBMNext");
				ui.Click("cmdRotateLeft");
				ui.Click("cmdRotateFlip");
				Assert.Equal("50x33TR", ui.Shown());
				// Going back to pages 1 and 2 shows the turns again, so each page keeps its own
				// stored turns.
				ui.Click("cmdBMFirst");
				Assert.Equal("50x31TR", ui.Shown());
				ui.Click("cmdBMNext");
				Assert.Equal("32x50BR", ui.Shown());

				ui.Get<ComboBox>("cmbOutputFormat").SelectedIndex = 0;
				// Two pages per document puts pages 1–2 in turn_001 and page 3 in turn_002, and
				// the exported pages carry the same turns.
				ui.Get<NumericUpDown>("numPagesPerDocument").Value = 2;
				ui.Click("cmdSplit");
				ui.Click("cmdExportDocuments");
				Assert.Equal("50x31TR 32x50BR c5", Ui.Pages(Path.Combine(Ui.Dir, "turn_001.tif")));
				Assert.Equal("50x33TR c5", Ui.Pages(Path.Combine(Ui.Dir, "turn_002.tif")));
				Assert.Contains("Processing Result: Processing complete.\n\n2 files were created in:\n    " + Ui.Dir, ui.Seen);
				// The source's .tmp folder must be gone after export, and the view returns to page
				// 1 with its turn still applied.
				Assert.False(Directory.Exists(source + ".tmp"));
				Assert.Equal("1 50x31TR", ui.Text("txtCurPage") + " " + ui.Shown());
			}
		}

		[Fact]
		public void DocumentsAreComposedPageByPage()
		{
			using (Ui ui = new Ui())
			{
				ui.Open(Ui.MakeTif("doc.tif", 4));
				// New Document takes the current page and moves on, and Add Page does the same, so
				// the result is pages 1 and 2 with page 3 now current.
				ui.Click("cmdNewDocument");
				ui.Click("cmdAddPageToDocument");
				Assert.Equal("doc_001.tif:1,2", ui.Documents());
				Assert.Equal("3", ui.Text("txtCurPage"));
				ui.Click("cmdBMPrev");
				ui.Click("cmdAddPageToDocument");
				ui.Click("cmdRemovePageFromDocument");
				Assert.Equal("doc_001.tif:1", ui.Documents());
				ui.Click("cmdRemovePageFromDocument");
				Assert.Equal(new[] { "Add Page: Page 2 is already included in the current document", "Remove Page: Page 2 does not exist in current document" }, ui.Seen.GetRange(1, 2));
				// This document starts at page 2 and moves to 3. Prev then returns to 2, whose
				// removal leaves doc_002 empty.
				ui.Click("cmdNewDocument");
				Assert.Equal("doc_001.tif:1 doc_002.tif:2", ui.Documents());
				ui.Click("cmdBMPrev");
				ui.Click("cmdRemovePageFromDocument");
				ui.Click("cmdExportDocuments");
				Assert.Equal("doc_001.tif:1 doc_002.tif: 2 32x50TL", ui.Documents() + " " + ui.Text("txtCurPage") + " " + ui.Shown());
				Assert.Contains("Empty document: doc_002.tif has no pages.\nPlease add pages to it or remove it.", ui.Seen);
				// A single empty document stops the whole export, so doc_001 is not written
				// either.
				Assert.False(File.Exists(Path.Combine(Ui.Dir, "doc_001.tif")));
				ui.Click("cmdRemoveDocument");
				ui.Click("cmdRemoveDocument");
				Assert.Equal("", ui.Documents());
				Assert.False(ui.Get<Button>("cmdExportDocuments").Enabled);
			}
		}

		[Fact]
		public void SplitMakesDocumentsOfNPages()
		{
			using (Ui ui = new Ui())
			{
				ui.Open(Ui.MakeTif("split.tif", 7));
				// Seven pages in groups of three gives 3, 3 and 1.
				ui.Get<NumericUpDown>("numPagesPerDocument").Value = 3;
				ui.Click("cmdSplit");
				Assert.Equal("split_001.tif:1,2,3 split_002.tif:4,5,6 split_003.tif:7", ui.Documents());
			}
		}

		[Fact]
		public void ExportToPdfGoesThroughTiff2pdf()
		{
			// The PDF test runs ExportToPdf through Ui.InChild rather than calling it directly.
			Ui.InChild(ExportToPdf);
		}

		public static void ExportToPdf()
		{
			using (Ui ui = new Ui())
			{
				ui.Open(Ui.MakeTif("pdf.tif", 2));
				ui.Get<RadioButton>("rdoPDF").Checked = true;
				ui.Get<NumericUpDown>("numPagesPerDocument").Value = 2;
				ui.Click("cmdSplit");
				ui.Click("cmdExportDocuments");
				Assert.StartsWith("%PDF", File.ReadAllText(Path.Combine(Ui.Dir, "pdf_001.pdf")));
				Assert.Contains("/Count 2", File.ReadAllText(Path.Combine(Ui.Dir, "pdf_001.pdf")));
				// The PDF holds both pages, and no TIF with the same base name remains beside it.
				Assert.False(File.Exists(Path.Combine(Ui.Dir, "pdf_001.tif")));
			}
		}

		[Fact]
		public void ExportGoesToTheDestinationAndMovesTheSource()
		{
			string dest = Directory.CreateDirectory(Path.Combine(Ui.Dir, "dest")).FullName;
			string done = Directory.CreateDirectory(Path.Combine(Ui.Dir, "done")).FullName;
			// The extra constructor arguments pair lastDestDir and lastDoneDir with the two
			// folders just created.
			using (Ui ui = new Ui("lastDestDir", dest, "lastDoneDir", done))
			{
				// Each menu opens a form, which the callback answers by pressing OK.
				ui.Click("menuSetDestination", f => Ui.Press(f, "OK"));
				ui.Click("menuSetMove", f => Ui.Press(f, "OK"));
				ui.Open(Ui.MakeTif("move.tif", 2));
				ui.Click("cmdNewDocument");
				ui.Click("cmdExportDocuments");
				Assert.Equal("31x50TL c4", Ui.Pages(Path.Combine(dest, "move_001.tif")));
				Assert.True(File.Exists(Path.Combine(done, "move.tif")));
				Assert.False(File.Exists(Path.Combine(Ui.Dir, "move.tif")));
				Assert.Contains("Processing Result: Processing complete.\n\n1 file was created in:\n    " + dest, ui.Seen);
				// After this second click, which has no callback, the stored settings are expected
				// to read sendToDest 1 and moveWhenDone 0.
				ui.Click("menuSetMove");
				using (RegistryKey k = Registry.CurrentUser.OpenSubKey(@"Software\RalraVio\TiffPrep"))
					Assert.Equal("1 0", k.GetValue("sendToDest") + " " + k.GetValue("moveWhenDone"));
			}
		}

		[Fact]
		public void CloseEmptiesTheWindow()
		{
			using (Ui ui = new Ui())
			{
				ui.Open(Ui.MakeTif("close.tif", 2));
				ui.Click("cmdNewDocument");
				ui.Click("menuFileClose");
				// Closing clears the page count, the image group text and the documents list. It
				// also disables navigation and leaves the viewer with no FileName.
				Assert.Equal("", ui.Text("txtPages") + ui.Text("grpImg") + ui.Documents());
				Assert.False(ui.Get<GroupBox>("grpNavigation").Enabled);
				Assert.Null(Ui.Prop(ui.Get<Control>("axImageViewer1"), "FileName"));
			}
		}
	}
}
