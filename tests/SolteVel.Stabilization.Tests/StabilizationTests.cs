using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using TestSupport;
using Xunit;
using static Palette;
using CoreApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

public class StabilizationTests
{
    /// <summary>A host session with the plug-in loaded and the palette open; the test body runs on the windows' thread.</summary>
    private static void WithPalette(Action<HostSession> body) => Run(() =>
    {
        // Disposing the session after the body restores XDG_CONFIG_HOME and removes the temporary
        // home, so each test starts with an empty application data folder.
        using (var session = new HostSession())
        {
            // The plug-in has to be loaded before its MILEREX_STAB command exists, and that
            // command opens the palette that the helpers reach through clsCommands' static fields.
            session.Run("NETLOAD SolteVel.Stabilization.dll", "MILEREX_STAB");
            body(session);
        }
    });

    [Fact]
    public void LoadingReportsTheFinnishUiCulture()
    {
        Run(() =>
        {
            // The load message is expected to end with the Finnish UI culture.
            using (var session = new HostSession())
                Assert.Contains("Stabilization loaded ok:fi-FI", session.Run("NETLOAD SolteVel.Stabilization.dll"));
        });
    }

    [Fact]
    public void ListDictionaryPrintsDictionariesAndXrecordValuesAndStopsAtAnEmptyXrecord()
    {
        Run(() =>
        {
            using (var session = new HostSession())
            {
                session.Run("NETLOAD SolteVel.Stabilization.dll");
                var db = CoreApp.DocumentManager.MdiActiveDocument.Database;
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    // The drawing gets three top-level entries: a dictionary holding a text
                    // xrecord, an empty xrecord, and a non-empty one. C_AFTER comes after B_EMPTY
                    // both in insertion order and in name order, so its absence shows that the
                    // listing stops at the empty xrecord.
                    var nod = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite);
                    var dict = new DBDictionary();
                    nod.SetAt("A_DICT", dict);
                    tr.AddNewlyCreatedDBObject(dict, true);
                    // Type code 1 is a text value, and the listing prints it as KEY=value,
                    // indented two spaces under the bracketed dictionary name.
                    dict.SetAt("KEY", new Xrecord { Data = new ResultBuffer(new TypedValue(1, "value")) });
                    nod.SetAt("B_EMPTY", new Xrecord());
                    nod.SetAt("C_AFTER", new Xrecord { Data = new ResultBuffer(new TypedValue(90, 5)) });
                    tr.Commit();
                }

                var output = session.Run("MILEREX_LIST_DICTIONARY");

                Assert.Contains("\n[A_DICT]", output);
                Assert.Contains("\n  KEY=value", output);
                Assert.DoesNotContain("C_AFTER", output);
            }
        });
    }

    [Fact]
    public void PaletteListsTheAreasByCodeAndLeavesOutCopiedOutlines()
    {
        WithPalette(session =>
        {
            AddArea(0, 0, 10);
            AddArea(20, 0, 10);
            // A copy of an outline keeps its xdata, so its HANDLE names the original.
            var copy = Square(40, 0, 10);
            using (var tr = CoreApp.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                // Tag holds the row's clsStabilization. Its getAreaHandle gives the outline's
                // handle as hex text, which Convert.ToInt64 with base 16 turns into the number
                // that GetObjectId needs.
                var first = Row("A1").Tag as SolteVel.Stabilization.clsStabilization;
                var original = (Entity)tr.GetObject(CoreApp.DocumentManager.MdiActiveDocument.Database.GetObjectId(false, new Handle(Convert.ToInt64(first.getAreaHandle(), 16)), 0), OpenMode.ForRead);
                // The copy gets A1's xdata before it is added, so its HANDLE entry names A1's
                // outline rather than the copy's own handle.
                copy.XData = original.XData;
                tr.Commit();
            }
            Draw(copy);

            // Running the command again reloads the rows from the drawing, which now also holds
            // the copied outline.
            session.Run("MILEREX_STAB");

            Assert.Equal(Autodesk.AutoCAD.Windows.DockSides.Left, Set.Dock);
            Assert.True(Set.Visible);
            Assert.Equal(new[] { "A1", "A2" }, Codes);
            // The area column shows two decimals, so 10 × 10 gives "100.00".
            Assert.Equal("100.00", Row("A1").Cells[1].Value);
        });
    }

    [Fact]
    public void AddingAnAreaTagsOutlineLineAndCodeTextAndAsksAgainForAnotherAreasOutline()
    {
        WithPalette(session =>
        {
            var first = AddArea(0, 0, 10);
            var line = Draw(new Line(new Point3d(20, 0, 0), new Point3d(30, 0, 0)))[0];

            // Another area's outline is refused; Enter then draws the outline point by point.
            Type(first, "", "20,0", "30,0", "30,10", "20,10", "", line, "25,5");
            Click("btnAddArea");

            Assert.Contains("The object is already in use for another stabilization area!", session.Output.ToString());
            // The refused pick adds no row, and the drawn square becomes A2, the next code after
            // A1.
            Assert.Equal(new[] { "A1", "A2" }, Codes);
            var outline = ((SolteVel.Stabilization.clsStabilization)Row("A2").Tag).getAreaHandle();
            Assert.Equal("100.00", Row("A2").Cells[1].Value);
            var xdata = XData(outline);
            // On an area's own outline, HANDLE equals the outline's handle, which a copy carrying
            // this xdata does not.
            Assert.Contains("HANDLE=" + outline, xdata);
            Assert.Contains("HANDLE_DIRECTION=" + line, xdata);
            Assert.Contains("AREACODE=A2", xdata);
            Assert.Contains("PATTERN=kNotSelected", xdata);
            Assert.Equal("HANDLE_DIRECTION=" + line + ";HANDLE_OWNER=" + outline, XData(line));
            // A DUMP line starts with the entity's handle, so its first space-separated word is
            // passed to XData. The code text is taken as the last MText line.
            var text = session.Run("DUMP").Split('\n').Last(l => l.Contains(" MText "));
            Assert.Contains("A2", text);
            Assert.Equal("HANDLE_OWNER=" + outline, XData(text.Split(' ')[0]));
        });
    }

    /// <summary>
    /// Creates the named layers in one transaction so that palette cells can refer to them.
    /// </summary>
    private static void AddLayers(params string[] names)
    {
        var db = CoreApp.DocumentManager.MdiActiveDocument.Database;
        using (var tr = db.TransactionManager.StartTransaction())
        {
            var table = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForWrite);
            foreach (var name in names)
            {
                var layer = new LayerTableRecord { Name = name };
                table.Add(layer);
                tr.AddNewlyCreatedDBObject(layer, true);
            }
            tr.Commit();
        }
    }

    [Fact]
    public void EditedRowsAreWrittenToTheAreaAndAnUnknownLayerKeepsTheOldOne()
    {
        WithPalette(session =>
        {
            AddLayers("TOP", "BOTTOM");
            var area = AddArea(0, 0, 10);
            var row = Row("A1");

            // Each cell edit is expected to reach the outline's xdata at once. The cells are, in
            // order: code, area, top layer, bottom layer, pattern, 3D display and visibility.
            row.Cells[0].Value = "K7";
            // "top" is taken as the layer TOP, since the cell is later expected to hold the
            // layer's own name.
            row.Cells[2].Value = "top";
            row.Cells[3].Value = "BOTTOM";
            row.Cells[4].Value = "Lamella";
            row.Cells[5].Value = true;
            row.Cells[6].Value = false;
            // An unknown layer name is refused, and the cell goes back to its earlier value, TOP.
            row.Cells[2].Value = "NO_SUCH_LAYER";

            var xdata = XData(area);
            Assert.Contains("AREACODE=K7", xdata);
            Assert.Contains("PATTERN=kLamella", xdata);
            // Check boxes are stored as 1 and 0.
            Assert.Contains("SHOW3D=1", xdata);
            Assert.Contains("VISIBLE=0", xdata);
            Assert.Equal("TOP", row.Cells[2].Value);
            Assert.Equal("BOTTOM", row.Cells[3].Value);
            // Reopening the palette rebuilds the rows from xdata, so the K7 row below shows that
            // every edit went through the drawing.
            session.Run("MILEREX_STAB");
            Assert.Equal(new object[] { "K7", "100.00", "TOP", "BOTTOM", "Lamella", true, false },
                Row("K7").Cells.Cast<DataGridViewCell>().Select(c => c.Value).ToArray());
        });
    }

    [Fact]
    public void SelectingARowZoomsToTheAreaAndManualColumnsTakeTheAreasDiameter()
    {
        WithPalette(session =>
        {
            AddArea(0, 0, 10);
            var area = AddArea(100, 50, 20);
            var stab = (SolteVel.Stabilization.clsStabilization)Row("A2").Tag;
            // The diameter is set directly and stored by WriteXdata, because manual columns need
            // it (see the next test).
            stab.Diameter = 0.8;
            stab.WriteXdata();

            // Making a cell current selects A2 and zooms to its outline: the centre is (100 +
            // 20/2, 50 + 20/2) = (110, 60), and the width is 20, the square's side.
            Grid.CurrentCell = Row("A2").Cells[0];
            var view = CoreApp.DocumentManager.MdiActiveDocument.Editor.GetCurrentView();
            Assert.Equal(new Point2d(110, 60), view.CenterPoint);
            Assert.Equal(20, view.Width);

            // Two column points, then Enter to end.
            Type("105,55", "115,65", "");
            Click("btnAddColumn");

            var circles = session.Run("DUMP").Split('\n').Where(l => l.Contains(" Circle ")).ToArray();
            // The drawing has no other circles, so exactly the two new columns appear, each
            // carrying HANDLE_OWNER.
            Assert.Equal(2, circles.Length);
            Assert.All(circles, c => Assert.Contains("HANDLE_OWNER", c));
            var xdata = CircleXData(session).Last();
            // The last circle's xdata holds exactly the owner, A2's outline, followed by the
            // manual flag.
            Assert.Equal("HANDLE_OWNER=" + area + ";MANUALLY_ADDED=true", xdata);
        });
    }

    [Fact]
    public void AManualColumnNeedsTheAreasDiameter()
    {
        WithPalette(session =>
        {
            AddArea(0, 0, 10);
            Grid.CurrentCell = Row("A1").Cells[0];

            Type("5,5", "");
            Click("btnAddColumn");

            // A1 has no diameter, so the command prints the message and draws no circle.
            Assert.Contains("Pattern diameter is not defined!", session.Output.ToString());
            Assert.DoesNotContain(" Circle ", session.Run("DUMP"));
        });
    }

    /// <summary>
    /// Takes every DUMP line that names a Circle, uses its first word as the handle, and returns
    /// each circle's xdata text.
    /// </summary>
    private static string[] CircleXData(HostSession session) =>
        session.Run("DUMP").Split('\n').Where(l => l.Contains(" Circle ")).Select(l => XData(l.Split(' ')[0])).ToArray();

    /// <summary>
    /// Splits the "key=value;…" text from XData into pairs and returns the first value for the key,
    /// or null when it is absent. For example, "HANDLE_DIRECTION=2B;HANDLE_OWNER=2A" with
    /// HANDLE_OWNER gives "2A".
    /// </summary>
    private static string Key(string xdata, string key) =>
        xdata.Split(';').Select(p => p.Split('=')).Where(p => p[0] == key).Select(p => p[1]).FirstOrDefault();

    [Fact]
    public void DrawingEventsMoveRefreshRefillAndClearThePaletteRows()
    {
        WithPalette(session =>
        {
            var a1 = AddArea(0, 0, 10);
            var a2 = AddArea(20, 0, 10);
            var file = Path.Combine(session.Home, "areas.dwg");
            var other = Path.Combine(session.Home, "other.dwg");
            // areas.dwg holds both areas, while other.dwg is a new, empty database used to switch
            // to a drawing without areas.
            session.Run("SAVEAS " + file);
            new Database(true, false).SaveAs(other, DwgVersion.Current);

            // An opened drawing is hooked when it becomes the active one.
            session.Run("OPEN " + file);
            Assert.Equal(new[] { "A1", "A2" }, Codes);

            // Picking A2's direction line, found through the outline's HANDLE_DIRECTION, makes A2
            // the current row.
            session.Run("PICKFIRST " + Key(XData(a2), "HANDLE_DIRECTION"));
            Assert.Equal("A2", Grid.CurrentRow.Cells[0].Value);

            var plain = Draw(new Line(new Point3d(50, 0, 0), new Point3d(60, 0, 0)))[0];
            // A line without the plug-in's xdata leaves the current row as it was.
            session.Run("PICKFIRST " + plain);
            Assert.Equal("A2", Grid.CurrentRow.Cells[0].Value);

            var db = CoreApp.DocumentManager.MdiActiveDocument.Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var outline = (Polyline)tr.GetObject(db.GetObjectId(false, new Handle(Convert.ToInt64(a1, 16)), 0), OpenMode.ForWrite);
                // Moving the two top corners to y = 20 turns the 10 by 10 square into 10 by 20.
                // The change selects A1, and its area becomes 200.00.
                outline.SetPointAt(2, new Point2d(10, 20));
                outline.SetPointAt(3, new Point2d(0, 20));
                tr.Commit();
            }
            Assert.Equal("A1", Grid.CurrentRow.Cells[0].Value);
            Assert.Equal("200.00", Row("A1").Cells[1].Value);

            // Switching to a drawing without areas empties the palette, and switching back refills
            // it.
            session.Run("OPEN " + other);
            Assert.Empty(Codes);
            session.Run("OPEN " + file);
            Assert.Equal(new[] { "A1", "A2" }, Codes);

            // Hiding the palette clears its rows, and showing it again reads them back.
            Set.Visible = false;
            Assert.Empty(Codes);
            Set.Visible = true;
            Assert.Equal(new[] { "A1", "A2" }, Codes);
        });
    }

    /// <summary>
    /// The surface dialog is kept in a public static field of clsCommands, and its grid is a
    /// private field read by reflection.
    /// </summary>
    private static DataGridView SurfaceGrid => Field<DataGridView>(SolteVel.Stabilization.clsCommands._frmCreateSurfaces, "dgSurfaces");

    /// <summary>
    /// Calls a control's non-public handler method by name through reflection, standing in for a
    /// click or key press on the grid.
    /// </summary>
    private static void Raise(Control control, string method, EventArgs e) =>
        control.GetType().GetMethod(method, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(control, new object[] { e });

    /// <summary>
    /// Grid row 0 corresponds to index 1 of the mapping path in this test. HANDLE is read as a
    /// handle and turned into text, staying null when nothing is stored; other keys are read as
    /// strings.
    /// </summary>
    private static string Mapping(int index, string key)
    {
        using (var tr = new SolteVel.Stabilization.clsTransaction())
        {
            var path = "MILEREX_MODELING_GEO_DICT\\SURFACE_INDEX_LAYER_MAPPINGS\\" + index;
            return key == "HANDLE" ? tr.readSettingFromDictionaryHandle(path, key)?.ToString() : tr.readSettingFromDictionaryString(path, key);
        }
    }

    [Fact]
    public void SurfaceLayersAreMappedFromAPickedEntityAndDeletedAgain()
    {
        Run(() =>
        {
            using (var session = new HostSession())
            {
                session.Run("NETLOAD SolteVel.Stabilization.dll");
                AddLayers("ROCK");
                // Three points on ROCK at (0,0,1), (1,1,1) and (2,4,1), from (i, i², 1) for i = 0
                // to 2.
                var points = Enumerable.Range(0, 3).Select(i => new DBPoint(new Point3d(i, i * i, 1)) { Layer = "ROCK" }).ToArray();
                var picked = Draw(points)[0];
                // The mapping is expected to store the layer's handle, not the point's, so this is
                // the HANDLE value to compare with.
                var rock = points[0].LayerId.Handle.ToString();
                // The drawing's command events are followed once it is opened.
                var file = Path.Combine(session.Home, "points.dwg");
                // session.Run returns with the surface dialog still open, so the lines below act
                // on it through _frmCreateSurfaces.
                session.Run("SAVEAS " + file, "OPEN " + file, "MILEREX_SOUNDINGS_STABILIZATION_SURFACE_DLG");
                try
                {
                    // The dialog is expected to list 13 rows with a Tag.
                    Assert.Equal(13, SurfaceGrid.Rows.Cast<DataGridViewRow>().Count(r => r.Tag != null));

                    Type(picked);
                    // Clicking column 2 of row 0 asks for an entity, which the typed handle
                    // answers. Its layer then fills row 0 and mapping index 1.
                    Raise(SurfaceGrid, "OnCellClick", new DataGridViewCellEventArgs(2, 0));

                    Assert.Equal("ROCK", SurfaceGrid.Rows[0].Cells[1].Value);
                    Assert.Equal(rock, Mapping(1, "HANDLE"));
                    Assert.Equal("kallionpinta", Mapping(1, "DESCRIPTION"));
                    // After the pick, the test also expects "Error creating surfaces." on the
                    // command line with these three points.
                    Assert.Contains("Error creating surfaces.", session.Output.ToString());

                    // Undoing the command that opened the dialog takes the mapping back, and the dialog reads it again.
                    session.Run("U");
                    // The dialog reads the mapping again after the undo, so the layer cell is
                    // empty.
                    Assert.Equal("", SurfaceGrid.Rows[0].Cells[1].Value);

                    Field<TextBox>(SolteVel.Stabilization.clsCommands._frmCreateSurfaces, "textMaxDistance").Text = "abc";
                    string warning = null;
                    // The handler is registered first, since the message box is modal and Raise
                    // returns only after it closes. The box's text goes into warning.
                    AnswerMessageBox(DialogResult.OK, t => warning = t);
                    Raise(SurfaceGrid, "OnCellClick", new DataGridViewCellEventArgs(2, 0));
                    Assert.Equal("Maximum distance should be numberic value, now it's not: abc", warning);
                    // A numeric distance lets the next pick go through.
                    Field<TextBox>(SolteVel.Stabilization.clsCommands._frmCreateSurfaces, "textMaxDistance").Text = "50";

                    Type(picked);
                    Raise(SurfaceGrid, "OnCellClick", new DataGridViewCellEventArgs(2, 0));
                    Assert.Equal(rock, Mapping(1, "HANDLE"));
                    SurfaceGrid.CurrentCell = SurfaceGrid.Rows[0].Cells[0];
                    AnswerMessageBox(DialogResult.Yes);
                    // Delete on the current row, confirmed with Yes, removes mapping 1 and clears
                    // the cell.
                    Raise(SurfaceGrid, "OnKeyUp", new KeyEventArgs(Keys.Delete));
                    Assert.Null(Mapping(1, "HANDLE"));
                    Assert.Equal("", SurfaceGrid.Rows[0].Cells[1].Value);
                }
                finally
                {
                    // The dialog lives in a static field, so closing it in finally keeps it from
                    // staying open on the shared windows' thread after this test, even when an
                    // assertion fails.
                    SolteVel.Stabilization.clsCommands._frmCreateSurfaces?.Close();
                }
            }
        });
    }

    /// <summary>
    /// Reads a string setting stored under MILEREX_MODELING_GEO_DICT\&lt;path&gt;, for example path
    /// "SETTINGS" with the key LAYER_NAME_FORMAT.
    /// </summary>
    private static string Setting(string path, string key)
    {
        using (var tr = new SolteVel.Stabilization.clsTransaction())
            return tr.readSettingFromDictionaryString("MILEREX_MODELING_GEO_DICT\\" + path, key);
    }

    [Fact]
    public void SettingsAreKeptInTheDrawingOnOkOnlyAndAnUnreadableHeightBecomesTheDefault()
    {
        WithPalette(session =>
        {
            // The handler is registered before the click, since the settings form is modal and
            // Click returns only after the form closes.
            WhenShown<SolteVel.Stabilization.frmSettings>(form =>
            {
                // 21 is the maximum height shown for a fresh drawing.
                Assert.Equal("21", Field<TextBox>(form, "txtMaxHeight").Text);
                Field<TextBox>(form, "txtLowHeight").Text = "3";
                Field<TextBox>(form, "txtLayerNameFormat").Text = "STAB_<AreaCode>";
                Field<TextBox>(form, "txtMaxHeight").Text = "abc";
                // Non-numeric text is refused at once, and the box keeps 21.
                Assert.Equal("21", Field<TextBox>(form, "txtMaxHeight").Text);
                Field<CheckBox>(form, "chkRemoveManualColumnsWhenUpdating").Checked = true;
                Field<Button>(form, "btnOk").PerformClick();
            });
            Click("btnSettings");

            Assert.Equal("3", Setting("COLORS", "COLUMN_LOW_HEIGHT"));
            Assert.Equal("21", Setting("COLORS", "COLUMN_MAX_HEIGHT"));
            // The negative-height colour was never touched, yet OK stores it as well, as "Red".
            Assert.Equal("Red", Setting("COLORS", "COLUMN_NEGATIVE_HEIGHT_COLOR"));
            Assert.Equal("STAB_<AreaCode>", Setting("SETTINGS", "LAYER_NAME_FORMAT"));

            WhenShown<SolteVel.Stabilization.frmSettings>(form =>
            {
                Assert.Equal("3", Field<TextBox>(form, "txtLowHeight").Text);
                Assert.True(Field<CheckBox>(form, "chkRemoveManualColumnsWhenUpdating").Checked);
                Field<TextBox>(form, "txtLayerNameFormat").Text = "CANCELLED";
                // Cancel after an edit, so the stored layer name format stays the one OK wrote.
                Field<Button>(form, "btnCancel").PerformClick();
            });
            Click("btnSettings");

            Assert.Equal("STAB_<AreaCode>", Setting("SETTINGS", "LAYER_NAME_FORMAT"));
        });
    }

    /// <summary>An area with its parameters, as a drawing made earlier holds it.</summary>
    private static SolteVel.Stabilization.clsStabilization Parameters(string code, double a, double b, double diameter, double shear)
    {
        // Sets A, B, the diameter and the shear strength on the row's clsStabilization, and
        // WriteXdata stores them on the area for the report and the export to read.
        var stab = (SolteVel.Stabilization.clsStabilization)Row(code).Tag;
        stab.A = a;
        stab.B = b;
        stab.Diameter = diameter;
        stab.ShearStrength = shear;
        stab.WriteXdata();
        return stab;
    }

    [Fact]
    public void ReportHasABlockPerArea()
    {
        WithPalette(session =>
        {
            AddArea(0, 0, 10);
            AddArea(20, 0, 20);
            // A2 is 20 by 20, so its block should show an area of 400.00 m².
            Parameters("A2", 1.5, 2, 0.6, 50);
            string report = null;
            WhenShown<SolteVel.Stabilization.frmReport>(form =>
            {
                report = Field<TextBox>(form, "txtReport").Text;
                form.Close();
            });

            Click("btnReport");

            // Splitting on the block header gives one more part than there are headers, so two
            // blocks give 3 parts.
            Assert.Equal(2, report.Split(new[] { "Alue: " }, StringSplitOptions.None).Length - 1);
            var second = report.Substring(report.IndexOf("Alue: A2"));
            // Numbers follow the current culture's decimal separator, so the expected texts are
            // built with it.
            var n = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            Assert.Contains("Pinta-ala:400" + n + "00m²", second);
            Assert.Contains("Pilarijako (A):1" + n + "50", second);
            Assert.Contains("Halkaisija:0" + n + "60", second);
            Assert.Contains("Leikkauslujuus:50" + n + "00", second);
        });
    }

    /// <summary>
    /// A file for a file dialog. It lies in the temporary folder itself: the dialog remembers the folder for the next
    /// dialog of any program of the user, so the folder must outlive the test.
    /// </summary>
    private static string DialogFile() => Path.Combine(Path.GetTempPath(), "stabilization-" + Guid.NewGuid().ToString("N") + ".xml");

    [Fact]
    public void ExportWritesAPileGroupPerAreaAndAPilePerCircleWithoutError()
    {
        WithPalette(session =>
        {
            var a1 = AddArea(0, 0, 10);
            AddArea(20, 0, 10);
            Parameters("A1", 1.5, 2, 0.6, 50);
            // Selecting A1 first makes the manual column at (2,3) belong to it.
            Grid.CurrentCell = Row("A1").Cells[0];
            Type("2,3", "");
            Click("btnAddColumn");
            // This circle is owned by A1 but carries COLUMN_ERROR, written as brace-grouped (code
            // 1002) pairs under the plug-in's application name. A1's group is later expected to
            // hold a single pile, so this circle is left out.
            var failed = new Circle(new Point3d(5, 5, 0), new Vector3d(0, 0, 1), 0.3);
            failed.XData = new ResultBuffer(new TypedValue(1001, "MILEREX_SOUDINGS_NET"),
                new TypedValue(1002, "{"), new TypedValue(1000, "HANDLE_OWNER"), new TypedValue(1000, a1), new TypedValue(1002, "}"),
                new TypedValue(1002, "{"), new TypedValue(1000, "COLUMN_ERROR"), new TypedValue(1000, "too short"), new TypedValue(1002, "}"));
            Draw(failed);
            var file = DialogFile();
            string epsgName = null, unknownName = null;

            WhenShown<SolteVel.Stabilization.frmInframodelExport>(form =>
            {
                // An unknown code shows "-" in the label, while 3067 shows its coordinate system
                // name.
                Field<TextBox>(form, "txtEPSGCode").Text = "9999";
                unknownName = Field<Label>(form, "lblEPSGName").Text;
                Field<TextBox>(form, "txtEPSGCode").Text = "3067";
                epsgName = Field<Label>(form, "lblEPSGName").Text;
                Field<TextBox>(form, "txtProjectName").Text = "Pilot";
                Field<TextBox>(form, "txtAuthorName").Text = "Tester";
                // The save dialog opens from the export form's own button, so its answer is
                // registered inside this handler, before that click.
                AnswerFileDialog(file);
                Field<Button>(form, "btnExport").PerformClick();
            });
            Click("btnExport");

            Assert.Equal("-", unknownName);
            Assert.Equal("ETRS89 / TM35FIN(E,N)", epsgName);
            var xml = System.Xml.Linq.XDocument.Load(file);
            // The file lies in the shared temporary folder, so it is removed once it has been
            // loaded.
            File.Delete(file);
            System.Xml.Linq.XNamespace im = "http://im.inframodel.fi";
            System.Xml.Linq.XNamespace ns = "http://www.inframodel.fi/inframodel";
            Assert.Equal("3067", xml.Root.Element(ns + "CoordinateSystem").Attribute("epsgCode").Value);
            Assert.Equal("Pilot", xml.Root.Element(ns + "Project").Attribute("name").Value);
            // No surfaces are written for these areas.
            Assert.Null(xml.Root.Element(ns + "Surfaces"));
            var groups = xml.Root.Element(im + "PileGroups").Elements(im + "PileGroup").ToList();
            Assert.Equal(new[] { "A1", "A2" }, groups.Select(g => g.Attribute("name").Value));
            var pile = groups[0].Elements(im + "Pile").Single();
            // The column typed at 2,3 is written as "3 2 0": y first, then x, then height 0.
            Assert.Equal("3 2 0", pile.Attribute("topPoint").Value);
            Assert.Equal("50", groups[0].Attribute("targetShearResistance").Value);
            Assert.Equal("0.6", groups[0].Element(im + "CircPile").Attribute("diameter").Value);
            var properties = groups[0].Element(im + "Feature").Elements(im + "Property").ToDictionary(e => e.Attribute("label").Value, e => e.Attribute("value").Value);
            // The ManuallyAdded property lists the oID of the manual pile.
            Assert.Equal(pile.Attribute("oID").Value, properties["ManuallyAdded"]);
            // The direction line from (0,0) to (10,0) comes out as "0 0 0 10", in the same
            // y-then-x order.
            Assert.Equal("0 0 0 10", properties["Direction"]);
            // The code text was typed at the square's centre, (5,5).
            Assert.Equal("5 5", properties["AreaCodeLocation"]);
            // A2 has no columns, so its group holds no Pile elements.
            Assert.Empty(groups[1].Elements(im + "Pile"));
        });
    }

    /// <summary>
    /// S1 has a surface reference, a diameter and a Feature holding the area's own properties. S2
    /// has a diameter but only a pattern, and S3 has no CircPile.
    /// </summary>
    private const string InfraModel = @"<?xml version=""1.0""?>
<LandXML xmlns=""http://www.inframodel.fi/inframodel"" xmlns:im=""http://im.inframodel.fi"" version=""1.2"">
  <Surfaces name=""Stabilization surfaces"">
    <Surface name=""TOPLAYER""><Definition surfType=""TIN"">
      <Pnts><P id=""1"">0 0 10</P><P id=""2"">0 10 10</P><P id=""3"">10 0 10</P></Pnts>
      <Faces><F>1 2 3</F></Faces></Definition></Surface>
  </Surfaces>
  <im:PileGroups>
    <im:PileGroup oID=""PG_1"" name=""S1"" targetShearResistance=""50"">
      <im:TopBoundary surfaceRef=""TOPLAYER"">0 0 0 10 10 10 10 0</im:TopBoundary>
      <im:CircPile diameter=""0.6""/>
      <im:Pile oID=""PG_1_1"" status=""planned"" topPoint=""5 4 10"" bottomPoint=""5 4 2""/>
      <im:Feature name=""Soundings/Stabilization"">
        <im:Property label=""Visible"" value=""true""/>
        <im:Property label=""Pattern"" value=""triangle""/>
        <im:Property label=""ManuallyAdded"" value=""PG_1_1""/>
        <im:Property label=""Direction"" value=""0 0 0 10""/>
        <im:Property label=""AreaCodeLocation"" value=""5 5""/>
      </im:Feature>
    </im:PileGroup>
    <im:PileGroup oID=""PG_2"" name=""S2"">
      <im:TopBoundary>20 0 20 10 30 10 30 0</im:TopBoundary>
      <im:CircPile diameter=""0.5""/>
      <im:Pile oID=""PG_2_1"" topPoint=""25 5 8"" bottomPoint=""25 5 1""/>
      <im:Feature name=""Soundings/Stabilization"">
        <im:Property label=""Pattern"" value=""square""/>
      </im:Feature>
    </im:PileGroup>
    <im:PileGroup oID=""PG_3"" name=""S3"">
      <im:Pile oID=""PG_3_1"" topPoint=""45 5 8"" bottomPoint=""45 5 1""/>
    </im:PileGroup>
  </im:PileGroups>
</LandXML>";

    [Fact]
    public void ImportDrawsAreasFromTheirSourceDataAndOtherPileGroupsAsSolids()
    {
        WithPalette(session =>
        {
            var file = DialogFile();
            File.WriteAllText(file, InfraModel);
            AnswerFileDialog(file);

            Click("btnImport");
            File.Delete(file);

            var output = session.Output.ToString();
            // S3's missing CircPile gives the diameter message. Two groups count as imported, but
            // only S1 becomes a palette row.
            Assert.Contains("Could not determine the diameter of a pile group", output);
            Assert.Contains("2 stabilization area(s) imported.", output);
            Assert.Equal(new[] { "S1" }, Codes);
            Assert.Equal("TOPLAYER", Row("S1").Cells[2].Value);
            // The surfaceRef TOPLAYER becomes the top layer, and the pattern "triangle" is shown
            // as "Triangle".
            Assert.Equal("Triangle", Row("S1").Cells[4].Value);
            var dump = session.Run("DUMP").Split('\n');
            // The test expects one Solid3d, one Face from the single TIN triangle, and one Circle
            // for the manual pile PG_1_1.
            Assert.Equal(1, dump.Count(l => l.Contains(" Solid3d ")));
            Assert.Equal(1, dump.Count(l => l.Contains(" Face ")));
            var column = dump.Single(l => l.Contains(" Circle "));
            var xdata = XData(column.Split(' ')[0]);
            Assert.Contains("MANUALLY_ADDED=true", xdata);
            Assert.Contains("HANDLE_OWNER=" + ((SolteVel.Stabilization.clsStabilization)Row("S1").Tag).getAreaHandle(), xdata);
        });
    }
}
