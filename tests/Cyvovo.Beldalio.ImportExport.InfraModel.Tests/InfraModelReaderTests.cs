/*
 * Feeds InfraModel XML files to the InfraModel reader through the host's driver, which prints a
 * text dump. The dump covers the adapter description and settings, each feature with its numbered
 * properties and geometry, and the progress and metadata lines. Every run opens its own host
 * session. Tests that need a special document write it to a uniquely named temp file and delete it
 * in finally. Passing an option makes the driver try the writer, which reports that export is not
 * available.
 */
using System;
using System.IO;
using TestSupport;
using Xunit;

public class InfraModelReaderTests
{
    /// <summary>
    /// Resolves test data and DLLs copied next to the test binaries.
    /// </summary>
    private static string Bin(string name) => Path.Combine(HostSession.BinDirectory, name);

    /// <summary>
    /// Runs the host's driver on the InfraModel DLL and a file, as `BeldalioHost.exe` would.
    /// </summary>
    private static string Run(string file, params string[] options)
    {
        using (new HostSession())
        {
            var output = new StringWriter();
            var args = new[] { Bin("Cyvovo.Beldalio.ImportExport.InfraModel.dll"), file };
            // Only the first option is forwarded, placed after the DLL and the file.
            BeldalioHost.Program.Run(options.Length == 0 ? args : new[] { args[0], args[1], options[0] }, output);
            return output.ToString();
        }
    }

    private static string Lines(params string[] lines) => string.Join("\n", lines);

    [Fact]
    public void ImportsPlanFeaturesStructuresAndPipes()
    {
        string output = Run(Bin("im.xml"));

        Assert.Contains("adapter: InfraModel, format InfraModel, extensions xml, multiselect False", output);
        Assert.Contains(Lines("reader user interface: True",
            "settings: <?xml version=\"1.0\" encoding=\"utf-16\"?><InfraModelAdapterOptions><Foo>bar</Foo></InfraModelAdapterOptions>"), output);
        // Dump layout: "#index id TypeName \"name\" from date" for each feature, properties
        // indented two spaces, list entries four, and entry fields six.
        Assert.Contains(Lines("#0 1001619 LandXmlFeature \"pf1\" from 2020-01-01 12:00:00", "  1000897 ObjectName = pf1",
            "  1001789 LandXmlFeatureDescription = line", "  1002288 LandXmlFeatureFieldCode = 326100", "  1002286 LandXmlFeatureAttributeList:",
            "    [0]:", "      1001790 LandXmlFeatureAttributeName = Name", "      1002285 LandXmlFeatureAttributeLandXmlValue = pf1"), output);
        Assert.Contains(Lines("      1001790 LandXmlFeatureAttributeName = type", "      1002285 LandXmlFeatureAttributeLandXmlValue = x",
            "  1002283 LandXmlFeatureCurve curve (25500000 6700000 1) (25500005 6700005 2)"), output);
        Assert.Contains("  1002284 LandXmlFeaturePoint point (25500000 6700000 1.5)", output);
        // The structures' centre lines and swept solids: a hollow circle 1.0 + 2 * 0.1 wide, a
        // rectangle 1.2 by 1.0.
        Assert.Contains(Lines("  1002283 LandXmlFeatureCurve curve (25500000 6700000 12) (25500000 6700000 9)",
            "  1002281 LandXmlFeatureSolid solid 2 sections of 16 points, hollow, box (25499999.4 6699999.4 9) (25500000.6 6700000.6 12)"), output);
        Assert.Contains("  1002281 LandXmlFeatureSolid solid 2 sections of 4 points, box (25499999.400002 6700009.5 8.498286) (25500000.609998 6700010.5 12.001714)", output);
        // The pipe runs between the structures' inverts, with the invert at the bottom inside.
        Assert.Contains(Lines("      1002285 LandXmlFeatureAttributeLandXmlValue = Invert",
            "  1002283 LandXmlFeatureCurve curve (25500000 6700000 9.5) (25500000 6700010 9.4)",
            "  1002281 LandXmlFeatureSolid solid 2 sections of 16 points, hollow, box (25499999.83 6699999.9998 9.380001) (25500000.17 6700010.0032 9.819984)"), output);
        // Three of three progress steps are reported for this file.
        Assert.Contains("progress: 3/3", output);
        Assert.Contains("5 features", output);
        // The metadata line names the adapter, the full input path and a version.
        Assert.Contains("metadata: InfraModel, " + Bin("im.xml") + ", 1.0", output);
    }

    [Fact]
    public void PlanFeaturesUnderRoadwaysAreRead()
    {
        // A GUID in the name keeps concurrent runs from sharing a file.
        string file = Path.Combine(Path.GetTempPath(), "roadways-" + Guid.NewGuid().ToString("N") + ".xml");
        // The Location reads "6700000 25500000 1" but is dumped as (25500000 6700000 1), so the
        // reader swaps the first two coordinates.
        File.WriteAllText(file, "<LandXML xmlns=\"http://www.inframodel.fi/inframodel\"><Roadways><Roadway name=\"R1\">" +
            "<PlanFeature name=\"rw1\"><Location>6700000 25500000 1</Location></PlanFeature></Roadway></Roadways></LandXML>");
        try
        {
            string output = Run(file);
            Assert.Contains("  1002284 LandXmlFeaturePoint point (25500000 6700000 1)", output);
            Assert.Contains("1 features", output);
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void OtherXmlGivesNoFeature()
    {
        string file = Path.Combine(Path.GetTempPath(), "other-" + Guid.NewGuid().ToString("N") + ".xml");
        // A well-formed document in another namespace is rejected with an error and no features,
        // rather than an exception.
        File.WriteAllText(file, "<root xmlns=\"http://example.com/other\"><a/></root>");
        try
        {
            string output = Run(file);
            Assert.Contains("ERROR File was not InfraModel- or LandXML-file.", output);
            Assert.Contains("0 features", output);
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void ExportIsNotImplemented()
    {
        // Any option turns this into a write run, and the driver prints the writer's error
        // followed by "write: False".
        string output = Run(Bin("im.xml"), "--write");
        Assert.Contains(Lines("ERROR Writer for InfraModel export hasn't been implemented.", "write: False"), output);
    }
}
