/*
 * Each test first calls RunInProgramProcess: in the xUnit run it starts mono on this assembly with
 * the test's name and only checks the exit code, while in that child process Main invokes the same
 * method, so the rest of the body runs there. The instance carries the shared state: answers
 * queues callbacks for modal forms, answered holds the forms already given one, messages records
 * message boxes, and then runs once when no dialog and no answer is left. AnswerDialog is hooked
 * to Application.Idle, so answers are applied whenever a message loop idles, including the loops
 * of modal dialogs. Answers must be queued before the action that opens the dialogs, in the order
 * the dialogs appear, and AllAnswered checks at the end that none was left over.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using DevExpress.XtraEditors;
using Oracle.ManagedDataAccess.Client;
using RegulationEditor;
using Xunit;

// Drives the regulation editor as a user would, through its main form's menus, toolbar, tree and
// fields, answering the dialogs it opens (logon, Mono's message boxes and file dialogs, its own
// forms) when they appear. The editor reads its drawing lists from beside its program
// (Application.StartupPath, the running process's program), so each test runs again in a process
// of its own started from the install folder: this assembly's Main. The sample database is
// 025's db/regulations.sql, put back at the start of each test.
public class EditorTests
{
	/// <summary>
	/// Reaches the private fields and protected methods of the editor's forms and of the Windows
	/// Forms controls.
	/// </summary>
	private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
	private const string User = "maaraaja", Password = "Maarays-2024", Source = "localhost:5432/regulations";
	/// <summary>
	/// True only in the child process started for one test; set by Main before the test method is
	/// invoked.
	/// </summary>
	private static bool inProgramProcess;
	/// <summary>
	/// Kept in a static field so the connection, and the lock taken on it, stay alive until the
	/// process ends.
	/// </summary>
	private static OracleConnection sessionLock;
	private readonly Queue<Action<Form>> answers = new Queue<Action<Form>>();
	/// <summary>
	/// AnswerDialog skips these, so a dialog still open on a later idle does not take a second
	/// answer; Main disposes them at the end.
	/// </summary>
	private readonly HashSet<Form> answered = new HashSet<Form>();
	/// <summary>
	/// Each message box as its caption, ": " and its text; a box with an empty caption gives an
	/// entry starting with ": ".
	/// </summary>
	private readonly List<string> messages = new List<string>();
	/// <summary>
	/// Used by tests that call the editor's own Main, which returns only after its form closes.
	/// </summary>
	private Action then;
	/// <summary>
	/// A per-instance temporary folder for exported and written files; created in the child process
	/// and deleted by Main.
	/// </summary>
	private readonly string dir = Path.Combine(Path.GetTempPath(), "regeditor-" + Guid.NewGuid().ToString("N"));
	private mainForm form;

	/// <summary>
	/// Entry point of the child process: args[0] names the public test method, run on a fresh
	/// instance; exit code 0 is a pass, 1 a failure whose inner exception is printed for the parent
	/// to show.
	/// </summary>
	public static int Main(string[] args)
	{
		inProgramProcess = true;
		EditorTests tests = new EditorTests();
		try
		{
			typeof(EditorTests).GetMethod(args[0]).Invoke(tests, null);
			return 0;
		}
		catch (TargetInvocationException e)
		{
			Console.WriteLine(e.InnerException);
			return 1;
		}
		finally
		{
			// Disposed here: Mono's finalizer of an undisposed dialog lays out its owner from the finalizer thread.
			foreach (Form dialog in tests.answered) dialog.Dispose();
			// form stays null if the test never created a main form.
			if (tests.form != null) tests.form.Dispose();
			// Deletes dir with all files written to it; RunInProgramProcess always creates it
			// before a test body runs.
			Directory.Delete(tests.dir, true);
		}
	}

	/// <summary>
	/// In the test run: runs the calling test in a process of the install folder and asserts that
	/// it passed (true: the caller returns). In that process: puts the sample database back and
	/// starts answering dialogs (false: the caller goes on).
	/// </summary>
	private bool RunInProgramProcess([CallerMemberName] string test = null)
	{
		if (inProgramProcess)
		{
			// Other runs of these tests on this machine wait here until this process ends: they share the database.
			Sql(sessionLock = Connect(), "SELECT pg_advisory_lock(25)");
			// Created only after the lock is held, just before the database is reset.
			Directory.CreateDirectory(dir);
			ResetDatabase();
			// From here on, each idle of a message loop may answer a dialog or run then.
			Application.Idle += AnswerDialog;
			return false;
		}
		// A fresh HOME for each child, so per-user folders such as NpApRegulationExport start out
		// missing and are deleted with it afterwards.
		string home = Path.Combine(Path.GetTempPath(), "regeditor-home-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(home);
		// --debug gives file and line numbers in the stack trace the child prints on failure.
		ProcessStartInfo start = new ProcessStartInfo("mono", "--debug \"" + typeof(EditorTests).Assembly.Location + "\" " + test)
		{
			UseShellExecute = false,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
		};
		start.EnvironmentVariables["HOME"] = home;
		start.EnvironmentVariables["XDG_CONFIG_HOME"] = home;
		using (Process process = Process.Start(start))
		{
			// Standard error is read asynchronously while standard output is read to the end, so
			// neither pipe can fill and block the child.
			var error = process.StandardError.ReadToEndAsync();
			string output = process.StandardOutput.ReadToEnd();
			// Waits up to four minutes (240000 ms); a child still running is killed and the test
			// fails with whatever output it gave.
			bool ended = process.WaitForExit(240000);
			if (!ended) process.Kill();
			Directory.Delete(home, true);
			Assert.True(ended && process.ExitCode == 0, output + error.Result);
		}
		return true;
	}

	// The database.

	private static OracleConnection Connect()
	{
		OracleConnection connection = new OracleConnection("User Id=" + User + ";Password=" + Password + ";Data Source=" + Source);
		connection.Open();
		return connection;
	}

	/// <summary>Empties the editor's tables and inserts the sample rows of 025's schema file again.</summary>
	private static void ResetDatabase()
	{
		// Found relative to Application.StartupPath, so this path only resolves in the child
		// started from the install folder.
		string schema = File.ReadAllText(Path.Combine(Application.StartupPath, "../../025_RegulationEditor/db/regulations.sql"));
		// Only these tables are emptied and refilled; inserts for any other table in the file are
		// skipped.
		string[] tables = { "vidkadbver", "vidkatype", "vidkaseli", "npapregclass" };
		using (OracleConnection connection = Connect())
		{
			foreach (string table in tables) Sql(connection, "DELETE FROM " + table);
			// Singleline lets .*? span lines, so a multi-line INSERT matches up to the first ";"
			// followed by "\n"; both are trimmed before the statement runs.
			foreach (Match insert in Regex.Matches(schema, @"INSERT INTO (\w+) VALUES.*?;\n", RegexOptions.Singleline))
				if (tables.Contains(insert.Groups[1].Value)) Sql(connection, insert.Value.TrimEnd(';', '\n'));
		}
	}

	private static void Sql(OracleConnection connection, string sql) => new OracleCommand(sql, connection).ExecuteNonQuery();

	private static void Sql(string sql)
	{
		using (OracleConnection connection = Connect()) Sql(connection, sql);
	}

	/// <summary>The rows of a query, each as its values joined with '|'.</summary>
	private static string[] Rows(string sql)
	{
		using (OracleConnection connection = Connect())
		using (OracleDataReader reader = new OracleCommand(sql, connection).ExecuteReader())
		{
			List<string> rows = new List<string>();
			while (reader.Read())
				rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => reader.IsDBNull(i) ? "" : Convert.ToString(reader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture))));
			return rows.ToArray();
		}
	}

	// The form.

	/// <summary>Opens the main form, which logs on through its logon dialog; the answers to what follows are given after.</summary>
	private void Open(string password = Password, params Action<Form>[] more)
	{
		// The logon dialog is the first modal form the main form opens, so its answer goes first
		// in the queue.
		Answer(Logon(password));
		Answer(more);
		form = new mainForm { StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) };
		form.Show();
		Application.DoEvents();
	}

	/// <summary>
	/// Fills the logon dialog's private text boxes by reflection and clicks its OK button; the
	/// password is a parameter so a wrong one can be tried.
	/// </summary>
	private static Action<Form> Logon(string password) => f =>
	{
		Type dialog = typeof(NPRegulationLibraryEditor.LogonDialogLib);
		((TextBox)dialog.GetField("textBoxUser", Any).GetValue(f)).Text = User;
		((TextBox)dialog.GetField("textBoxPassword", Any).GetValue(f)).Text = password;
		((TextBox)dialog.GetField("textBoxDatabase", Any).GetValue(f)).Text = Source;
		((Button)dialog.GetField("buttonOk", Any).GetValue(f)).PerformClick();
	};

	/// <summary>
	/// Reads a private field of the main form by name; an unknown name gives a null FieldInfo and
	/// the call throws.
	/// </summary>
	private T Get<T>(string name) => (T)typeof(mainForm).GetField(name, Any).GetValue(form);
	private void Menu(string item)
	{
		// A disabled item fails the test instead of being clicked, since a user could not click it
		// either.
		Assert.True(Get<MenuItem>(item).Enabled, item);
		Get<MenuItem>(item).PerformClick();
	}
	private TreeView Tree => Get<TreeView>("tvRegulations");
	private static string[] Names(TreeNodeCollection nodes) => nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
	private TreeNode Group(string text) => Tree.Nodes.Cast<TreeNode>().First(n => n.Text == text);
	/// <summary>
	/// Each node under a group carries a Regulation in its Tag, and its Koodi is the code compared
	/// in the asserts.
	/// </summary>
	private static string[] Codes(TreeNode group) => group.Nodes.Cast<TreeNode>().Select(n => ((Regulation)n.Tag).Koodi).ToArray();

	/// <summary>Selects the node of a regulation under the group given.</summary>
	private void Select(string group, string code)
	{
		// A stored code may carry a '$' suffix, so a node matches either the code itself or the
		// code followed by '$'.
		Tree.SelectedNode = Group(group).Nodes.Cast<TreeNode>().First(n => ((Regulation)n.Tag).Koodi.StartsWith(code + "$") || ((Regulation)n.Tag).Koodi == code);
		Application.DoEvents();
	}

	/// <summary>
	/// A negative index counts from the end: with 3 messages, -1 reads index 2, the last.
	/// </summary>
	private string Message(int index) => messages[index < 0 ? messages.Count + index : index];

	/// <summary>Picks an item from a combo box's list, as the user does.</summary>
	private void Pick(string combo, string item)
	{
		ComboBox box = Get<ComboBox>(combo);
		// IndexOf gives -1 for an item not in the list, and SelectedIndex -1 clears the selection
		// rather than throwing.
		box.SelectedIndex = box.Items.IndexOf(item);
	}

	/// <summary>Clicks a toolbar button; a toggle button changes its state first, as a click does.</summary>
	private void Toolbar(string button)
	{
		ToolBarButton pressed = Get<ToolBarButton>(button);
		Assert.True(pressed.Enabled, button);
		// Calling OnButtonClick does not toggle a button, so Pushed is flipped first; the
		// toolbar's protected OnButtonClick then raises the click event as a real click would.
		if (pressed.Style == ToolBarButtonStyle.ToggleButton) pressed.Pushed = !pressed.Pushed;
		typeof(ToolBar).GetMethod("OnButtonClick", Any).Invoke(Get<ToolBar>("toolBarDatabase"), new object[] { new ToolBarButtonClickEventArgs(pressed) });
	}

	/// <summary>
	/// Raises the control's protected OnKeyDown directly, so the key reaches its handler without
	/// focus or a real key press.
	/// </summary>
	private void PressKey(Control control, Keys key) =>
		typeof(Control).GetMethod("OnKeyDown", Any).Invoke(control, new object[] { new KeyEventArgs(key) });

	// Dialogs: each modal form that opens takes the next answer.

	private void AnswerDialog(object sender, EventArgs e)
	{
		// The last visible modal form in Application.OpenForms that has not been answered yet.
		Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !answered.Contains(f));
		// then runs only when no dialog and no answer is waiting; it is cleared before the call so
		// an idle reached during the call cannot run it again.
		if (dialog == null && answers.Count == 0 && then != null)
		{
			Action next = then;
			then = null;
			next();
		}
		// A dialog with no queued answer is left open until one is queued.
		if (dialog == null || answers.Count == 0) return;
		answered.Add(dialog);
		// Mono's message boxes keep their text in a private msgbox_text field; other forms are
		// answered without being recorded.
		FieldInfo text = dialog.GetType().GetField("msgbox_text", Any);
		if (text != null) messages.Add(dialog.Text + ": " + text.GetValue(dialog));
		// The text is recorded before the answer runs, so it is kept even when the answer closes
		// the box.
		answers.Dequeue()(dialog);
	}

	private void Answer(params Action<Form>[] given)
	{
		foreach (Action<Form> a in given) answers.Enqueue(a);
	}

	private void AllAnswered() => Assert.Empty(answers);

	/// <summary>
	/// Compares button texts with '&amp;' removed, so a button labelled "&amp;Yes" matches "Yes".
	/// </summary>
	private static Action<Form> Press(string text) => f => f.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == text).PerformClick();
	private static readonly Action<Form> OK = Press("OK"), Yes = Press("Yes");

	/// <summary>
	/// The form shown is the file dialog's inner form; its owner field leads to the FileDialog,
	/// whose private file name box is filled and open/save button clicked.
	/// </summary>
	private static Action<Form> ChooseFile(string path) => f =>
	{
		object dialog = f.GetType().GetField("owner", Any).GetValue(f);
		((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Any).GetValue(dialog)).Text = path;
		((Button)typeof(FileDialog).GetField("openSaveButton", Any).GetValue(dialog)).PerformClick();
	};

	/// <summary>Writes the database to a transfer file through the editor's export.</summary>
	private string Export(string name = "export.xml")
	{
		string file = Path.Combine(dir, name);
		// Three answers in order: the message before the save dialog, the save dialog itself and
		// the success message.
		Answer(OK, ChooseFile(file), OK);
		Menu("menuItemToolsTransExport");
		return file;
	}

	/// <summary>Edits a transfer file: each pair of arguments is an XPath and its new text, or null to remove the element.</summary>
	private static void EditFile(string file, params string[] edits)
	{
		XmlDocument doc = new XmlDocument();
		doc.Load(file);
		// edits alternate XPath and value, so the loop steps by two and needs an even count.
		for (int i = 0; i < edits.Length; i += 2)
		{
			XmlNode node = doc.SelectSingleNode(edits[i]);
			// A null value removes the whole element from its parent; an XPath that matches
			// nothing leaves node null and throws.
			if (edits[i + 1] == null) node.ParentNode.RemoveChild(node);
			else node.InnerText = edits[i + 1];
		}
		doc.Save(file);
	}

	/// <summary>Adds a regulation's rows to a transfer file.</summary>
	private static void AddToFile(string file, string code, string fin, string swe, string kuvaus)
	{
		XmlDocument doc = new XmlDocument();
		doc.Load(file);
		foreach (string[] line in new[] { new[] { "FIN", fin }, new[] { "SWE", swe } })
			doc.DocumentElement.InnerXml += "<VidkaSeli><lang>" + line[0] + "</lang><koodi>" + code + "</koodi><rivino>1</rivino><arvo /><rivi>" + line[1] + "</rivi><katype /></VidkaSeli>";
		doc.DocumentElement.InnerXml += "<VidkaType><kentta>MAARTP</kentta><koodi>" + code + "</koodi><kuvaus>" + kuvaus + "</kuvaus><viite /><taso /><pikavalinta>0</pikavalinta><katkaisuesto>0</katkaisuesto></VidkaType>";
		doc.Save(file);
	}

	/// <summary>
	/// The import's backup files, which are written next to the imported file in dir.
	/// </summary>
	private string[] Backups() => Directory.GetFiles(dir, "*-NpAp-AK-backup.xml");

	// The jobs.

	[Fact]
	public void StartLogsOnAndShowsUserAtSourceAndTheTreeOfTheDatabase()
	{
		if (RunInProgramProcess()) return;
		string title = null;
		string[][] groups = null;
		Answer(Logon(Password));
		// Reads the title and tree once the logon is answered, then closes the form, which lets
		// the editor's Main return.
		then = () =>
		{
			form = (mainForm)Application.OpenForms[0];
			title = form.Text;
			// groups[0] holds the group names, then one array of codes per group in tree order.
			groups = new[] { Names(Tree.Nodes) }.Concat(Tree.Nodes.Cast<TreeNode>().Select(Codes)).ToArray();
			form.Close();
		};
		// Runs the editor's own start, which shows the logon and keeps running its message loop
		// until then closes the form.
		typeof(mainForm).GetMethod("Main", Any).Invoke(null, null);
		Assert.Equal("Beldalio kaavamääräystietokanta <maaraaja@localhost:5432/regulations>", title);
		Assert.Equal(new[] { "Käyttötarkoitukset", "Määräykset", "Pikavalinnat" }, groups[0]);
		Assert.Equal(new[] { "A_001", "A_002" }, groups[1]);
		Assert.Equal(new[] { "A_0101", "A_0301", "A_0401" }, groups[2]);
		Assert.Equal(new[] { "A_001", "A_0401" }, groups[3]);
		AllAnswered();
	}

	[Fact]
	public void StartStopsWithoutAListOrALogonAndRefusesAnOldDatabase()
	{
		if (RunInProgramProcess()) return;
		string list = Path.Combine(Application.StartupPath, "KartanPiirtoKuvausViiva.xml");
		// Without the drawing list the start refuses; the finally puts the file back even if Main
		// throws.
		File.Move(list, list + ".bak");
		try
		{
			Answer(OK);
			typeof(mainForm).GetMethod("Main", Any).Invoke(null, null);
		}
		finally
		{
			File.Move(list + ".bak", list);
		}
		Assert.Equal(": Xml-tiedosto \"KartanPiirtoKuvausViiva.xml\" puuttuu, eikä ohjelmaa voida käynnistää.", Message(0));
		Assert.Empty(Application.OpenForms);
		Application.DoEvents();

		// A wrong password: the logon failure is answered with OK and the main form disposes
		// itself.
		Open("salasana", OK);
		Assert.StartsWith("Kirjautuminen epäonnistui: ", Message(1));
		Assert.Contains("password authentication failed", Message(1));
		Assert.True(form.IsDisposed);

		// A stored version below the required 7.21 leaves the form open with an empty tree.
		Sql("UPDATE vidkadbver SET ver = '7.20'");
		Open(Password, OK);
		Assert.Equal("Tietokannan versio: Tietokannan versio pitää olla vähintään 7.21. Valitsemasi tietokannan versio on 7.20, eikä ohjelma voi avata sitä.", Message(2));
		Assert.Empty(Tree.Nodes);
		Assert.True(form.Visible);
		AllAnswered();
	}

	[Fact]
	public void SearchKeepsTheMatchesAndShowsTheFirstClearAndClassesShowAllAndANodeFillsTheFields()
	{
		if (RunInProgramProcess()) return;
		Open();
		TextEdit search = Get<TextEdit>("txtEditHae");
		search.Text = "PUU";
		// Enter runs the search; the first match is selected and its fields filled.
		PressKey(search, Keys.Enter);
		Assert.Empty(Group("Käyttötarkoitukset").Nodes);
		Assert.Equal(new[] { "A_0301" }, Codes(Group("Määräykset")));
		Assert.Same(Group("Määräykset").Nodes[0], Tree.SelectedNode);
		Assert.Equal("0301", Get<TextEdit>("txtEditKoodi").Text);
		Assert.Equal("Suojeltava puu.", Get<MemoEdit>("memoEditSelitysFin").Text);
		Assert.Equal("Träd som skall skyddas.", Get<MemoEdit>("memoEditSelitysSwe").Text);
		Assert.Equal("Symbolimääräys", Get<ComboBoxEdit>("cmbEditMaaraystyypit").SelectedItem);
		Assert.Equal("1 Symboli", Get<ComboBoxEdit>("cmbEditPiirtokuvaus").SelectedItem);

		search.Text = "gatans";
		PressKey(search, Keys.Enter);
		Assert.Equal(new[] { "A_0401" }, Codes(Group("Määräykset")));
		Assert.Equal(new[] { "A_0401" }, Codes(Group("Pikavalinnat")));
		search.Text = "kaava";
		PressKey(search, Keys.Enter);
		// No regulation matches, so all three groups are empty.
		Assert.Equal(new[] { 0, 0, 0 }, Tree.Nodes.Cast<TreeNode>().Select(n => n.Nodes.Count));

		Get<SimpleButton>("sBtClear").PerformClick();
		Assert.Equal("", search.Text);
		// Clearing shows every regulation again: 2, 3 and 2 in the three groups of the sample
		// data.
		Assert.Equal(new[] { 2, 3, 2 }, Tree.Nodes.Cast<TreeNode>().Select(n => n.Nodes.Count));

		// The classified view puts main-class groups before the three plain groups; a regulation
		// with a class is listed under it, and only the others stay in Määräykset.
		Get<CheckEdit>("checkEditTreeClassified").Checked = true;
		Assert.Equal(new[] { "Aluevaraukset", "Viivat ja rajat", "Käyttötarkoitukset", "Määräykset", "Pikavalinnat" }, Names(Tree.Nodes));
		Assert.Equal(new[] { "Asuminen" }, Names(Group("Aluevaraukset").Nodes));
		Assert.Equal(new[] { "A_001", "A_002" }, Codes(Group("Aluevaraukset").Nodes[0]));
		Assert.Equal(new[] { "A_0101" }, Codes(Group("Viivat ja rajat").Nodes[0]));
		Assert.Equal(new[] { "A_0301", "A_0401" }, Codes(Group("Määräykset")));
		Get<CheckEdit>("checkEditTreeClassified").Checked = false;

		Select("Määräykset", "A_0101");
		Assert.Equal("0101", Get<TextEdit>("txtEditKoodi").Text);
		Assert.Equal("Rakennusalan raja\r\nja sen etäisyys tontin rajasta.", Get<MemoEdit>("memoEditSelitysFin").Text);
		Assert.Equal("Etäisyys metreinä.", Get<MemoEdit>("memoEditInfo").Text);
		Assert.Equal(new object[] { "Viivamääräys", "5 Katkoviiva ja teksti", "2 Viiva ja teksti", "Viivat ja rajat", "Rakennusalat" },
			new[] { "cmbEditMaaraystyypit", "cmbEditLisakoodi", "cmbEditPiirtokuvaus", "comboBoxEditMainClass", "comboBoxEditSubClass" }.Select(c => Get<ComboBoxEdit>(c).SelectedItem));
		Assert.Equal(new[] { "%s m", "1201", "0.2" }, new[] { "txtEditMuoto", "txtEditTaso", "txtEditKorkeus" }.Select(c => Get<TextEdit>(c).Text));
		Assert.True(Get<CheckEdit>("chkEditKatkaisu").Checked);
		Assert.False(Get<CheckEdit>("chkEditPikavalinta").Checked);
		// The pictures of the drawing descriptions: a dashed line under a text, and a line under a text.
		Bitmap map = (Bitmap)Get<PictureBox>("picBoxKartta").Image, legend = (Bitmap)Get<PictureBox>("picBoxSelitys").Image;
		// Pixels at x 45, 49 and 53 on row 45, with R below 128 counted as dark: the map picture
		// has a gap at 49, the legend a solid line.
		Assert.Equal(new[] { true, false, true }, new[] { 45, 49, 53 }.Select(x => map.GetPixel(x, 45).R < 128));
		Assert.Equal(new[] { true, true, true }, new[] { 45, 49, 53 }.Select(x => legend.GetPixel(x, 45).R < 128));
		AllAnswered();
	}

	[Fact]
	public void EditRewritesTheLinesTheDescriptionAndTheClassAndDiscardSavesNothing()
	{
		if (RunInProgramProcess()) return;
		Open();
		Select("Määräykset", "A_0101");
		// The fields can only be changed after the toggle turns on editing.
		Toolbar("toolBarButtonModifyToggle");
		Get<MemoEdit>("memoEditSelitysFin").Text = "Rakennusalan raja.\r\nUusi rivi.";
		Get<TextEdit>("txtEditTaso").Text = "1202";
		Get<TextEdit>("txtEditKorkeus").Text = "0.3";
		Pick("cmbEditPiirtokuvaus", "3 Katkoviiva");
		Pick("comboBoxEditMainClass", "Aluevaraukset");
		Pick("comboBoxEditSubClass", "Virkistys");
		Get<CheckEdit>("chkEditPikavalinta").Checked = true;
		// Yes confirms the save question and OK closes the saved message.
		Answer(Yes, OK);
		Toolbar("toolBarButtonSaveToDataBase");
		Assert.Equal(": Haluatko varmasti tallentaa tekemäsi muutokset tietokantaan?", Message(0));
		Assert.Equal("Muutosten talletus: Tallennettu.", Message(1));
		Assert.Equal(new[] { "1|Rakennusalan raja.|FIN", "2|Uusi rivi.|FIN", "1|Byggnadsytans gräns.|SWE" },
			Rows("SELECT RIVINO, RIVI, LANG FROM VIDKASELI WHERE KOODI = 'A_0101' ORDER BY LANG, RIVINO"));
		// The layer 1202 and height 0.3 typed above appear as the first and third values of
		// KUVAUS, and PIKAVALINTA is 1 because the check box was set.
		Assert.Equal(new[] { "1202 4 0.3 5.3 99 1|%s m|1|1" }, Rows("SELECT KUVAUS, VIITE, PIKAVALINTA, KATKAISUESTO FROM VIDKATYPE WHERE KOODI = 'A_0101'"));
		Assert.Equal(new[] { "2" }, Rows("SELECT SUBCLASSID FROM NPAPREGCLASS WHERE REGCODE = 'A_0101'"));
		Assert.Equal(new[] { "A_001", "A_0101", "A_0401" }, Codes(Group("Pikavalinnat")));

		Select("Määräykset", "A_0101");
		Toolbar("toolBarButtonModifyToggle");
		Get<MemoEdit>("memoEditSelitysFin").Text = "Hylättävä.";
		// The single Yes confirms discarding, so the rows saved above stay as they were.
		Answer(Yes);
		Toolbar("toolBarButtonDiscardChanges");
		Assert.Equal(new[] { "Rakennusalan raja.", "Uusi rivi." }, Rows("SELECT RIVI FROM VIDKASELI WHERE KOODI = 'A_0101' AND LANG = 'FIN' ORDER BY RIVINO"));
		AllAnswered();
	}

	[Fact]
	public void EditRefusesAProtectedCodeAndALayerThatIsNotANumber()
	{
		if (RunInProgramProcess()) return;
		Open();
		Select("Käyttötarkoitukset", "A_001");
		Answer(OK);
		// A_001 is protected: the toggle shows a message and the fields stay read-only.
		Toolbar("toolBarButtonModifyToggle");
		Assert.Equal("Määräyksen muutos: Tätä määräystä ei voi muuttaa/poistaa. Voit tallentaa uuden määräyksen tämän pohjalta.", Message(0));
		Assert.True(Get<MemoEdit>("memoEditSelitysFin").Properties.ReadOnly);

		Select("Määräykset", "A_0101");
		Menu("menuItemEditUpdateRegulation");
		Get<MemoEdit>("memoEditSelitysFin").Text = "Ei tallenneta.";
		// A layer containing a letter fails the check on save, so none of the edit is written, the
		// description included.
		Get<TextEdit>("txtEditTaso").Text = "12a";
		Answer(Yes, OK);
		Menu("menuItemEditSaveChanges");
		Assert.Equal("Virhe määräyksen tiedoissa: \"Kartan tasonimen alkuosa\" -kohtaan voi kirjoittaa vain numeroita.", Message(-1));
		Assert.Equal(new[] { "Rakennusalan raja", "ja sen etäisyys tontin rajasta." }, Rows("SELECT RIVI FROM VIDKASELI WHERE KOODI = 'A_0101' AND LANG = 'FIN' ORDER BY RIVINO"));
		Assert.Equal(new[] { "1201 4 0.2 5.2 99 1" }, Rows("SELECT KUVAUS FROM VIDKATYPE WHERE KOODI = 'A_0101'"));
		AllAnswered();
	}

	[Fact]
	public void NewFromTheSelectedOneTakesAFreeCodeAndSavesItsLinesDescriptionAndClass()
	{
		if (RunInProgramProcess()) return;
		Open();
		Select("Määräykset", "A_0101");
		// The new-number dialog: OK starts disabled, 0301 is taken and its error box takes the
		// next queued OK, then 0102 is accepted.
		Answer(f =>
		{
			TextEdit code = (TextEdit)typeof(UusiMaarays).GetField("txtEditUusiNro", Any).GetValue(f);
			SimpleButton ok = (SimpleButton)typeof(UusiMaarays).GetField("sbUusiNroOK", Any).GetValue(f);
			Assert.False(ok.Enabled);
			code.Text = "0301";
			ok.PerformClick();
			code.Text = "0102";
			ok.PerformClick();
		}, OK);
		Menu("menuItemAddAddRegulation");
		Assert.Equal("Virhe määräyksen tiedoissa: Antamasi määräysnumero on jo käytössä.", Message(0));
		Assert.Equal("0102", Get<TextEdit>("txtEditKoodi").Text);
		Get<MemoEdit>("memoEditSelitysFin").Text = "Uusi rakennusalan raja.";
		Get<MemoEdit>("memoEditSelitysSwe").Text = "Ny byggnadsytans gräns.";
		Answer(Yes, OK);
		Toolbar("toolBarButtonSaveToDataBase");
		Assert.Equal("Muutosten talletus: Tallennettu.", Message(-1));
		Assert.Equal(new[] { "1|Uusi rakennusalan raja.|FIN|0", "1|Ny byggnadsytans gräns.|SWE|0" },
			Rows("SELECT RIVINO, RIVI, LANG, PASSIIVINEN FROM VIDKASELI WHERE KOODI = 'A_0102' ORDER BY LANG"));
		// KUVAUS and VIITE come from A_0101; PIKAVALINTA 0 and KATKAISUESTO 1 match its unchecked
		// and checked boxes seen in the search test.
		Assert.Equal(new[] { "MAARTP|1201 4 0.2 5.2 99 1|%s m|0|1" }, Rows("SELECT KENTTA, KUVAUS, VIITE, PIKAVALINTA, KATKAISUESTO FROM VIDKATYPE WHERE KOODI = 'A_0102'"));
		Assert.Equal(new[] { "3" }, Rows("SELECT SUBCLASSID FROM NPAPREGCLASS WHERE REGCODE = 'A_0102'"));
		Assert.Contains("A_0102", Codes(Group("Määräykset")));
		AllAnswered();
	}

	[Fact]
	public void DeleteRemovesTheRowsAndTheNodeButNotAProtectedCode()
	{
		if (RunInProgramProcess()) return;
		Open();
		Select("Määräykset", "A_0401");
		Answer(Yes);
		Menu("menuItemDeleteRemoveRegulation");
		Assert.Equal(": Haluatko varmasti poistaa määräyksen?", Message(0));
		// UNION ALL of both tables, so an empty result means neither keeps a row of A_0401.
		Assert.Empty(Rows("SELECT KOODI FROM VIDKASELI WHERE KOODI = 'A_0401' UNION ALL SELECT KOODI FROM VIDKATYPE WHERE KOODI = 'A_0401'"));
		Assert.Equal(new[] { "A_0101", "A_0301" }, Codes(Group("Määräykset")));

		// The tree's own menu: a right click selects the node under the mouse.
		Group("Käyttötarkoitukset").Expand();
		Rectangle node = Group("Käyttötarkoitukset").Nodes[0].Bounds;
		// The group is expanded first so the node has bounds; the right mouse-down 5 pixels inside
		// them lets the tree's own handler select that node.
		typeof(Control).GetMethod("OnMouseDown", Any).Invoke(Tree, new object[] { new MouseEventArgs(MouseButtons.Right, 1, node.X + 5, node.Y + 5, 0) });
		Assert.Equal("A_001", ((Regulation)Tree.SelectedNode.Tag).Koodi);
		Answer(OK);
		Get<ContextMenu>("contextMenuInTree").MenuItems.Cast<MenuItem>().First(m => m.Text == "Poista valittu määräys").PerformClick();
		Assert.Equal("Määräyksen poisto: Tätä määräystä ei voi muuttaa/poistaa. Voit tallentaa uuden määräyksen tämän pohjalta.", Message(1));
		// The protected A_001 keeps its two rows.
		Assert.Equal(2, Rows("SELECT KOODI FROM VIDKASELI WHERE KOODI = 'A_001'").Length);
		AllAnswered();
	}

	[Fact]
	public void ExportWritesTheTablesVersionNameAndDetailsAndCancelWritesNothing()
	{
		if (RunInProgramProcess()) return;
		Open();
		string file = Export();
		Assert.Equal("Tietokannan tallennus: Tietokannan sisältö tallennetaan tiedostoon, valitse tiedostolle tallennuspaikka.", Message(0));
		Assert.Equal("Tiedonsirto: Tiedonsiirto tiedostoon onnistui.", Message(1));
		XmlDocument doc = new XmlDocument();
		doc.Load(file);
		Assert.Equal("DataBaseDsExport", doc.DocumentElement.Name);
		Assert.Equal(11, doc.SelectNodes("/*/VidkaSeli").Count);
		Assert.Equal("lang=SWE koodi=A_0101 rivino=1 arvo= rivi=Byggnadsytans gräns. katype=",
			string.Join(" ", doc.SelectNodes("/*/VidkaSeli[koodi='A_0101' and lang='SWE']/*").Cast<XmlNode>().Select(n => n.Name + "=" + n.InnerText)));
		Assert.Equal(5, doc.SelectNodes("/*/VidkaType").Count);
		Assert.Equal("kentta=MAARTP koodi=A_0401 kuvaus=1401 2 3.0 1.0 99 1 viite=%s taso= pikavalinta=1 katkaisuesto=0",
			string.Join(" ", doc.SelectNodes("/*/VidkaType[koodi='A_0401']/*").Cast<XmlNode>().Select(n => n.Name + "=" + n.InnerText)));
		Assert.Equal("7.21", doc.SelectSingleNode("/*/DbVersion/version").InnerText);
		Assert.Equal("maaraaja@localhost:5432/regulations", doc.SelectSingleNode("/*/DbName/name").InnerText);
		// EXPORTINFO's KATYPE, VER and APPVER, joined with spaces.
		Assert.Equal("V 7.21 17.21", string.Join(" ", new[] { "KATYPE", "VER", "APPVER" }.Select(n => doc.SelectSingleNode("/*/EXPORTINFO/" + n).InnerText)));
		Assert.True(Directory.Exists(Path.Combine(Environment.GetEnvironmentVariable("HOME"), "NpApRegulationExport")));

		// Cancel in the save dialog: only the opening message is added, making three, and dir
		// still holds just the first export.
		Answer(OK, Press("Cancel"));
		Menu("menuItemToolsTransExport");
		Assert.Equal(3, messages.Count);
		Assert.Equal(new[] { file }, Directory.GetFiles(dir));
		AllAnswered();
	}

	[Fact]
	public void ImportAllBacksUpAndReplacesTheTablesButNotFromANewerVersion()
	{
		if (RunInProgramProcess()) return;
		Open();
		string file = Export();
		// Changes A_0301's Finnish line and drops every row of A_0401, so after a full import
		// A_0401 must be gone from both tables.
		EditFile(file, "/*/VidkaSeli[koodi='A_0301' and lang='FIN']/rivi", "Suojeltava puu tai puurivi.",
			"/*/VidkaSeli[koodi='A_0401' and lang='FIN']", null, "/*/VidkaSeli[koodi='A_0401' and lang='SWE']", null, "/*/VidkaType[koodi='A_0401']", null);
		// Answers in order: opening message, file dialog, Yes to emptying the tables, then two
		// messages, so the emptying question is the third from last.
		Answer(OK, ChooseFile(file), Yes, OK, OK);
		Menu("menuIteToolsTransImportAll");
		Assert.Equal(": Tyhjennetään tietokannasta tarvittavat taulut. Jatketaanko?", Message(-3));
		Assert.Equal("Tiedonsirto: Tiedonsiirto tietokantaan onnistui. Päivitetään vielä määräysluettelo.", Message(-1));
		Assert.Equal(new[] { "Suojeltava puu tai puurivi." }, Rows("SELECT RIVI FROM VIDKASELI WHERE KOODI = 'A_0301' AND LANG = 'FIN'"));
		Assert.Equal(new[] { "A_001", "A_002", "A_0101", "A_0301" }, Rows("SELECT DISTINCT KOODI FROM VIDKASELI ORDER BY KOODI"));
		Assert.Equal(new[] { "A_001", "A_002", "A_0101", "A_0301" }, Rows("SELECT KOODI FROM VIDKATYPE ORDER BY KOODI"));
		Assert.Equal(new[] { "A_0101", "A_0301" }, Codes(Group("Määräykset")));
		XmlDocument backup = new XmlDocument();
		// The backup holds the tables as they were before the import, still with A_0401's rows.
		backup.Load(Backups().Single());
		Assert.Equal("Kadun nimi.", backup.SelectSingleNode("/*/VidkaSeli[koodi='A_0401' and lang='FIN']/rivi").InnerText);

		// With version 7.30 in the file the import stops, so A_0301's type row, removed from the
		// file, stays in the table.
		EditFile(file, "/*/DbVersion/version", "7.30", "/*/VidkaType[koodi='A_0301']", null);
		Answer(OK, ChooseFile(file), Yes, OK);
		Menu("menuIteToolsTransImportAll");
		Assert.Equal("Tiedonsirto: Keskeytettiin! ", Message(-1));
		Assert.Equal(new[] { "A_001", "A_002", "A_0101", "A_0301" }, Rows("SELECT KOODI FROM VIDKATYPE ORDER BY KOODI"));
		AllAnswered();
	}

	[Fact]
	public void ImportNewAddsOnlyNewRegulationsLogsThemAndFindsNothingNewTheSecondTime()
	{
		if (RunInProgramProcess()) return;
		Open();
		string file = Export();
		AddToFile(file, "A_0501", "Ohjeellinen ulkoilureitti.", "Riktgivande friluftsled.", "1501 4 0.0 2.1 99 0");
		// A changed existing regulation that the new-only import must leave as it is.
		EditFile(file, "/*/VidkaSeli[koodi='A_0301' and lang='FIN']/rivi", "Ei päivitetä.");
		Answer(OK, ChooseFile(file), OK);
		Menu("menuIteToolsTransImportNew");
		// The report names export.txt in dir, the folder of the imported file.
		Assert.Equal("Tiedonsirto: Uusia määräyksiä: 1 kpl.\n\nTiedot tehdyistä muutoksista ovat tiedostossa export.txt (" + dir + ").", Message(-1));
		Assert.Equal(new[] { "1|Ohjeellinen ulkoilureitti.|FIN", "1|Riktgivande friluftsled.|SWE" }, Rows("SELECT RIVINO, RIVI, LANG FROM VIDKASELI WHERE KOODI = 'A_0501' ORDER BY LANG"));
		Assert.Equal(new[] { "1501 4 0.0 2.1 99 0" }, Rows("SELECT KUVAUS FROM VIDKATYPE WHERE KOODI = 'A_0501'"));
		Assert.Equal(new[] { "Suojeltava puu." }, Rows("SELECT RIVI FROM VIDKASELI WHERE KOODI = 'A_0301' AND LANG = 'FIN'"));
		Assert.Equal("Uusia määräyksiä: 1 kpl.\r\nTietokantaan lisättiin seuraavat määräykset:\r\n\r\nA_0501\r\n\r\n", File.ReadAllText(Path.Combine(dir, "export.txt")));
		// The new-only import writes no backup.
		Assert.Empty(Backups());
		Assert.Contains("A_0501", Codes(Group("Määräykset")));

		Answer(OK, ChooseFile(file), OK);
		// The same file again brings nothing new, so the database is left unchanged.
		Menu("menuIteToolsTransImportNew");
		Assert.Equal("Tiedonsirto: Ei muutoksia, tietokantaa ei päivitetty.", Message(-1));
		AllAnswered();
	}

	[Fact]
	public void ImportNewAndChangedAddsAndRewritesRowsAfterABackupAndLogsBoth()
	{
		if (RunInProgramProcess()) return;
		Open();
		string file = Export();
		AddToFile(file, "A_0501", "Ohjeellinen ulkoilureitti.", "Riktgivande friluftsled.", "1501 4 0.0 2.1 99 0");
		// Three changed regulations: A_0301's line text, A_0401's KUVAUS, and A_0101's second
		// Finnish line removed; with A_0501 added this gives one new and three changed.
		EditFile(file, "/*/VidkaSeli[koodi='A_0301' and lang='FIN']/rivi", "Suojeltava puu tai puurivi.",
			"/*/VidkaType[koodi='A_0401']/kuvaus", "1401 2 2.5 1.0 99 1", "/*/VidkaSeli[koodi='A_0101' and lang='FIN' and rivino='2']", null);
		Answer(OK, ChooseFile(file), OK);
		Menu("menuIteToolsTransImportNewAndChanged");
		Assert.Equal("Tiedonsirto: Uusia määräyksiä: 1 kpl.\nMuuttuneita määräyksiä: 3  kpl.\n\nTiedot tehdyistä muutoksista ovat tiedostossa export.txt (" + dir + ").", Message(-1));
		Assert.Equal(new[] { "Ohjeellinen ulkoilureitti.", "Riktgivande friluftsled." }, Rows("SELECT RIVI FROM VIDKASELI WHERE KOODI = 'A_0501' ORDER BY LANG"));
		Assert.Equal(new[] { "Suojeltava puu tai puurivi." }, Rows("SELECT RIVI FROM VIDKASELI WHERE KOODI = 'A_0301' AND LANG = 'FIN'"));
		Assert.Equal(new[] { "Rakennusalan raja" }, Rows("SELECT RIVI FROM VIDKASELI WHERE KOODI = 'A_0101' AND LANG = 'FIN'"));
		Assert.Equal(new[] { "1401 2 2.5 1.0 99 1" }, Rows("SELECT KUVAUS FROM VIDKATYPE WHERE KOODI = 'A_0401'"));
		Assert.Equal("Uusia määräyksiä: 1 kpl.\r\nMuuttuneita määräyksiä: 3 kpl.\r\nTietokantaan lisättiin seuraavat määräykset:\r\n\r\nA_0501\r\n\r\n" +
			"Tietokannassa päivitettiin seuraavia määräyksiä:\r\n\r\nA_0101\r\nA_0301\r\nA_0401\r\n\r\n", File.ReadAllText(Path.Combine(dir, "export.txt")));
		// Unlike the new-only import, this one writes a backup before changing rows.
		Assert.Single(Backups());
		AllAnswered();
	}

	[Fact]
	public void ImportNewAndChangedDropsTheRowsOfALanguageTheFileLacks()
	{
		if (RunInProgramProcess()) return;
		Open();
		string file = Export();
		// Only A_0301's Swedish row leaves the file, and the import must drop that row from the
		// table too.
		EditFile(file, "/*/VidkaSeli[koodi='A_0301' and lang='SWE']", null);
		Answer(OK, ChooseFile(file), OK);
		Menu("menuIteToolsTransImportNewAndChanged");
		Assert.Empty(Rows("SELECT RIVI FROM VIDKASELI WHERE KOODI = 'A_0301' AND LANG = 'SWE'"));
		AllAnswered();
	}

	[Fact]
	public void ListExportWritesTheRegulationsInWindows1252AndReportsAFileItCannotWrite()
	{
		if (RunInProgramProcess()) return;
		Open();
		string csv = Path.Combine(dir, "luettelo.csv");
		Answer(OK, ChooseFile(csv), OK);
		Menu("menuItemFileExport");
		Assert.Equal("Tiedonsirto: Kirjoitettu tiedostoon luettelo 5 määräyksestä.", Message(-1));
		byte[] bytes = File.ReadAllBytes(csv);
		// 0xC3 is the UTF-8 lead byte of ä and ö, so its absence shows the file was not written as
		// UTF-8.
		Assert.DoesNotContain((byte)0xC3, bytes);
		// A_0101's Finnish text holds a line break, so its record spans two lines after the split,
		// and the file's final newline gives the last empty string.
		Assert.Equal(new[] {
			"Määräysnumero;Karttaan tuleva teksti;Merkinnän selitys;Förklaring",
			"\"A_001\";\"AK\";\"Asuinkerrostalojen korttelialue.\";\"Kvartersområde för flervåningsbostadshus.\"",
			"\"A_002\";\"AP\";\"Asuinpientalojen korttelialue.\";\"Kvartersområde för småhus.\"",
			"\"A_0101\";\"%s m\";\"Rakennusalan raja", "ja sen etäisyys tontin rajasta.\";\"Byggnadsytans gräns.\"",
			"\"A_0301\";\"\";\"Suojeltava puu.\";\"Träd som skall skyddas.\"",
			"\"A_0401\";\"%s\";\"Kadun nimi.\";\"Gatans namn.\"", "" }, Encoding.GetEncoding(1252).GetString(bytes).Split('\n'));

		// A 300-character file name is longer than common file systems allow (255 bytes), so
		// writing fails and the editor reports it.
		Answer(OK, ChooseFile(Path.Combine(dir, new string('x', 300) + ".csv")), OK);
		Menu("menuItemFileExport");
		Assert.Equal("Tiedonsirto: Virhe tiedoston kirjoituksessa.", Message(-1));
		AllAnswered();
	}

	[Fact]
	public void RefreshCloseReconnectAndQuitAndCancelAtLogonEndsTheProgram()
	{
		if (RunInProgramProcess()) return;
		// Cancel at logon: the main form disposes itself during Show.
		Answer(Press("Peruuta"));
		form = new mainForm();
		form.Show();
		Application.DoEvents();
		Assert.True(form.IsDisposed);

		Open();
		// Rows inserted outside the editor appear in the tree only after the refresh.
		Sql("INSERT INTO vidkaseli VALUES ('A_0501', 1, NULL, 'Ohjeellinen ulkoilureitti.', 'FIN', '0', NULL)");
		Sql("INSERT INTO vidkatype VALUES ('MAARTP', 'A_0501', '1501 4 0.0 2.1 99 0', NULL, NULL, '0', '0', '0', NULL)");
		Menu("menuItemFileUpdateRegTree");
		Assert.Equal(new[] { "A_0101", "A_0301", "A_0401", "A_0501" }, Codes(Group("Määräykset")));

		// Closing the database empties the tree, drops the connection from the title and disables
		// its own menu item.
		Menu("menuItemFileCloseDb");
		Assert.Empty(Tree.Nodes);
		Assert.Equal("Beldalio kaavamääräystietokanta", form.Text);
		Assert.False(Get<MenuItem>("menuItemFileCloseDb").Enabled);

		Answer(Logon(Password));
		Menu("menuItemFileConnect");
		Assert.Equal("Beldalio kaavamääräystietokanta <maaraaja@localhost:5432/regulations>", form.Text);
		// The middle group now has 4 regulations, A_0501 included.
		Assert.Equal(new[] { 2, 4, 2 }, Tree.Nodes.Cast<TreeNode>().Select(n => n.Nodes.Count));

		Menu("menuItemFileClose");
		Assert.True(form.IsDisposed);
		AllAnswered();
	}

	[Fact]
	public void StatusAboutAndHelpShowTheDatabaseTheVersionAndTheHelpFile()
	{
		if (RunInProgramProcess()) return;
		Open();
		string status = null;
		string[] about = null;
		// The status dialog's single text box is read before OK closes it.
		Answer(f => { status = f.Controls.OfType<TextBox>().Single().Text; OK(f); });
		Menu("menuItemToolsStatus");
		// The line with the fetch time varies between runs, so it is matched by .+.
		Assert.Matches("^Tietokanta: localhost:5432/regulations\r\nTietokannan versio: 7.21\r\nTiedot haettu: .+\r\nMääräysten lukumäärä: 5 kpl\r\nKäytössä oleva kirjasto: $", status);

		Answer(f => { about = f.Controls.OfType<Label>().Select(l => l.Text).ToArray(); OK(f); });
		Menu("menuItemHelpAbout");
		Assert.Equal("Beldalio kaavamääräystietokanta -editori 17.21", about[0]);
		Assert.Equal(VersionInfo.AboutVersionText, about[1]);

		// Mono opens help files in the program MONO_HELP_VIEWER names: here one that writes down what it was given.
		string viewer = Path.Combine(dir, "viewer"), shown = Path.Combine(dir, "shown.txt");
		// The script writes its first argument, the path of the help file, to shown.txt.
		File.WriteAllText(viewer, "#!/bin/sh\necho \"$1\" > " + shown + "\n");
		Process.Start("chmod", "+x " + viewer).WaitForExit();
		Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", viewer);
		Menu("menuItemHelpHelp");
		// The viewer runs in its own process, so the test polls up to 100 times every 100 ms,
		// about ten seconds, for its output.
		for (int i = 0; i < 100 && !File.Exists(shown); i++) System.Threading.Thread.Sleep(100);
		string help = File.ReadAllText(shown).Trim();
		Assert.Equal(Path.Combine(Application.StartupPath, "../Help/NP_RegulationEditor.chm"), help);
		Assert.True(File.Exists(help));
		AllAnswered();
	}
}
