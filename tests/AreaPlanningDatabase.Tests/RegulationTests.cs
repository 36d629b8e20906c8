/*
 * Exercises the regulation commands of the loaded example through the host's command line. xUnit
 * builds a new session for each test, so each one starts with no saved login. Each test queues the
 * dialog answers first, since they are taken in the order the dialogs open. It then runs the
 * command and checks the command's echoed result, the menu file in the user directory, the saved
 * user values or the recorded message boxes. Every answer queued must be used, or the session's
 * Dispose fails the test.
 */
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

/// <summary>Logon, the regulation menu file and its archive, the service check, reading the file back.</summary>
public class RegulationTests : PlanningSession
{
    /// <summary>
    /// Read as Windows-1252, the same code page the session makes the system default, so that
    /// Finnish and Swedish letters in the rows compare equal.
    /// </summary>
    private static string[] MenuRows(string kind) => File.ReadAllLines(MenuFile(kind), Encoding.GetEncoding(1252));

    [Fact]
    public void LogonThroughDialogOpensTheDatabaseAndKeepsTheLogin()
    {
        // Only the logon dialog is expected, so a single answer is queued.
        Answer(LogOn(User, Password, Database));
        var output = Run("APDBLOGON", "K");
        Assert.Contains("Logon : True", output);
        // The user and database read from the registry come from this logon, since the session
        // removes both values before every test.
        Assert.Contains("LogonOk : True, IsConnected : True, kaavoittaja @ " + Database, output);
        Assert.Equal(User, UserValue("LoginUserName"));
        Assert.Equal(Database, UserValue("LoginDatabaseName"));
        Assert.Contains("Logoff : True", Run("APDBLOGOFF"));
    }

    [Fact]
    public void LogonRefusesAWrongPasswordForTheDatabaseAndForTheService()
    {
        // The second answer closes the message box reporting the failed logon; it is also what
        // records that message.
        Answer(LogOn(User, "väärä", Database), f => f.Close());
        Assert.Contains("Logon : False", Run("APDBLOGON", "E"));
        Assert.StartsWith("Kirjautuminen epäonnistui: ", messages.Single());

        messages.Clear();
        Answer(LogOn(ServiceUser, "väärä", ServiceAddress), f => f.Close());
        Assert.Contains("Logon : False", Run("APDBLOGON", "K"));
        // Messages are kept as caption, ": ", text; this box has an empty caption, so the entry
        // begins with the colon.
        Assert.Equal(": Virheellinen tunnus/salasana.", messages.Single());
    }

    [Fact]
    public void RegulationsOfADatabaseLibraryAreWrittenToTheMenuFile()
    {
        Answer(LogOn(User, Password, Database), Library("Asemakaavamerkinnät"));
        Assert.Contains("WriteRegulationsFile : True", Run("APDBREGULATIONS", "E"));
        var rows = MenuRows("ap");
        // The first three rows are a header: window title, database and user, then library name.
        Assert.Equal("|windowTitle=Määräykset ja käyttötarkoitukset", rows[0]);
        Assert.StartsWith("Tietokanta : " + Database + ",  tunnus : kaavoittaja|", rows[1]);
        Assert.StartsWith("Asemakaavamerkinnät ", rows[2]);
        // Contains on the row array checks a whole row for equality, not a substring.
        Assert.Contains("Aluerajat\\Korttelin raja|icon=0|mode=Kvartersgräns|command=(MILEREXApGetRegulationSettings \"BL840\" \"K00268\" 4 0 \"\" 0 0 0 \"\") MILEREXApDrawRegulation|tooltip=Korttelin raja", rows);
        Assert.Contains("Käyttötarkoitukset\\(AK) Asuinkerrostalojen korttelialue|icon=0|mode=Kvartersområde för flervåningsbostadshus|command=(MILEREXApGetRegulationSettings \"A_001\" \"K00214\" 0 5 \"AK\" 0 0 0 \"AK\") MILEREXApDrawRegulation|tooltip=Asuinkerrostalojen korttelialue", rows);
        Assert.Contains("Pikavalinnat\\(AK) Asuinkerrostalojen korttelialue|icon=0|mode=Kvartersområde för flervåningsbostadshus|command=(MILEREXApGetRegulationSettings \"A_001\" \"K00214\" 0 5 \"AK\" 0 0 0 \"AK\") MILEREXApDrawRegulation|tooltip=Asuinkerrostalojen korttelialue", rows);
        Assert.Contains("Määräykset\\(0101 X m) Rakennusalan raja ja sen etäisyys tontin rajasta|icon=0|mode=Byggnadsytans gräns|command=(MILEREXApGetRegulationSettings \"A_0101\" \"K01201\" 4 2.5 \"%s m\" 2 1 1 \"%s m\" 1) MILEREXApDrawRegulation|tooltip=Rakennusalan raja\\nja sen etäisyys tontin rajasta", rows);
        // Counts only the rows after the three header rows.
        Assert.Equal(6 + 7 + 1, rows.Length - 3);
    }

