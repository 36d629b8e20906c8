/*
 * Checks that CoordinateSystem stores an empty SRID as NULL, defaults precisions to F4 and F3, and
 * keeps given values.
 */
using Cyvovo.Beldalio.KuntaGml;
using Xunit;

public class CoordinateSystemTests
{
    [Fact]
    public void CoordinateSystemReadsAnEmptySridAsNull()
    {
        var cs = new CoordinateSystem("3067", "");
        Assert.Equal(new[] { "3067", "NULL", "F4", "F3" }, new[] { cs.Epsg, cs.Srid, cs.CoordinatePrecision, cs.HeightPrecision });
        Assert.Equal("2393", new CoordinateSystem("3067", "2393", "F2", "F1").Srid);
    }
}
