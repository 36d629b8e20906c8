/*
 * Checks SolteVel helpers without a database. It covers TransferFileDataLink's version tables and
 * an InfraTransferMap built from a SoundingTypeSelector's DataSet tables and a version string. It
 * also covers NpConverter's number and Oracle literal conversions and diagrams from the
 * IDiagramGenerator export and from Generator. Row pads a sounding row to fourteen cells, and
 * Points prints polyline vertices for comparison.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Drawing.Drawing2D;
using System.Linq;
using Cyvovo.Beldalio.SolteVel.Common;
using SolteVel.DiagramGenerator;
using Xunit;
using Version = Cyvovo.Beldalio.SolteVel.Common.TransferFileDataLink.InfraVersion;

public class LibraryTests
{
    [Fact]
    public void InfraVersionTablesFollowTheVersion()
    {
        Assert.Equal("2.3", TransferFileDataLink.VersionToString(Version.IM23));
        Assert.Equal(Version.IM23, TransferFileDataLink.StringToVersion("2.3"));
        // Conversion needs an exact match, so 2.30 is rejected.
        Assert.Throws<ArgumentException>(() => TransferFileDataLink.StringToVersion("2.30"));
        // IM10 lacks header ZP and end type JA.
        Assert.DoesNotContain("ZP", TransferFileDataLink.GetHeaderList(Version.IM10));
        Assert.DoesNotContain("JA", TransferFileDataLink.GetEndTypeList(Version.IM10));

        var s = new SoundingTypeSelector();
        var map = new InfraTransferMap(s.DataSet.Tables["SO_INFRA_TRANSFER"], s.DataSet.Tables["SO_INFRA_TRANSFER_LB"], "18.00.14");
        // Version 18.00.14 maps to IM23, and 18.00.13, below, to IM22.
        Assert.Equal(Version.IM23, map.CurrentInfraVersion);
        Assert.Equal("f f i t", map.Formats["pa"]);
        Assert.Equal(new[] { "SYVYYS", "PAINO", "PUOLIKIERROKSET", "MAALAJI" }, map.Columns["pa"]);
        Assert.Equal("W", map.Lbs["W_LB"]);

        var changes = new List<string>();
        map.InfraVersionChangedEvent += (oldValue, newValue) => changes.Add(oldValue + ">" + newValue);
        // Formats is cleared before the switch; the switch raises one event, old>new, and refills
        // pa.
        map.Formats.Clear();
        map.CurrentInfraVersion = Version.IM10;
        Assert.Equal(new[] { "IM23>IM10" }, changes);
        Assert.Equal("f f i t", map.Formats["pa"]);

        Assert.Equal(Version.IM22, new InfraTransferMap(s.DataSet.Tables["SO_INFRA_TRANSFER"], s.DataSet.Tables["SO_INFRA_TRANSFER_LB"], "18.00.13").CurrentInfraVersion);
        Assert.Equal("5", s.GetEndTypeInt("KA"));
        // KA gives 5, and an unknown code gives 0 rather than throwing.
        Assert.Equal("0", s.GetEndTypeInt("XX"));
    }

    [Fact]
    public void NumbersAndSqlLiteralsAreConverted()
    {
        // A comma is read as the decimal separator.
        Assert.Equal(1.5, NpConverter.StringToDouble("1,5"));
        Assert.Equal(2.25m, NpConverter.StringToDecimal("2.25"));
        // The time of day is dropped: 13:05 goes out as 00.00.00.
        Assert.Equal("to_date('01.06.2020 00.00.00','dd.mm.YYYY hh24.MI.SS')", NpConverter.ObjectToOracleString2(new DateTime(2020, 6, 1, 13, 5, 0)));
        Assert.Equal("'O''Neil'", NpConverter.ObjectToOracleString2("O'Neil"));
        Assert.Equal("NULL", NpConverter.ObjectToOracleString2(""));
        // With true an invalid double throws, while an invalid decimal becomes 0.
        Assert.Throws<FormatException>(() => NpConverter.StringToDouble("x", true));
        Assert.Equal(0m, NpConverter.StringToDecimal("x"));
    }

    /// <summary>
    /// The depth is the first cell, the values follow, and nulls fill the row to 14 cells.
    /// </summary>
    private static List<double?> Row(double depth, params double?[] values)
    {
        var row = new List<double?> { depth };
        row.AddRange(values);
        while (row.Count < 14)
            row.Add(null);
        return row;
    }

    private static string Points(Polyline p)
    {
        // Invariant culture and at most two decimals keep the text the same on any machine.
        return string.Join(" ", p.Points.Select(q => q.X.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "," + q.Y.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture)));
    }

    [Fact]
    public void DiagramOfWeightSoundingIsCutAtRightLimit()
    {
        // MEF finds the single IDiagramGenerator export in its assembly; GetExportedValue throws
        // if there are none or several.
        var generator = new CompositionContainer(new AssemblyCatalog(typeof(IDiagramGenerator).Assembly)).GetExportedValue<IDiagramGenerator>();
        var parameters = new Dictionary<string, double> { { "StartOffset", 0.5 }, { "RightLimit", 3 } };
        var rows = new List<List<double?>> { Row(0.5, 1.0, 3), Row(1.0, 1.0, 100), Row(1.5, 1.0, 5) };

        List<Polyline> lines = generator.Generate(1500016, 0.5, rows, parameters).Polylines;

        // The second row's value 100 is cut: its line ends at RightLimit 3, and the next line
        // begins at 3,-1.
        Assert.Equal(new[] { "-0.5,0 0.5,0 0.5,-0.5 -0.5,-0.5", "-0.5,0 0.5,0 0.5,-1.5 -0.5,-1.5", "0.5,-0.5 0.62,-0.5 3,-0.5", "3,-1 0.7,-1 0.7,-1.5" }, lines.Select(Points));
        Assert.True(lines[0].IsClosed);
        Assert.False(lines[2].IsClosed);

        // Code 123 yields a single polyline from the same rows.
        Assert.Single(generator.Generate(123, 0.5, rows, parameters).Polylines);

        Drawable ram = new Generator().Generate(new Investigation(1500021, 0, new List<List<double?>> { Row(0.4, null, null, 10) }), new DiagramAttributes(parameters));
        // A row whose only value is a third value of 10 ends in a dashed polyline.
        Assert.Equal(DashStyle.Dash, ram.Polylines.Last().LineStyle);
        Assert.Equal("0.5,-0.4 0.55,-0.4 0.5,-0.4 0.55,-0.4", Points(ram.Polylines.Last()));
    }
}
