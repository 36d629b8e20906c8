/*
 * Imports a soundings text file through the host driver and checks the dumped feature graph. That
 * graph covers the project investigation, its boreholes in order, each borehole's sounding with
 * data rows, the sample's part features and the sketch geometries. Features are numbered in dump
 * order and lists refer to others by that number, so "[1] -> #3" means the second entry points at
 * feature 3. The second test imports a copy with one method code replaced, then reuses the deleted
 * path to see a missing file fail.
 */
using System;
using System.IO;
using TestSupport;
using Xunit;

public class SoundingsReaderTests
{
    private static string Bin(string name) => Path.Combine(HostSession.BinDirectory, name);

    /// <summary>
    /// Runs the host's driver on the soundings reader and a file, as `BeldalioHost.exe` would.
    /// </summary>
    private static string Import(string file)
    {
        using (new HostSession())
        {
            var output = new StringWriter();
            // The driver must return 0 even when the import logs errors; the missing-file run
            // below also passes through here.
            Assert.Equal(0, BeldalioHost.Program.Run(new[] { Bin("Cyvovo.Beldalio.ImportExport.Soundings.dll"), file }, output));
            return output.ToString();
        }
    }

    private static string Lines(params string[] lines) => string.Join("\n", lines);

    [Fact]
    public void ImportsProjectBoreholesInvestigationsTubeSamplesAndSketches()
    {
        // The bundled file holds project 1234 with three soundings.
        string output = Import(Bin("soundings.txt"));

        Assert.Contains("INFO Project 1234, imported 3 soundings.", output);
        Assert.Contains(Lines("#0 1500001 GroundInvestigation \"1234\"", "  1600002 Description = Katu", "  1600003 CultureCode = 246", "  1600001 Name = 1234"), output);
        // Only the date shape is checked for the period end, not its value.
        Assert.Matches(@"1600010 GroundInvestigationPeriodTo = \d{4}-\d\d-\d\d", output);
        Assert.Contains(Lines("  1600011 GroundInvestigationProjectNumber = 1234", "  1600013 GroundInvestigationBoreHoleList:",
            "    [0] -> #1 1500002 BoreHole \"P1(K1)\"", "    [1] -> #3 1500002 BoreHole \"V1(K2)\"", "    [2] -> #5 1500002 BoreHole \"N1(K3)\"",
            "  1600012 GroundInvestigationBoundary curve (25500000 6700000 12) (25500010 6700000 12) (25500010 6700020 12) (25500000 6700020 12) (25500000 6700000 12)"), output);
        // Borehole P1 points to its weight sounding #2, whose point and planned position are both
        // at ground level 12.5.
        Assert.Contains(Lines("    [0] -> #2 1500016 WeightSounding \"Painokairaus P1(K1)\"",
            "  1600004 Point point (25500000 6700000 12.5)", "  1600021 BoreHolePlannedPosition point (25500000 6700000 12.5)"), output);

        // The weight sounding, inclined by its KK line, with its data rows.
        Assert.Contains(Lines("  1600031 Azimuth = 90", "  1600032 Inclination = 60", "  1600002 Description = Painokairaus P1(K1)", "  1600030 BoringLength = 2"), output);
        Assert.Contains(Lines("  1600034 GroundWaterDepth = 1.2", "  1600035 InvestigationDate = 2020-06-01 00:00:00", "  1600036 MethodCode = PA",
            "  1600037 TerminationCode = 5 KA"), output);
        Assert.Contains("      1600042 AdministrativeMattersOrganisationName = Geo - Urakoitsija", output);
        Assert.Contains(Lines("    1600044 PreBoringStartDepth = 0.5", "    1600045 PreBoringPreboringMethod = Ap"), output);
        Assert.Contains(Lines("    [4]:", "      1600090 Depth = 2", "      1600091 SoilType = Mr", "      1600103 HalfTurns = 35", "      1600102 Load = 1"), output);
        // A 2 m boring at inclination 60 and azimuth 90 ends 2·cos60 = 1 further along x, with y
        // unchanged, and 2·sin60 ≈ 1.732 lower: 12.5 − 1.732 = 10.768.
        Assert.Contains("  1600046 DrilledCurve curve (25500000 6700000 12.5) (25500001 6700000 10.7679491924311)", output);

        // The groundwater tube: levels below the ground, ZP, TP and LP lines.
        Assert.Contains(Lines("#4 1500030 GroundwaterMeasurement \"Pohjavesiputki V1(K2)\"", "  1600002 Description = Pohjavesiputki V1(K2)", "  1600030 BoringLength = 1.1"), output);
        Assert.Contains(Lines("  1600050 TopOfTube = 12.8", "  1600051 TopOfShieldTube = 12.9", "  1600053 TubeTopStructure = 1 suojaputki",
            "  1600054 FilterLength = 1", "  1600055 FilterType = RAKO", "  1600056 TubeSize = 32", "  1600057 TubeMaterial = PVC",
            "  1600058 IsLocked = True", "  1600059 LockOwner = Kunta", "  1600060 Installer = Asentaja"), output);
        // Entry [1] is the second water observation of the tube.
        Assert.Contains(Lines("    [1]:", "      1600162 WaterLevel = 10.9", "      1600166 ObservationInfo = kevat", "      1600164 WaterPressure = 4.5",
            "      1600163 ObservationDate = 2020-06-10 00:00:00"), output);

        // The sample: a part feature per row, with lab values and granularity.
        Assert.Contains(Lines("  1600170 SoilSamplingPartList:", "    [0] -> #7 1500019 SoilTestPart \"Näytteenotto, häiritty N1(K3) 1\""), output);
        // The double space after "=" shows that the remark keeps a leading space from the file.
        Assert.Contains(Lines("  1600090 Depth = 1", "  1600091 SoilType = siSa", "  1600092 ObservationRemark =  HM kivia", "  1600171 SampleNumber = N1",
            "  1600172 BottomDepth = 1.5", "  1600173 WaterContent = 25.5", "  1600174 HumusContent = 2.1", "  1600093 LabRemark = W 25.5 HU 2.1",
            "  1600080 GranularityDataList:", "    [0]:", "      1600082 ScreenSize = 0.063", "      1600083 Penetration = 45",
            "    [1]:", "      1600082 ScreenSize = 2", "      1600083 Penetration = 98"), output);

        // Sketches: soil, soil type and soil group layers, then the method and termination.
        Assert.Contains(Lines("#9 1500003 SketchGeometry \"siSa\"", "  1600072 SketchGeometrySketchAttributeList:", "    [0]:",
            "      1600074 SketchGeometrySketchAttributeName = Maalaji", "      1600075 SketchGeometrySketchAttributeValue = siSa",
            "  1600070 SketchGeometrySketch3DPoint point (25500000.5 6700000 11.6339745962156)"), output);
        Assert.Contains(Lines("#12 1500003 SketchGeometry \"Hienorakeinen\"", "  1600072 SketchGeometrySketchAttributeList:", "    [0]:",
            "      1600074 SketchGeometrySketchAttributeName = Maalajiryhmä"), output);
        // A termination sketch carries two attributes, the termination code and the method code.
        Assert.Contains(Lines("#17 1500003 SketchGeometry \"KA\"", "  1600072 SketchGeometrySketchAttributeList:", "    [0]:",
            "      1600074 SketchGeometrySketchAttributeName = Päättymistapa", "      1600075 SketchGeometrySketchAttributeValue = KA", "    [1]:",
            "      1600074 SketchGeometrySketchAttributeName = Tutkimustapa", "      1600075 SketchGeometrySketchAttributeValue = PA"), output);
        Assert.Contains("#23 1500003 SketchGeometry \"NO\"", output);
        // The 24 features are numbered #0 to #23; "NO" at #23 is the last one.
        Assert.Contains("24 features", output);
        Assert.Contains("metadata: Soundings, " + Bin("soundings.txt") + ", 1.0", output);
    }

