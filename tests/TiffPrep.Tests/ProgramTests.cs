/*
 * Checks start-up behaviour: the install argument creates the machine keys, settings are read from
 * HKCU before HKLM, and a locked format forces the default format and stored pattern. Help and
 * licence tests run in a child process so that Application.StartupPath is the test folder.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace TiffPrep.Tests
{
	public class ProgramTests
	{
		[Fact]
		public void InstallCreatesTheKeys()
		{
			// The machine tree is deleted first, so Main with "install" must create it again.
			Registry.LocalMachine.OpenSubKey("Software", true).DeleteSubKeyTree("RalraVio");
			Ui.Call(typeof(MainForm), "Main", new object[] { new[] { "install" } });
			using (RegistryKey k = Registry.LocalMachine.OpenSubKey(@"Software\RalraVio\TiffPrep\ActiveLock"))
				Assert.Equal("Created by installer", k.GetValue(null));
		}

		[Fact]
		public void SettingsAreReadAtStartFromHkcuBeforeHklm()
		{
			// These are name/value pairs, written to HKLM one pair at a time.
			object[] machine = { "defaultImageFileFormat", "pdf", "imageFormatIsLocked", 1, "lastDestDir", "/lm/dest", "lastDoneDir", "/lm/done", "moveWhenDone", 1, "sendToDest", 1 };
			using (RegistryKey k = Registry.LocalMachine.OpenSubKey(@"Software\RalraVio\TiffPrep", true))
				try
				{
					for (int i = 0; i < machine.Length; i += 2)
						k.SetValue((string)machine[i], machine[i + 1]);
					using (Ui ui = new Ui("lastDestDir", "/cu/dest", "sendToDest", 0))
					{
						// HKCU supplies tif, /cu/dest and sendToDest 0, and HKLM supplies the
						// rest. This gives "TIF True /cu/dest /lm/done True False".
						Assert.Equal("TIF True /cu/dest /lm/done True False", String.Join(" ", ui.Get<object>("defaultImageFormat"), ui.Get<bool>("imageFormatIsLocked"),
							ui.Get<string>("overrideDestDir"), ui.Get<string>("processedDir"), ui.Get<bool>("moveWhenDone"), ui.Get<bool>("sendToDest")));
						// The menu checks follow moveWhenDone 1 from HKLM and sendToDest 0 from
						// HKCU.
						Assert.True(ui.Get<MenuItem>("menuSetMove").Checked);
						Assert.False(ui.Get<MenuItem>("menuSetDestination").Checked);
					}
				}
				finally
				{
					// The HKLM values are removed even when an assertion fails, so later tests do
					// not read them.
					for (int i = 0; i < machine.Length; i += 2)
						k.DeleteValue((string)machine[i]);
				}
		}

		[Fact]
		public void ALockedFormatForcesTheDefaultFormatAndTheStoredPattern()
		{
			using (Ui ui = new Ui("defaultImageFileFormat", "pdf", "imageFormatIsLocked", 1, "OutputFilenamePattern", "inv"))
			{
				// TIFF is picked by hand before Open, so the check after Open shows the lock
				// forcing PDF back.
				ui.Get<RadioButton>("rdoTIFF").Checked = true;
				ui.Open(Ui.MakeTif("lock.tif", 1));
				Assert.True(ui.Get<RadioButton>("rdoPDF").Checked);
				Assert.Equal("inv", ui.Text("txtOutputNamePattern"));
				Assert.False(ui.Get<GroupBox>("grpFormat").Enabled);
				Assert.True(ui.Get<GroupBox>("grpNavigation").Enabled);
			}
		}

		[Fact]
		public void HelpContentsFindsTheGuideBesideTheProgram()
		{
			// A child process is used so that StartupPath is the folder where the help guide sits.
			Ui.InChild(HelpContents);
		}

		public static void HelpContents()
		{
			using (Ui ui = new Ui())
			{
				ui.Click("menuHelpContents");
				Assert.True(File.Exists(Path.Combine(Application.StartupPath, "TiffPrep.pdf")));
				Assert.DoesNotContain(ui.Seen, s => s.Contains("does not exist"));
			}
		}

		[Fact]
		public void WithoutALicenceTheProgramEnds()
		{
			Ui.InChild(Licence);
		}

		public static void Licence()
		{
			using (Ui ui = new Ui())
			{
				// A fresh MainForm is made because the Ui's own form has its Form1_Load handler
				// removed; this one runs the full start, licence check included.
				MainForm form = new MainForm();
				// Application.Run returns only when the message loop ends, here after the licence
				// dialog is closed.
				Application.Run(form);
				Assert.StartsWith("TiffPrep Licence: TiffPrep is not licensed.", ui.Seen[0]);
				Assert.True(form.IsDisposed);
			}
		}
	}
}
