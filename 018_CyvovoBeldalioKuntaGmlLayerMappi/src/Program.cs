using System;
using System.Windows.Forms;

namespace Cyvovo.Beldalio.KuntaGml.LayerMappingEditor
{
	static class Program
	{
		/// <summary>
		/// Opens the editor, with the mapping file given as the first argument loaded.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.Run(args.Length > 0 ? new MainForm(args[0]) : new MainForm());
		}
	}
}
