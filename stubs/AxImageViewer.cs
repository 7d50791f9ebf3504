// Stand-in for the ActiveX image viewer AxSCRIBBLELib.AxImageViewer and its SCRIBBLELib enums, which cannot be
// had here. It holds only the members TiffPrep calls: it reads TIFF pages through System.Drawing, shows and turns
// them, and writes them through BitMiracle.LibTiff.NET. No file stays open after a call returns.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using BitMiracle.LibTiff.Classic;
using SCRIBBLELib;

namespace SCRIBBLELib
{
	public enum ImageViewerViewOption
	{
		ivScaleToBestFit,
		ivScaleToFitWindow,
		ivScaleToViewSize,
	}

	public enum TIF_COMPRESSION
	{
		icTifComp_None,
		icTifComp_LZW,
		icTifComp_CCITTFAX3,
		icTifComp_CCITTFAX4,
		icTifComp_RLE,
	}
}

namespace AxSCRIBBLELib
{
	public class AxImageViewer : System.Windows.Forms.Control, ISupportInitialize
	{
		// TIFF compression codes in the order of TIF_COMPRESSION.
		private static readonly Compression[] compressionCodes = new Compression[] {
			Compression.NONE, Compression.LZW, Compression.CCITTFAX3, Compression.CCITTFAX4, Compression.PACKBITS };

		private Bitmap page;
		private string fileName;
		private short totalPages;
		private short view;
		private double viewSize = 100;
		private readonly List<Bitmap> tifList = new List<Bitmap>();

		public AxImageViewer()
		{
			this.DoubleBuffered = true;
			this.ResizeRedraw = true;
		}

		public AxHost.State OcxState { get; set; }

		public TIF_COMPRESSION TIFCompression { get; set; }

		public short FileWidth { get; private set; }

		public short FileHeight { get; private set; }

		/// <summary>Setting no name clears the view.</summary>
		public string FileName
		{
			get { return this.fileName; }
			set
			{
				this.fileName = value;
				if (String.IsNullOrEmpty(value))
					this.ShowPage(null);
			}
		}

		public short View
		{
			get { return this.view; }
			set { this.view = value; this.Invalidate(); }
		}

		/// <summary>The scale in percent, used when View is ivScaleToViewSize.</summary>
		public double ViewSize
		{
			get { return this.viewSize; }
			set { this.viewSize = value; this.Invalidate(); }
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		public short GetTotalPage()
		{
			return this.totalPages;
		}

		/// <summary>Shows page (1-based) of file, unturned. Returns 1, or 0 when the file or page cannot be read.</summary>
		public int LoadMultiPage(string file, int page)
		{
			List<Bitmap> pages;
			int count;
			try
			{
				pages = ReadPages(file, page - 1, out count);
			}
			catch (Exception)
			{
				return 0;
			}
			if (pages.Count == 0)
				return 0;
			this.totalPages = (short)count;
			this.FileWidth = (short)pages[0].Width;
			this.FileHeight = (short)pages[0].Height;
			this.fileName = file;
			this.ShowPage(pages[0]);
			return 1;
		}

		/// <summary>Turns the shown page a quarter turn clockwise.</summary>
		public void Rotate90()
		{
			this.Turn(RotateFlipType.Rotate90FlipNone);
		}

		public void Rotate180()
		{
			this.Turn(RotateFlipType.Rotate180FlipNone);
		}

		/// <summary>Writes pages first to last (0-based) of file to folder/page{n}.tif.</summary>
		public void TIFExportPages(string file, int first, int last, string folder)
		{
			for (int n = first; n <= last; n++)
			{
				int count;
				List<Bitmap> pages = ReadPages(file, n, out count);
				WriteTIF(Path.Combine(folder, "page" + n + ".tif"), pages, TIF_COMPRESSION.icTifComp_LZW);
				pages[0].Dispose();
			}
		}

		/// <summary>Writes the shown page, as turned, to path plus the type as extension.</summary>
		public void Save(string path, string type)
		{
			WriteTIF(path + "." + type.ToLowerInvariant(), new List<Bitmap> { this.page }, TIF_COMPRESSION.icTifComp_LZW);
		}

		/// <summary>Appends every page of the file to the list that SaveTIF writes.</summary>
		public void AddTIF(string path)
		{
			int count;
			this.tifList.AddRange(ReadPages(path, -1, out count));
		}

		public void RemoveAllTIF()
		{
			foreach (Bitmap b in this.tifList)
				b.Dispose();
			this.tifList.Clear();
		}

		/// <summary>Writes the listed pages, in order, as one TIFF compressed as TIFCompression says.</summary>
		public void SaveTIF(string path)
		{
			WriteTIF(path, this.tifList, this.TIFCompression);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (this.page == null)
				return;
			Rectangle r = this.ClientRectangle;
			if (this.view != (short)ImageViewerViewOption.ivScaleToFitWindow)
			{
				double scale = this.viewSize / 100;
				if (this.view == (short)ImageViewerViewOption.ivScaleToBestFit)
					scale = Math.Min((double)r.Width / this.page.Width, (double)r.Height / this.page.Height);
				r = new Rectangle(0, 0, (int)(this.page.Width * scale), (int)(this.page.Height * scale));
			}
			e.Graphics.DrawImage(this.page, r);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.ShowPage(null);
				this.RemoveAllTIF();
			}
			base.Dispose(disposing);
		}

