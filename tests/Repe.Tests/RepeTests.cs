/*
 * Each test writes a BeldalioBase.UserSettings.xml into the session's temporary home, runs
 * Repe.exe's Main in this process, and checks both the printed text and the file. The arguments
 * are, in order, a drive, a rows file and a version, and "-" stands for one that is not given.
 */
using System;
using System.IO;
using System.Text;
using TestSupport;
using Xunit;

public class RepeTests : IDisposable
{
    // HostSession gives a fresh application data folder (XDG_CONFIG_HOME) for each test.
    private readonly HostSession session = new HostSession();

    public void Dispose() => session.Dispose();

    /// <summary>
    /// For ("Cyvovo", "20.00") this gives
    /// Home/Cyvovo/Beldalio/20.00/Configuration/Finland/Settings/BeldalioBase.UserSettings.xml.
    /// </summary>
    private string Settings(string vendor, string version) =>
        Path.Combine(session.Home, vendor, "Beldalio", version, "Configuration", "Finland", "Settings", "BeldalioBase.UserSettings.xml");

    private string WriteSettings(string vendor, string version)
    {
        var file = Settings(vendor, version);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        // The user name is upper-cased, so when it has lower-case letters the first test's
        // %username% row has to match without regard to case.
        File.WriteAllText(file, "<a>C:\\Users\\" + Environment.UserName.ToUpper() + "\\Documents\\x.dwg</a><b>$MyDocuments$\\y</b>");
        return file;
    }

    // Runs Repe.exe's Main as its command line would and returns what it printed.
    private static string Repe(params string[] args)
    {
        var output = new StringWriter();
        var old = Console.Out;
        // Main prints to Console.Out, and the finally block puts the old writer back even when
        // Main throws.
        Console.SetOut(output);
        try
        {
            var main = System.Reflection.Assembly.LoadFrom(Path.Combine(HostSession.BinDirectory, "Repe.exe"))
                .GetType("Repe.Program").GetMethod("Main", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            main.Invoke(null, new object[] { args });
        }
        finally
        {
            Console.SetOut(old);
        }
        return output.ToString();
    }

    [Fact]
    public void RewritesListedPathsWithTheGivenDriveAndKeepsABackup()
    {
        var file = WriteSettings("Cyvovo", "20.00");
        var rows = Path.Combine(session.Home, "rows.txt");
        File.WriteAllLines(rows, new[] { "C:\\Users\\%username%\\Documents\\", "$MyDocuments$" });

        var output = Repe("E:\\", rows);

        Assert.Contains("Muutetaan tekstit -> E:", output);
        Assert.Contains("Tiedosto " + file + " muutettu.", output);
        var bytes = File.ReadAllBytes(file);
        Assert.Equal(new byte[] { 0xEF, 0xBB, 0xBF }, new[] { bytes[0], bytes[1], bytes[2] });
        // The row that ends in a backslash becomes "E:\", while "$MyDocuments$" becomes "E:", so
        // each replacement keeps the row's own trailing separator.
        Assert.Equal("<a>E:\\x.dwg</a><b>E:\\y</b>", Encoding.UTF8.GetString(bytes, 3, bytes.Length - 3));
        Assert.Contains("C:\\Users\\", File.ReadAllText(file + ".bak"));
    }

    [Fact]
    public void WithoutRowsFileOnlyMyDocumentsIsReplacedInTheVersionsVendorFolder()
    {
        // 21.00 lies in the Trimble folder; no repe.txt lies beside Repe.exe.
        var file = WriteSettings("Trimble", "21.00");

        var output = Repe("-", "-", "21.00");

        Assert.Contains("Ei tiedostoa jossa muutettavat tekstit", output);
        // Only the end is checked because the start holds the user name. Without rows, only
        // $MyDocuments$ changed, and it became D:.
        Assert.EndsWith("Documents\\x.dwg</a><b>D:\\y</b>", File.ReadAllText(file));
    }

    [Fact]
    public void WithoutSettingsFilesNothingIsChanged()
    {
        var file = WriteSettings("Cyvovo", "20.00");

        // Only a 20.00 file exists, so asking for 21.00 finds nothing to change.
        var output = Repe("E:", "-", "21.00");

        Assert.Contains("Ei löytynyt muutettavia tiedostoja.", output);
        Assert.DoesNotContain("E:", File.ReadAllText(file));
    }
}
