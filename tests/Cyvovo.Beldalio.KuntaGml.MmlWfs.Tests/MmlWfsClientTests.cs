/*
 * Runs a WFS client against a local HTTP server and checks what the client parses and logs. The
 * constructor asks the system for a free loopback port and releases it, then starts MmlWfs.Server
 * on that port with data from ktj.xml beside the test binaries. Dispose stops the server, and
 * xUnit builds a new instance, and so a new server, for each test. Tests create clients through
 * Client and check the returned packets. They also check the request and answer files the client
 * writes under the temp folder MMLWFS, which Answer pairs by their shared trailing id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Cyvovo.Beldalio.KuntaGml.MmlWfs;
using Garnotro.Base.Drawing.Extensions;
using GARNOTRO.Base.Drawing;
using GARNOTRO.Base.Drawing.Entity;
using VidLibNet;
using Xunit;

// The cadastral WFS stand-in on a free port of 127.0.0.1 and the client run against it.
public class MmlWfsClientTests : IDisposable
{
    private readonly StringWriter log = new StringWriter();
    private readonly MmlWfs.Server server;
    private readonly string url;

    public MmlWfsClientTests()
    {
        // Port 0 lets the system choose a free port; the listener is stopped only so the server
        // can bind the same number.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/ktjkii/wfs-2015/wfs";
        probe.Stop();
        // The port is read back from url so server and client agree; Synchronized serializes the
        // server's writes to the shared log.
        server = new MmlWfs.Server(new Uri(url).Port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ktj.xml"), TextWriter.Synchronized(log));
        server.Start();
    }

    public void Dispose()
    {
        server.Stop();
    }

    /// <summary>
    /// The default password is the one the server accepts; passing another gives the refusal case.
    /// </summary>
    private MmlWfsClient Client(string password = "Rajapyykki-2024")
    {
        return new MmlWfsClient { ServiceUrl = url, User = "ktjkayttaja", Pwd = password };
    }

    [Fact]
    public void CapabilitiesGiveTheServiceSystemsAndAWrongPasswordFails()
    {
        var client = Client();
        var changed = new List<string>();
        // Records each notification after checking its sender, so the test can assert that
        // capabilities raise exactly one change, GetCapabilitiesOk.
        client.PropertyChanged += (sender, e) => { Assert.Same(client, sender); changed.Add(e.PropertyName); };
        Assert.True(client.RequestCapabilities());
        Assert.Equal(new[] { "EPSG:3067", "EPSG:3047" }, client.Epsgs.Select(e => e.Name));
        // SwitchXy is false for EPSG:3067 and true for EPSG:3047, which the tile test relies on
        // when it sends its box northing first.
        Assert.Equal(new[] { false, true }, client.Epsgs.Select(e => e.SwitchXy));
        Assert.Equal(new[] { "GetCapabilitiesOk" }, changed);
        // The request and its answer are logged in the temporary folder MMLWFS under one id (their times may differ by a second).
        var request = Directory.GetFiles(Path.Combine(Path.GetTempPath(), "MMLWFS"), "GetCapabilities_*.txt").Single(f => File.ReadAllText(f).Contains(url));
        Assert.Contains("EPSG:3047", File.ReadAllText(Answer(request)));

        // A refused request returns false and leaves Epsgs empty, not null.
        var refused = Client("väärä");
        Assert.False(refused.RequestCapabilities());
        Assert.Empty(refused.Epsgs);
    }

    [Fact]
    public void BoundariesAndIdsComePerTileEachFeatureOnce()
    {
        var client = Client();
        var added = new List<List<GeometryPacket>>();
        // The lock guards the list in case the callback runs on several threads at once.
        var packets = client.FetchGeometriesBoundariesAndIds(new BoundingBox(384000, 6671000, 392000, 6675000, "EPSG:3067"), l => { lock (added) added.Add(l); });
        // Four tiles, two feature types.
        Assert.Equal(8, added.Count);
        // The per-tile lists together hold as many packets as the returned result.
        Assert.Equal(packets.Count, added.Sum(l => l.Count));
        // kr.3 has no interpolointitapa, kr.6 lies outside; kr.5 crosses two tiles.
        Assert.Equal(new[] { "kr.1", "kr.2", "kr.4", "kr.5", "pt.1", "pt.2" }, client.LastUniqueGeometries.Keys.OrderBy(k => k));

        var borders = packets.Where(p => p.RenderSettings.Layer == "KiinteistorajanSijaintitiedot").ToList();
        Assert.Equal(4, borders.Count);
        // Interpolation 3: the five points become one arc through the middle one.
        var arc = (PolyArc)borders.Single(p => p.Xdata.Any(x => x.Name == "interpolointitapa" && x.Value == "3")).Geometry;
        // Two vertices with the first segment bent: the arc replaced the five points, and its
        // midpoint lies at X 385150 to three decimals.
        Assert.Equal(new object[] { 2, true }, new object[] { arc.Count, arc.IsBent(0) });
        Assert.Equal(385150, arc.ArcAt(0).Interpolate(0.5).X, 3);
        // Interpolation code 99 is also turned into a bent segment.
        Assert.True(((PolyArc)borders.Single(p => p.Xdata.Any(x => x.Value == "99")).Geometry).IsBent(0));
        var ids = packets.Where(p => p.RenderSettings.Layer == "PalstanTunnuspisteenSijaintitiedot").Select(p => (Text)p.Geometry).ToList();
        Assert.Equal(new[] { "2:3", "2:4" }, ids.Select(t => t.TextString).OrderBy(t => t));
        Assert.All(ids, t => Assert.Equal(Text.VerJustifyType.Top, t.VerJustify));

        // EPSG:3047 has the northing first: the box is given so, and the answers come back turned.
        client.SelectedEpsg = EpsgFactory.Create("EPSG:3047");
        // With 3047 selected the box is passed northing first, and the logged request keeps that
        // order, as 6671000,384000.
        var turned = client.FetchGeometriesBoundariesAndIds(new BoundingBox(6671000, 384000, 6675000, 392000, "EPSG:3047"), l => { });
        var id = (Text)turned.Single(p => ((p.Geometry as Text)?.TextString) == "2:3").Geometry;
        // The id point comes back with easting in X and northing in Y, the same values as in the
        // 3067 case.
        Assert.Equal(new[] { 385050.0, 6672050.0 }, new[] { id.InsertionPoint.X, id.InsertionPoint.Y });
        Assert.Equal(Text.VerJustifyType.Top, id.VerJustify);
        Assert.Contains("srsname=EPSG:3047", File.ReadAllText(Directory.GetFiles(Path.Combine(Path.GetTempPath(), "MMLWFS"), "PalstanTunnuspisteenSijaintitiedot_*.txt")
            .Single(f => File.ReadAllText(f).Contains(url) && File.ReadAllText(f).Contains("6671000,384000"))));
    }

    [Fact]
    public void MarksComeWithTheirUnitsDataAndTheSearchSquare()
    {
        var client = Client();
        List<GeometryPacket> added = null;
        // Marks are searched around a point; the callback receives the very list instance that is
        // returned.
        var packets = client.FetchGeometriesMarks(new Point3d(385060, 6672040, 0), l => added = l);
        Assert.Same(packets, added);
        var labels = packets.Where(p => p.RenderSettings.Layer == "RekisteriyksikonTietojaTunnusPiste").ToList();
        Assert.Equal(new[] { "091-1-2-3", "091-1-2-4" }, labels.Select(p => ((Text)p.Geometry).TextString).OrderBy(t => t));
        var kuusela = labels.Single(p => p.Xdata.Any(x => x.Value == "Kuusela"));
        Assert.Equal(9, kuusela.Xdata.Count);
        Assert.Equal(Text.JustifyType.Middle, ((Text)kuusela.Geometry).Justify);
        // rm.2 lies on the border of both units: once.
        var marks = packets.Where(p => p.RenderSettings.Layer == "RajamerkinTietoja").ToList();
        Assert.Equal(new[] { "12", "13" }, marks.Select(p => p.Xdata.Single(x => x.Name == "numero").Value).OrderBy(n => n));
        Assert.Equal(385000, ((Point3d)marks.Single(p => p.Xdata.Count == 9).Geometry).X);
        var square = (PolyLine)packets.Last().Geometry;
        Assert.Equal("RajamerkkienHakurajaus", packets.Last().RenderSettings.Layer);
        // The search square is the last packet: 385060 − 249 = 384811 and 6672040 − 249 = 6671791,
        // and a side of 498 gives the length 4 × 498 = 1992.
        Assert.Equal(new[] { 384811.0, 6671791.0, 996.0 * 2 }, new[] { square.get_VertexAt(0).X, square.get_VertexAt(0).Y, square.Length });

        // A system the service lacks: an exception report, and only the square.
        client.SelectedEpsg = EpsgFactory.Create("EPSG:3879");
        // The feature request fails, yet the square is still returned, so it is added whatever the
        // answer holds.
        Assert.Equal(new[] { "RajamerkkienHakurajaus" }, client.FetchGeometriesMarks(new Point3d(385060, 6672040, 0), l => { }).Select(p => p.RenderSettings.Layer));
        var request = Directory.GetFiles(Path.Combine(Path.GetTempPath(), "MMLWFS"), "RekisteriyksikonTietoja_*.txt")
            .Single(f => File.ReadAllText(f).Contains(url) && File.ReadAllText(f).Contains("srsname=EPSG:3879"));
        // The answer file holds the service's exception report for the unsupported system.
        Assert.Contains("ExceptionText>Unsupported srsName: EPSG:3879", File.ReadAllText(Answer(request)));
    }

    /// <summary>
    /// Takes the text after the last underscore of the request file name as the id and returns the
    /// one .xml file in the same folder ending in _id. For a request named GetCapabilities_x1.txt
    /// it looks for *_x1.xml, and Single throws when none or several match.
    /// </summary>
    static string Answer(string request) =>
        Directory.GetFiles(Path.GetDirectoryName(request), "*_" + Path.GetFileNameWithoutExtension(request).Split('_').Last() + ".xml").Single();
}