    [Fact]
    public void RegulationsOfAServiceLibraryAreWrittenAndAFaultyOneIsSkippedWithOneMessage()
    {
        Answer(LogOn(ServiceUser, Password, ServiceAddress), Library("Asemakaavamerkinnät (Esimerkkikunta)"));
        Assert.Contains("WriteRegulationsFile : True", Run("APDBREGULATIONS", "E"));
        var rows = MenuRows("ap");
        Assert.StartsWith("Tietokanta : " + ServiceAddress + ",  tunnus : " + ServiceUser + "|", rows[1]);
        Assert.Contains("Käyttötarkoitukset\\(AK) Asuinkerrostalojen korttelialue|icon=0|mode=Kvartersområde för flervåningsbostadshus|command=(MILEREXApGetRegulationSettings \"A_001\" \"K00214\" 0 5 \"AK\" 0 0 0 \"AK\") MILEREXApDrawRegulation|tooltip=Asuinkerrostalojen korttelialue", rows);
        Assert.Contains("Määräykset\\(0101 X m) Rakennusalan raja ja etäisyys|icon=0|mode=Byggnadsytans gräns och avstånd|command=(MILEREXApGetRegulationSettings \"A_0101\" \"K01201\" 4 2.5 \"%s m\" 2 1 1 \"%s m\" 1) MILEREXApDrawRegulation|tooltip=Rakennusalan raja ja etäisyys", rows);
        // The service library yields a different count than the database library, and no message
        // box is shown.
        Assert.Equal(6 + 6, rows.Length - 3);
        Assert.Empty(messages);

        // The extra OK answers the one message box shown for the faulty regulation, which is
        // skipped while the file is still written.
        Answer(LogOn(ServiceUser, Password, ServiceAddress), Library("Vanhat asemakaavamerkinnät (Esimerkkikunta)"), Press("OK"));
        Assert.Contains("WriteRegulationsFile : True", Run("APDBREGULATIONS", "E"));
        Assert.StartsWith("Virhe määräysten luvussa: Määräys 'Id: 9, Code: 090,", messages.Single());
        Assert.Equal(6 + 1, MenuRows("ap").Length - 3);
    }

    [Fact]
    public void RegulationsOfAnOlderDatabaseComeWithTheirDescriptionsAndOuterJoinedRows()
    {
        // Only the logon is queued, so no library dialog is expected for this older database.
        Answer(LogOn(User, Password, "localhost:5432/kaava7"));
        Assert.Contains("WriteRegulationsFile : True", Run("APDBREGULATIONS", "E"));
        // Skips the header and the next six rows, so only the rows after them are compared in
        // order.
        var rows = MenuRows("ap").Skip(3 + 6).ToArray();
        Assert.Equal(new[]
        {
            "Käyttötarkoitukset\\(AK) Asuinkerrostalojen korttelialue|icon=0|mode=Kvartersområde för flervåningsbostadshus|command=(MILEREXApGetRegulationSettings \"A_001\" \"K00214\" 0 5.0 \"AK\" 0 0 0 \"AK\") MILEREXApDrawRegulation|tooltip=Asuinkerrostalojen korttelialue",
            "Pikavalinnat\\(AK) Asuinkerrostalojen korttelialue|icon=0|mode=Kvartersområde för flervåningsbostadshus|command=(MILEREXApGetRegulationSettings \"A_001\" \"K00214\" 0 5.0 \"AK\" 0 0 0 \"AK\") MILEREXApDrawRegulation|tooltip=Asuinkerrostalojen korttelialue",
            "Määräykset\\(0101 X m) Rakennusalan raja ja sen etäisyys|icon=0|mode=|command=(MILEREXApGetRegulationSettings \"A_0101\" \"K01201\" 4 2.5 \"%s m\" 2 5 0 \"%s m\" 1) MILEREXApDrawRegulation|tooltip=Rakennusalan raja\\nja sen etäisyys",
            "Käyttötarkoitukset\\(P) Palvelurakennusten korttelialue|icon=0|mode=|command=(MILEREXApGetRegulationSettings \"A_P\" \"K00214\" 0 5.0 \"P\" 0 0 0 \"\") MILEREXApDrawRegulation|tooltip=Palvelurakennusten korttelialue",
        }, rows);
    }

    [Fact]
    public void ALibraryOfAnotherPlanTypeIsRefused()
    {
        // The OK answers the message box that refuses a general-plan library for this area-plan
        // command.
        Answer(LogOn(User, Password, Database), Library("Yleiskaavamerkinnät"), Press("OK"));
        Assert.Contains("WriteRegulationsFile : False", Run("APDBREGULATIONS", "E"));
        Assert.Equal("Määräyskirjaston tyyppi: Ohjelman kaavatyyppi Asemakaava ei vastaa määräyskirjaston kaavatyyppiä Yleiskaava\nMääräyksiä ei haettu.", messages.Single());
        // A refused library must leave no menu file behind.
        Assert.False(File.Exists(MenuFile("ap")));
    }

