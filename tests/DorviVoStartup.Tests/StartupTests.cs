/*
 * Loads the startup plug-in into a HostSession and checks the Lisp functions and commands it adds.
 * It covers the support path, the partial menus chosen by a registry value, the horizontal scale
 * kept in the drawing, and the install, user and working directories. The registry key is deleted
 * before and after each test, so the module choice comes only from SelectModules. LoadedMenus
 * reads the partial files of the main customization file named by MENUNAME to see which menus are
 * attached.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.DatabaseServices;
using Microsoft.Win32;
using RaldaLia;
using TestSupport;
using Xunit;
using CoreApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

public class StartupTests : IDisposable
{
    private const string RegistryPath = @"SOFTWARE\IxsatoSystems\AS Value Pack for Infra";
    private readonly HostSession session = new HostSession();

    public StartupTests()
    {
        // With false, a missing key is not an error.
        Registry.CurrentUser.DeleteSubKeyTree(RegistryPath, false);
        session.Run("NETLOAD DorviVoStartup.dll");
    }

    public void Dispose()
    {
        Registry.CurrentUser.DeleteSubKeyTree(RegistryPath, false);
        session.Dispose();
    }

    private static void SelectModules(params string[] names)
    {
        using (var key = Registry.CurrentUser.CreateSubKey(RegistryPath))
            key.SetValue("MenusToLoad", string.Join("|", names));
    }

    private static string[] LoadedMenus() =>
        new CustomizationSection(CoreApp.GetSystemVariable("MENUNAME") + ".cuix").PartialCuiFiles.Cast<string>().Select(Path.GetFileName).ToArray();

    [Fact]
    public void StartUpPutsUserDirectoryIntoSupportPathAndLoadsStartupLispAndMenus()
    {
        // A fresh session is used so that ACAD can be set before NETLOAD; the startup entry is
        // then replaced by the user directory, and the other entries keep their order.
        using (var s = new HostSession())
        {
            var output = s.Run("(setenv \"ACAD\" \"/a/np_acad/support;/a/np_acad/lisp;/a/IxsatoSystems/Startup;/a/acad/support\")",
                               "NETLOAD DorviVoStartup.dll",
                               "(getenv \"ACAD\")");

            var user = ModuleManager.UserDirectory;
            Assert.Contains(Lisp("/a/np_acad/support;/a/np_acad/lisp;" + user + ";/a/acad/support"), output);
            Assert.True(File.Exists(Path.Combine(user, "vpsupport_fin.lsp")));
            Assert.Contains("AS Value Pack for Infra started", output);
            Assert.Contains("milerex_module_loader_fin.cuix", LoadedMenus());
        }
    }

    /// <summary>
    /// Quotes the text the way Lisp prints a string, with each backslash doubled.
    /// </summary>
    private static string Lisp(string text) => "\"" + text.Replace("\\", "\\\\") + "\"";

    [Fact]
    public void LoadMenusLoadsSelectedModulesAndUnloadsDeselectedOnes()
    {
        SelectModules("Perus", "Luotaukset");
        Assert.Contains("(MILEREXLoadDorviVoMenus)\nT\n", session.Run("(MILEREXLoadDorviVoMenus)"));
        Assert.Contains("milerex_base_fin.cuix", LoadedMenus());
        Assert.Contains("milerex_soundings_fin.cuix", LoadedMenus());
        Assert.DoesNotContain("milerex_planning_fin.cuix", LoadedMenus());

        // Deselecting Perus must unload its base menu while the soundings menu stays.
        SelectModules("Luotaukset");
        session.Run("(MILEREXLoadDorviVoMenus)");
        Assert.DoesNotContain("milerex_base_fin.cuix", LoadedMenus());
        Assert.Contains("milerex_soundings_fin.cuix", LoadedMenus());
    }

    [Fact]
    public void LoadMenusReportsAMenuMissingForTheLanguageAndAnswersNilWithoutDocument()
    {
        SelectModules("Kaavoitus");
        // With language ENG there is no planning menu, so a failure is reported; the module
        // language is kept lower-cased.
        var output = session.Run("(setq np_finvp_language \"ENG\")", "(MILEREXLoadDorviVoMenus)");
        Assert.Contains("Failed loading menu milerex_planning", output);
        Assert.Equal("eng", ModuleManager.Language);

        CoreApp.DocumentManager.MdiActiveDocument.CloseAndDiscard();
        // With no active document the function answers nil.
        Assert.EndsWith("nil\n", session.Run("(MILEREXLoadDorviVoMenus)"));
    }

    [Fact]
    public void HorizontalScaleIsStoredInTheDrawingAndSetsTheScaleVariables()
    {
        Assert.EndsWith("T\n", session.Run("(MILEREXDorviVoSetHorScale \"500\")"));
        Assert.EndsWith("500.0\n", session.Run("(MILEREXDorviVoGetHorScale)"));
        // The scale goes to USERR1, and 500 / 1000 = 0.5 goes to LTSCALE and HPSPACE.
        Assert.Equal(500.0, CoreApp.GetSystemVariable("USERR1"));
        Assert.Equal(0.5, CoreApp.GetSystemVariable("LTSCALE"));
        Assert.Equal(0.5, CoreApp.GetSystemVariable("HPSPACE"));

        var db = CoreApp.DocumentManager.MdiActiveDocument.Database;
        using (var tr = db.TransactionManager.StartTransaction())
        {
            var nod = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
            // Unit and exaggeration are kept as Xrecords under Beldalio, then MILEREX_SCALE, in
            // the named objects dictionary.
            var beldalio = (DBDictionary)tr.GetObject(nod.GetAt("Beldalio"), OpenMode.ForRead);
            var scale = (DBDictionary)tr.GetObject(beldalio.GetAt("MILEREX_SCALE"), OpenMode.ForRead);
            var unit = (Xrecord)tr.GetObject(scale.GetAt("NpUnit"), OpenMode.ForRead);
            Assert.Equal("m", unit.Data.AsArray()[0].Value);
            var exaggeration = (Xrecord)tr.GetObject(scale.GetAt("NpExaggeration"), OpenMode.ForRead);
            Assert.Equal(10.0, exaggeration.Data.AsArray()[0].Value);
        }
    }

    [Theory]
    [InlineData("1000.5")]
    [InlineData("0")]
    public void ScaleThatIsNotAPositiveWholeNumberIsRefused(string scale)
    {
        Assert.EndsWith("0.0\n", session.Run("(MILEREXDorviVoGetHorScale)"));
        Assert.EndsWith("nil\n", session.Run("(MILEREXDorviVoSetHorScale \"" + scale + "\")"));
        Assert.EndsWith("0.0\n", session.Run("(MILEREXDorviVoGetHorScale)"));
        Assert.Equal(0.0, CoreApp.GetSystemVariable("USERR1"));
    }

    [Fact]
    public void SelectScaleCommandSetsTheScaleTypedInTheDialog()
    {
        // HostSession's own Answer; the dialog opens showing 1000 and is accepted with 250.
        HostSession.Answer(f =>
        {
            var form = (DorviVoStartup.ScaleSelectorForm)f;
            Assert.Equal("1000", form.ScaleText);
            form.ScaleText = "250";
            ((Button)form.AcceptButton).PerformClick();
        });

        var output = session.Run("MILEREXDorviVoSelectScale");

        Assert.Contains("Mittakaavaksi asetettu 1:250", output);
        Assert.EndsWith("250.0\n", session.Run("(MILEREXDorviVoGetHorScale)"));
    }

    [Fact]
    public void PathFunctionsGiveTheInstallUserAndWorkingDirectories()
    {
        Assert.EndsWith(Lisp(@"IxsatoSystems\AS Value Pack for Infra") + "\n", session.Run("(MILEREXGetDorviVoPath)"));
        // The root is the parent of the bin directory; each path function ends its path with a
        // backslash.
        var root = Directory.GetParent(HostSession.BinDirectory).FullName;
        Assert.EndsWith(Lisp(root + "\\") + "\n", session.Run("(MILEREXGetDorviVoRootDirectory)"));
        Assert.EndsWith(Lisp(ModuleManager.UserDirectory + "\\") + "\n", session.Run("(MILEREXGetDorviVoUserDirectory)"));
        Assert.EndsWith(Lisp(ModuleManager.WorkingDirectory + "\\") + "\n", session.Run("(MILEREXGetDorviVoWorkingDirectory)"));
        Assert.EndsWith("T\n", session.Run("(MILEREXSetCurrentDirToWorkingDirectory)"));
        // The working directory also becomes the process's current directory.
        Assert.Equal(ModuleManager.WorkingDirectory, Directory.GetCurrentDirectory());
    }

    [Fact]
    public void SelectModulesCommandStartsTheSelectorAndThenLoadsTheSelectedMenus()
    {
        SelectModules("Kaavoitus");
        var output = session.Run("MILEREXSelectValuePackModules");
        // The output is the failure message, so a missing menu shows what the command printed.
        Assert.True(LoadedMenus().Contains("milerex_planning_fin.cuix"), output);
    }
}
