using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Microsoft.Win32;
using Npgsql;
using TestSupport;
using Xunit;
using CoreApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

/// <summary>
/// A CAD host session with the area-planning example loaded, set up as an installation is: the
/// root directory and the database in HKLM, the regulation service (the stand-in, in this
/// process) beside them, no saved login, and Windows-1252 as the system code page. Dialogs and
/// message boxes are answered, in turn, by the answers queued; message boxes are recorded.
/// </summary>
public abstract class PlanningSession : IDisposable
{
    protected const string KeyPath = @"Software\IxsatoSystems\AS Value Pack for Infra";
    protected const string User = "kaavoittaja", Password = "Kaava-2024", Database = "localhost:5432/kaava";
    protected const string ServiceUser = "kaavoittaja@kunta.example";
    private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    private static readonly StringWriter serviceLog = new StringWriter();
    private static string serviceAddress;
    private static readonly FieldInfo defaultEncoding = typeof(Encoding).GetField("defaultEncoding", BindingFlags.Static | BindingFlags.NonPublic);
    private readonly Encoding oldDefault = Encoding.Default;
    private readonly Queue<Action<Form>> answers = new Queue<Action<Form>>();
    private readonly Dictionary<Form, DateTime> answered = new Dictionary<Form, DateTime>();
    // Dialogs are answered on a timer, which ticks inside their modal loops.
    private readonly Timer dialogTimer = new Timer { Interval = 50 };

    protected readonly HostSession session;
    /// <summary>Message boxes shown: caption, then text.</summary>
    protected readonly List<string> messages = new List<string>();

    protected PlanningSession()
    {
        ForgetUserValues();
        using (var key = Registry.LocalMachine.CreateSubKey(KeyPath))
        {
            key.SetValue("DbConnectString", Database);
            key.SetValue("RootDirectory", Root);
            key.SetValue("ServiceAddress", ServiceAddress);
        }
        defaultEncoding.SetValue(null, Encoding.GetEncoding(1252));
        session = new HostSession();
        dialogTimer.Tick += AnswerDialog;
        dialogTimer.Start();
        session.Run("NETLOAD " + Path.Combine(HostSession.BinDirectory, "AreaPlanningExample.dll"));
    }

    public void Dispose()
    {
        dialogTimer.Dispose();
        session.Dispose();
        defaultEncoding.SetValue(null, oldDefault);
        ForgetUserValues();
        Registry.LocalMachine.DeleteSubKeyTree(KeyPath, false);
        Assert.Empty(answers);
    }

    /// <summary>The install root, which holds the root directory's data.</summary>
    protected static string Root => Path.GetDirectoryName(HostSession.BinDirectory);