		private void ShowPage(Bitmap bitmap)
		{
			if (this.page != null)
				this.page.Dispose();
			this.page = bitmap;
			this.Invalidate();
		}

		private void Turn(RotateFlipType how)
		{
			if (this.page == null)
				return;
			this.page.RotateFlip(how);
			this.Invalidate();
		}

		/// <summary>
		/// Copies page index (0-based) of the file, or every page when index is -1, into memory, and tells the
		/// file's page count. The list holds no page when index is past the last.
		/// </summary>
		private static List<Bitmap> ReadPages(string file, int index, out int count)
		{
			using (Image img = Image.FromStream(new MemoryStream(File.ReadAllBytes(file))))
			{
				count = img.GetFrameCount(FrameDimension.Page);
				List<Bitmap> pages = new List<Bitmap>(count);
				for (int i = 0; i < count; i++)
				{
					if (index != -1 && i != index)
						continue;
					img.SelectActiveFrame(FrameDimension.Page, i);
					Bitmap b = new Bitmap(img);
					if (img.HorizontalResolution > 0)
						b.SetResolution(img.HorizontalResolution, img.VerticalResolution);
					pages.Add(b);
				}
				return pages;
			}
		}

		/// <summary>
		/// Writes the pages as one TIFF. A page that is all black and white, and every page under CCITT, is
		/// written with one bit a pixel (darker than mid-grey is black); any other page as 8-bit RGB.
		/// </summary>
		private static void WriteTIF(string path, List<Bitmap> pages, TIF_COMPRESSION compression)
		{
			bool ccitt = compression == TIF_COMPRESSION.icTifComp_CCITTFAX3 || compression == TIF_COMPRESSION.icTifComp_CCITTFAX4;
			using (Tiff tif = Tiff.Open(path, "w"))
			{
				if (tif == null)
					throw new IOException("Cannot write " + path);
				for (int p = 0; p < pages.Count; p++)
				{
					Bitmap b = pages[p];
					int[] argb = new int[b.Width * b.Height];
					BitmapData data = b.LockBits(new Rectangle(0, 0, b.Width, b.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
					for (int y = 0; y < b.Height; y++)
						Marshal.Copy(data.Scan0 + y * data.Stride, argb, y * b.Width, b.Width);
					b.UnlockBits(data);
					bool bilevel = ccitt || Array.TrueForAll(argb, c => (c & 0xFFFFFF) == 0 || (c & 0xFFFFFF) == 0xFFFFFF);

					tif.SetField(TiffTag.SUBFILETYPE, FileType.PAGE);
					tif.SetField(TiffTag.PAGENUMBER, p, pages.Count);
					tif.SetField(TiffTag.IMAGEWIDTH, b.Width);
					tif.SetField(TiffTag.IMAGELENGTH, b.Height);
					tif.SetField(TiffTag.BITSPERSAMPLE, bilevel ? 1 : 8);
					tif.SetField(TiffTag.SAMPLESPERPIXEL, bilevel ? 1 : 3);
					tif.SetField(TiffTag.PHOTOMETRIC, bilevel ? Photometric.MINISWHITE : Photometric.RGB);
					tif.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
					tif.SetField(TiffTag.COMPRESSION, compressionCodes[(int)compression]);
					tif.SetField(TiffTag.ROWSPERSTRIP, b.Height);
					if (b.HorizontalResolution > 0)
					{
						tif.SetField(TiffTag.XRESOLUTION, b.HorizontalResolution);
						tif.SetField(TiffTag.YRESOLUTION, b.VerticalResolution);
						tif.SetField(TiffTag.RESOLUTIONUNIT, ResUnit.INCH);
					}

					byte[] row = new byte[bilevel ? (b.Width + 7) / 8 : b.Width * 3];
					for (int y = 0; y < b.Height; y++)
					{
						Array.Clear(row, 0, row.Length);
						for (int x = 0; x < b.Width; x++)
						{
							int c = argb[y * b.Width + x];
							int r = (c >> 16) & 0xFF, g = (c >> 8) & 0xFF, bl = c & 0xFF;
							if (!bilevel)
							{
								row[x * 3] = (byte)r;
								row[x * 3 + 1] = (byte)g;
								row[x * 3 + 2] = (byte)bl;
							}
							else if (r * 299 + g * 587 + bl * 114 < 128000)
								row[x / 8] |= (byte)(0x80 >> (x % 8));
						}
						tif.WriteScanline(row, y);
					}
					tif.WriteDirectory();
				}
			}
		}
	}
}
