// PLACEHOLDER (issue 6)
using System;
using System.ComponentModel;
using System.Windows.Forms;
namespace AxShockwaveFlashObjects
{
	public delegate void _IShockwaveFlashEvents_FSCommandEventHandler(object sender, _IShockwaveFlashEvents_FSCommandEvent e);
	public class _IShockwaveFlashEvents_FSCommandEvent { public string command; public string args; }
	public class AxShockwaveFlash : Control, ISupportInitialize
	{
		public AxHost.State OcxState;
		public event _IShockwaveFlashEvents_FSCommandEventHandler FSCommand;
		public void BeginInit() { }
		public void EndInit() { }
		public void LoadMovie(int layer, string url) { }
		public void SetVariable(string name, string value) { }
		public string GetVariable(string name) { return ""; }
		public void Rewind() { }
	}
}