    protected static string UserDirectory => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"IxsatoSystems\AS Value Pack for Infra");

    /// <summary>The regulation menu file of a plan type ("ap" or "gp") in the user directory.</summary>
    protected static string MenuFile(string kind) => Path.Combine(UserDirectory, "milerex_" + kind + "_regulations.mn6");

    /// <summary>The regulation service stand-in, started once for all tests, and what it logged.</summary>
    protected static string ServiceAddress
    {
        get
        {
            if (serviceAddress == null)
            {
                var free = new TcpListener(IPAddress.Loopback, 0);
                free.Start();
                int port = ((IPEndPoint)free.LocalEndpoint).Port;
                free.Stop();
                new RegulationService.Server(port, new X509Certificate2(RegulationService.Server.CertificateFile),
                    Path.Combine(HostSession.BinDirectory, "regulationservice.json"), TextWriter.Synchronized(serviceLog)).Start();
                serviceAddress = "https://localhost:" + port;
            }
            return serviceAddress;
        }
    }

    protected static string ServiceLog => serviceLog.ToString();

    protected string Run(params string[] lines) => session.Run(lines);

    protected static void SaveLogin(string user, string database)
    {
        using (var key = Registry.CurrentUser.CreateSubKey(KeyPath))
        {
            key.SetValue("LoginUserName", user);
            key.SetValue("LoginDatabaseName", database);
        }
    }

    /// <summary>Removes what the parts keep for the user; other parts' values in the same key stay.</summary>
    private static void ForgetUserValues()
    {
        using (var key = Registry.CurrentUser.OpenSubKey(KeyPath, true))
            foreach (var name in new[] { "LoginUserName", "LoginDatabaseName", "PlanArchiveDirectory", "ApCommuneNr" })
                key?.DeleteValue(name, false);
    }

    protected static string UserValue(string name) => Registry.CurrentUser.OpenSubKey(KeyPath)?.GetValue(name) as string;

    // Dialogs.

    protected void Answer(params Action<Form>[] given)
    {
        foreach (var answer in given)
            answers.Enqueue(answer);
    }

    private void AnswerDialog(object sender, EventArgs e)
    {
        var open = Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList();
        // A dialog that stays open after its answer is closed, so that the test goes on and fails.
        foreach (var stuck in open.Where(f => answered.ContainsKey(f) && answered[f] < DateTime.Now.AddSeconds(-5)))
        {
            messages.Add("still open: " + stuck.Text);
            stuck.Close();
        }
        Form dialog = open.FirstOrDefault(f => !answered.ContainsKey(f));
        if (dialog == null)
            return;
        answered[dialog] = DateTime.Now;
        FieldInfo text = dialog.GetType().GetField("msgbox_text", Any);
        if (text != null)
            messages.Add(dialog.Text + ": " + text.GetValue(dialog));
        // A dialog nobody expected, or one the answer does not fit, is closed, so that the test
        // goes on and fails.
        // Answered after the tick returns, so that the timer ticks on in a dialog the answer opens.
        Action<Form> answer = answers.Count > 0 ? answers.Dequeue() : f => f.Close();
        dialog.BeginInvoke((Action)(() =>
        {
            try
            {
                answer(dialog);
            }
            catch (Exception ex)
            {
                messages.Add("answer failed: " + ex.Message);
                dialog.Close();
            }
        }));
    }

    protected static T Field<T>(Form form, string name) => (T)form.GetType().GetField(name, Any).GetValue(form);

    protected static Action<Form> Press(string text) => f => f.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == text).PerformClick();

    /// <summary>Fills the logon dialog and presses OK.</summary>
    protected static Action<Form> LogOn(string user, string password, string database) => f =>
    {
        Field<TextBox>(f, "textBoxUser").Text = user;
        Field<TextBox>(f, "textBoxPassword").Text = password;
        Field<TextBox>(f, "textBoxDatabase").Text = database;
        Press("OK")(f);
    };

    /// <summary>Chooses a library in the library dialog and presses OK.</summary>
    protected static Action<Form> Library(string name) => f =>
    {
        Field<ComboBox>(f, "comboBoxLibrary").SelectedItem = name;
        Press("OK")(f);
    };

    /// <summary>Types a path into a file dialog and accepts it.</summary>
    protected static Action<Form> ChooseFile(string path) => f =>
    {
        object dialog = f.GetType().GetField("owner", Any).GetValue(f);
        ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Any).GetValue(dialog)).Text = path;
        ((Button)typeof(FileDialog).GetField("openSaveButton", Any).GetValue(dialog)).PerformClick();
    };

    /// <summary>Fills the plan info dialog as a valid plan (kaavatunnus empty: one the database refuses) and presses OK.</summary>
    protected static Action<Form> Info(string kaavatunnus, string versio = "1") => f =>
    {
        var dialog = (AreaPlanningDatabase.AreaPlanInfoDialog)f;
        dialog.Kaavatunnus = kaavatunnus;
        dialog.Versio = versio;
        dialog.Kaavanimi1 = "Keskusta " + kaavatunnus;
        dialog.Kaavanlaatija = "Maija Meikäläinen";
        dialog.Kuntakoodi = "91";
        dialog.Kieli1 = "0";
        dialog.Kaavatyyppi = "0";
        dialog.Kaavanvaihe = "3";
        dialog.Kaavamaarayskirjasto = "0";
        dialog.Vireilletulopvm = "1.2.2024";
        Press("OK")(f);
    };

    /// <summary>The area-plan regulation menu file from the database's area-plan library.</summary>
    protected void WriteRegulations()
    {
        Answer(LogOn(User, Password, Database), Library("Asemakaavamerkinnät"));
        Assert.Contains("WriteRegulationsFile : True", Run("APDBREGULATIONS", "E"));
    }

    /// <summary>A new plan info block at the point, filled as a valid plan.</summary>
    protected ObjectId InfoBlock(string kaavatunnus, double x, double y)
    {
        Answer(Info(kaavatunnus));
        Assert.Contains("EditPlanInfo : True", Run("APDBPLANINFO", "E", "", x + "," + y));
        return Model().Last(id => Open<Entity>(id).Layer == "K00211TGL");
    }

    // The database.

    /// <summary>Empties the plan and map tables.</summary>
    protected static void ClearPlans()
    {
        foreach (var row in Rows("SELECT table_name FROM user_tables WHERE (table_name LIKE 'NPAP%' AND table_name NOT LIKE 'NPAPREG%') OR table_name LIKE 'NPMJ%'"))
            Execute("DELETE FROM " + row[0]);
    }

    protected static object Scalar(string sql) => Rows(sql).Select(r => r[0]).FirstOrDefault();

    protected static NpgsqlConnection Connect(string database = "kaava")
    {
        var connection = new NpgsqlConnection("Host=localhost;Database=" + database + ";Username=" + User + ";Password=" + Password);
        connection.Open();
        return connection;
    }

    protected static List<object[]> Rows(string sql, string database = "kaava")
    {
        var rows = new List<object[]>();
        using (var connection = Connect(database))
        using (var reader = new NpgsqlCommand(sql, connection).ExecuteReader())
        {
            while (reader.Read())
            {
                var row = new object[reader.FieldCount];
                reader.GetValues(row);
                rows.Add(row);
            }
        }
        return rows;
    }

    /// <summary>The columns of a table's rows, ordered by the first: values joined with ' ', rows with " | ".</summary>
    protected static string Published(string table, string columns) =>
        string.Join(" | ", Rows("SELECT " + columns + " FROM " + table + " ORDER BY 1").Select(r => string.Join(" ", r)));

    protected static void Execute(string sql, string database = "kaava")
    {
        using (var connection = Connect(database))
            new NpgsqlCommand(sql, connection).ExecuteNonQuery();
    }

    // The drawing.

    protected static ObjectId Add(Entity entity)
    {
        var db = CoreApp.DocumentManager.MdiActiveDocument.Database;
        using (var tr = db.TransactionManager.StartTransaction())
        {
            var space = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForWrite);
            space.AppendEntity(entity);
            tr.AddNewlyCreatedDBObject(entity, true);
            tr.Commit();
        }
        return entity.ObjectId;
    }

    protected static ObjectId Pline(string layer, bool closed, params double[] xy)
    {
        var pline = new Polyline(xy.Length / 2) { Layer = layer, Closed = closed };
        for (int i = 0; i < xy.Length; i += 2)
            pline.AddVertexAt(i / 2, new Point2d(xy[i], xy[i + 1]), 0, 0, 0);
        return Add(pline);
    }

    protected static ObjectId Text(string layer, string text, double x, double y) =>
        Add(new DBText { Layer = layer, TextString = text, Position = new Point3d(x, y, 0), Height = 2.5 });

    protected static string Handle(ObjectId id) => id.Handle.ToString();

    /// <summary>The entities of model space.</summary>
    protected static List<ObjectId> Model()
    {
        var db = CoreApp.DocumentManager.MdiActiveDocument.Database;
        using (var tr = db.TransactionManager.StartTransaction())
        {
            var ids = ((BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForRead)).Cast<ObjectId>().ToList();
            tr.Commit();
            return ids;
        }
    }

    /// <summary>A reference to a block "name" of one circle, defined on first use.</summary>
    protected static ObjectId Symbol(string layer, string name, double x, double y)
    {
        var db = CoreApp.DocumentManager.MdiActiveDocument.Database;
        ObjectId block;
        using (var tr = db.TransactionManager.StartTransaction())
        {
            var table = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);
            if (table.Has(name))
                block = table[name];
            else
            {
                var record = new BlockTableRecord { Name = name };
                block = table.Add(record);
                tr.AddNewlyCreatedDBObject(record, true);
                var circle = new Circle { Center = new Point3d(0, 0, 0), Radius = 1 };
                record.AppendEntity(circle);
                tr.AddNewlyCreatedDBObject(circle, true);
            }
            tr.Commit();
        }
        return Add(new BlockReference(new Point3d(x, y, 0), block) { Layer = layer });
    }

    protected static T Open<T>(ObjectId id) where T : DBObject
    {
        using (var tr = id.Database.TransactionManager.StartTransaction())
        {
            var obj = (T)tr.GetObject(id, OpenMode.ForRead);
            tr.Commit();
            return obj;
        }
    }
}
