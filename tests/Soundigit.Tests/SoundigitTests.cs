/*
 * Tests the Soundigit plugin in two ways: through a HostSession, which runs commands and returns
 * their text output, and directly against the typed SoundigDB dataset. The session tests check
 * that NETLOAD makes the wizard function callable. They also check that the user's soil list is
 * copied from the installed Schemas folder into the session's home directory. When the installed
 * copy is gone, that user file stays absent. The dataset tests check column defaults, null
 * handling of measured values, depth sorting and parent–child relations of measurement rows.
 */
using System.Data;
using System.IO;
using System.Linq;
using Soundigit;
using TestSupport;
using Xunit;

namespace Soundigit.Tests
{
    public class SoundigitTests
    {
        [Fact]
        public void NetloadRegistersTheWizardWhichNeedsWpf()
        {
            using (var session = new HostSession())
            {
                // Run feeds its arguments in order as input; the second calls the function the
                // load should have registered. Without the registration, the output would carry
                // "no function definition".
                string output = session.Run("NETLOAD Soundigit.dll", "(ascp_SounDigit)");
                // The function is found; the WPF window it opens cannot load under Mono.
                Assert.DoesNotContain("no function definition", output);
                // Seeing the WPF assembly named in the output shows the call reached the body that
                // opens the window, not just the lookup.
                Assert.Contains("PresentationFramework", output);
            }
        }

        [Fact]
        public void RowsReadBeforeAnythingSetsThemHaveDefaultsAndMeasuredValuesMayBeNull()
        {
            // Each table gets one row made by New…Row with no field set, so the assertions below
            // see column defaults rather than values written by the test.
            var db = new SoundigDB();
            db.Common.AddCommonRow(db.Common.NewCommonRow());
            db.SCALES.AddSCALESRow(db.SCALES.NewSCALESRow());
            db.Location.AddLocationRow(db.Location.NewLocationRow());
            db.PAsounding.AddPAsoundingRow(db.PAsounding.NewPAsoundingRow());
            // Only SYVYYS is set, so KUORMA stays DBNull and stands for a measured value that was
            // never entered.
            var row = db.PAmeasure.NewPAmeasureRow();
            row.SYVYYS = 1.0;
            db.PAmeasure.AddPAmeasureRow(row);

            Assert.Equal("", db.Common[0].FOverno);
            Assert.Equal(0, db.SCALES[0].Yscale);
            Assert.Equal(0.0, db.SCALES[0].RefKorkeus);
            Assert.Equal(0, db.Location[0].TTidx);
            Assert.Equal(0.0, db.Location[0].X);
            Assert.Equal("", db.Location[0].TYnumero);
            Assert.Equal("", db.PAsounding[0].PAATTYMISTAPA);
            Assert.True(db.PAmeasure[0].IsKUORMANull());
            // Reading a DBNull column through its typed property throws StrongTypingException, so
            // callers must test IsKUORMANull first.
            Assert.Throws<StrongTypingException>(() => db.PAmeasure[0].KUORMA);
        }

        [Fact]
        public void SelectGivesTypedRowsByDepthUnderTheirSounding()
        {
            var db = new SoundigDB();
            db.HEsounding.AddHEsoundingRow(db.HEsounding.NewHEsoundingRow());
            var sounding = db.HEsounding[0];
            // Rows are added at depths 2.0, 1.0, 1.5, out of order, so any ordering in the result
            // must come from the sort expression; the last argument links each row to the
            // sounding.
            db.HEmeasure.AddHEmeasureRow(2.0, 7, "Sa", "", sounding);
            db.HEmeasure.AddHEmeasureRow(1.0, 3, "Hk", "kivi", sounding);
            db.HEmeasure.AddHEmeasureRow(1.5, 5, "Sa", "", sounding);

            // An empty filter selects every row; the cast to the typed row array only succeeds
            // because the typed table returns its own row type, which NotNull checks.
            var rows = db.HEmeasure.Select("", "SYVYYS ASC") as SoundigDB.HEmeasureRow[];

            Assert.NotNull(rows);
            Assert.Equal(new[] { 1.0, 1.5, 2.0 }, rows.Select(r => r.SYVYYS));
            Assert.Equal(new[] { 3, 5, 7 }, rows.Select(r => r.LYONTI));
            // The relation name links each measurement to its sounding in both directions, checked
            // here and on the next line.
            Assert.All(rows, r => Assert.Same(sounding, r.GetParentRow("HEsounding_HEmeasure")));
            Assert.Equal(3, sounding.GetChildRows("HEsounding_HEmeasure").Length);
        }

        [Fact]
        public void SoilListIsCopiedOnFirstUseAndEditsAreKept()
        {
            using (var session = new HostSession())
            {
                // Reading the property is enough for the file to exist under the session's home
                // directory.
                string file = NpSoDirectory.DigitSoilsFile;
                Assert.StartsWith(session.Home, file);
                Assert.True(File.Exists(file));

                // Read and sorted as the digitising dialog fills its soil lists.
                var soils = new DataSet();
                soils.ReadXml(file);
                var view = new DataView(soils.Tables[0]) { Sort = "NIMI ASC" };
                var names = view.Cast<DataRowView>().Select(drv => drv[0].ToString()).ToList();
                Assert.Contains("Sa", names);
                // Comparing with a current-culture ordering shows the NIMI sort matches
                // culture-aware string order.
                Assert.Equal(names.OrderBy(n => n, System.StringComparer.CurrentCulture), names);

                // Overwriting with a one-row list and reading it back through the property shows
                // an existing user file is not replaced by the installed copy.
                File.WriteAllText(file, "<DigitSoils><Soil><NIMI>Omat</NIMI></Soil></DigitSoils>");
                soils = new DataSet();
                soils.ReadXml(NpSoDirectory.DigitSoilsFile);
                Assert.Equal("Omat", soils.Tables[0].Rows[0][0]);
            }
        }

        [Fact]
        public void MissingInstalledSoilListLeavesTheUserFileMissing()
        {
            string installed = Path.Combine(HostSession.BinDirectory, "..", "Schemas", "DigitSoils.xml");
            // The installed list is moved aside rather than deleted, so the finally block can put
            // it back.
            File.Move(installed, installed + ".away");
            try
            {
                using (var session = new HostSession())
                {
                    // No exception: the wizard's own check then reports the missing file.
                    Assert.False(File.Exists(NpSoDirectory.DigitSoilsFile));
                }
            }
            finally
            {
                // Restored even when an assertion fails, so later tests still find the installed
                // list.
                File.Move(installed + ".away", installed);
            }
        }
    }
}
