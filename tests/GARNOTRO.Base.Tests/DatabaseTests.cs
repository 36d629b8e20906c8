/*
 * Exercises the database jobs through a HostSession that loads the library and runs Lisp
 * expressions, checking the tail of each printed result. The constructor logs out and turns SQL
 * debug output off, so each test starts without a connection and logs in with checkdbs when it
 * needs one. The vid_sql tests run multi-statement batches and check that a failure undoes all of
 * them. The last two tests call DB directly, registering connection ids, running queries and
 * transactions, and answering the password dialog through HostSession.Answer.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using GARNOTRO.Base;
using TestSupport;
using Xunit;

/// <summary>The Lisp and library database jobs, on the test data of db/garnotro.sql (login vid/vid).</summary>
public class DatabaseTests : IDisposable
{
    /// <summary>
    /// Passed as the third checkdbs argument and to DB.getDbConnectionId in every login here.
    /// </summary>
    private const string DataSource = "localhost/garnotro";
    private readonly HostSession session = new HostSession();

    public DatabaseTests()
    {
        // Logging out first is what lets the first asserts of the checkdbs and vid_sql tests
        // expect nil and No connection.
        session.Run("NETLOAD GARNOTRO.Base.dll", "(checkdbs 0)", "(set_sql_dbg_off)");
    }

    public void Dispose() => session.Dispose();

    [Fact]
    public void CheckdbsLogsInReturnsTheLoginAndLogsOutAndAWrongPasswordKeepsTheOldLogin()
    {
        // With no arguments checkdbs reports the login: nil before one, 1 after.
        Assert.EndsWith("\nnil\n", session.Run("(checkdbs)"));
        Assert.EndsWith("\n1\n", session.Run("(checkdbs \"vid\" \"vid\" \"" + DataSource + "\")"));
        Assert.EndsWith("\n1\n", session.Run("(checkdbs)"));

        // A failed login prints the server error and returns nil, but the earlier connection
        // stays, as (checkdbs 1) still returning the stored pair shows.
        var wrong = session.Run("(checkdbs \"vid\" \"wrong\" \"" + DataSource + "\")");
        Assert.Contains("password authentication failed", wrong);
        Assert.EndsWith("nil\n", wrong);
        Assert.EndsWith("(\"vid\" \"vid\")\n", session.Run("(checkdbs 1)"));

        Assert.EndsWith("\nnil\n", session.Run("(checkdbs 0)"));
        Assert.EndsWith("\nnil\n", session.Run("(checkdbs)"));
    }

    [Fact]
    public void VidSqlReturnsRowsPerQueryAndPassesTheFirstValueOnToLaterStatements()
    {
        try
        {
            Assert.EndsWith("No connection.nil\n", session.Run("(vid_sql 0 '(\"1100 SELECT nimi FROM kaivo\"))"));
            session.Run("(checkdbs \"vid\" \"vid\" \"" + DataSource + "\")", "(set_sql_dbg_on)");

            // The first query returns K1; its first value replaces #1 in the update, so row 2
            // becomes K1-2. Only queries add a list to the result, ids come back as reals and the
            // NULL depth as an empty string.
            var output = session.Run("(vid_sql 0 '(\"1100 SELECT nimi FROM kaivo WHERE id = 1\") '(\"2000 UPDATE kaivo SET nimi = '#1' || '-2' WHERE id = 2\") '(\"1200 SELECT id, nimi, syvyys FROM kaivo ORDER BY id\"))");
            Assert.Contains("\n2000 UPDATE kaivo SET nimi = '#1' || '-2' WHERE id = 2\n", output);
            Assert.EndsWith("\n(((\"K1\")) ((1.0 \"K1\" 2.5) (2.0 \"K1-2\" \"\")))\n", output);
            // Mode 8 gives numbers as text, as Oracle prints them.
            Assert.EndsWith("\n(((\"1\" \"2.5\")))\n", session.Run("(vid_sql 8 '(\"1200 SELECT id, syvyys FROM kaivo WHERE id = 1\"))"));

            // An empty first query skips one statement ("1000 1 0"); "-2 1" skips one; "-1 text" ends all with the text.
            session.Run("(set_sql_dbg_off)");
            // Traced: the id 9 query finds no row, shown as (nil); "1000 1 0" then skips the first
            // "-1" line, "-2 1" skips the second, and the count gives ((2.0)).
            Assert.EndsWith("\n((nil) ((2.0)))\n", session.Run("(vid_sql 0 '(\"1100 SELECT nimi FROM kaivo WHERE id = 9\") '(\"1000 1 0\") '(\"-1 Ei kaivoa\") '(\"-2 1\") '(\"-1 Ei kaivoa\") '(\"1200 SELECT count(*) FROM kaivo\"))"));
            // With "1000 0 1" the "-1" line is reached: its text is printed and the batch ends as
            // failed, returning nil.
            Assert.EndsWith("\n Ei kaivoaDatabase actions failed.nil\n", session.Run("(vid_sql 0 '(\"1100 SELECT nimi FROM kaivo WHERE id = 9\") '(\"1000 0 1\") '(\"-1 Ei kaivoa\"))"));
        }
        finally
        {
            // Row 2 is put back to NULL even if an assert fails, since the rollback test expects
            // NULL there.
            session.Run("(vid_sql 0 '(\"2000 UPDATE kaivo SET nimi = NULL WHERE id = 2\"))");
        }
    }

    [Fact]
    public void VidSqlRollsEverythingBackWhenAStatementFails()
    {
        session.Run("(checkdbs \"vid\" \"vid\" \"" + DataSource + "\")");

        var output = session.Run("(vid_sql 0 '(\"2000 UPDATE kaivo SET nimi = 'X' WHERE id = 2\") '(\"2000 UPDATE kaivo SET syvyys = 'x' WHERE id = 1\"))");

        Assert.Contains("invalid input syntax", output);
        Assert.EndsWith("Database actions failed.nil\n", output);
        // Row 2 still reads NULL, so the first update was undone with the failing one.
        Assert.EndsWith("\n(((nil)))\n", session.Run("(vid_sql 0 '(\"1100 SELECT nimi FROM kaivo WHERE id = 2\"))"));
    }

    [Fact]
    public void LibraryRegistersLoginsRunsStatementsAndAsksForAMissingPassword()
    {
        var db = new DB();
        // A login registered with id 0 gets a new id; the test only requires it to be 2 or more.
        int id = db.getDbConnectionId(0, "vid", DataSource, "vid", false);
        Assert.True(id >= 2);
        Assert.Equal(id, db.getDbConnectionId(id, "", "", "", false));
        var info = db.getDbConnInfo(id);
        Assert.Equal("vid", info.password);

        // Each query fills its own table, Q1, Q2 in list order; count(*) comes back as a long.
        var ds = db.ExecuteManyQueries(info.connectString, new ArrayList { "SELECT nimi FROM kaivo WHERE id = 1", "SELECT count(*) FROM kaivo" });
        Assert.Equal("K1", ds.Tables["Q1"].Rows[0][0]);
        Assert.Equal(2L, ds.Tables["Q2"].Rows[0][0]);
        // One bad statement makes the whole call return false and leaves the server message,
        // naming the table, in errorText.
        Assert.False(db.TxManyNonQueries(info.connectString, new ArrayList { "UPDATE kaivo SET nimi = 'X' WHERE id = 2", "UPDATE nothere SET a = 1" }));
        Assert.Contains("nothere", db.errorText);
        // Only the select yields a table; it sees the Y written earlier in the same call, and the
        // last update resets the row.
        var actions = db.TxManyActions(info.connectString, new ArrayList { "2000 UPDATE kaivo SET nimi = 'Y' WHERE id = 2", "1100 SELECT nimi FROM kaivo WHERE id = 2", "2000 UPDATE kaivo SET nimi = NULL WHERE id = 2" });
        Assert.Equal("Y", actions.Tables["Q1"].Rows[0][0]);

        HostSession.Answer(form =>
        {
            var dialog = (DbConnectDia)form;
            Assert.Equal("vid", dialog.textBoxUser.Text);
            dialog.textBoxPasswd.Text = "vid";
            ((Button)dialog.AcceptButton).PerformClick();
        });
        // An empty password opens the dialog answered above; the id it returns is above the first
        // one.
        int asked = db.getDbConnectionId(1, "vid", DataSource, "", false);
        Assert.True(asked > id);

        db.removeDbConnection(id);
        Assert.Null(db.getDbConnInfo(id));
    }

    [Fact]
    public void LibraryTriesAWrongGivenPasswordOnceAndShowsWhy()
    {
        // Any form shown is closed, so the dialog cannot supply a correct password.
        HostSession.Answer(form => form.Close());
        var db = new DB();
        // A given wrong password is tried once: the result is 0 and errorText holds the server
        // message.
        Assert.Equal(0, db.getDbConnectionId(0, "vid", DataSource, "wrong", false));
        Assert.Contains("password authentication failed", db.errorText);
    }
}
