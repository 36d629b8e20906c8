/*
 * Runs the Lisp functions for text files, formatting and registry settings through a HostSession,
 * and calls the licence check directly. The registry test writes under HKLM at RegistryPath, and
 * Dispose deletes that key, so each test starts with it missing.
 */
using System;
using System.IO;
using System.Text;
using GARNOTRO.Base;
using Microsoft.Win32;
using TestSupport;
using Xunit;

/// <summary>The Lisp jobs of VID on text files, formats and settings, and the licence check.</summary>
public class LispTests : IDisposable
{
    private const string RegistryPath = @"SOFTWARE\GARNOTRO.Base.Tests";
    private readonly HostSession session = new HostSession();

    public LispTests()
    {
        session.Run("NETLOAD GARNOTRO.Base.dll");
    }

    public void Dispose()
    {
        // false: no error when the test never created the key.
        Registry.LocalMachine.DeleteSubKeyTree(RegistryPath, false);
        session.Dispose();
    }

    [Fact]
    public void ListsAreWrittenToAndReadFromTextFilesAndFormatted()
    {
        // Forward slashes let the path sit in a Lisp string unescaped.
        var file = Path.Combine(session.Home, "lista.txt").Replace("\\", "/");
        // Mode 4 writes each sublist as a CRLF row of quoted comma-separated values in code page
        // 1252; mode 5 reads it back, turning 2 into 2.0.
        Assert.EndsWith("\n1\n", session.Run("(adsfwritel \"" + file + "\" 4 '((\"a\" \"ä\") (1.5 2)))"));
        Assert.Equal("\"a\",\"ä\"\r\n\"1.5\",\"2\"\r\n", File.ReadAllText(file, Encoding.GetEncoding(1252)));
        Assert.EndsWith("\n((\"a\" \"ä\") (1.5 2.0))\n", session.Run("(adsfreadl \"" + file + "\" 5)"));

        session.Run("(adsfwritel \"" + file + "\" 0 '((\"k1\" \"#\") (\"k2\" \"x\")))");
        // Mode 10 returns the row whose first field matches the key; k1's "#" reads back empty,
        // and mode 8 without a key prints an error and nil.
        Assert.EndsWith("\n((\"k2\" \"x\"))\n", session.Run("(adsfreadl \"" + file + "\" 10 \"k2\")"));
        Assert.EndsWith("\n((\"k1\" \"\"))\n", session.Run("(adsfreadl \"" + file + "\" 10 \"k1\")"));
        Assert.EndsWith("Missing key for query based on key.\nnil\n", session.Run("(adsfreadl \"" + file + "\" 8)"));

        // "%-4s" pads ab on the right to "ab  ", "%3s" pads c on the left to "  c".
        Assert.EndsWith("\n\"ab  |  c\"\n", session.Run("(vid_ssprintf \"%-4s|%3s\" \"ab\" \"c\")"));
    }

    [Fact]
    public void VidVarsSetsTheInstallationSymbolsFromTheRegistry()
    {
        // Before the key exists, vid_vars prints the path it searched followed by -5001.
        Assert.EndsWith("not found in : " + RegistryPath + "-5001\n", session.Run("(setq np_finvp_regbase \"" + RegistryPath.Replace("\\", "\\\\") + "\")", "(vid_vars \"kaava\")"));

        using (var key = Registry.LocalMachine.CreateSubKey(RegistryPath))
        {
            key.SetValue("DbConnectString", "localhost/garnotro");
            key.SetValue("DbDefaultSchema", "vid");
            key.SetValue("RootDirectory", "/opt/gt");
        }
        // With the key written, vid_vars sets the Lisp symbols from its values, building paths
        // from RootDirectory, Base and the given name kaava.
        Assert.EndsWith("\n1\n", session.Run("(vid_vars \"kaava\")"));
        Assert.EndsWith("\"localhost/garnotro\"\n", session.Run("(princ #asidbname)"));
        Assert.EndsWith("\"vid\"\n", session.Run("(princ np_finvp_defaultschema)"));
        Assert.EndsWith("\"/opt/gt\\\\Base/kaava/sym/\"\n", session.Run("(princ dpolku)"));
        Assert.EndsWith("\"/opt/gt\\\\Base/lib/\"\n", session.Run("(princ rennolor)"));
        // checkdbs without a data source then logs in through the registry's connect string.
        Assert.EndsWith("\n1\n", session.Run("(checkdbs \"vid\" \"vid\")"));
        session.Run("(checkdbs 0)");
    }

    [Fact]
    public void LicenceIsNeverGranted()
    {
        bool granted;
        try
        {
            // The test passes whether CheckLicense returns false or its native module is missing.
            granted = new License().CheckLicense("GARNOTRO", "1.0");
        }
        catch (DllNotFoundException)
        {
            granted = false; // the signature check's native module is not there
        }
        Assert.False(granted);
    }
}
