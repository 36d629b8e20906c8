/*
 * Checks that the Lisp draw call for pipe P1 builds its entities in the open drawing, and that a
 * login set through setdb is used by the next draw. Each test gets a fresh NetworkSession, which
 * resets the database rows and opens the drawing with the program loaded. Dispose clears the login
 * with a nil setdb call before disposing the session, so a login set by one test does not carry
 * into the next. Assertions read the text of the host's DUMP command and pick entities by layer or
 * by the database id found in their extended data.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.DatabaseServices;
using TestSupport;
using Xunit;
using CoreApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

/// <summary>Drawing the network from the database, and the login it uses.</summary>
public class DrawTests : IDisposable
{
    /// <summary>
    /// xUnit makes one instance per test, so each test starts from a freshly reset database and a
    /// newly opened drawing.
    /// </summary>
    private readonly NetworkSession network = new NetworkSession();

    public void Dispose()
    {
        // Needs the live session, so it runs before the session is disposed.
        network.Run("(milerex_garnotro_kr_setdb nil nil)");
        network.Dispose();
    }

    [Fact]
    public void DrawsThePipeItsEquipmentStructuresMarkingsSectionsAndEvents()
    {
        // The call's result is printed as the last line; T means the draw finished, while a failed
        // or cancelled draw ends in nil.
        Assert.EndsWith("\nT\n", network.Run(NetworkSession.DrawP1));
        var dump = network.Run("DUMP");

        // Manholes as krv12 symbols at their cover height, V1 with its chamber from EQUIPMENTPT.
        Assert.Contains("position=(385140,6672130,12.3)", NetworkSession.MainLine(dump, "V2"));
        // The symbols' block definitions are looked up in the active drawing's block table; a read
        // transaction is enough and ends with the using block.
        using (var tr = CoreApp.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
        {
            var blocks = (BlockTable)tr.GetObject(CoreApp.DocumentManager.MdiActiveDocument.Database.BlockTableId, OpenMode.ForRead);
            Assert.All(new[] { "krv12", "krli01", "krhv01", "krhv02", "krhv03" }, name => Assert.True(blocks.Has(name), name));
        }
        Assert.Single(NetworkSession.OnLayer(dump, "JRAKENNE_KR"));
        Assert.Equal(4, NetworkSession.OnLayer(dump, "J3DKAIVO_KR").Length);
        // The canal in 3D from node to node, its arrow, marking and extents, its two sections.
        var pipe = NetworkSession.MainLine(dump, "P1");
        Assert.Contains("Polyline3d", pipe);
        Assert.Contains("Layer=\"JKANAALI_KR\"", pipe);
        Assert.Contains("KR__APCS", pipe);
        Assert.Single(NetworkSession.OnLayer(dump, "JKANAALI_KR").Where(l => l.Contains(" BlockReference ")));
        Assert.Contains("textString=\"400B/1998\"", dump);
        Assert.Single(NetworkSession.OnLayer(dump, "JKANAALIALUE_KR"));
        Assert.Equal(4, NetworkSession.OnLayer(dump, "JLEIKKAUS_KR").Length);
        Assert.Equal(2, NetworkSession.OnLayer(dump, "VKANAALIJOHTO_KR").Count(l => l.Contains(" Circle ")));
        // Elevation, soil and equipment markings.
        Assert.Contains("textString=\"10.30\"", dump);
        Assert.Contains("textString=\"1 TL/TP H=10.06/9.95 1%%c110+1%%c63\"", dump);
        Assert.Contains("textString=\"V1\"", dump);
        // The events of the pipe, of its manhole and of the first event, coloured by completion.
        Assert.All(new[] { "E1", "E2", "E3" }, e => Assert.Contains(" BlockReference ", NetworkSession.MainLine(dump, e)));
        // Regex takes the digits after ColorIndex= on each event polyline, in the order DUMP lists
        // them, so the expected 3, 2, 3 depends on that order.
        Assert.Equal(new[] { "3", "2", "3" }, NetworkSession.OnLayer(dump, "JTAPAHTUMA_KR").Where(l => l.Contains(" Polyline ")).Select(l => Regex.Match(l, @"ColorIndex=(\d+)").Groups[1].Value));
    }

    [Fact]
    public void OnlyEquipmentWithoutEquipmentIdsDrawsNothing()
    {
        // Differs from DrawP1 only in the ninth option flag, set to 1, while the id list argument
        // stays nil; the draw must refuse and cancel.
        var output = network.Run("(milerex_garnotro_kr_drawfromdb '(\"P1\") nil '(\"1\" \"1\" \"1\" \"1\" \"1\" \"1\" \"1\" \"0\" \"1\" \"0\" \"1\") '(\"J\" \"K\" \"I\") T 500.0 nil)");
        Assert.Contains("yksi laite on annettava.", output);
        Assert.EndsWith("*Cancel*\nnil\n", output);
        // No entity anywhere in the drawing has a layer ending in _KR, so nothing was drawn before
        // the cancel.
        Assert.DoesNotContain("_KR\"", network.Run("DUMP"));
    }

    [Fact]
    public void TheLoginSetIsUsedByTheNextDraw()
    {
        // setdb returns T even for a wrong password, since the login is only tried by the next
        // draw.
        Assert.EndsWith("\nT\n", network.Run("(milerex_garnotro_kr_setdb \"npuser\" \"wrong\")"));
        bool shown = false;
        // The form the failed login shows is closed at once, which cancels the draw; shown records
        // that one appeared.
        HostSession.Answer(form => { shown = true; form.Close(); });
        Assert.EndsWith("*Cancel*\nnil\n", network.Run(NetworkSession.DrawP1));
        Assert.True(shown);

        // With the right password the next draw succeeds without showing a form.
        network.Run("(milerex_garnotro_kr_setdb \"npuser\" \"verkko\")");
        Assert.EndsWith("\nT\n", network.Run(NetworkSession.DrawP1));
    }

}