    [Fact]
    public void UnknownMethodIsSkippedAndMissingFileFails()
    {
        string file = Path.Combine(Path.GetTempPath(), "soundings-" + Guid.NewGuid().ToString("N") + ".txt");
        // Replacing "TT VP" with "TT XX" gives the groundwater tube an unknown method code.
        File.WriteAllText(file, File.ReadAllText(Bin("soundings.txt")).Replace("TT VP", "TT XX"));
        try
        {
            string output = Import(file);
            Assert.Contains("ERROR Tuntematon tutkimusmenetelmä : XX", output);
            Assert.Contains("INFO Project 1234, imported 2 soundings.", output);
            // The skipped sounding leaves no gap: N1 moves up into list entry [1] and becomes
            // feature #3.
            Assert.Contains(Lines("    [0] -> #1 1500002 BoreHole \"P1(K1)\"", "    [1] -> #3 1500002 BoreHole \"N1(K3)\""), output);
            Assert.DoesNotContain("GroundwaterMeasurement", output);
        }
        finally
        {
            File.Delete(file);
        }

        // The file was deleted in finally, so this run hits a missing file: it logs the failure,
        // yields no features and still returns 0.
        string missing = Import(file);
        Assert.Contains("ERROR Import failed : ", missing);
        Assert.Contains("0 features", missing);
    }
}
