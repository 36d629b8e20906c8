/*
 * Checks the canal cross-section commands through a NetworkSession, which drives the host and
 * reads or writes the database with Rows and Execute. Each test draws pipes first, finds a pipe's
 * handle in a DUMP with Main, then runs a command with its prompt answers in order and compares
 * CANALCS and related rows and the redrawn entities.
 */
using System;
using System.Linq;
using Xunit;

/// <summary>Canal cross sections: attached from drawn outlines and circles, detached, redrawn from the database.</summary>
public class CrossSectionTests : IDisposable
{
    private readonly NetworkSession network = new NetworkSession();

    public void Dispose() => network.Dispose();

    /// <summary>
    /// Each row comes as its columns joined by |, in section number order.
    /// </summary>
    private static string[] Sections() => NetworkSession.Rows("SELECT CSNR, DY, DX FROM CANALCS ORDER BY CSNR");

    [Fact]
    public void AttachSavesTheSectionAndItsNewPipesAndDrawsIt()
    {
        // Draws pipes P1 and P2 from the database.
        network.Run("(milerex_garnotro_kr_drawfromdb '(\"P1\" \"P2\") nil '(\"1\" \"1\" \"1\" \"1\" \"1\" \"1\" \"1\" \"0\" \"0\" \"0\" \"1\") '(\"J\" \"K\" \"I\") T 500.0 nil)");
        var dump = network.Run("DUMP");
        // Only a canal takes sections.
        var output = network.Run("MILEREX_Garnotro_AttachCs", NetworkSession.Main(dump, "P2") + " 385150,6672130", "385150,6672124", "18", "19", "1A", "");
        Assert.Contains(" Leikkaus voidaan liitt", output);
        Assert.Equal(2, Sections().Length);

        // Picked past its middle: the end section (1000), now at the picked point with the outline
        // (18) and two new pipes (19, 1A) of the drawing.
        network.Run("MILEREX_Garnotro_AttachCs", NetworkSession.Main(dump, "P1") + " 385139,6672129", "385150,6672124", "18", "19", "1A", "");

        // Section 0 is untouched; 1000 holds the new section.
        Assert.Equal(new[] { "0|-6.0|4.0", "1000|10.000|-6.000" }, Sections());
        // Outline 18 becomes four points, numbered from 1, in the section's DY and DX offsets.
        Assert.Equal(new[] { "1|0.000|-4.000", "2|2.400|-4.000", "3|2.400|-2.800", "4|0.000|-2.800" },
            NetworkSession.Rows("SELECT NR, DY, DX FROM CANALCSPT WHERE CSNR = 1000 ORDER BY NR"));
        Assert.Equal(new[] { "1000|0.600|-3.400", "1001|1.600|-3.400" },
            NetworkSession.Rows("SELECT PCODE, DY, DX FROM CANALCSPCON WHERE CSNR = 1000 ORDER BY PCODE"));
        // Each new pipe gets a KR_JOHTO row dated with the current year.
        Assert.Equal(new[] { "1000|J|I|110|" + DateTime.Today.Year + "|verkko", "1001|J|I|160|" + DateTime.Today.Year + "|verkko" },
            NetworkSession.Rows("SELECT ID, VERKKO, TYYPPI, KOKO, VUOSI, PIIRUSTUS FROM KR_JOHTO WHERE ID LIKE '10%' ORDER BY ID"));
        var after = network.Run("DUMP");
        // The picked outline and pipe entities are removed once stored.
        Assert.DoesNotContain("\n18 ", after);
        Assert.DoesNotContain("\n19 ", after);
        // The redrawn pipe circle carries xdata naming its section and lies on the canal pipe
        // layer.
        var pipe = after.Split('\n').Single(l => l.Contains(" Circle ") && l.Contains("center=(385150.6,6672120.6,0)"));
        Assert.Contains("(1001,!System.String!\"KR__APCS\"),(1000,!System.String!\"1000\")", pipe);
        Assert.Contains("Layer=\"JKANAALIJOHTO_KR\"", pipe);
        Assert.Contains("points=[(385150,6672124),(385140,6672130)]", after);
    }

    [Fact]
    public void DetachDeletesTheSectionsOnlyWhenConfirmed()
    {
        network.Run(NetworkSession.DrawP1);
        var canal = NetworkSession.Main(network.Run("DUMP"), "P1");

        // E keeps the sections; k below deletes them, their pipe links and the drawn section, area
        // and pipe entities.
        network.Run("MILEREX_Garnotro_DetachCss", canal, "E");
        Assert.Equal(2, Sections().Length);

        network.Run("MILEREX_Garnotro_DetachCss", canal, "k");
        Assert.Empty(Sections());
        Assert.Empty(NetworkSession.Rows("SELECT * FROM CANALCSPCON"));
        var after = network.Run("DUMP");
        Assert.Empty(NetworkSession.OnLayer(after, "JLEIKKAUS_KR"));
        Assert.Empty(NetworkSession.OnLayer(after, "JKANAALIALUE_KR"));
        Assert.Empty(NetworkSession.OnLayer(after, "VKANAALIJOHTO_KR"));
    }

    [Fact]
    public void UpdateRedrawsTheSectionsFromTheDatabase()
    {
        network.Run(NetworkSession.DrawP1);
        var canal = NetworkSession.Main(network.Run("DUMP"), "P1");
        // Section 0 is changed in the database only, so the drawing is stale until the update.
        NetworkSession.Execute("UPDATE CANALCS SET DY = -8, DX = 2 WHERE CSNR = 0");

        // With no entity the update returns nil; with the canal it returns T.
        Assert.EndsWith("\nnil\n", network.Run("(milerex_garnotro_update_css)"));
        Assert.EndsWith("\nT\n", network.Run("(milerex_garnotro_update_css (handent \"" + canal + "\"))"));

        var sections = NetworkSession.OnLayer(network.Run("DUMP"), "JLEIKKAUS_KR");
        // Four section lines are redrawn, one at the points that follow the new offsets.
        Assert.Equal(4, sections.Length);
        Assert.Contains(sections, l => l.Contains("points=[(385092,6672102),(385100,6672100)]"));
    }
}
