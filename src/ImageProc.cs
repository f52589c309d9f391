/*
 * Image helpers for resizing and JPEG output. resizeImageAndSaveThreeCopies decodes a source file
 * once and hands the bitmap to saveResized for up to three sizes. saveResized scales the bitmap
 * and writes it through SaveImageAsJPEG, which opens the target file. SaveImageAsJPEGToStream then
 * encodes it with the system JPEG encoder at the given quality.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Album_Manager
{
	public class ImageProc
	{
		public enum TernaryRasterOperations : uint
		{
			SRCCOPY = 0x00CC0020
		}

		[DllImport("gdi32.dll")]
		public static extern bool BitBlt(IntPtr hdc, int nXDest, int nYDest, int nWidth, int nHeight,
			IntPtr hdcSrc, int nXSrc, int nYSrc, TernaryRasterOperations dwRop);

		/// <summary>
		/// Reads src once and writes a JPEG for each destination that is not null, scaled to fit
		/// inside its width x height with the aspect ratio kept and never enlarged.
		/// </summary>
		public static void resizeImageAndSaveThreeCopies(string src,
			string smallPath, UInt32 smallWidth, UInt32 smallHeight,
			string normalPath, UInt32 normalWidth, UInt32 normalHeight,
			string largePath, UInt32 largeWidth, UInt32 largeHeight,
			UInt32 quality)
		{
			Bitmap image;
			using (FileStream fs = new FileStream(src, FileMode.Open, FileAccess.Read))
			{
				image = new Bitmap(fs);
			}
			// The finally disposes the decoded bitmap even when a save throws; the copies after
			// the failing one are then not written.
			try
			{
				saveResized(image, smallPath, smallWidth, smallHeight, quality);
				saveResized(image, normalPath, normalWidth, normalHeight, quality);
				saveResized(image, largePath, largeWidth, largeHeight, quality);
			}
			finally
			{
				image.Dispose();
			}
		}

		private static void saveResized(Image image, string path, UInt32 width, UInt32 height, UInt32 quality)
		{
			// A null path skips that size.
			if (path == null) return;

			// Capped at 1.0 so images are never enlarged. A 4000x3000 image into 200x200 gives
			// min(0.05, 0.0667) = 0.05, so 200x150. A 150x100 source stays 150x100.
			double scale = Math.Min(1.0, Math.Min((double)width / image.Width, (double)height / image.Height));
			// Math.Max keeps each side at least 1 pixel: 5000x10 at scale 0.02 would otherwise
			// round its height to 0.
			int newWidth = Math.Max(1, (int)Math.Round(image.Width * scale));
			int newHeight = Math.Max(1, (int)Math.Round(image.Height * scale));

			using (Bitmap resized = new Bitmap(newWidth, newHeight))
			{
				using (Graphics g = Graphics.FromImage(resized))
				{
					g.InterpolationMode = InterpolationMode.HighQualityBicubic;
					g.DrawImage(image, 0, 0, newWidth, newHeight);
				}
				SaveImageAsJPEG(resized, path, (int)quality);
			}
		}

		public static void SaveImageAsJPEG(Image image, string filename, int quality)
		{
			// FileMode.Create overwrites an existing file.
			using (FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write))
			{
				SaveImageAsJPEGToStream(image, fs, quality);
			}
		}

		public static void SaveImageAsJPEGToStream(Image image, Stream stream, int quality)
		{
			ImageCodecInfo jpegCodec = null;
			foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageEncoders())
			{
				// Keeps the last encoder whose MIME type is image/jpeg.
				if (codec.MimeType == "image/jpeg") jpegCodec = codec;
			}
			EncoderParameters parameters = new EncoderParameters(1);
			// The JPEG quality parameter runs from 0 to 100; the album thumbnail form passes 10 to
			// 100 from its track bar.
			parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)quality);
			image.Save(stream, jpegCodec, parameters);
		}
	}
}
