/*
 * Tests attaching, detaching and redrawing equipment structures, which are kept as EQUIPMENTPT
 * rows per equipment code. The constructor draws P1 and keeps the DUMP taken right after, so
 * handles of symbols and parts are read from that state. Each test runs host commands with handles
 * as prompt answers and compares the table rows and a fresh DUMP with what is expected. For a
 * circle, the rows of one type hold the centre offset from the symbol in NR 1 (DY on x, DX on y)
 * and the radius in NR 2's DY.
 */
using System;
using System.Linq;
using Xunit;

/// <summary>Structures around equipment: attached from drawn parts, detached, redrawn from the database.</summary>
public class StructureTests : IDisposable
{
    private readonly NetworkSession network = new NetworkSession();
    /// <summary>
    /// DUMP text right after the draw; the handles of V1, V2 and the loose parts are read from it.
    /// </summary>
    private readonly string dump;

    public StructureTests()
    {
        network.Run(NetworkSession.DrawP1);
        dump = network.Run("DUMP");
    }

    public void Dispose() => network.Dispose();

    /// <summary>
    /// Rows as TYPE|NR|DY|DX, ordered by type and number so the comparison does not depend on
    /// insert order.
    /// </summary>
    private static string[] Structure(string eqId) => NetworkSession.Rows("SELECT TYPE, NR, DY, DX FROM EQUIPMENTPT WHERE CODE = '" + eqId + "' ORDER BY TYPE, NR");

    [Fact]
    public void AttachSavesTheOutlineAndPartsOfTheSymbolAndRedrawsThem()
    {
        // A symbol without network data: nothing is saved or erased.
        var output = network.Run("MILEREX_Garnotro_AttachStruct", "14", "15", "", "17");
        // The answers 14 and 15 are the parts, the empty answer ends the selection and 17 is the
        // picked symbol, which has no network data.
        Assert.Contains(" Kelvollista kohdetta ei valittu.", output);
        Assert.Empty(Structure("V2"));

        // V2's outline (14), a ladder (15) and a sump (16) in the drawing.
        var v2 = NetworkSession.Main(dump, "V2");
        // Parts 14, 15 and 16 are picked, the empty answer ends the selection and V2's symbol
        // handle is the last answer.
        network.Run("MILEREX_Garnotro_AttachStruct", "14", "15", "16", "", v2);

        // Sorted by TYPE then NR; the outline's four corners are offsets of ±1.2 from the symbol,
        // and C2's NR 2 gives a radius of 0.25.
        Assert.Equal(new[] { "C2|1|0.500|0.600", "C2|2|0.250|0.000", "OL|1|-1.200|-1.200", "OL|2|1.200|-1.200", "OL|3|1.200|1.200", "OL|4|-1.200|1.200", "P1|1|-0.500|-0.500", "P1|2|0.500|-0.500" },
            Structure("V2"));
        var after = network.Run("DUMP");
        // The picked outline and sump are erased from the drawing once they are saved.
        Assert.DoesNotContain("\n14 ", after);
        Assert.DoesNotContain("\n16 ", after);
        // Redrawn at the symbol, tied to it.
        var sump = after.Split('\n').Single(l => l.Contains(" Circle ") && l.Contains("center=(385140.5,6672130.6,0)"));
        Assert.Contains("(1000,!System.String!\"" + v2 + "\")", sump);
        Assert.Equal(2, NetworkSession.OnLayer(after, "JRAKENNE_KR").Length);
    }

    [Fact]
    public void DetachDeletesTheStructureAndErasesItsParts()
    {
        // Handle 17 is no structure part, so the command stops and V1 keeps its six rows.
        Assert.Contains(" Valittu kohde ei ole rakenteen symboli.", network.Run("MILEREX_Garnotro_DetachStruct", "17"));
        Assert.Equal(6, Structure("V1").Length);

        // A part of V1's chamber picks the structure.
        var circle = dump.Split('\n').Single(l => l.Contains(" Circle ") && l.Contains("Layer=\"JSYMBOLI_KR\"")).Split(' ')[0];
        network.Run("MILEREX_Garnotro_DetachStruct", circle);

        Assert.Empty(Structure("V1"));
        // The detach empties EQUIPMENTECON as well as V1's EQUIPMENTPT rows.
        Assert.Empty(NetworkSession.Rows("SELECT * FROM EQUIPMENTECON"));
        var after = network.Run("DUMP");
        Assert.Empty(NetworkSession.OnLayer(after, "JRAKENNE_KR"));
        Assert.Empty(NetworkSession.OnLayer(after, "J3DKAIVO_KR"));
        Assert.DoesNotContain("\n" + circle + " ", after);
        // V1's own symbol stays in the drawing; only the structure parts are erased.
        Assert.Contains("\n" + NetworkSession.Main(dump, "V1") + " BlockReference ", after);
    }

    [Fact]
    public void UpdateRedrawsTheStructureFromTheDatabase()
    {
        // Rows added straight to the table and not yet drawn; the update call must read them from
        // the database.
        NetworkSession.Execute("INSERT INTO EQUIPMENTPT (CODE, TYPE, NR, DY, DX) VALUES ('V2', 'C1', 1, 1.0, 0.0), ('V2', 'C1', 2, 0.4, 0)");
        var v2 = NetworkSession.Main(dump, "V2");

        // A handle string is refused with nil; handent turns it into the entity name the call
        // needs.
        Assert.EndsWith("\nnil\n", network.Run("(milerex_garnotro_update_eqs \"" + v2 + "\")"));
        Assert.EndsWith("\nT\n", network.Run("(milerex_garnotro_update_eqs (handent \"" + v2 + "\"))"));

        // C1 row 1 adds DY 1.0 to the symbol's x 385140, giving 385141 at unchanged y, and row 2's
        // DY 0.4 becomes the radius.
        Assert.Contains("center=(385141,6672130,12.3) radius=0.4", network.Run("DUMP"));
    }
}
