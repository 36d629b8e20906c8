/*
 * Drives the grid dialog opened by milerex_garnotro_update_in_grid through HostSession.Answer
 * callbacks that run while the dialog is open, then checks the Lisp list the call prints. Call
 * passes the table name, the title, the error text for a refused id, column names, the value 4711,
 * the column list, and a list holding a code table followed by the rows. The first test reads the
 * loaded rows, tries a duplicate id, adds a row and accepts; the second cancels and passes too few
 * arguments.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TestSupport;
using Xunit;

/// <summary>The table editor behind the Lisp call milerex_garnotro_update_in_grid.</summary>
public class GridTests : IDisposable
{
    private const string Call = "(milerex_garnotro_update_in_grid \"DOCLINK\" \"Dokumentit\" \"Tunnus ei kelpaa\" \"Nr\" \"User\" \"Date\" \"4711\" " +
        "'(\"Id\" \"Nr\" \"Type\" \"Data\" \"Url\" \"User\" \"Date\") " +
        "'((\"Type\" \"Koodi\" \"Nimi\" \"01\" \"Valokuva\" \"08\" \"Tilaus\") ((\"101\" \"1\" \"01\" \"kuva1\" \"\" \"npuser\" \"1.2.2024\") (\"102\" \"2\" \"08\" \"\" \"\" \"npuser\" \"1.2.2024\"))))";
    private readonly NetworkSession network = new NetworkSession();

    public void Dispose() => network.Dispose();

    /// <summary>
    /// Convert.ToString turns a null cell value into an empty string, so an unset cell reads as "".
    /// </summary>
    private static string[] Row(DataGridView grid, int index) => grid.Rows[index].Cells.Cast<DataGridViewCell>().Select(c => Convert.ToString(c.Value)).ToArray();

    [Fact]
    public void FillsUrlsErpIdsAndNewRowsAndReturnsTheRowsOnOk()
    {
        string[] loaded = null, added = null;
        bool openAfterDuplicate = false;
        HostSession.Answer(form =>
        {
            var grid = form.Controls.OfType<DataGridView>().Single();
            loaded = Row(grid, 0).Concat(Row(grid, 1)).ToArray();

            // A duplicate id keeps the dialog open, once its click has run, and marks the row.
            grid[0, 1].Value = "101";
            // Queued before the first OK click, so it answers the same dialog once that click has
            // refused the duplicate and the dialog is shown again.
            HostSession.Answer(open =>
            {
                openAfterDuplicate = open == form && grid.Rows[1].ErrorText == "Tunnus ei kelpaa";
                grid[0, 1].Value = "102";

                // A new row, given its defaults as the grid does when the user enters it (Mono's grid
                // never raises DefaultValuesNeeded, so it is raised here).
                var rows = (BindingSource)grid.DataSource;
                // AddNew appends row 2 to the binding source; the reflection call then raises the
                // grid's protected OnDefaultValuesNeeded so the dialog's handler fills the
                // defaults.
                rows.AddNew();
                typeof(DataGridView).GetMethod("OnDefaultValuesNeeded", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(grid, new object[] { new DataGridViewRowEventArgs(grid.Rows[2]) });
                added = Row(grid, 2);
                // Moving to the new row and calling EndEdit commits it to the binding source
                // before OK reads the rows.
                rows.Position = 2;
                rows.EndEdit();
                ((Button)form.AcceptButton).PerformClick();
            });
            ((Button)form.AcceptButton).PerformClick();
        });
        var output = network.Run(Call);

        Assert.Equal(new[] { "101", "1", "01", "kuva1", "https://kuvat.example/kuva1.jpg", "npuser", "1.2.2024",
                             "102", "2", "08", "4711", "https://erp.example/tilaus/4711", "npuser", "1.2.2024" }, loaded);
        Assert.True(openAfterDuplicate);
        // Day and month without leading zeros, the same form as the stored 1.2.2024.
        var today = DateTime.Today.ToString("d.M.yyyy");
        Assert.Equal(new[] { "100", "3", "01", "", "", Environment.UserName, today }, added);
        // The printed list ends with the corrected row and the new one; the new row's two empty
        // values print as nothing, leaving three spaces between its type and user.
        Assert.EndsWith("(\"102\" \"2\" \"08\" \"4711\" \"https://erp.example/tilaus/4711\" \"npuser\" \"1.2.2024\") (\"100\" \"3\" \"01\"   \"" + Environment.UserName + "\" \"" + today + "\"))\n", output);
    }

    [Fact]
    public void CancelAndTooFewArgumentsGiveNil()
    {
        // Cancel makes the call print nil after its echoed text.
        HostSession.Answer(form => ((Button)form.CancelButton).PerformClick());
        Assert.EndsWith(")\nnil\n", network.Run(Call));

        // With only two arguments the call reports invalid arguments and returns nil.
        Assert.EndsWith(" UpdateInGrid : Invalid arguments.\nnil\n", network.Run("(milerex_garnotro_update_in_grid \"DOCLINK\" \"Dokumentit\")"));
    }
}
