// Stand-in for the Flash player's ActiveX control (AxShockwaveFlashObjects) and the playflv.swf movie
// it runs, neither of which exists here. Given movieURL "<FLV path>|noplay" it reads the FLV's
// onMetaData, sets movieWidth, movieHeight and bitrate, raises FSCommand "moviesize" and paints a
// plain frame of the movie's size where the video would show. It decodes no video.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace AxShockwaveFlashObjects
{
	public delegate void _IShockwaveFlashEvents_FSCommandEventHandler(object sender, _IShockwaveFlashEvents_FSCommandEvent e);

	public class _IShockwaveFlashEvents_FSCommandEvent
	{
		public string command;
		public string args;

		public _IShockwaveFlashEvents_FSCommandEvent(string command, string args)
		{
			this.command = command;
			this.args = args;
		}
	}

	public class AxShockwaveFlash : Control, ISupportInitialize
	{
		public AxHost.State OcxState;
		public event _IShockwaveFlashEvents_FSCommandEventHandler FSCommand;

		private Hashtable variables = new Hashtable();
		private Size frame = Size.Empty;

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		/// <summary>
		/// The movie's part is played by this control itself, so there is nothing to load.
		/// </summary>
		public void LoadMovie(int layer, string url)
		{
		}

		public string GetVariable(string name)
		{
			return variables[name] as string;
		}

		public void SetVariable(string name, string value)
		{
			variables[name] = value;
			if (name == "closeMovie")
			{
				Rewind();
			}
			else if (name == "movieURL")
			{
				Rewind();
				OpenMovie(value.Split('|')[0]);
			}
		}

		public void Rewind()
		{
			frame = Size.Empty;
			Invalidate();
		}

		private void OpenMovie(string path)
		{
			Hashtable meta;
			try
			{
				meta = ReadMetaData(path);
			}
			catch (IOException)
			{
				// The player shows nothing for a file it cannot read.
				return;
			}
			if (!meta.ContainsKey("width") || !meta.ContainsKey("height") || !meta.ContainsKey("videodatarate"))
			{
				return;
			}
			frame = new Size((int)Math.Round((double)meta["width"]), (int)Math.Round((double)meta["height"]));
			variables["movieWidth"] = frame.Width.ToString();
			variables["movieHeight"] = frame.Height.ToString();
			variables["bitrate"] = ((int)Math.Round((double)meta["videodatarate"])).ToString();
			Invalidate();
			if (FSCommand != null)
			{
				FSCommand(this, new _IShockwaveFlashEvents_FSCommandEvent("moviesize", ""));
			}
		}

		/// <summary>
		/// The numbers of the first tag's onMetaData, read up to its first value that is not a number,
		/// boolean or string.
		/// </summary>
		private static Hashtable ReadMetaData(string path)
		{
			Hashtable meta = new Hashtable();
			using (BinaryReader reader = new BinaryReader(new FileStream(path, FileMode.Open, FileAccess.Read)))
			{
				reader.ReadBytes(5);
				reader.BaseStream.Position = (long)ReadUInt(reader, 4) + 4;
				// Tag header: type, data size, timestamp, stream id.
				if (reader.ReadByte() != 18)
				{
					return meta;
				}
				reader.ReadBytes(10);
				if (reader.ReadByte() != 2 || ReadString(reader) != "onMetaData")
				{
					return meta;
				}
				if (reader.ReadByte() == 8)
				{
					ReadUInt(reader, 4);
				}
				string key;
				while ((key = ReadString(reader)) != "")
				{
					byte type = reader.ReadByte();
					if (type == 0)
					{
						meta[key] = BitConverter.Int64BitsToDouble((long)ReadUInt(reader, 8));
					}
					else if (type == 1)
					{
						reader.ReadByte();
					}
					else if (type == 2)
					{
						ReadString(reader);
					}
					else
					{
						break;
					}
				}
			}
			return meta;
		}

		private static ulong ReadUInt(BinaryReader reader, int bytes)
		{
			ulong value = 0;
			for (int i = 0; i < bytes; i++)
			{
				value = (value << 8) | reader.ReadByte();
			}
			return value;
		}

		private static string ReadString(BinaryReader reader)
		{
			return Encoding.UTF8.GetString(reader.ReadBytes((int)ReadUInt(reader, 2)));
		}

		/// <summary>
		/// The frame is centred in the area above the bottom 70 pixels, which hold the player's controls.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.Clear(Color.Black);
			if (frame != Size.Empty)
			{
				Rectangle rect = new Rectangle((Width - frame.Width) / 2, (Height - 70 - frame.Height) / 2, frame.Width, frame.Height);
				e.Graphics.FillRectangle(Brushes.DimGray, rect);
				e.Graphics.DrawRectangle(Pens.White, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
			}
			base.OnPaint(e);
		}
	}
}
