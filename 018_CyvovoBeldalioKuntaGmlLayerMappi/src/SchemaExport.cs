using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace Cyvovo.Beldalio.KuntaGml.LayerMappingEditor
{
	/// <summary>
	/// Exports the forward map of a layer mapping file: one line per mapping with a layer of its
	/// own, its element path, layer, label layer, block layer and reverse layers, separated by
	/// tabs. Cancel closes the form without writing.
	/// </summary>
	public partial class SchemaExport : Form
	{
		public SchemaExport()
		{
			InitializeComponent();
		}

		private void buttonBrowseMappingFile_Click(object sender, EventArgs e)
		{
			OpenFileDialog ofd = new OpenFileDialog();
			if (ofd.ShowDialog() == DialogResult.OK) textBoxMappingFile.Text = ofd.FileName;
		}

		private void buttonBrowseExportFile_Click(object sender, EventArgs e)
		{
			SaveFileDialog sfd = new SaveFileDialog();
			if (sfd.ShowDialog() == DialogResult.OK) textBoxExportFile.Text = sfd.FileName;
		}

		private void buttonExport_Click(object sender, EventArgs e)
		{
			LayerReverseMapper lrm = new LayerReverseMapper(textBoxMappingFile.Text, new LayerReverseMapper.AddTranslationSwitchDelegate(GeneralMainInterpreter.AddTranslationSwitchDelegate), "", "", false);
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, ReverseMappingObject> kvp in lrm.ForwardMap)
			{
				ReverseMappingObject rmo = kvp.Value;
				lines.Add(lrm.GetPath(kvp.Key) + "\t" + kvp.Key + "\t" + rmo.LabelLayer + "\t" + rmo.BlockLayer + "\t" + string.Join(";", rmo.ReverseLayers.ToArray()));
			}
			File.WriteAllLines(textBoxExportFile.Text, lines.ToArray());
			DialogResult = DialogResult.OK;
		}
	}
}
