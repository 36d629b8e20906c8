/*
 * Drives the mapping editor's main form under Mono WinForms. Private controls are reached by field
 * name through reflection; their text is set, or their buttons and menu items clicked, and the
 * effect is checked in the form's live XmlDocument, its trees or a saved file. Modal dialogs take
 * answers from a queue in first-in order. A test therefore queues all answers before the action
 * that opens the dialogs, in the order those dialogs will appear, and ends with AllAnswered to
 * prove every answer was used. Each test works on its own copy of the bundled mapping file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Cyvovo.Beldalio.KuntaGml.LayerMappingEditor;
using TestSupport;
using Xunit;

// Drives the editor's MainForm as a user would: its menu items, buttons and fields through the
// form's own controls, and the dialogs it opens (Mono's message boxes and file dialogs, AddMainNode,
// SchemaExport) answered when they appear.
public class EditorTests : IDisposable
{
	/// <summary>
	/// NonPublic is included because the form's controls are private designer fields.
	/// </summary>
	private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
	// A temporary folder, where Mono's file dialogs start.
	private readonly HostSession session = new HostSession();
	private string dir => session.Home;
	private readonly string file;
	/// <summary>
	/// The queued answers, used in order, one per dialog that opens.
	/// </summary>
	private readonly Queue<Action<Form>> answers = new Queue<Action<Form>>();
	/// <summary>
	/// Remembers dialogs already handed an answer. An answer runs later through BeginInvoke, so a
	/// dialog still open on the next tick must not take a second answer.
	/// </summary>
	private readonly HashSet<Form> answered = new HashSet<Form>();
	/// <summary>
	/// Text of every message box answered so far, in order, for the tests to compare.
	/// </summary>
	private readonly List<string> messages = new List<string>();
	/// <summary>
	/// Not readonly: tests that close the form open a new one here, so Dispose frees the latest
	/// instance.
	/// </summary>
	private MainForm form;
	// Dialogs are answered on a timer: it ticks inside their modal loops whatever else the machine is doing.
	private readonly System.Windows.Forms.Timer dialogTimer = new System.Windows.Forms.Timer { Interval = 50 };

	public EditorTests()
	{
		file = Path.Combine(dir, "mapping.xml");
		// The bundled file is copied so that edits and saves never touch it.
		File.Copy(Path.Combine(HostSession.BinDirectory, "mapping.xml"), file);
		dialogTimer.Tick += AnswerDialog;
		// The timer starts before the form opens, so it is already ticking when the first dialog
		// appears.
		dialogTimer.Start();
		form = Open(new MainForm(file));
	}

	public void Dispose()
	{
		dialogTimer.Dispose();
		form.Dispose();
		session.Dispose();
	}

	private static MainForm Open(MainForm f)
	{
		// The form is pinned at a known screen position; the reverse-tab test converts a list
		// item's position to screen coordinates.
		f.StartPosition = FormStartPosition.Manual;
		f.Location = new Point(0, 0);
		f.Show();
		// Processes pending messages so the form finishes loading and laying out before the test
		// reads its controls.
		Application.DoEvents();
		return f;
	}

	/// <summary>
	/// Reads a private MainForm field by name; a wrong name makes GetField return null, and the
	/// call then fails.
	/// </summary>
	private T Get<T>(string name) => (T)typeof(MainForm).GetField(name, Any).GetValue(form);
	/// <summary>
	/// Setting Text raises the control's change event, which is what makes the editor write the
	/// attribute into its document.
	/// </summary>
	private void Type(string control, string text) => Get<Control>(control).Text = text;
	private void Click(string control) => Get<Button>(control).PerformClick();
	private void Menu(string item) => Get<ToolStripMenuItem>(item).PerformClick();
	private static string[] Names(TreeNodeCollection nodes) => nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();

	/// <summary>Selects the main tree node at the path of node texts below the root.</summary>
	private TreeNode SelectMain(params string[] path)
	{
		// Starts at the root node. An empty path selects the root itself, and First throws if any
		// step has no child with that text.
		TreeNode tn = Get<TreeView>("treeViewMain").Nodes[0];
		foreach (string name in path) tn = tn.Nodes.Cast<TreeNode>().First(n => n.Text == name);
		Get<TreeView>("treeViewMain").SelectedNode = tn;
		return tn;
	}

	/// <summary>
	/// With no arguments this selects the sub tree's root, which is where bare attributes get
	/// added.
	/// </summary>
	private void SelectSub(params string[] path)
	{
		TreeNode tn = Get<TreeView>("treeViewSub").Nodes[0];
		foreach (string name in path) tn = tn.Nodes.Cast<TreeNode>().First(n => n.Text == name);
		Get<TreeView>("treeViewSub").SelectedNode = tn;
	}

	private void RightClickMain(bool control)
	{
		// Control.ModifierKeys reads Mono's X11 keyboard state table.
		object xplat = Type("System.Windows.Forms.XplatUI").GetField("driver", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		object keyboard = xplat.GetType().GetField("Keyboard", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(xplat);
		byte[] state = (byte[])keyboard.GetType().GetField("key_state_table", Any).GetValue(keyboard);
		// Control is flagged in the table only for the duration of the click and cleared in
		// finally, so a failed click does not leave it held for later tests.
		state[(int)Keys.ControlKey] = (byte)(control ? 0x80 : 0);
		try
		{
			// Calling the protected OnMouseClick raises the tree's click handler with a
			// right-button click at (5, 5), without any real input.
			typeof(Control).GetMethod("OnMouseClick", Any).Invoke(Get<TreeView>("treeViewMain"), new object[] { new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0) });
		}
		finally { state[(int)Keys.ControlKey] = 0; }
	}

	/// <summary>
	/// Looks a type up by full name in the WinForms assembly, which is how the internal XplatUI
	/// driver is reached.
	/// </summary>
	private static System.Type Type(string name) => typeof(Form).Assembly.GetType(name);

	/// <summary>
	/// Reads the file back from disk, independently of the form's in-memory document.
	/// </summary>
	private static XmlDocument Saved(string path)
	{
		XmlDocument doc = new XmlDocument();
		doc.Load(path);
		return doc;
	}

	/// <summary>
	/// The prefixes must match those used in the tests' XPath strings; the file's own prefixes do
	/// not matter for the queries.
	/// </summary>
	private static XmlNamespaceManager Ns(XmlDocument doc)
	{
		XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
		ns.AddNamespace("mapping", "urn:x-mapping");
		ns.AddNamespace("akaava", "http://www.paikkatietopalvelu.fi/gml/asemakaava");
		return ns;
	}

	private XmlElement Element(string xpath)
	{
		// Queries the form's live document, so edits are visible before anything is saved; the
		// result is null when no node matches.
		XmlDocument doc = Get<XmlDocument>("doc");
		return (XmlElement)doc.SelectSingleNode(xpath, Ns(doc));
	}

	// Dialogs: each modal form that opens takes the next answer.
	private void AnswerDialog(object sender, EventArgs e)
	{
		Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible && !answered.Contains(f));
		// A dialog that opens with no answer queued stays open, and its modal loop blocks the test
		// until an answer is queued.
		if (dialog == null || answers.Count == 0) return;
		answered.Add(dialog);
		// Only Mono's message box has this field, so only message boxes add to the list of
		// messages.
		FieldInfo text = dialog.GetType().GetField("msgbox_text", Any);
		if (text != null) messages.Add((string)text.GetValue(dialog));
		// Answered after the tick returns, so the timer keeps ticking in a dialog the answer opens.
		Action<Form> answer = answers.Dequeue();
		dialog.BeginInvoke((Action)(() => answer(dialog)));
	}

	private static Button Button(Control parent, string text) =>
		parent.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == text);

	private static Action<Form> Press(string text) => f => Button(f, text).PerformClick();

	private static Action<Form> ChooseFile(string path) => f =>
	{
		// Mono shows the file dialog inside a form whose owner field holds the FileDialog. The
		// path is typed into its name box, and its open or save button is clicked.
		object dialog = f.GetType().GetField("owner", Any).GetValue(f);
		((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Any).GetValue(dialog)).Text = path;
		((Button)typeof(FileDialog).GetField("openSaveButton", Any).GetValue(dialog)).PerformClick();
	};

	private void Answer(params Action<Form>[] given)
	{
		foreach (Action<Form> a in given) answers.Enqueue(a);
	}

	/// <summary>
	/// Fails when fewer dialogs opened than answers were queued.
	/// </summary>
	private void AllAnswered() => Assert.Empty(answers);

	[Fact]
	public void OpenShowsMappingsFromThePathTheLoadDialogAndReload()
	{
		TreeView tree = Get<TreeView>("treeViewMain");
		Assert.Equal(new[] { "mapping:Root" }, Names(tree.Nodes));
		// The tree mirrors the copied file: the root with two elements, the first of which has one
		// child.
		Assert.Equal(new[] { "akaava:Kaavamaarays", "akaava:Kaavaviiva" }, Names(tree.Nodes[0].Nodes));
		Assert.Equal(new[] { "akaava:Rakennusala" }, Names(tree.Nodes[0].Nodes[0].Nodes));
		Assert.Empty(tree.Nodes[0].Nodes[0].Nodes[0].Nodes);

		string other = Path.Combine(dir, "other.xml");
		File.WriteAllText(other, "<mapping xmlns:a=\"urn:a\"><a:One layer=\"1\"><a:Two/></a:One></mapping>");
		Answer(ChooseFile(other));
		Menu("loadToolStripMenuItem");
		// Loading replaces the whole tree with the chosen file's elements, kept under their own
		// prefix.
		Assert.Equal(new[] { "a:One" }, Names(tree.Nodes[0].Nodes));

		// Cancelling the file dialog leaves the loaded document as it was.
		Answer(Press("Cancel"));
		Menu("loadToolStripMenuItem");
		Assert.Equal(new[] { "a:One" }, Names(tree.Nodes[0].Nodes));

		File.WriteAllText(other, "<mapping><Three/></mapping>");
		// Reload rereads the last loaded path, other.xml and not mapping.xml, so the rewritten
		// content shows up.
		Click("buttonReload");
		Assert.Equal(new[] { "Three" }, Names(tree.Nodes[0].Nodes));
		AllAnswered();
	}

	[Fact]
	public void EditingAFieldWritesTheAttributeAndClearingShowsTheParentsValue()
	{
		SelectMain("akaava:Kaavamaarays", "akaava:Rakennusala");
		TextBox layer = Get<TextBox>("textBoxLayer"), label = Get<TextBox>("textBoxLabelLayer");
		Assert.Equal("RA", layer.Text);
		// A white background marks a value set on this element; yellow marks one shown from a
		// parent, such as "KM_T" here.
		Assert.Equal(Color.White, layer.BackColor);
		Assert.Equal("KM_T", label.Text);
		Assert.Equal(Color.Yellow, label.BackColor);

		Type("textBoxLabelLayer", "RA_T");
		Type("comboBoxMapIdAsLink", "orderarea");
		XmlElement ra = Element("//akaava:Rakennusala");
		Assert.Equal("RA_T", ra.GetAttribute("labellayer"));
		Assert.Equal("orderarea", ra.GetAttribute("mapidaslink"));

		// Clearing a field removes its attribute instead of leaving it empty.
		Type("textBoxLabelLayer", "");
		Assert.False(ra.HasAttribute("labellayer"));
		SelectMain("akaava:Kaavamaarays");
		// Selecting another node and coming back refreshes the fields, so the parent's value shows
		// again in yellow.
		SelectMain("akaava:Kaavamaarays", "akaava:Rakennusala");
		Assert.Equal("KM_T", label.Text);
		Assert.Equal(Color.Yellow, label.BackColor);
	}

	[Fact]
	public void BlockTranslationsFillTwoRowsAndEditingRewritesTheAttribute()
	{
		string[] rows = { "KuntaGml1", "Beldalio1", "KuntaGml2", "Beldalio2" };
		SelectMain("akaava:Kaavamaarays", "akaava:Rakennusala");
		// The attribute "a,b;c,d" fills two rows: pairs are separated by ';' and each pair's two
		// values by ','.
		Assert.Equal(new[] { "a", "b", "c", "d" }, rows.Select(n => Get<TextBox>("textBoxBlockTranslation" + n).Text));

		Type("textBoxBlockTranslationBeldalio2", "e");
		XmlElement ra = Element("//akaava:Rakennusala");
		Assert.Equal("a,b;c,e", ra.GetAttribute("blocktranslation"));
		Type("textBoxBlockTranslationKuntaGml1", "");
		// Once its first value is empty, the first pair is left out entirely, even though its
		// second box still holds "b".
		Assert.Equal("c,e", ra.GetAttribute("blocktranslation"));
		SelectMain("akaava:Kaavamaarays");
		SelectMain("akaava:Kaavamaarays", "akaava:Rakennusala");
		// After reselection the remaining pair moves up to row one and row two is empty.
		Assert.Equal(new[] { "c", "e", "", "" }, rows.Select(n => Get<TextBox>("textBoxBlockTranslation" + n).Text));
	}

	[Fact]
	public void AttributeRulesAreAddedInSetsOrBareAndDeleted()
	{
		SelectMain("akaava:Kaavamaarays", "akaava:Rakennusala");
		Click("buttonAddAttributeSet");
		XmlNodeList sets = Element("//akaava:Rakennusala").SelectNodes("mapping:AttributeSet", Ns(Get<XmlDocument>("doc")));
		// The element already had one set in the file, so adding one makes two.
		Assert.Equal(2, sets.Count);
		// The new set is created in the mapping namespace, not the element's namespace.
		Assert.Equal("urn:x-mapping", sets[1].NamespaceURI);

		SelectSub("mapping:AttributeSet");
		Type("textBoxAttribute", "akaava:leveys");
		Type("comboBoxValueType", "double");
		Type("comboBoxUom", "cm");
		Type("textBoxValue", "5");
		Type("textBoxMinValue", "1");
		Type("textBoxMaxValue", "9");
		Click("buttonAddAttribute");
		XmlElement rule = Element("//mapping:AttributeSet/akaava:leveys");
		Assert.Equal(new[] { "5", "double", "cm", "1", "9" }, new[] { "value", "valuetype", "uom", "minvalue", "maxvalue" }.Select(rule.GetAttribute));
		// The "akaava:" prefix typed into the name box resolves to the document's namespace for
		// that prefix.
		Assert.Equal("http://www.paikkatietopalvelu.fi/gml/asemakaava", rule.NamespaceURI);

		SelectSub();
		Type("textBoxAttribute", "akaava:muu");
		Click("buttonAddAttribute");
		// With the sub tree root selected, the rule is added directly under the element and gets
		// no attributes.
		Assert.False(Element("//akaava:Rakennusala/akaava:muu").HasAttributes);

		SelectSub("akaava:muu");
		Click("buttonDeleteAttribute");
		Assert.Null(Element("//akaava:muu"));
		Assert.DoesNotContain("akaava:muu", Names(Get<TreeView>("treeViewSub").Nodes[0].Nodes));

		SelectSub();
		// An empty attribute name brings up a message box, which OK dismisses; no rule is added.
		Answer(Press("OK"));
		Click("buttonAddAttribute");
		Assert.Equal(new[] { "Please give the name for the new attribute first" }, messages);
		AllAnswered();
	}

	[Fact]
	public void RightClickAddsANamedChildAndControlRightClickDeletesAfterYes()
	{
		TreeNode km = SelectMain("akaava:Kaavamaarays");
		// The name dialog is answered by filling its name box and pressing its accept button.
		Answer(f => { ((AddMainNode)f).textBoxNodeName.Text = "akaava:Uusi"; f.AcceptButton.PerformClick(); });
		RightClickMain(false);
		Assert.Equal(new[] { "akaava:Rakennusala", "akaava:Uusi" }, Names(km.Nodes));
		Assert.NotNull(Element("/mapping:Root/akaava:Kaavamaarays/akaava:Uusi"));

		// A duplicate name opens two dialogs in turn, the name dialog and then the refusal
		// message, so two answers are queued.
		Answer(f => { ((AddMainNode)f).textBoxNodeName.Text = "akaava:Uusi"; f.AcceptButton.PerformClick(); }, Press("OK"));
		RightClickMain(false);
		Assert.Equal(new[] { "A node with that name akaava:Uusi already exists on the selected node" }, messages);
		Assert.Single(Element("/mapping:Root/akaava:Kaavamaarays").SelectNodes("akaava:Uusi", Ns(Get<XmlDocument>("doc"))));

		SelectMain("akaava:Kaavamaarays", "akaava:Uusi");
		Answer(Press("No"));
		// With Control held, a right click asks to delete the node, and No keeps it.
		RightClickMain(true);
		Assert.Equal(2, km.Nodes.Count);

		Answer(Press("Yes"));
		RightClickMain(true);
		Assert.Equal("Delete akaava:Uusi?", messages.Last());
		Assert.Equal(new[] { "akaava:Rakennusala" }, Names(km.Nodes));
		Assert.Null(Element("//akaava:Uusi"));
		AllAnswered();
	}

	[Fact]
	public void SaveWritesTheLoadedFileOrWhereTheDialogSays()
	{
		// Kaavaviiva is the root's last element, which is why the saved file is checked through
		// Last().
		SelectMain("akaava:Kaavaviiva");
		Type("textBoxLayer", "KV2");
		Button save = Get<Button>("buttonSave");
		save.Focus();
		Color before = save.BackColor;
		save.PerformClick();
		Assert.Equal("KV2", Saved(file).DocumentElement.ChildNodes.OfType<XmlElement>().Last().GetAttribute("layer"));
		// Clicking save turns the focused button red.
		Assert.Equal(Color.Red, save.BackColor);
		Get<TextBox>("textBoxLayer").Focus();
		Application.DoEvents();
		// The button gets its colour back once focus leaves it and messages have been processed.
		Assert.Equal(before, save.BackColor);

		string copy = Path.Combine(dir, "copy.xml");
		Answer(ChooseFile(copy));
		// The save menu asks for a path and writes the document there.
		Menu("saveToolStripMenuItem");
		Assert.Equal("KV2", Saved(copy).DocumentElement.ChildNodes.OfType<XmlElement>().Last().GetAttribute("layer"));

		Answer(Press("Cancel"));
		Menu("saveToolStripMenuItem");
		// Cancelling the dialog writes no file, so only the copy and the original remain.
		Assert.Equal(new[] { "copy.xml", "mapping.xml" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n));
		AllAnswered();
	}

	[Fact]
	public void ReverseTabListsLayersShowsTheirMappingAndLeadsBackToTheElement()
	{
		TabControl tabs = Get<TabControl>("tabControl1");
		tabs.SelectedTab = Get<TabPage>("tabPage2");
		Application.DoEvents();
		ListBox list = Get<ListBox>("listBoxReverseLayers");
		// The reverse tab lists layer names, RA_OLD, the reverse layer of Rakennusala, among them.
		Assert.Equal(new[] { "RA_OLD", "KM", "RA", "KV" }, list.Items.Cast<string>());

		Rectangle item = list.GetItemRectangle(0);
		Cursor.Position = list.PointToScreen(new Point(item.X + 5, item.Y + item.Height / 2));
		list.SelectedIndex = 0;
		TreeNodeCollection shown = Get<TreeView>("treeViewReverseLayerMappingObject").Nodes;
		Assert.Equal(new[] { "Name=akaava:Rakennusala", "Layer=RA", "LabelLayer=KM_T", "ReverseLayer=RA_OLD", "BlockTranslations=a,b;c,d",
			"LinePurpose=", "Purpose=", "FreeTextElement=", "TextPrefix=", "TextSuffix=", "Attributes" }, Names(shown));
		Assert.Equal("akaava:korkeus", shown[10].Nodes[0].Text);
		// "3 0 " + 10.5 is formatted with the current culture, the same way the editor formats the
		// value.
		Assert.Equal("3 0 " + 10.5, shown[10].Nodes[0].Nodes[0].Text);

		// OnDoubleClick raises the list's double-click, which switches back to the first tab and
		// selects the mapped element.
		typeof(Control).GetMethod("OnDoubleClick", Any).Invoke(list, new object[] { EventArgs.Empty });
		Assert.Same(Get<TabPage>("tabPage1"), tabs.SelectedTab);
		Assert.Equal("akaava:Rakennusala", Get<TreeView>("treeViewMain").SelectedNode.Text);

		form.Dispose();
		form = Open(new MainForm());
		Get<TabControl>("tabControl1").SelectedTab = Get<TabPage>("tabPage2");
		// A form opened without a file has no document, so the reverse list stays empty.
		Assert.Empty(Get<ListBox>("listBoxReverseLayers").Items);
	}

	[Fact]
	public void ExportWritesTheForwardMapOfTheChosenFile()
	{
		string export = Path.Combine(dir, "export.txt");
		// The first answer clicks three buttons of the export dialog in turn. The two browse
		// buttons each open a file dialog, answered by the next two queued answers, because the
		// timer keeps ticking inside those dialogs.
		Answer(f =>
		{
			foreach (string button in new[] { "buttonBrowseMappingFile", "buttonBrowseExportFile", "buttonExport" })
				((Button)typeof(SchemaExport).GetField(button, Any).GetValue(f)).PerformClick();
		}, ChooseFile(file), ChooseFile(export));
		Menu("exportSchemaMappingToolStripMenuItem");
		// Each line holds the element path, layer, label layer, an empty field and the reverse
		// layer, separated by tabs; the root element itself is not listed.
		Assert.Equal(new[] {
			"mapping:Root/akaava:Kaavamaarays\tKM\tKM_T\t\t",
			"mapping:Root/akaava:Kaavamaarays/akaava:Rakennusala\tRA\tKM_T\t\tRA_OLD",
			"mapping:Root/akaava:Kaavaviiva\tKV\t\t\t" }, File.ReadAllLines(export));

		File.Delete(export);
		// Cancel answers the export dialog itself, so no file dialog opens and nothing is written.
		Answer(Press("Cancel"));
		Menu("exportSchemaMappingToolStripMenuItem");
		Assert.False(File.Exists(export));
		AllAnswered();
	}

	[Fact]
	public void QuitAsksToSaveAndCancelKeepsTheForm()
	{
		Answer(Press("Cancel"));
		Menu("quitToolStripMenuItem");
		// Cancelling the save question keeps the form open.
		Assert.False(form.IsDisposed);

		string saved = Path.Combine(dir, "saved.xml");
		// Yes brings up a file dialog for the save before the form closes.
		Answer(Press("Yes"), ChooseFile(saved));
		Menu("quitToolStripMenuItem");
		Assert.True(form.IsDisposed);
		Assert.Equal("mapping:Root", Saved(saved).DocumentElement.Name);

		// The previous form was disposed by quitting, so a new one is opened on the same copied
		// file.
		form = Open(new MainForm(file));
		Answer(Press("No"));
		Menu("quitToolStripMenuItem");
		Assert.True(form.IsDisposed);
		// Each of the three quits asked the same question once.
		Assert.Equal(new[] { "Do you want to save?", "Do you want to save?", "Do you want to save?" }, messages);
		AllAnswered();
	}
}