    [Fact]
    public void TheMenuFileIsSavedToTheArchiveAndLoadedBack()
    {
        Answer(LogOn(User, Password, Database), Library("Yleiskaavamerkinnät"));
        Assert.Contains("WriteRegulationsFile : True", Run("APDBREGULATIONS", "K"));
        // The archive is a folder that stays, since the file dialogs remember the last one for
        // every later dialog of this user.
        var archive = Path.GetTempPath().TrimEnd('/');
        // A fresh name in each run keeps files from earlier runs in the lasting temp folder from
        // being reused.
        var saved = Path.Combine(archive, "yleiskaava-" + System.Guid.NewGuid().ToString("N") + ".mn6");
        // The archive directory is set to another value first, so the later check shows that
        // saving replaces it with the folder of the chosen file.
        using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(KeyPath))
            key.SetValue("PlanArchiveDirectory", "/");
        Answer(ChooseFile(saved));
        Assert.Contains("SaveFile : True", Run("APDBSAVEREGULATIONS"));
        // The saved copy must match the general-plan menu file byte for byte.
        Assert.Equal(File.ReadAllBytes(MenuFile("gp")), File.ReadAllBytes(saved));
        Assert.Equal(archive, UserValue("PlanArchiveDirectory"));

        // Overwriting the archived file with one row makes the load visible: the menu file must
        // end up holding just that row.
        File.WriteAllText(saved, "|windowTitle=Arkistosta\r\n");
        Answer(ChooseFile(saved));
        Assert.Contains("LoadFile : True", Run("APDBLOADREGULATIONS"));
        Assert.Equal("|windowTitle=Arkistosta", MenuRows("gp").Single());

        File.Delete(saved);
        // One Cancel for each command's file dialog; both commands then report False.
        Answer(Press("Cancel"), Press("Cancel"));
        Assert.Contains("SaveFile : False", Run("APDBSAVEREGULATIONS"));
        Assert.Contains("LoadFile : False", Run("APDBLOADREGULATIONS"));
    }

    [Fact]
    public void TheServiceCheckSignsInAndReadsTheListsOrLogsTheRefusal()
    {
        // The user and password are given as the command's prompt answers, without a logon dialog.
        var output = Run("APDBTESTCLIENT", ServiceUser, Password);
        Assert.Contains("TestClientAsync : " + ServiceAddress, output);
        Assert.DoesNotContain("Exception", output);
        // The service log shows a request made under the service user, so the check signed in
        // before reading.
        Assert.Contains("GET /api/regulations?libraryId=1 (" + ServiceUser + ")", ServiceLog);

        output = Run("APDBTESTCLIENT", ServiceUser, "väärä");
        // A wrong password surfaces as a 401 from the login request, echoed to the command line.
        Assert.Contains("RegulationEditor.Client.StatusCodeException: (401) Unauthorized : login", output);
    }

    [Fact]
    public void TheMenuFileIsReadBackForTheRegulationsOfTheDrawing()
    {
        Answer(LogOn(User, Password, Database), Library("Asemakaavamerkinnät"));
        Run("APDBREGULATIONS", "E");
        // The first answer names the menu file and is left empty here; the last test passes a path
        // in its place. The regulation codes follow, then an empty answer.
        var output = Run("APDBREADREGULATIONS", "", "A_0101", "BL840", "A_999", "");
        Assert.Contains("ReadDescriptionsFromRegulationFile : True", output);
        Assert.Contains("A_0101 : Line K01201 1201 2.5 \"%s m\" 1 Rakennusalan raja\\nja sen etäisyys tontin rajasta / Byggnadsytans gräns", output);
        Assert.Contains("BL840 : Line K00268 0268 0 \"\" 0 Korttelin raja / Kvartersgräns", output);
        Assert.Contains("A_999 : ei löydy", output);

        // The line runs along y = 0; one text sits 3 units above it and the other 30, and only the
        // near "4 m" must be returned for it.
        var line = Pline("K01201T__A_0101", false, 0, 0, 100, 0);
        Text("K01201T__A_0101", "4 m", 50, 3);
        Text("K01201T__A_0101", "9 m", 50, 30);
        Assert.Contains("GetLineText " + Handle(line) + " : 4 m", Run("APDBLINETEXTS"));
    }

    [Fact]
    public void RowsForTheOtherPlanTypeAreNotRead()
    {
        Answer(LogOn(User, Password, Database), Library("Asemakaavamerkinnät"));
        Run("APDBREGULATIONS", "E");
        // The copy carries "gp" in its name, so its area-plan rows count as the other plan type.
        var other = Path.Combine(session.Home, "kopio_gp_regulations.mn6");
        File.Copy(MenuFile("ap"), other);
        var output = Run("APDBREADREGULATIONS", other, "A_0101", "");
        Assert.Contains("ReadDescriptionsFromRegulationFile : True", output);
        // A_0101 is in the copied rows, yet it is not found, because rows for the other plan type
        // are not read.
        Assert.Contains("A_0101 : ei löydy", output);
    }
}
