using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BitMiracle.LibTiff.Classic;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TiffPrep.Tests
{
	/// <summary>
	/// One MainForm as the program shows it, behind the licence check, with a registry of the run's own. Every
	/// modal dialog is answered from a timer: with the next queued answer, or else closed; each is noted in Seen.
	/// </summary>
	public class Ui : IDisposable
	{
		const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
		public static readonly string Dir;
		public readonly MainForm Form;
		public readonly List<string> Seen = new List<string>();
		public readonly Queue<Action<Form>> Answers = new Queue<Action<Form>>();
		readonly HashSet<Form> answering = new HashSet<Form>();
		readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };

		static Ui()
		{
			Dir = Path.Combine(Path.GetTempPath(), "tiffprep-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Dir);
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Dir, "registry"));
			Call(typeof(MainForm), "Main", new object[] { new[] { "install" } });
			AppDomain.CurrentDomain.ProcessExit += (s, e) => Registry.CurrentUser.DeleteSubKeyTree(@"Software\RalraVio", false);
		}

		/// <param name="settings">HKCU values to hold when MainForm starts.</param>
		public Ui(params object[] settings)
		{
			Registry.CurrentUser.DeleteSubKeyTree(@"Software\RalraVio", false);
			using (RegistryKey k = Registry.CurrentUser.CreateSubKey(@"Software\RalraVio\TiffPrep"))
			{
				k.SetValue("defaultImageFileFormat", "tif");
				for (int i = 0; i < settings.Length; i += 2)
					k.SetValue((string)settings[i], settings[i + 1]);
			}
			this.Form = new MainForm();
			this.Form.Load -= (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), this.Form, "Form1_Load");
			this.Form.Show();
			this.Get<ComboBox>("cmbZoom").SelectedIndex = 10;
			this.Get<ComboBox>("cmbOutputFormat").SelectedIndex = 2;
			this.timer.Tick += this.Answer;
			this.timer.Start();
		}

		/// <summary>
		/// Runs a test in a child process started from the test's own folder, where Application.StartupPath finds what
		/// the build puts beside TiffPrep.exe (help documents, tiff2pdf.exe); under the test host it is the host's folder.
		/// </summary>
		public static void InChild(Action test)
		{
			if (Path.GetFileName(Application.ExecutablePath) == "TiffPrep.Tests.exe")
			{
				test();
				return;
			}
			string args = "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TiffPrep.Tests.exe") + "\" " + test.Method.DeclaringType.FullName + " " + test.Method.Name;
			using (Process p = Process.Start(new ProcessStartInfo("mono", args) { UseShellExecute = false, RedirectStandardOutput = true }))
			{
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				Assert.True(p.ExitCode == 0, output);
			}
		}

		public static int Main(string[] args)
		{
			try
			{
				Type.GetType(args[0]).GetMethod(args[1]).Invoke(null, null);
				return 0;
			}
			catch (TargetInvocationException e)
			{
				Console.WriteLine(e.InnerException);
				return 1;
			}
		}

		public static object Call(object target, string method, params object[] args)
		{
			Type t = target as Type ?? target.GetType();
			return t.GetMethod(method, Any).Invoke(target is Type ? null : target, args);
		}

		public static object Prop(object target, string property)
		{
			return target.GetType().GetProperty(property).GetValue(target);
		}

		public T Get<T>(string field)
		{
			return (T)typeof(MainForm).GetField(field, Any).GetValue(this.Form);
		}

		/// <summary>Clicks a button or menu item of MainForm, the queued answers ready for its dialogs.</summary>
		public void Click(string name, params Action<Form>[] answers)
		{
			foreach (Action<Form> a in answers)
				this.Answers.Enqueue(a);
			object c = this.Get<object>(name);
			if (c is MenuItem)
				((MenuItem)c).PerformClick();
			else
				((Button)c).PerformClick();
		}

		/// <summary>File > Open of path through the file dialog.</summary>
		public void Open(string path)
		{
			this.Click("menuFileOpen", f =>
			{
				Find<ComboBox>(f, c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
				// Mono's file dialog fills its list in the background: Open pressed before that hangs.
				for (int i = 0; i < 10; i++)
				{
					Thread.Sleep(50);
					Application.DoEvents();
				}
				Press(f, "Open");
			});
		}

		/// <summary>The page the viewer shows, as "WxH" and the corner of its black square.</summary>
		public string Shown()
		{
			Control viewer = this.Get<Control>("axImageViewer1");
			Bitmap b = (Bitmap)viewer.GetType().GetField("page", Any).GetValue(viewer);
			Func<int, int, bool> black = (x, y) => b.GetPixel(x, y).R < 128;
			return b.Width + "x" + b.Height + Corner(b.Width, b.Height, black);
		}

		static string Corner(int w, int h, Func<int, int, bool> black)
		{
			return black(0, 0) ? "TL" : black(w - 1, 0) ? "TR" : black(w - 1, h - 1) ? "BR" : "BL";
		}

		public string Text(string control)
		{
			return this.Get<Control>(control).Text;
		}

		/// <summary>The list's rows, as "name:pages".</summary>
		public string Documents()
		{
			return String.Join(" ", this.Get<ListView>("listFiles").Items.Cast<ListViewItem>().Select(i => i.Text + ":" + i.SubItems[1].Text));
		}

		public static T Find<T>(Control parent, Func<T, bool> match) where T : Control
		{
			foreach (Control c in parent.Controls)
			{
				T found = c is T && match((T)c) ? (T)c : Find(c, match);
				if (found != null)
					return found;
			}
			return null;
		}

		public static void Press(Form f, string button)
		{
			Find<Button>(f, b => b.Text == button).PerformClick();
		}

		/// <summary>An answer to a FilenameDialog: each name typed in turn, then OK.</summary>
		public static Action<Form> Names(params string[] names)
		{
			return f =>
			{
				foreach (string n in names)
				{
					Find<TextBox>(f, t => !t.ReadOnly).Text = n;
					Press(f, "OK");
				}
			};
		}

		void Answer(object sender, EventArgs e)
		{
			Form top = Application.OpenForms.Cast<Form>().LastOrDefault();
			if (top == null || top == this.Form || !top.Visible || !this.answering.Add(top))
				return;
			FieldInfo text = top.GetType().GetField("msgbox_text", Any);
			this.Seen.Add(top.Text + ": " + (text != null ? text.GetValue(top) : Describe(top)));
			Action<Form> answer = text == null && this.Answers.Count > 0 ? this.Answers.Dequeue() : f => f.Close();
			// A form still open after its answer, or shown again, is answered again.
			top.BeginInvoke((MethodInvoker)(() => { answer(top); this.answering.Remove(top); }));
		}

		static string Describe(Control c)
		{
			return String.Join(" ", c.Controls.Cast<Control>().Select(x => x is Label ? x.Text : Describe(x)).Where(s => s.Length > 0));
		}

		public void Dispose()
		{
			this.timer.Dispose();
			this.Form.Dispose();
		}

		/// <summary>Writes a bilevel TIFF of n pages: page k is (30 + k) x 50 with a black square in its top-left corner.</summary>
		public static string MakeTif(string name, int n)
		{
			string path = Path.Combine(Dir, name);
			using (Tiff t = Tiff.Open(path, "w"))
				for (int k = 1; k <= n; k++)
				{
					t.SetField(TiffTag.IMAGEWIDTH, 30 + k);
					t.SetField(TiffTag.IMAGELENGTH, 50);
					t.SetField(TiffTag.BITSPERSAMPLE, 1);
					t.SetField(TiffTag.SAMPLESPERPIXEL, 1);
					t.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISWHITE);
					for (int y = 0; y < 50; y++)
						t.WriteScanline(new byte[] { (byte)(y < 5 ? 0xF8 : 0), 0, 0, 0, 0 }, y);
					t.WriteDirectory();
				}
			return path;
		}

		/// <summary>Each page of a TIFF as "WxH" and the corner of its black square, then the compression.</summary>
		public static string Pages(string path)
		{
			List<string> pages = new List<string>();
			using (Tiff t = Tiff.Open(path, "r"))
			{
				do
				{
					int w = t.GetField(TiffTag.IMAGEWIDTH)[0].ToInt(), h = t.GetField(TiffTag.IMAGELENGTH)[0].ToInt();
					int[] px = new int[w * h];
					t.ReadRGBAImageOriented(w, h, px, BitMiracle.LibTiff.Classic.Orientation.TOPLEFT);
					Func<int, int, bool> black = (x, y) => (px[y * w + x] & 0xFF) < 128;
					pages.Add(w + "x" + h + Corner(w, h, black));
				} while (t.ReadDirectory());
				pages.Add("c" + t.GetField(TiffTag.COMPRESSION)[0].ToInt());
			}
			return String.Join(" ", pages);
		}
	}
}
