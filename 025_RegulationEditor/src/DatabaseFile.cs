/*
 * Moves regulation data between an Oracle database and XML files: it exports tables to a
 * user-chosen XML file and imports such files back. An import either replaces whole tables, or
 * compares the file with the database and writes only the differences. The VIDKASELI/VIDKATYPE
 * family is used when kaava is "A"; the NPAPREGDESC/NPAPREGSETTINGS family works on one library
 * id. A compare import runs FindXmlFile, then VertaaDatabase or VertaaDatabaseYka, then the Handle
 * methods that mark rows in a typed dataset, then a backup, then the Update method that turns row
 * states into adapter calls. The statistics lists and dbLog are shared by these steps and reset at
 * the start of FindXmlFile. The reader, delete and insert methods use the connection opened in the
 * constructor, while table adapters and the batch methods open their own connections from the same
 * connection string.
 */
#region Using Directives

using System;
using System.IO;
using System.Data;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Xml;
using System.Globalization;
using System.Text; // StringBuilder-luokka
using System.Security.Cryptography;
using Oracle.ManagedDataAccess.Client;

#endregion

namespace RegulationEditor
{
  /// <summary>
  /// Käyttöliittymän ja tietokannan välistä kommunikoinnin hoitava luokka.
  /// </summary>
  public class DatabaseFile
  {
    /// <summary>
    /// Used here only to apply the dot-as-decimal setting to a newly opened connection, in the
    /// constructor and in TxManyNonQueries.
    /// </summary>
    private RegulationEditorDatabase rdb;
    /// <summary>
    /// Backing field for NumFmt; it stays null until the property is first read and then holds the
    /// format shared by every ParseDouble call.
    /// </summary>
    public static NumberFormatInfo numFmt;
    /// <summary>
    /// Filled by the VIDKASELI, VIDKATYPE, name and version getters for export and AK backups, and
    /// reused by SaveToDatabase to hold the loaded file. The VidkaSeli, VidkaType, DbName and
    /// DbVersion getters append rows without clearing the table first.
    /// </summary>
    private DataBaseDs dataBaseDs1; // kaikki tiedot
    /// <summary>
    /// Set only by ReadFile, which replaces it with a new dataset on each call.
    /// </summary>
    private DataBaseDs fileDs;      // tiedot, jotka on luettu annetusta tiedostosta
    /// <summary>
    /// Receives the library's settings and description rows for YK backups, the EXPORTINFO row from
    /// GetDataBaseVersionYk and the file contents in SaveNPAPREG. The table getters append rows
    /// without clearing the table.
    /// </summary>
    private DataTransDs transYkDs;  // yleiskaavan määräykset, jotka tallennetaan
    /// <summary>
    /// Holds the XML file read by VertaaDatabase. HandleVidkaseli and HandleVidkatype read from it,
    /// so it must be loaded before they run.
    /// </summary>
    private DataBaseDs compareDs;
    /// <summary>
    /// Holds the XML file read by VertaaDatabaseYka, which HandleNpapregdesc and
    /// HandleNpapregsettings compare against the database rows.
    /// </summary>
    private DataTransDs compareYkDs;
    /// <summary>
    /// Opened once in the constructor and not closed in this class. Every method that builds an
    /// OracleCommand on it depends on it still being open.
    /// </summary>
    private OracleConnection oConnection;

    /// <summary>
    /// Full connection string with the password spliced in. Table adapters, ExecuteManyQueries and
    /// TxManyNonQueries open their own connections from it.
    /// </summary>
    private string connstring;
    #region Vidka-normaalin tietokanta
    /// <summary>
    /// Last XML text produced by SaveXmlFile.
    /// </summary>
    private string xml = "";
    #endregion

    OracleCommand cmd = new OracleCommand();

    /// <summary>
    /// Created in SaveXmlFile. SaveFile only configures it, so it must exist before SaveFile runs.
    /// </summary>
    private SaveFileDialog saveFileDialogXml;
    private OpenFileDialog openFileDialogXml;

    private ArrayList sqllist;
    /// <summary>
    /// Message of the last failure in ExecuteManyQueries or TxManyNonQueries. FindXmlFile appends
    /// it to its abort messages, and it is not reset between runs.
    /// </summary>
    private string errortext = "";

    /// <summary>
    /// Collects per-row database errors and foreign key rejections during compare imports. It is
    /// reset by FindXmlFile, shown in a message box after updating and appended to the transfer
    /// log.
    /// </summary>
    private StringBuilder dbLog = new StringBuilder();
    /// <summary>
    /// Distinct regulation codes counted as new and as modified in the current import. ClearStats
    /// empties both lists, and FindXmlFile reports their counts and writes them to the log.
    /// </summary>
    private List<string> statsNewRegulations = new List<string>();
    private List<string> statsModifiedRegulations = new List<string>();

    #region Class initialization

    /// <summary>
    /// Create the database handler object and open connection.
    /// </summary>
    public DatabaseFile()
    {
      // Opens the shared connection at construction, so every later method can assume it is open.
      rdb = new RegulationEditorDatabase();

      // To connect with Oracle Client
      oConnection = new OracleConnection();

      // Using project configuration file
      string[] ConnStr = CommonTools.ConnString.Split(';');
      // Inserts the password between the first two ';'-separated parts of the configured string,
      // so "User Id=u;Data Source=d" becomes "User Id=u;Password=p;Data Source=d". Parts after the
      // second are dropped, and a string without ';' makes ConnStr[1] throw.
      connstring = ConnStr[0] + ";Password=" + CommonTools.PassWord + ";" + ConnStr[1];
      oConnection.ConnectionString = connstring;

      // If the database can't be reached, the OracleException propagates and no object is created.
      oConnection.Open();

      // Must come after Open because it is given the open connection. Table adapters open separate
      // connections and don't get this call.
      rdb.SetDotAsNumericSeparator(oConnection);

      #region Vidka-normaalin tietokanta
      // DataSetName becomes the root element name in the XML that GetXml produces for exports and
      // backups.
      dataBaseDs1 = new DataBaseDs();
      dataBaseDs1.DataSetName = "DataBaseDsExport";

      transYkDs = new DataTransDs();
      transYkDs.DataSetName = "DataTransDsExport";
      #endregion
    }
    #endregion


    /// <summary>
    /// Accepts either ',' or '.' as the decimal mark by turning commas into dots before parsing
    /// with NumFmt, so "2,5" and "2.5" both give 2.5. Text that isn't a number throws
    /// FormatException to the caller.
    /// </summary>
    public static double ParseDouble(string s)
    {
      s = s.Replace(",", ".");

      return Double.Parse(s, NumFmt);
    }

    /// <summary>
    /// Built lazily from a clone of the current culture's format with only the decimal separator
    /// forced to '.', so the group separator and other settings still follow the culture. The en-US
    /// format created just before is replaced by that clone. The result is cached for the rest of
    /// the process.
    /// </summary>
    public static NumberFormatInfo NumFmt
    {
      get
      {
        if (DatabaseFile.numFmt == null)
        {
          CultureInfo uiCulture = System.Globalization.CultureInfo.CurrentCulture;
          numFmt = new CultureInfo("en-US", false).NumberFormat;
          numFmt = (NumberFormatInfo)uiCulture.NumberFormat.Clone();
          numFmt.NumberDecimalSeparator = ".";
        }
        return numFmt;
      }
    }

    /// <summary>
    /// Ask user for a place to save the given XML.
    /// </summary>
    /// <param name="xdoc">An XML document</param>
    /// <param name="filename">A suggested filename for the XML file</param>
    /// <returns>True, if user has selected a file for saving</returns>
    public bool SaveFile(XmlDataDocument xdoc, string filename)
    {
      //use persional folder instead 
      string defaultFolder = Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), @"NpApRegulationExport\");

      // Creates the export folder under the user's Documents folder when it is missing, and points
      // the dialog there with the suggested name. The dialog isn't shown here; SaveXmlFile shows
      // it afterwards.
      try
      {
        if (!Directory.Exists(defaultFolder))
        {
          Directory.CreateDirectory(defaultFolder);
        }

        saveFileDialogXml.InitialDirectory = defaultFolder;
        saveFileDialogXml.FileName = filename;
      }
      catch { }
      // An exception while creating the folder or setting up the dialog is swallowed and true is
      // still returned, so the caller shows the dialog anyway.
      return true;
    }

    #region Vidka normaaleiden tietokannan tallennus

    /// <summary>
    /// Ask user for a place to save database contents in XML file format.
    /// </summary>
    /// <returns>False, if the operation was cancelled</returns>
    public bool SaveXmlFile(DataSet databasetable)
    {
      // Get the tables XML
      xml = databasetable.GetXml();
      // Load output into xml document.
      XmlDataDocument xd = new XmlDataDocument();
      // Loads the dataset's XML into an XmlDataDocument so it can be written with Save. GetXml
      // returns the data without a schema.
      xd.LoadXml(xml);

      MessageBox.Show("Tietokannan sisältö tallennetaan tiedostoon, valitse tiedostolle tallennuspaikka.","Tietokannan tallennus");

      // A new dialog is created on each call, before SaveFile sets its folder and file name.
      saveFileDialogXml = new SaveFileDialog();
      saveFileDialogXml.Filter = "xml|*.xml";
      saveFileDialogXml.FilterIndex = 0;
      saveFileDialogXml.AddExtension = true;
      
      if (SaveFile(xd, "NpApRegulationExport.xml"))
      {
        saveFileDialogXml.Title = "Valitse tietokantatiedoston tallennuspaikka";
        // Cancelling returns false without writing anything. An exception from the dialog or from
        // writing the file is shown in a message box and also returns false.
        try
        {
          //Show save file dialog box
          if (saveFileDialogXml.ShowDialog() != System.Windows.Forms.DialogResult.OK) return false;
          // Save xml file into hard drive
          xd.Save(saveFileDialogXml.FileName);
        }
        catch (Exception ex)
        {
          MessageBox.Show("Tiedoston tallennus ei onnistunut.\n\n" + ex.Message, "Tietokannan tallennus");
          return false;
        }
        return true;
      }
      return false;
    }
    #endregion


    /// <summary>
    /// Ask user for a XML file.
    /// </summary>
    /// <returns>Filename of the selected file, or an empty string if no file was selected</returns>
    public string XmlFileUsed()
    {
      // Returns an empty string on cancel, and FindXmlFile checks for exactly that value.
      openFileDialogXml = new OpenFileDialog();
      openFileDialogXml.Filter = "xml|*.xml";
      openFileDialogXml.FilterIndex = 0;
      openFileDialogXml.AddExtension = true;
      openFileDialogXml.Title = "Tietokantatiedosto (xml)";
      if (openFileDialogXml.ShowDialog() != System.Windows.Forms.DialogResult.OK)
      {
        return "";
      }
      return openFileDialogXml.FileName;
    }

    /// <summary>
    /// Haetaan tiedosto tietojen lukemista varten
    /// </summary>
    public string FindXmlFile(string kaava, int libId, string uudet)
    {
      // Resets the shared error log and statistics so that the summary and the log describe only
      // this run.
      dbLog = new StringBuilder();
      ClearStats();

      MessageBox.Show("Etsi xml-tiedosto, josta tiedonsiirto tietokantaan tehdään.", "Tietokannan luku tiedostosta");
      string db = XmlFileUsed();
      // The log goes next to the chosen file with its extension changed, so export.xml gives
      // export.txt in the same folder. WriteTransferLog overwrites an existing file of that name.
      string logfile = System.IO.Path.ChangeExtension(db, "txt");

      if (db == "")
      {
        return "Keskeytettiin!" + errortext;
      }


      #region Vidka-yleisten määräysten siirto tietokantaan helmikuu 2012
      // "uusi" adds only regulations whose code isn't in the database yet. Kaava "A" selects the
      // VIDKASELI/VIDKATYPE comparison, and any other value selects the library comparison for
      // libId.
      if (uudet == "uusi")
      {
        List<string> insertedRows;

        if (kaava == "A")
        {
          insertedRows = VertaaDatabase(db, uudet);
        }
        else
        {
          insertedRows = VertaaDatabaseYka(db, uudet, libId);
        }

        // Null comes back when the user declines to continue after a failed backup. Only the count
        // of new codes decides whether a log is written; when it is zero, the "no changes" message
        // is returned.
        if (insertedRows == null)
        {
          return "Keskeytettiin! " + errortext;
        }
        else if (statsNewRegulations.Count > 0)
        {
          // false leaves the modified-count line out of the log, which matches this mode's
          // summary.
          WriteTransferLog(logfile, false);
          return
            "Uusia määräyksiä: " + statsNewRegulations.Count.ToString() + " kpl.\n\n" +
            "Tiedot tehdyistä muutoksista ovat tiedostossa " + System.IO.Path.GetFileName(logfile) + " (" + System.IO.Path.GetDirectoryName(logfile) + ").";
        }
        else
        {
          return "Ei muutoksia, tietokantaa ei päivitetty.";
        }



      }
      #endregion


      #region Vidka-yleisten määräysten siirto tietokantaan helmikuu 2015
      // "vanha" also applies changes to regulations that already exist, so both new and modified
      // counts are reported and logged.
      if (uudet == "vanha")
      {
        List<string> insertedRows;

        if (kaava == "A")
        {
          insertedRows = VertaaDatabase(db, uudet);
        }
        else
        {
          insertedRows = VertaaDatabaseYka(db, uudet, libId);
        }

        if (insertedRows == null)
        {
          return "Keskeytettiin! " + errortext;
        }
        else if (statsNewRegulations.Count > 0 || statsModifiedRegulations.Count > 0)
        {
          WriteTransferLog(logfile, true);
          return 
            "Uusia määräyksiä: " + statsNewRegulations.Count.ToString() + " kpl.\n" +
            "Muuttuneita määräyksiä: " + statsModifiedRegulations.Count.ToString() + "  kpl.\n\n" +
            "Tiedot tehdyistä muutoksista ovat tiedostossa " + System.IO.Path.GetFileName(logfile) + " (" + System.IO.Path.GetDirectoryName(logfile) + ").";
        }
        else
        {
          return "Ei muutoksia, tietokantaa ei päivitetty.";
        }



      }


      #endregion



      #region Vanhan tapaiset Vidka-määräykset


      // An empty mode means a full replace: kaava "Y" empties and reloads library libId, and kaava
      // "A" does the same for the VIDKASELI and VIDKATYPE tables. A failed "Y" load falls through
      // the "A" test, which needs kaava "A", to the abort message.
      if (uudet == "" && kaava == "Y" && SaveNPAPREG(db, libId))
      {
        return "Tiedonsiirto tietokantaan onnistui. Päivitetään vielä määräysluettelo.";
      }

      if (uudet == "" && kaava == "A" && SaveToDatabase(db))
      {
        return "Tiedonsiirto tietokantaan onnistui. Päivitetään vielä määräysluettelo.";
      }
      #endregion


      // Also reached for any mode other than "uusi", "vanha" or empty, and for an empty mode with
      // a kaava other than "A" or "Y".
      return "Keskeytettiin! " + errortext;
    }

    /// <summary>
    /// Write a text file which contains information about the done database update
    /// </summary>
    /// <param name="logfile">Text file to create or overwrite</param>
    /// <param name="includeModified">Write information about modified regulations (normal ones also in older version)</param>
    private void WriteTransferLog(string logfile, bool includeModified)
    {
      // The log lists the counts first, then the new codes, then the modified codes (only when
      // includeModified is set), then any database errors collected in dbLog.
      StringBuilder sb = new StringBuilder();
      sb.AppendFormat("Uusia määräyksiä: {0} kpl.\n", statsNewRegulations.Count);
      if (includeModified)
      {
        sb.AppendFormat("Muuttuneita määräyksiä: {0} kpl.\n", statsModifiedRegulations.Count);
      }

      if (statsNewRegulations.Count > 0)
      {
        sb.Append("Tietokantaan lisättiin seuraavat määräykset:\n\n");

        foreach (string s in statsNewRegulations)
        {
          sb.Append(s + "\n");
        }
        sb.Append("\n");
      }

      if (includeModified && statsModifiedRegulations.Count > 0)
      {
        sb.Append("Tietokannassa päivitettiin seuraavia määräyksiä:\n\n");

        foreach (string s in statsModifiedRegulations)
        {
          sb.Append(s + "\n");
        }
        sb.Append("\n");
      }

      if (dbLog.Length > 0)
      {
        sb.Append("Siirrossa oli tietokantavirheitä:\n");
        sb.Append(dbLog.ToString());
      }

      try
      {
        // Strips carriage returns first so that text already holding "\r\n", as dbLog may, doesn't
        // become "\r\r\n" when every "\n" is widened to "\r\n".
        sb.Replace("\r", "");
        sb.Replace("\n", "\r\n");
        // Given only a path, StreamWriter creates or overwrites the file and writes UTF-8.
        using (StreamWriter sw = new StreamWriter(logfile))
        {
          sw.Write(sb.ToString());
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show("Lokitiedoston kirjoitus ei onnistunut.\n\n" + ex.Message, "Virhe tiedonsiirrossa");
      }
    }




    /// <summary>
    /// Retrieve the data from an xml file and store it in another dataset.
    /// </summary>
    /// <param name="dbfile">An XML file with VIDKA type data</param>
    /// <returns>Contents of the VIDKA file</returns>
    public DataSet ReadFile(string dbfile)
    {
      // A new dataset is created on each call, so fileDs only holds the last file read. ReadXml
      // fills the typed tables whose element names match.
      fileDs = new DataBaseDs();
      fileDs.Clear();
      fileDs.ReadXml(dbfile);
      return fileDs;
    }

    /// <summary>
    /// Insert a number of SQL queries to the database.
    /// </summary>
    public ArrayList ExecuteManyQueries(ArrayList queries, string tablename)
    {
      // Runs each query as a SELECT into one table named tablename and sorts the queries by the
      // change in that table's row count. It returns the first single-quoted literal of every
      // query whose fill added no rows. FillSchema gives the table the source's primary key, so
      // rows whose key is already loaded are merged instead of appended. The count therefore also
      // stays the same when a query returns only keys that are already present.
      OracleDataAdapter oda = new OracleDataAdapter();
      DataSet result = new DataSet("Haku");
      int c = 0;
      ArrayList inserted = new ArrayList();
      ArrayList notInserted = new ArrayList();

      try
      {
        using (OracleConnection con = new OracleConnection(connstring))
        {
          for (int i = 0; i < queries.Count; i++)
          {
            c++;
            string sqlselect = (string)queries[i];
            string ta = tablename;
            // Fill opens and closes the still-closed connection con by itself on each call, so the
            // using block only has to dispose it.
            oda = new OracleDataAdapter(new OracleCommand(sqlselect, con) { CommandType = CommandType.Text });
            oda.FillSchema(result, SchemaType.Source, ta);
            int originalrowCount = result.Tables[tablename].Rows.Count;
            oda.Fill(result, ta);
            if (originalrowCount == result.Tables[tablename].Rows.Count)
            {
              // Takes the text between the first pair of single quotes. For "... WHERE KOODI =
              // 'AB1'", Split gives "... WHERE KOODI = ", "AB1" and "", so index 1 is AB1. A query
              // without a quote makes index 1 throw, and the general catch below handles it.
              string[] rivista = sqlselect.Split('\'');
              inserted.Add(rivista[1]);
            }
            else
            {
              string[] rivista = sqlselect.Split('\'');
              notInserted.Add(rivista[1]);
            }
          }
        }
      }
      catch (ConstraintException ex)
      {
        // Any exception stops the loop and is recorded in errortext. The literals of queries
        // handled before the failure stay in the returned list.
        errortext = ex.Message + "\n" + ex.StackTrace;
        result = new DataSet();
      }
      catch (OracleException oex)
      {
        errortext = "Oracle: " + oex.Message + "\n" + oex.StackTrace;
        result = new DataSet();
      }
      catch (Exception sex)
      {
        errortext = "System: " + sex.Message + "\n" + sex.StackTrace;
        result = new DataSet();
      }

      return inserted;
    }

    #region Muokkausten vieminen tietokantaan

    /// <summary>
    /// Execute a number of SQL queries in a transaction. Roll back if an error occurs.
    /// </summary>
    /// <param name="connstr">Oracle connection string</param>
    /// <param name="sqls">The SQL queries that have to be run within the same transaction</param>
    /// <returns>False if an error occurred</returns>
    public bool TxManyNonQueries(string connstr, ArrayList sqls)
    {
      // Uses its own connection from connstr rather than the shared one, so the transaction covers
      // only these statements.
      OracleConnection conn = new OracleConnection(connstr);
      OracleDataAdapter da = new OracleDataAdapter();
      OracleCommand cmd = conn.CreateCommand();
      OracleTransaction trans = null;
      bool success = true;
      string sqlForException = "";

      try
      {
        conn.Open();
        rdb.SetDotAsNumericSeparator(conn);

        // Every statement runs on this transaction, and nothing is committed until all of them
        // have succeeded.
        trans = conn.BeginTransaction();

        foreach (string sql in sqls)
        {
          // Remembered so that the Oracle error message can name the statement that failed.
          sqlForException = sql;
          cmd.CommandText = sql;
          cmd.Transaction = trans;
          cmd.ExecuteNonQuery();
        }

        trans.Commit();
      }
      catch (OracleException oex)
      {
        errortext = oex.Message + ": " + sqlForException;
        // trans is still null when Open or the separator call failed, and then there is nothing to
        // roll back.
        if (trans != null) trans.Rollback();
        success = false;
      }
      catch (SystemException sex)
      {
        errortext = sex.Message;
        if (trans != null) trans.Rollback();
        success = false;
      }
      finally
      {
        // The connection is closed on success and on failure. Exceptions that aren't
        // SystemException still propagate after this block runs.
        if (conn.State == ConnectionState.Open)
          conn.Close();
      }
      return success;
    }

    #endregion

    /// <summary>
    /// The dataset that holds all the read data
    /// </summary>
    public DataSet DataBase1
    {
      get
      {
        return dataBaseDs1;
      }
    }


    #region Get data and version info from the tables where an xml-file is made from

    /// <summary>
    /// Get the contents of the table VIDKASELI.
    /// </summary>
    /// <returns>True if the operation was successful</returns>
    public bool GetDataVidkaSeli()
    {
      // Passive rows are skipped, and NVL counts a NULL PASSIIVINEN as not passive. Ordering by
      // KOODI and then RIVINO keeps each regulation's lines in sequence in the export.
      string sql = "SELECT KOODI,RIVINO,ARVO,RIVI,KATYPE,LANG FROM VIDKASELI WHERE NVL(PASSIIVINEN,'0') != '1' ORDER BY KOODI,RIVINO";
      OracleCommand oCmd = new OracleCommand(sql, oConnection);
      try
      {
        using (OracleDataReader reader = oCmd.ExecuteReader())
        {
          while (reader.Read())
          {
            // Rows are appended to dataBaseDs1.VidkaSeli, which isn't cleared first, so a second
            // call adds the same rows again.
            DataBaseDs.VidkaSeliRow aRow = dataBaseDs1.VidkaSeli.NewVidkaSeliRow();
            aRow.koodi = reader.GetString(0);
            aRow.rivino = reader.GetInt32(1);

            // Nullable text columns become empty strings. KOODI and RIVINO are read without a null
            // check, so a NULL there throws and is reported by the catch below.
            if (!reader.IsDBNull(2)) aRow.arvo = reader.GetString(2);
            else aRow.arvo = "";

            if (!reader.IsDBNull(3)) aRow.rivi = reader.GetString(3);
            else aRow.rivi = "";

            if (!reader.IsDBNull(4)) aRow.katype = reader.GetString(4);
            else aRow.katype = "";

            if (!reader.IsDBNull(5)) aRow.lang = reader.GetString(5);
            else aRow.lang = "";

            dataBaseDs1.VidkaSeli.AddVidkaSeliRow(aRow);
          }
        }
      }
      catch (OracleException oex)
      {
        // Errors are shown to the user and reported as false, which CreateBackupAK treats as a
        // failed backup.
        MessageBox.Show(oex.Message, "Tietokannan hakuvirhe");
        return false;
      }
      catch (Exception exep)
      {
        MessageBox.Show(exep.ToString(), "Tietokannan hakuvirhe");
        return false;
      }
      oCmd.Dispose();

      return true;
    }

    /// <summary>
    /// Get the contents of the table VIDKATYPE.
    /// </summary>
    /// <returns>True if the operation was successful</returns>
    public bool GetDataVidkaType()
    {
      // Exports only the types whose KOODI appears in an active VIDKASELI row, so type rows of
      // passive codes are left out.
      string sql = "SELECT KENTTA,KOODI,KUVAUS,VIITE,TASO,PIKAVALINTA,KATKAISUESTO FROM VIDKATYPE WHERE KOODI IN (SELECT KOODI FROM VIDKASELI WHERE NVL(PASSIIVINEN,'0') != '1') ORDER BY KOODI";
      OracleCommand oCmd = new OracleCommand(sql, oConnection);
      try
      {
        using (OracleDataReader reader = oCmd.ExecuteReader())
        {
          while (reader.Read())
          {
            DataBaseDs.VidkaTypeRow aRow = dataBaseDs1.VidkaType.NewVidkaTypeRow();
            aRow.kentta = reader.GetString(0);
            aRow.koodi = reader.GetString(1);

            if (!reader.IsDBNull(2)) aRow.kuvaus = reader.GetString(2);
            else aRow.kuvaus = "";

            if (!reader.IsDBNull(3)) aRow.viite = reader.GetString(3);
            else aRow.viite = "";

            if (!reader.IsDBNull(4)) aRow.taso = reader.GetString(4);
            else aRow.taso = "";

            // A missing PIKAVALINTA defaults to "0", while the other optional texts default to
            // empty.
            if (!reader.IsDBNull(5)) aRow.pikavalinta = reader.GetString(5);
            else aRow.pikavalinta = "0";

            if (!reader.IsDBNull(6)) aRow.katkaisuesto = reader.GetString(6);
            else aRow.katkaisuesto = "";

            dataBaseDs1.VidkaType.AddVidkaTypeRow(aRow);
          }
        }
      }
      catch (OracleException oex)
      {
        MessageBox.Show(oex.Message, "Tietokannan hakuvirhe");
        return false;
      }
      catch (Exception exep)
      {
        MessageBox.Show(exep.ToString(), "Tietokannan hakuvirhe");
        return false;
      }
      oCmd.Dispose();

      return true;
    }

      /// <summary>
      /// Retrieves data from vidkadbver table and fills export info datarow with it
      /// </summary>
      /// <returns>True if successful</returns>
      public bool GetDataBaseVersion()
    {
      // EXPORTINFO is cleared so that it holds at most one row, but DbVersion below is appended to
      // without clearing.
      dataBaseDs1.EXPORTINFO.Clear();
      DataBaseDs.EXPORTINFORow bRow = dataBaseDs1.EXPORTINFO.NewEXPORTINFORow();

      DatabaseDsAsemakaavaTableAdapters.VIDKADBVERTableAdapter TaVIDKADBVER = new RegulationEditor.DatabaseDsAsemakaavaTableAdapters.VIDKADBVERTableAdapter();
      TaVIDKADBVER.Connection.ConnectionString = connstring;
        DatabaseDsAsemakaava.VIDKADBVERDataTable taul = TaVIDKADBVER.GetData();
        // With an empty VIDKADBVER table no EXPORTINFO row is added, and the method still goes on
        // to record the version.
        if (taul.Rows.Count != 0)
        {
          bRow.KATYPE = taul[0].KATYPE;
          bRow.VER = taul[0].VER;
          bRow.VERINFO = taul[0].VERINFO;
          bRow.EXPORTDATE = DateTime.Now;
          bRow.APPVER = VersionInfo.VersionNumber;
        dataBaseDs1.EXPORTINFO.AddEXPORTINFORow(bRow);
        }

      DataBaseDs.DbVersionRow aRow = dataBaseDs1.DbVersion.NewDbVersionRow();
      // The version comes from the main form's static value, not from the VIDKADBVER table read
      // above.
      aRow.version = mainForm.tietoKantaVersio.ToString();
      if (aRow.version == null) return false;
      dataBaseDs1.DbVersion.AddDbVersionRow(aRow);

      return true;
    }

    /// <summary>
    /// Get database name and version number
    /// </summary>
    /// <returns>True if the operation was successful</returns>
    public bool GetDataBaseName(string varmistus)
    {
      DataBaseDs.DbNameRow aRow = dataBaseDs1.DbName.NewDbNameRow();
      aRow.name = mainForm.tietoKanta;
      if (aRow.name == null) return false;
      dataBaseDs1.DbName.AddDbNameRow(aRow);

      if (GetDataBaseVersion())
      {
        // "varmistus" is the backup path used by CreateBackupAK: the dataset is filled but no save
        // dialog is shown, and the caller writes the file itself.
        if (varmistus == "varmistus") return true;
        if (SaveXmlFile(dataBaseDs1))
        {
          return true;
        }
        return false;
      }
      return false;
    }

    #endregion

    #region KAAVA-määräykset





    /// <summary>
    /// Compares an XML export of VIDKASELI/VIDKATYPE with the live tables and writes the
    /// differences. It returns the sorted list of new codes, or null when the file name is empty or
    /// the user stops after a failed backup.
    /// </summary>
    public List<string> VertaaDatabase(string dbfile, string uusivanha)
    {
      if (dbfile == null || dbfile == "") return null;

      // The file is kept in compareDs, where HandleVidkaseli and HandleVidkatype read it.
      compareDs = new DataBaseDs();
      compareDs.ReadXml(dbfile);
      sqllist = new ArrayList();

      var sTa = new RegulationEditor.DatabaseDsAsemakaavaTableAdapters.VIDKASELITableAdapter();
      var tTa = new RegulationEditor.DatabaseDsAsemakaavaTableAdapters.VIDKATYPETableAdapter();
      DatabaseDsAsemakaava asemakaavaDs = new DatabaseDsAsemakaava();

      tTa.Connection.ConnectionString = connstring;
      sTa.Connection.ConnectionString = connstring;

      // Whole tables are loaded into asemakaavaDs. Row changes made there are later turned into
      // individual adapter calls by UpdateDatabaseAsemakaava.
      tTa.Fill(asemakaavaDs.VIDKATYPE);
      sTa.Fill(asemakaavaDs.VIDKASELI);


      List<string> stat1 = new List<string>(); // uudet määräykset
      List<string> stat2 = new List<string>(); // määräykset, jotka on luetussa tiedostossa
      List<string> stat3 = new List<string>(); // määräykset, jotka on tietokannassa
      List<string> stat4 = new List<string>(); // eri kielet







      // populate a list of real koodi values in the asemakaavaDs
      foreach (DatabaseDsAsemakaava.VIDKASELIRow row in asemakaavaDs.VIDKASELI.Rows)
      {
        // stat3 ends up holding the distinct codes that are present in the database.
        if (!stat3.Contains(row.KOODI)) stat3.Add(row.KOODI);
      }

      // populate helper lists
      foreach (DataBaseDs.VidkaSeliRow row in compareDs.VidkaSeli.Rows)
      {
        // A file code counts as new only when no database row has it in any language. A code
        // stored in one language is not new even if the file adds another language for it.
        if (!stat3.Contains(row.koodi) && !stat1.Contains(row.koodi))
          stat1.Add(row.koodi);

        if (!stat2.Contains(row.koodi))
          stat2.Add(row.koodi);

        if (!stat4.Contains(row.lang))
          stat4.Add(row.lang);
      }

      stat1.Sort();
      stat2.Sort();
      stat3.Sort();
      stat4.Sort();

      // statsNewRegulations is filled before any row is written, so it counts the codes found, not
      // the rows that reached the database.
      statsNewRegulations.AddRange(stat1);

      // If searching only for new regulations, return here early
      bool onlyNewRegulations = uusivanha == "uusi";
      // With no new codes in "uusi" mode, nothing else is compared and no backup is made.
      if (onlyNewRegulations && stat1.Count == 0)
      {
        return stat1;
      }






      //#################################################################
      //################### VIDKASELI #############################
      foreach (string code in stat2)
      {
        // Each file code is tried with each language found anywhere in the file. In "vanha" mode,
        // if the file lacks a code in a language that occurs elsewhere in the file, that code's
        // database rows in that language are all deleted. Languages absent from the whole file are
        // never visited.
        foreach (string lang in stat4)
        {
          HandleVidkaseli(lang, code, asemakaavaDs, onlyNewRegulations);
        }
      }

      #region vidkatype
      // Runs after all VIDKASELI handling. Type rows are matched by KENTTA and KOODI,
      // independently of the code lists above.
      HandleVidkatype(asemakaavaDs, onlyNewRegulations);
      #endregion




      // Only make backup of database if there are changes, otherwise don't create anything
      if ((asemakaavaDs.HasChanges(DataRowState.Modified) || asemakaavaDs.HasChanges(DataRowState.Deleted)) && !CreateBackupAK(dbfile) &&
        MessageBox.Show("Varmuuskopion ottaminen tietokannasta epäonnistui. Jatketaanko?", "Jatketaanko?", MessageBoxButtons.YesNo) == DialogResult.No)
      {
        // Reached only when there are modified or deleted rows, the backup failed and the user
        // answered No. Added rows alone never trigger a backup, because the && chain stops at
        // HasChanges.
        return null;
      }

      try
      {
        // Per-row failures are logged inside the call; this catch only records an exception that
        // escapes from it.
        UpdateDatabaseAsemakaava(asemakaavaDs, sTa, tTa, dbLog);
      }
      catch (Exception ex)
      {
        dbLog.Append("Virhe asemakaava-tietokannan päivityksessä:\n" + ex.Message);
      }


      // The same errors later go into the transfer log when FindXmlFile has counted changes to
      // report.
      if (dbLog.Length > 0) MessageBox.Show(dbLog.ToString(), "Tietokantavirheitä");

      return stat1;
    }

    /// <summary>
    /// Reads the active VIDKASELI and VIDKATYPE rows plus the name and version into dataBaseDs1. It
    /// then writes them as XML into the folder of origfilename, under a name that starts with the
    /// local time in year-month-day-hour-minute-second order. Each read runs only if the previous
    /// one succeeded, and any failure or exception gives false.
    /// </summary>
    private bool CreateBackupAK(string origfilename)
    {
      try
      {
        bool brow = false;
        bool brow2 = false;

        if (GetDataVidkaSeli())
        {
          brow = GetDataVidkaType();
        }

        if (brow)
        {
          brow2 = GetDataBaseName("varmistus");
        }

        if (!brow2)
        {
          //return error
          return false;
        }
        else
        {
          string backupfolder = Path.GetDirectoryName(origfilename);
          // dataBaseDs1 isn't cleared first, so the backup also contains any rows it already held.
          string xml = dataBaseDs1.GetXml();
          string filename = DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + "-NpAp-AK-backup.xml";

          XmlDataDocument xd = new XmlDataDocument();
          xd.LoadXml(xml);
          xd.Save(Path.Combine(backupfolder, filename));
          return true;
        }
      }
      catch
      {
        return false;
      }
    }

    /// <summary>
    /// Writes the dataset's pending changes row by row through the adapters, in the order deletes,
    /// inserts, updates. A failed row is logged to dbLog and the rest continue; no transaction
    /// spans the calls.
    /// </summary>
    private void UpdateDatabaseAsemakaava(DatabaseDsAsemakaava asemakaavaDs, DatabaseDsAsemakaavaTableAdapters.VIDKASELITableAdapter vidkaseliTA, DatabaseDsAsemakaavaTableAdapters.VIDKATYPETableAdapter vidkatypeTA, StringBuilder dbLog)
    {
      // GetChanges returns null when no row is in the requested state, which is why each block
      // checks for null.
      DatabaseDsAsemakaava toBeDeleted = asemakaavaDs.GetChanges(DataRowState.Deleted) as DatabaseDsAsemakaava;

      if (toBeDeleted != null)
      {
        foreach (DatabaseDsAsemakaava.VIDKASELIRow row in toBeDeleted.VIDKASELI.Rows)
        {
          try
          {
            // A deleted row only exposes its Original version, and reading the current value would
            // throw, so the key is taken from Original.
            vidkaseliTA.DeleteVidkaseli((string)row["KOODI", DataRowVersion.Original], (decimal)row["RIVINO", DataRowVersion.Original], (string)row["LANG", DataRowVersion.Original]);
          }
          catch
          {
            dbLog.AppendFormat("Virhe VIDKASELI poistossa: KOODI '{0}' RIVINO '{1}' LANG '{2}\n", row.KOODI, row.RIVINO, row.LANG);
          }
        }

        // No VIDKATYPE row delete code, since it's not known what rows a single VIDKASELI row uses
      }


      DatabaseDsAsemakaava toBeInserted = asemakaavaDs.GetChanges(DataRowState.Added) as DatabaseDsAsemakaava;

      if (toBeInserted != null)
      {
        foreach (DatabaseDsAsemakaava.VIDKASELIRow row in toBeInserted.VIDKASELI.Rows)
        {
          try
          {
            // VIDKASELI inserts are done before VIDKATYPE inserts.
            vidkaseliTA.Insert(row.KOODI, row.RIVINO, row.ARVO, row.RIVI, row.KATYPE, row.LANG);
          }
          catch
          {
            dbLog.AppendFormat("Virhe VIDKASELI lisäys: KOODI '{0}' RIVINO '{1}' LANG '{2}\n", row.KOODI, row.RIVINO, row.LANG);
          }
        }

        foreach (DatabaseDsAsemakaava.VIDKATYPERow row in toBeInserted.VIDKATYPE.Rows)
        {
          try
          {
            vidkatypeTA.Insert(row.KENTTA, row.KOODI, row.KUVAUS, row.VIITE, row.TASO, row.PIKAVALINTA, row.KATKAISUESTO);
          }
          catch
          {
            dbLog.AppendFormat("Virhe VIDKATYPE lisäys: KOODI '{0}' KENTTA '{1}'\n", row.KOODI, row.KENTTA);
          }
        }
      }


      DatabaseDsAsemakaava toBeUpdated = asemakaavaDs.GetChanges(DataRowState.Modified) as DatabaseDsAsemakaava;

      if (toBeUpdated != null)
      {
        foreach (DatabaseDsAsemakaava.VIDKASELIRow row in toBeUpdated.VIDKASELI.Rows)
        {
          try
          {
            // The key passed is the current KOODI, RIVINO and LANG. HandleVidkaseli only changes
            // ARVO, KATYPE and RIVI, so these values equal the originals.
            vidkaseliTA.UpdateVidkaseli(row.ARVO, row.RIVI, row.KATYPE, row.KOODI, row.RIVINO, row.LANG);
          }
          catch
          {
            dbLog.AppendFormat("Virhe VIDKASELI muokkaus: KOODI '{0}' RIVINO '{1}' LANG '{2}\n", row.KOODI, row.RIVINO, row.LANG);
          }
        }

        foreach (DatabaseDsAsemakaava.VIDKATYPERow row in toBeUpdated.VIDKATYPE.Rows)
        {
          try
          {
            // Keyed by KENTTA and KOODI in the same way; HandleVidkatype never changes these
            // columns.
            vidkatypeTA.UpdateVidkatype(row.KUVAUS, row.VIITE, row.TASO, row.PIKAVALINTA, row.KATKAISUESTO, row.KENTTA, row.KOODI);
          }
          catch
          {
            dbLog.AppendFormat("Virhe VIDKATYPE muokkaus: KOODI '{0}' KENTTA '{1}'\n", row.KOODI, row.KENTTA);
          }
        }


      }
    }




    /// <summary>
    /// Called at the start of each FindXmlFile run.
    /// </summary>
    private void ClearStats()
    {
      statsModifiedRegulations.Clear();
      statsNewRegulations.Clear();
    }

    /// <summary>
    /// Keeps each code only once, even when several rows or languages of it change.
    /// </summary>
    private void StatsNewRegulation(string s)
    {
      if (!statsNewRegulations.Contains(s))
      { 
        statsNewRegulations.Add(s);
      }
    }
    private void StatsModifiedRegulation(string s)
    {
      if (!statsModifiedRegulations.Contains(s))
      {
        statsModifiedRegulations.Add(s);
      }
    }

    private void HandleVidkatype(DatabaseDsAsemakaava asemakaavaDs, bool onlyNewRegulations)
    {
      foreach (DataBaseDs.VidkaTypeRow xmlRow in compareDs.VidkaType.Rows)
      {
        StringBuilder dbLogT = new StringBuilder();
        // At most one database row is expected per KENTTA and KOODI pair.
        DatabaseDsAsemakaava.VIDKATYPERow[] oldRows = asemakaavaDs.VIDKATYPE.Select("KENTTA = '" + xmlRow.kentta + "' AND KOODI = '" + xmlRow.koodi + "'") as DatabaseDsAsemakaava.VIDKATYPERow[];
        if (oldRows.Length > 1)
        {
          // Duplicates are reported and the file row is skipped, leaving the database rows
          // unchanged.
          MessageBox.Show("Tietokannassa on useampi rivi VIDKATYPE-taulussa samalla kentta- ja koodi-arvolla.", "Virhe tiedonsiirrossa");
        }
        else if (oldRows.Length == 0)
        {
          // This branch doesn't check onlyNewRegulations, so a missing pair is added in "uusi"
          // mode too, also for a code that already exists.
          asemakaavaDs.VIDKATYPE.AddVIDKATYPERow(xmlRow.kentta, xmlRow.koodi, xmlRow.kuvaus, xmlRow.viite, xmlRow.taso, xmlRow.pikavalinta, xmlRow.katkaisuesto);
        }
        else if (!onlyNewRegulations)
        {
          DatabaseDsAsemakaava.VIDKATYPERow oldRow = oldRows[0];
          // Each field is assigned only when it differs, so a row whose values all match stays
          // Unchanged and the Modified test below flags only real changes.
          if (oldRow.KATKAISUESTO != xmlRow.katkaisuesto) oldRow.KATKAISUESTO = xmlRow.katkaisuesto;
          if (oldRow.KUVAUS != xmlRow.kuvaus) oldRow.KUVAUS = xmlRow.kuvaus;
          if (oldRow.PIKAVALINTA != xmlRow.pikavalinta) oldRow.PIKAVALINTA = xmlRow.pikavalinta;
          if (oldRow.TASO != xmlRow.taso) oldRow.TASO = xmlRow.taso;
          if (oldRow.VIITE != xmlRow.viite) oldRow.VIITE = xmlRow.viite;

          if (oldRow.RowState == DataRowState.Modified)
          {
            StatsModifiedRegulation(oldRow.KOODI);
          }
        }
      }
    }

    /// <summary>
    /// Aligns the file's and the database's lines of one code in one language by their position
    /// after sorting.
    /// </summary>
    private void HandleVidkaseli(string lang, string code, DatabaseDsAsemakaava asemakaavaDs, bool onlyNewRegulations)
    {
      // Both arrays are sorted by line number, and lines are paired by position, not by equal line
      // numbers.
      DataBaseDs.VidkaSeliRow[] xmlRows = compareDs.VidkaSeli.Select("koodi = '" + code + "' and lang = '" + lang + "'", "rivino") as DataBaseDs.VidkaSeliRow[];
      DatabaseDsAsemakaava.VIDKASELIRow[] oldRows = asemakaavaDs.VIDKASELI.Select("KOODI = '" + code + "' and lang = '" + lang + "'", "RIVINO") as DatabaseDsAsemakaava.VIDKASELIRow[];

      StringBuilder dbLogS = new StringBuilder();

      // In "uusi" mode a code/language pair that already has database rows is left alone. A
      // missing pair, even for an existing code, goes on and is added.
      if (oldRows.Length != 0 && onlyNewRegulations)
      {
        return;
      }

      // With 3 database lines and 5 file lines, the file lines at positions 3 and 4 are added, and
      // the first three are compared below.
      if (xmlRows.Length > oldRows.Length)  // xml file contains more rows
      {
        int rowcomparisoncount = oldRows.Length; // oldrows and newrows have the same amount of rows handled...
        int addrows = xmlRows.Length - rowcomparisoncount;   // count of added rows

        dbLogS.AppendFormat("Lisätään {0} rivi{1}.\n", addrows, (addrows > 1 ? "ä" : ""));

        //go through the newrows that didn't exist in oldrows
        for (int i = rowcomparisoncount; i < xmlRows.Length; i++)
        {
          DataBaseDs.VidkaSeliRow xmlRow = xmlRows[i];
          asemakaavaDs.VIDKASELI.AddVIDKASELIRow(xmlRow.koodi, xmlRow.rivino, xmlRow.arvo, xmlRow.rivi, xmlRow.katype, xmlRow.lang);
        }

        // Extra lines on a pair that already had database rows count as a modification of that
        // code.
        if (oldRows.Length != 0)
        {
          StatsModifiedRegulation(oldRows[0].KOODI);
        }
      }

      // With 5 database lines and 3 file lines, the database lines at positions 3 and 4 are
      // deleted. A file with none of this pair's lines deletes them all.
      if (xmlRows.Length < oldRows.Length)  // database table contains more rows
      {
        int rowcomparisoncount = xmlRows.Length;
        int delrows = oldRows.Length - rowcomparisoncount;   // count of deleted rows

        dbLogS.AppendFormat("Poistetaan {0} rivi{1}.\n", delrows, (delrows > 1 ? "ä" : ""));

        //go through the oldrows that didn't exist in newrows
        for (int i = rowcomparisoncount; i < oldRows.Length; i++)
        {
          oldRows[i].Delete();
        }

        StatsModifiedRegulation(code);
      }
      if (xmlRows.Length != oldRows.Length)
      {
        // Select leaves out deleted rows and includes added ones. After reselecting, both arrays
        // have the same length, so the loop below can index oldRows by i.
        xmlRows = compareDs.VidkaSeli.Select("koodi = '" + code + "' and lang = '" + lang + "'", "rivino") as DataBaseDs.VidkaSeliRow[];
        oldRows = asemakaavaDs.VIDKASELI.Select("KOODI = '" + code + "' and lang = '" + lang + "'", "RIVINO") as DatabaseDsAsemakaava.VIDKASELIRow[];
      }

      for (int i = 0; i < xmlRows.Length; i++)
      {
        // Only ARVO, KATYPE and RIVI are copied, not RIVINO, so a database line keeps its number
        // when the file's numbering differs. Rows just added are compared with their own source
        // and stay Added.
        if (oldRows[i].ARVO != xmlRows[i].arvo) oldRows[i].ARVO = xmlRows[i].arvo;
        if (oldRows[i].KATYPE != xmlRows[i].katype) oldRows[i].KATYPE = xmlRows[i].katype;
        if (oldRows[i].RIVI != xmlRows[i].rivi) oldRows[i].RIVI = xmlRows[i].rivi;

        if (oldRows[i].RowState == DataRowState.Modified)
        {
          StatsModifiedRegulation(oldRows[i].KOODI); // count only once per regulation
        }
      }
    }


    #endregion


    #region KAAVAN ULKOPUOLISET
    /// <summary>
    /// Replaces the whole VIDKASELI and VIDKATYPE tables with the file's contents, after a backup
    /// and a confirmation.
    /// </summary>
    public bool SaveToDatabase(string dbfile)
    {
      // The backup is taken before anything is deleted. If it fails, the user may still choose to
      // go on.
      if (!CreateBackupAK(dbfile) &&
        MessageBox.Show("Varmuuskopion ottaminen tietokannasta epäonnistui. Jatketaanko?", "Jatketaanko?", MessageBoxButtons.YesNo) == DialogResult.No)
      {
        return false;
      }

      if (MessageBox.Show("Tyhjennetään tietokannasta tarvittavat taulut. Jatketaanko?", "", MessageBoxButtons.YesNo) == DialogResult.Yes)
      {

        // Empties the backup data that CreateBackupAK just put in dataBaseDs1 and reloads the
        // dataset from the file.
        dataBaseDs1.Clear();
        dataBaseDs1.ReadXml(dbfile);

        // Both versions go through ParseDouble, which accepts either decimal mark: "2.1" becomes
        // "2,1" here and "2.1" again inside, giving 2.1.
        double kanttaversio = DatabaseFile.ParseDouble(mainForm.tietoKantaVersio.ToString().Replace(".", ","));
        // The file version is the first value of the first DbVersion row. A file newer than the
        // database, such as file 3.2 against database 3.1, returns false without a message before
        // anything is deleted.
        double filever = DatabaseFile.ParseDouble(dataBaseDs1.Tables["DbVersion"].Rows[0].ItemArray[0].ToString().Replace(".", ","));

        // vertaa tiedoston ja tietokannan versiot, jos eivät sama keskeytys
        if (kanttaversio < filever) return false;

        #region tyhjennys

        // Empty the VIDKATPE table
        string commandsql = "DELETE FROM VIDKATYPE";
        // Each DELETE and INSERT runs on the shared connection outside a transaction, so each one
        // takes effect on its own.
        try
        {
          OracleCommand cmd = new OracleCommand(commandsql, oConnection);
          cmd.ExecuteNonQuery();
          cmd.Dispose();
        }
        catch (OracleException oex)
        {
          MessageBox.Show(oex.Message, "Virhe tietokannan alustuksessa");
          return false;
        }
        catch (Exception er)
        {
          MessageBox.Show(er.ToString(), "Virhe tietokannan alustuksessa");
          return false;
        }

        // Empty the VIDKASELI table
        string commandsqlt = "DELETE FROM VIDKASELI";
        // VIDKASELI is emptied after VIDKATYPE, so a failure of this second delete leaves
        // VIDKATYPE already empty.
        try
        {
          OracleCommand cmd = new OracleCommand(commandsqlt, oConnection);
          cmd.ExecuteNonQuery();
          cmd.Dispose();
        }
        catch (OracleException oex)
        {
          MessageBox.Show(oex.Message, "Virhe tietokannan alustuksessa");
          return false;
        }
        catch (Exception er)
        {
          MessageBox.Show(er.ToString(), "Virhe tietokannan alustuksessa");
          return false;
        }
        #endregion

        MessageBox.Show("Luetaan tiedostosta \"" + dbfile + "\" taulujen \"VIDKATYPE\" ja \"VIDKASELI\" sisällöt.", "Tiedonsiirto tiedostosta");

        #region vidkaseli hyväksyntä ja tallennus
        // Columns are taken by position from the VidkaSeli table read from the file. Position 0 is
        // bound as LANG, followed by KOODI, RIVINO, ARVO, RIVI and KATYPE, so the binding depends
        // on that table's column order.
        if (DataBase1.Tables.Contains("VidkaSeli"))
        {
          for (int i = 0; i < dataBaseDs1.Tables["VidkaSeli"].Rows.Count; i++)
          {
            string lang = dataBaseDs1.Tables["VidkaSeli"].Rows[i].ItemArray[0].ToString();
            // An empty language is stored as "FIN".
            if (lang == "" || lang == null) lang = "FIN";

            string commVidka = "INSERT INTO VIDKASELI(LANG,KOODI,RIVINO,ARVO,RIVI,KATYPE) VALUES(:pLang, :pKoodi, :pRivino, :pArvo, :pRivi, :pKatype) ";

            try
            {
              OracleCommand cmd = new OracleCommand(commVidka, oConnection);
              // BindByName matches the :p names to parameters by name instead of by the order they
              // are added.
              cmd.BindByName = true;
              cmd.Parameters.Add("pLang", lang);
              cmd.Parameters.Add("pKoodi", dataBaseDs1.Tables["VidkaSeli"].Rows[i].ItemArray[1].ToString());
              cmd.Parameters.Add("pRivino", dataBaseDs1.Tables["VidkaSeli"].Rows[i].ItemArray[2].ToString());
              cmd.Parameters.Add("pArvo", dataBaseDs1.Tables["VidkaSeli"].Rows[i].ItemArray[3].ToString());
              cmd.Parameters.Add("pRivi", dataBaseDs1.Tables["VidkaSeli"].Rows[i].ItemArray[4].ToString());
              cmd.Parameters.Add("pKatype", dataBaseDs1.Tables["VidkaSeli"].Rows[i].ItemArray[5].ToString());
              cmd.ExecuteNonQuery();
              cmd.Dispose();
            }
            catch (OracleException oex)
            {
              // The first failing insert stops the load. Rows inserted so far stay and the emptied
              // tables are not restored, so the backup file is the way back.
              MessageBox.Show(oex.Message, "Virhe tietokannan alustuksessa");
              return false;
            }
            catch (Exception er)
            {
              MessageBox.Show(er.ToString(), "Virhe tietokannan alustuksessa");
              return false;
            }

          }
        }

        #endregion

        #region vidkatype hyväksyntä ja tallennus
        if (dataBaseDs1.Tables.Contains("VidkaType"))
        {
          for (int i = 0; i < dataBaseDs1.Tables["VidkaType"].Rows.Count; i++)
          {

            // VidkaType columns 0 to 6 map in order to KENTTA, KOODI, KUVAUS, VIITE, TASO,
            // PIKAVALINTA and KATKAISUESTO, and every value is bound as a string.
            string commVidkaT = "INSERT INTO VIDKATYPE(KENTTA,KOODI,KUVAUS,VIITE,TASO,PIKAVALINTA,KATKAISUESTO) VALUES(:pKentta, :pKoodi, :pKuvaus, :pViite, :pTaso, :pPikavalinta, :pKatkaisuesto) ";

            try
            {
              OracleCommand cmd = new OracleCommand(commVidkaT, oConnection);
              cmd.BindByName = true;
              cmd.Parameters.Add("pKentta", dataBaseDs1.Tables["VidkaType"].Rows[i].ItemArray[0].ToString());
              cmd.Parameters.Add("pKoodi", dataBaseDs1.Tables["VidkaType"].Rows[i].ItemArray[1].ToString());
              cmd.Parameters.Add("pKuvaus", dataBaseDs1.Tables["VidkaType"].Rows[i].ItemArray[2].ToString());
              cmd.Parameters.Add("pViite", dataBaseDs1.Tables["VidkaType"].Rows[i].ItemArray[3].ToString());
              cmd.Parameters.Add("pTaso", dataBaseDs1.Tables["VidkaType"].Rows[i].ItemArray[4].ToString());
              cmd.Parameters.Add("pPikavalinta", dataBaseDs1.Tables["VidkaType"].Rows[i].ItemArray[5].ToString());
              cmd.Parameters.Add("pKatkaisuesto", dataBaseDs1.Tables["VidkaType"].Rows[i].ItemArray[6].ToString());
              cmd.ExecuteNonQuery();
              cmd.Dispose();
            }
            catch (OracleException oex)
            {
              MessageBox.Show(oex.Message, "Virhe tietokannan alustuksessa");
              return false;
            }
            catch (Exception er)
            {
              MessageBox.Show(er.ToString(), "Virhe tietokannan alustuksessa");
              return false;
            }

          }
        }
        #endregion


        return true;
      }
      return false;
    }

    #endregion
    #region UUSI YLEISKAAVAN ULKOPUOLINEN EXPORT

    /// <summary>
    /// Library-scoped counterpart of VertaaDatabase. It compares an exported file with the
    /// NPAPREGDESC and NPAPREGSETTINGS rows of libId and writes the differences. It returns the new
    /// codes, or null when the file name is empty or the user stops after a failed backup.
    /// </summary>
    private List<string> VertaaDatabaseYka(string file, string uudet, int libId)
    {
      if (file == null || file == "") return null;

      var ykDs = new RegulationEditor.DatabaseDsYleiskaava();

      //NPAPREGDESCTableAdapter  
      var descTA = new RegulationEditor.DatabaseDsYleiskaavaTableAdapters.NPAPREGDESCTableAdapter();

      //NPAPREGLEGENDTYPESTableAdapter
      var legendTA = new RegulationEditor.DatabaseDsYleiskaavaTableAdapters.NPAPREGLEGENDTYPESTableAdapter();

      //NPAPREGLIBTableAdapter
      var libTA = new RegulationEditor.DatabaseDsYleiskaavaTableAdapters.NPAPREGLIBTableAdapter();

      //NPAPREGMAPTYPESTableAdapter
      var mapTA = new RegulationEditor.DatabaseDsYleiskaavaTableAdapters.NPAPREGMAPTYPESTableAdapter();

      //NPAPREGSETTINGSTableAdapter
      var settingsTA = new RegulationEditor.DatabaseDsYleiskaavaTableAdapters.NPAPREGSETTINGSTableAdapter();

      //NPAPREGTYPESTableAdapter
      var regTypeTA = new RegulationEditor.DatabaseDsYleiskaavaTableAdapters.NPAPREGTYPESTableAdapter();

      descTA.Connection.ConnectionString = connstring;
      legendTA.Connection.ConnectionString = connstring;
      libTA.Connection.ConnectionString = connstring;
      mapTA.Connection.ConnectionString = connstring;
      settingsTA.Connection.ConnectionString = connstring;
      regTypeTA.Connection.ConnectionString = connstring;

      // Description and settings rows are loaded only for libId. The type, legend type and map
      // type lookups are loaded whole, for CheckForeignKeysValid.
      descTA.FillByReglibid(ykDs.NPAPREGDESC, libId);
      legendTA.Fill(ykDs.NPAPREGLEGENDTYPES);
      libTA.Fill(ykDs.NPAPREGLIB); // mikä alue
      mapTA.Fill(ykDs.NPAPREGMAPTYPES);
      settingsTA.FillByReglibid(ykDs.NPAPREGSETTINGS, libId);
      regTypeTA.Fill(ykDs.NPAPREGTYPES);


      compareYkDs = new DataTransDs();
      compareYkDs.ReadXml(file);

      List<string> stat1 = new List<string>(); // uudet määräykset
      List<string> stat2 = new List<string>(); // määräykset, jotka on luetussa tiedostossa
      List<string> rowsInDatabase = new List<string>(); // määräykset, jotka on tietokannassa
      List<string> stat4 = new List<string>(); // eri kielet







      // populate a list of real REGCODE values in the ykDs
      foreach (DatabaseDsYleiskaava.NPAPREGDESCRow row in ykDs.NPAPREGDESC.Rows)
      {
        // Only codes of this library count as existing, so a code that exists only in another
        // library is new here.
        if (!rowsInDatabase.Contains(row.REGCODE)) rowsInDatabase.Add(row.REGCODE);
      }

      // populate helper lists
      foreach (DataTransDs.NPAPREGDESCRow row in compareYkDs.NPAPREGDESC.Rows)
      {
        if (!rowsInDatabase.Contains(row.REGCODE) && !stat1.Contains(row.REGCODE))
          stat1.Add(row.REGCODE);

        if (!stat2.Contains(row.REGCODE))
          stat2.Add(row.REGCODE);

        if (!stat4.Contains(row.REGDESCLANG))
          stat4.Add(row.REGDESCLANG);
      }

      stat1.Sort();
      stat2.Sort();
      rowsInDatabase.Sort();
      stat4.Sort();

      statsNewRegulations.AddRange(stat1);

      // If searching only for new regulations, return here early
      bool onlyNewRegulations = uudet == "uusi";
      if (onlyNewRegulations && stat1.Count == 0)
      {
        return stat1;
      }





      //#################################################################
      //################### NPAPREGDESC #############################
      foreach (string code in stat2)
      {
        foreach (string lang in stat4)
        {
          // As in VertaaDatabase, each file code is tried with each language found in the file.
          HandleNpapregdesc(lang, code, libId, ykDs, onlyNewRegulations);
        }
      }


      #region NPAPREGSETTINGS
      // Must run after the description handling. For a new code with unknown references, it
      // removes the description rows just added and takes the code back out of
      // statsNewRegulations.
      HandleNpapregsettings(ykDs, libId, onlyNewRegulations);
      #endregion




      // Make a backup only if there are changes
      if ((ykDs.HasChanges(DataRowState.Modified) || ykDs.HasChanges(DataRowState.Deleted)) && !CreateBackupYKA(libId, file) &&
        MessageBox.Show("Varmuuskopion ottaminen tietokannasta epäonnistui. Jatketaanko?", "Jatketaanko?", MessageBoxButtons.YesNo) == DialogResult.No)
      {
        // Reached only when rows were modified or deleted, the backup failed and the user declined
        // to continue.
        return null;
      }

      try
      {
        // Only the settings and description tables are written; the lookup tables are only read.
        UpdateDatabaseYleiskaava(ykDs, settingsTA, descTA, dbLog);
      }
      catch (Exception ex)
      {
        dbLog.Append("Virhe yleiskaava-tietokannan päivityksessä:\n" + ex.Message);
      }


      if (dbLog.Length > 0) MessageBox.Show(dbLog.ToString(), "Tietokantavirheitä");
      return stat1;
    }

    /// <summary>
    /// Reads the library's settings and description rows into transYkDs and writes its XML beside
    /// origfilename, under a time-stamped name ending in -NpAp-YK-backup.xml. The condition calls
    /// the description read before it tests the settings result, so both reads always run.
    /// </summary>
    private bool CreateBackupYKA(int libId, string origfilename)
    {
      try
      {
        bool brow2 = false;

        brow2 = GetNPAPREGSETTINGSFromDatabase(libId);

        if (!GetNPAPREGDESCFromDatabase(libId) || !brow2)
        {
          return false;
        }
        else
        {
          string backupfolder = Path.GetDirectoryName(origfilename);
          // transYkDs isn't cleared first, so rows it already held, including any EXPORTINFO row,
          // go into the backup too.
          string xml = transYkDs.GetXml();
          string filename = DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + "-NpAp-YK-backup.xml";

          XmlDataDocument xd = new XmlDataDocument();
          xd.LoadXml(xml);
          xd.Save(Path.Combine(backupfolder, filename));
          return true;
        }
      }
      catch
      {
        return false;
      }
    }

    /// <summary>
    /// Follows the same pattern as UpdateDatabaseAsemakaava: deletes first, then inserts with
    /// settings rows before description rows, then updates. Each row is written separately, and a
    /// failed row is logged in dbLog while the rest continue.
    /// </summary>
    private void UpdateDatabaseYleiskaava(DatabaseDsYleiskaava yleiskaavaDs,
      DatabaseDsYleiskaavaTableAdapters.NPAPREGSETTINGSTableAdapter settingsTA,
      DatabaseDsYleiskaavaTableAdapters.NPAPREGDESCTableAdapter descTA, StringBuilder dbLog)
    {
      // Deleted rows
      DatabaseDsYleiskaava toBeDeleted = yleiskaavaDs.GetChanges(DataRowState.Deleted) as DatabaseDsYleiskaava;

      if (toBeDeleted != null)
      {
        foreach (DatabaseDsYleiskaava.NPAPREGDESCRow row in toBeDeleted.NPAPREGDESC.Rows)
        {
          try
          {
            // Deleted rows only expose Original values, so the whole key is read from that
            // version.
            descTA.DeleteNpapregdesc((decimal)row["REGLIBID", DataRowVersion.Original],
              (string)row["REGCODE", DataRowVersion.Original],
              (string)row["REGDESCLANG", DataRowVersion.Original],
              (decimal)row["REGDESCROWNUM", DataRowVersion.Original]);
          }
          catch
          {
            dbLog.AppendFormat("Virhe NPAPREGDESC poistossa: REGLIBID '{0}' REGCODE '{1}' REGDESCLANG '{2}' REGDESCROWNUM '{3}'\n", 
              row.REGLIBID, row.REGCODE, row.REGDESCLANG, row.REGDESCROWNUM);
          }
        }

        // No NPAPREGSETTINGS row delete code, since it's not known what rows a single NPAPREGDESC row uses
      }

      // Added rows
      DatabaseDsYleiskaava toBeInserted = yleiskaavaDs.GetChanges(DataRowState.Added) as DatabaseDsYleiskaava;

      if (toBeInserted != null)
      {
        foreach (DatabaseDsYleiskaava.NPAPREGSETTINGSRow row in toBeInserted.NPAPREGSETTINGS.Rows)
        {
          try
          {
            settingsTA.Insert(row.REGLIBID, row.REGCODE, row.REGLAYER, row.REGTYPE, row.REGSIZE, row.REGMAPTYPE, 
              row.REGLEGENDTYPE, row.REGTEXTPARAMS, row.REGTEXT, row.REGSHORTCUT, row.REGTRUNCATE);
          }
          catch
          {
            dbLog.AppendFormat("Virhe NPAPREGSETTINGS lisäys: REGLIBID '{0}' REGCODE '{1}'\n", row.REGLIBID, row.REGCODE);
          }
        }

        foreach (DatabaseDsYleiskaava.NPAPREGDESCRow row in toBeInserted.NPAPREGDESC.Rows)
        {
          try
          {
            descTA.Insert(row.REGLIBID, row.REGCODE, row.REGDESCLANG, row.REGDESCROWNUM, row.REGDESCROW);
          }
          catch
          {
            dbLog.AppendFormat("Virhe NPAPREGDESC lisäys: REGLIBID '{0}' REGCODE '{1}' REGDESCLANG '{2}' REGDESCROWNUM '{3}'\n",
              row.REGLIBID, row.REGCODE, row.REGDESCLANG, row.REGDESCROWNUM);
          }
        }
      }


      // Edited rows
      DatabaseDsYleiskaava toBeUpdated = yleiskaavaDs.GetChanges(DataRowState.Modified) as DatabaseDsYleiskaava;

      if (toBeUpdated != null)
      {
        foreach (DatabaseDsYleiskaava.NPAPREGDESCRow row in toBeUpdated.NPAPREGDESC.Rows)
        {
          try
          {
            // The current REGDESCROWNUM may have been renumbered by HandleNpapregdesc, so the
            // Original value identifies the database row. Only REGDESCROW is passed as new data.
            descTA.UpdateNpapregdesc(row.REGDESCROW, row.REGLIBID, row.REGCODE, row.REGDESCLANG, (decimal)row["REGDESCROWNUM", DataRowVersion.Original]);
          }
          catch
          {
            dbLog.AppendFormat("Virhe NPAPREGDESC muokkaus: REGLIBID '{0}' REGCODE '{1}' REGDESCLANG '{2}' REGDESCROWNUM '{3}'\n", 
              row.REGLIBID, row.REGCODE, row.REGDESCLANG, row.REGDESCROWNUM);
          }
        }

        foreach (DatabaseDsYleiskaava.NPAPREGSETTINGSRow row in toBeUpdated.NPAPREGSETTINGS.Rows)
        {
          try
          {
            // Keyed by REGLIBID and REGCODE, which HandleNpapregsettings never changes.
            settingsTA.UpdateNpapregsettings(row.REGLAYER, row.REGTYPE, row.REGSIZE, row.REGMAPTYPE, row.REGLEGENDTYPE,
              row.REGTEXTPARAMS, row.REGTEXT, row.REGSHORTCUT, row.REGTRUNCATE, row.REGLIBID, row.REGCODE);
          }
          catch
          {
            dbLog.AppendFormat("Virhe NPAPREGSETTINGS muokkaus: REGLIBID '{0}' REGCODE '{1}'\n", row.REGLIBID, row.REGCODE);
          }
        }
      }
    }


    /// <summary>
    /// Uses the same positional alignment as HandleVidkaseli, for one code and language of the
    /// library. Added rows get libId as their REGLIBID, not the library id stored in the file.
    /// </summary>
    private void HandleNpapregdesc(string lang, string code, int libId, DatabaseDsYleiskaava yleiskaavaDs, bool onlyNewRegulations)
    {
      DataTransDs.NPAPREGDESCRow[] xmlRows = compareYkDs.NPAPREGDESC.Select("REGCODE = '" + code + "' and REGDESCLANG = '" + lang + "'", "REGDESCROWNUM") as DataTransDs.NPAPREGDESCRow[];
      DatabaseDsYleiskaava.NPAPREGDESCRow[] oldRows = yleiskaavaDs.NPAPREGDESC.Select("REGCODE = '" + code + "' and REGDESCLANG = '" + lang + "'", "REGDESCROWNUM") as DatabaseDsYleiskaava.NPAPREGDESCRow[];

      StringBuilder dbLogD = new StringBuilder();

      // In "uusi" mode, a pair that already has rows in this library is skipped.
      if (oldRows.Length != 0 && onlyNewRegulations)
      {
        return;
      }

      // With 2 database lines and 4 file lines, the file lines at positions 2 and 3 are added.
      if (xmlRows.Length > oldRows.Length)  // xml file contains more rows
      {
        //go through the newrows that didn't exist in oldrows

        for (int i = oldRows.Length; i < xmlRows.Length; i++)
        {
          DataTransDs.NPAPREGDESCRow xmlRow = xmlRows[i];
          yleiskaavaDs.NPAPREGDESC.AddNPAPREGDESCRow(libId, code, xmlRow.REGDESCLANG, xmlRow.REGDESCROWNUM, xmlRow.REGDESCROW);
        }

        if (oldRows.Length != 0)
        {
          StatsModifiedRegulation(code);
        }
      }

      // Surplus database lines beyond the file's count are deleted, and the code counts as
      // modified.
      if (xmlRows.Length < oldRows.Length)  // database table contains more rows
      {
        for (int i = xmlRows.Length; i < oldRows.Length; i++)
        {
          oldRows[i].Delete();
        }

        StatsModifiedRegulation(code);
      }
      if (xmlRows.Length != oldRows.Length)
      {
        // The reselect drops deleted rows and picks up added ones, so both arrays line up by
        // index.
        xmlRows = compareYkDs.NPAPREGDESC.Select("REGCODE = '" + code + "' and REGDESCLANG = '" + lang + "'", "REGDESCROWNUM") as DataTransDs.NPAPREGDESCRow[];
        oldRows = yleiskaavaDs.NPAPREGDESC.Select("REGCODE = '" + code + "' and REGDESCLANG = '" + lang + "'", "REGDESCROWNUM") as DatabaseDsYleiskaava.NPAPREGDESCRow[];
      }

      for (int i = 0; i < xmlRows.Length; i++)
      {
        // REGDESCLANG already matches through the Select filter. REGDESCROWNUM is copied from the
        // paired file line, so renumbering counts as a modification.
        if (oldRows[i].REGDESCLANG != xmlRows[i].REGDESCLANG) oldRows[i].REGDESCLANG = xmlRows[i].REGDESCLANG;
        if (oldRows[i].REGDESCROW != xmlRows[i].REGDESCROW) oldRows[i].REGDESCROW = xmlRows[i].REGDESCROW;
        if (oldRows[i].REGDESCROWNUM != xmlRows[i].REGDESCROWNUM) oldRows[i].REGDESCROWNUM = xmlRows[i].REGDESCROWNUM;

        if (oldRows[i].RowState == DataRowState.Modified)
        {
          StatsModifiedRegulation(code);
        }
      }
    }

    /// <summary>
    /// Checks, in order, that the file row's REGTYPE, REGLEGENDTYPE and REGMAPTYPE exist in the
    /// loaded lookup tables. The first missing value is logged with the code and gives false.
    /// </summary>
    private bool CheckForeignKeysValid(DataTransDs.NPAPREGSETTINGSRow xmlRow, DatabaseDsYleiskaava yleiskaavaDs)
    {
      // The decimal is cast to int, so a fractional part is dropped before the lookup; 2.7 is
      // looked up as 2.
      int regType = (int)xmlRow.REGTYPE;
      if (yleiskaavaDs.NPAPREGTYPES.Select("REGTYPE = '" + regType.ToString() + "'").Length == 0)
      {
        dbLog.Append("Siirtotiedostossa REGTYPE arvo " + regType.ToString() + " jota ei ole tietokannassa. Ei siirretä määräystä:\n" + xmlRow.REGCODE);
        return false;
      }

      int regLegendType = (int)xmlRow.REGLEGENDTYPE;
      if (yleiskaavaDs.NPAPREGLEGENDTYPES.Select("REGLEGENDTYPE = '" + regLegendType.ToString() + "'").Length == 0)
      {
        dbLog.Append("Siirtotiedostossa REGLEGENDTYPE arvo " + regLegendType.ToString() + " jota ei ole tietokannassa. Ei siirretä määräystä:\n" + xmlRow.REGCODE);
        return false;
      }

      int regMapType = (int)xmlRow.REGMAPTYPE;
      if (yleiskaavaDs.NPAPREGMAPTYPES.Select("REGMAPTYPE = '" + regMapType.ToString() + "'").Length == 0)
      {
        dbLog.Append("Siirtotiedostossa REGMAPTYPE arvo " + regMapType.ToString() + " jota ei ole tietokannassa. Ei siirretä määräystä:\n " + xmlRow.REGCODE);
        return false;
      }

      return true;
    }

    /// <summary>
    /// Matches each file settings row to the library's row with the same REGCODE. Missing rows are
    /// added after a reference check, and in "vanha" mode changed fields are copied into existing
    /// rows.
    /// </summary>
    private void HandleNpapregsettings(DatabaseDsYleiskaava yleiskaavaDs, int libId, bool onlyNewRegulations)
    {
        foreach (DataTransDs.NPAPREGSETTINGSRow xmlRow in compareYkDs.NPAPREGSETTINGS.Rows)
        {
          StringBuilder sb = new StringBuilder();
          DatabaseDsYleiskaava.NPAPREGSETTINGSRow[] oldRows =
            yleiskaavaDs.NPAPREGSETTINGS.Select("REGLIBID = '" + libId.ToString() + "' AND REGCODE = '" + xmlRow.REGCODE + "'") as DatabaseDsYleiskaava.NPAPREGSETTINGSRow[];

        // Duplicates are reported and this file row is skipped.
        if (oldRows.Length > 1)
        {
          MessageBox.Show("Tietokannassa on useampi rivi NPAPREGSETTINGS-taulussa samalla reglibid- ja regcode-arvolla.", "Tiedonsiirtovirhe");
        }
        else if (oldRows.Length == 0)
        {
          // New row
          if (!CheckForeignKeysValid(xmlRow, yleiskaavaDs))
          {
            // Don't add this regulation since it has invalid foreign keys
            foreach (DataRow descRow in yleiskaavaDs.NPAPREGDESC.Select("REGCODE = '" + xmlRow.REGCODE + "'"))
            {
              // Delete on a row still in Added state removes it from the table outright, so these
              // description rows never reach the database. Description rows already stored for the
              // code are kept.
              if (descRow.RowState == DataRowState.Added) descRow.Delete();
            }
            // The code no longer counts as new; Remove does nothing if the code isn't in the list.
            statsNewRegulations.Remove(xmlRow.REGCODE);
            continue;
          }

            // New settings rows are added in "uusi" mode too, and always under libId.
            yleiskaavaDs.NPAPREGSETTINGS.AddNPAPREGSETTINGSRow(libId, xmlRow.REGCODE, xmlRow.REGLAYER, xmlRow.REGTYPE, xmlRow.REGSIZE, xmlRow.REGMAPTYPE,
              xmlRow.REGLEGENDTYPE, xmlRow.REGTEXTPARAMS, xmlRow.REGTEXT, xmlRow.REGSHORTCUT, xmlRow.REGTRUNCATE);
        }
        else if (!onlyNewRegulations)
        {
          DatabaseDsYleiskaava.NPAPREGSETTINGSRow oldRow = oldRows[0];

          // An existing row with an unknown reference keeps its old values, and
          // CheckForeignKeysValid logs the rejection.
          if (CheckForeignKeysValid(xmlRow, yleiskaavaDs))
          {
            // Guarded assignments keep matching rows Unchanged, as in HandleVidkatype, so Modified
            // marks only real differences.
            if (oldRow.REGLAYER != xmlRow.REGLAYER) oldRow.REGLAYER = xmlRow.REGLAYER;
            if (oldRow.REGLEGENDTYPE != xmlRow.REGLEGENDTYPE) oldRow.REGLEGENDTYPE = xmlRow.REGLEGENDTYPE;
            if (oldRow.REGMAPTYPE != xmlRow.REGMAPTYPE) oldRow.REGMAPTYPE = xmlRow.REGMAPTYPE;
            if (oldRow.REGSHORTCUT != xmlRow.REGSHORTCUT) oldRow.REGSHORTCUT = xmlRow.REGSHORTCUT;
            if (oldRow.REGSIZE != xmlRow.REGSIZE) oldRow.REGSIZE = xmlRow.REGSIZE;
            if (oldRow.REGTEXT != xmlRow.REGTEXT) oldRow.REGTEXT = xmlRow.REGTEXT;
            if (oldRow.REGTEXTPARAMS != xmlRow.REGTEXTPARAMS) oldRow.REGTEXTPARAMS = xmlRow.REGTEXTPARAMS;
            if (oldRow.REGTRUNCATE != xmlRow.REGTRUNCATE) oldRow.REGTRUNCATE = xmlRow.REGTRUNCATE;
            if (oldRow.REGTYPE != xmlRow.REGTYPE) oldRow.REGTYPE = xmlRow.REGTYPE;

            if (oldRow.RowState == DataRowState.Modified)
            {
              StatsModifiedRegulation(oldRow.REGCODE);
            }
          }
        }
      }
    }

    /// <summary>
    /// Prepares the single EXPORTINFO row of transYkDs with the database version and the library's
    /// id and description. With an empty VIDKADBVER table it returns false and leaves EXPORTINFO
    /// empty.
    /// </summary>
    public bool GetDataBaseVersionYk(int libId, string libDesc)
    {
      transYkDs.EXPORTINFO.Clear();
      DataTransDs.EXPORTINFORow bRow = transYkDs.EXPORTINFO.NewEXPORTINFORow();


      DatabaseDsYleiskaavaTableAdapters.VIDKADBVERTableAdapter TaVIDKADBVER = new RegulationEditor.DatabaseDsYleiskaavaTableAdapters.VIDKADBVERTableAdapter();
      TaVIDKADBVER.Connection.ConnectionString = connstring;
      DatabaseDsYleiskaava.VIDKADBVERDataTable taul = TaVIDKADBVER.GetData();
      if (taul.Rows.Count == 0)
      {
        return false;
      }
      bRow.KATYPE = taul[0].KATYPE;
      bRow.VER = taul[0].VER;
      bRow.VERINFO = taul[0].VERINFO;
      bRow.EXPORTDATE = DateTime.Now;
      bRow.REBLIBID = libId;
      bRow.REGLIBDESC = libDesc;
      bRow.APPVER = VersionInfo.VersionNumber;
      transYkDs.EXPORTINFO.AddEXPORTINFORow(bRow);

      return true;
    }

    /// <summary>
    /// Fill the NPAPREGSETTINGS table from given library in the TransferYleiskaavaDs
    /// </summary>
    /// <param name="lib">The library ID</param>
    /// <returns>True if the operation was successful</returns>
    public bool GetNPAPREGSETTINGSFromDatabase(int lib)
    {
      // The library id is an int, so it is inlined as plain digits.
      string sql = "SELECT REGLIBID, REGCODE, REGLAYER, REGTYPE, REGSIZE, REGMAPTYPE, REGLEGENDTYPE, REGTEXTPARAMS, REGTEXT, REGSHORTCUT, REGTRUNCATE FROM NPAPREGSETTINGS WHERE REGLIBID = " + lib.ToString() + " ORDER BY REGCODE";
      OracleCommand oCmd = new OracleCommand(sql, oConnection);
      try
      {
        OracleDataReader reader = oCmd.ExecuteReader();
        while (reader.Read())
        {
          // Rows go into transYkDs.NPAPREGSETTINGS without the table being cleared first.
          DataTransDs.NPAPREGSETTINGSRow aRow = transYkDs.NPAPREGSETTINGS.NewNPAPREGSETTINGSRow();
          aRow.REGLIBID = reader.GetDecimal(0);
          aRow.REGCODE = reader.GetString(1);
          aRow.REGLAYER = reader.GetString(2);

          aRow.REGTYPE = reader.GetDecimal(3);

          // NULL defaults are 0 for REGSIZE and REGTEXTPARAMS, -1 for REGMAPTYPE and
          // REGLEGENDTYPE, and empty for the texts. REGLIBID, REGCODE, REGLAYER and REGTYPE are
          // read unchecked, so a NULL there ends in the catch.
          if (!reader.IsDBNull(4)) aRow.REGSIZE = reader.GetDecimal(4);
          else aRow.REGSIZE = 0;

          if (!reader.IsDBNull(5)) aRow.REGMAPTYPE = reader.GetDecimal(5);
          else aRow.REGMAPTYPE = -1;
          
          if (!reader.IsDBNull(6)) aRow.REGLEGENDTYPE = reader.GetDecimal(6);
          else aRow.REGLEGENDTYPE = -1;
          
          if (!reader.IsDBNull(7)) aRow.REGTEXTPARAMS = reader.GetDecimal(7);
          else aRow.REGTEXTPARAMS = 0;
          
          if (!reader.IsDBNull(8)) aRow.REGTEXT = reader.GetString(8);
          else aRow.REGTEXT = "";
          
          if (!reader.IsDBNull(9)) aRow.REGSHORTCUT = reader.GetString(9);
          else aRow.REGSHORTCUT = "";
          
          if (!reader.IsDBNull(10)) aRow.REGTRUNCATE = reader.GetString(10);
          else aRow.REGTRUNCATE = "";

          transYkDs.NPAPREGSETTINGS.AddNPAPREGSETTINGSRow(aRow);
        }

        reader.Dispose();
        reader = null;
      }
      catch (Exception)
      {
        // Any failure, including one while building rows, gives false, which CreateBackupYKA
        // treats as a failed backup.
        MessageBox.Show("Tietojen haussa (taulusta NPAPREGSETTINGS) tapahtui virhe. Ei voida jatkaa.", "Tiedonsiirtovirhe");
        return false;
      }
      oCmd.Dispose();
      oCmd = null;

      return true;
    }

    /// <summary>
    /// Fill the NPAPREGDESC table from given library in the TransferYleiskaavaDs
    /// </summary>
    /// <param name="lib">The library ID</param>
    /// <returns>True if the operation was successful</returns>
    public bool GetNPAPREGDESCFromDatabase(int lib)
    {
      // Ordered by code and line number so that each regulation's text lines stay in sequence in
      // the backup.
      string sql = "SELECT REGLIBID, REGCODE, REGDESCLANG, REGDESCROWNUM, REGDESCROW FROM NPAPREGDESC WHERE REGLIBID = " + lib.ToString() + " ORDER BY REGCODE, REGDESCROWNUM";
      OracleCommand oCmd = new OracleCommand(sql, oConnection);
      try
      {
        OracleDataReader reader = oCmd.ExecuteReader();
        while (reader.Read())
        {
          DataTransDs.NPAPREGDESCRow aRow = transYkDs.NPAPREGDESC.NewNPAPREGDESCRow();
          aRow.REGLIBID = reader.GetDecimal(0);
          aRow.REGCODE = reader.GetString(1);
          aRow.REGDESCLANG = reader.GetString(2);
          aRow.REGDESCROWNUM = reader.GetDecimal(3);
          
          if (!reader.IsDBNull(4)) aRow.REGDESCROW = reader.GetString(4);
          else aRow.REGDESCROW = "";

          transYkDs.NPAPREGDESC.AddNPAPREGDESCRow(aRow);
        }

        reader.Dispose();
        reader = null;
      }
      catch (Exception)
      {
        MessageBox.Show("Tietojen haussa (taulusta NPAPREGDESC) tapahtui virhe. Ei voida jatkaa.", "Tiedonsiirtovirhe");
        return false;
      }
      oCmd.Dispose();
      oCmd = null;

      return true;
    }

    /// <summary>
    /// This dataset contains the regulations that will be saved in the database
    /// </summary>
    public DataSet TransferYleiskaavaDs
    {
      get
      {
        return transYkDs;
      }
    }

    /// <summary>
    /// Save the datasets regulations to database for a lib
    /// </summary>
    /// <param name="dbfile">The XML file in filesystem</param>
    /// <param name="libId">The lib's id in database</param>
    /// <returns>True if the operation was successful</returns>
    public bool SaveNPAPREG(string dbfile, int libId)
    {
      // The backup is taken first, while the library's rows still exist.
      if (!CreateBackupYKA(libId, dbfile) &&
        MessageBox.Show("Varmuuskopion ottaminen tietokannasta epäonnistui. Jatketaanko?", "Jatketaanko?", MessageBoxButtons.YesNo) == DialogResult.No)
      {
        return false;
      }
      if (MessageBox.Show("Tyhjennetään tietokannasta valitun kirjaston olemassaolevat määräykset. Jatketaanko?", "", MessageBoxButtons.YesNo) == DialogResult.Yes)
      {
        // transYkDs is cleared after the backup has used it and is reloaded from the file, which
        // the Insert methods then read.
        transYkDs.Clear();
        transYkDs.ReadXml(dbfile);
        double kanttaversio = DatabaseFile.ParseDouble(CommonTools.TietoKantaVersio.ToString().Replace(".", ","));
        // Descriptions are deleted before settings, and a failure in either stops the load before
        // any insert. Each statement runs without a transaction, so a failed settings delete
        // leaves the descriptions already gone.
        if (DeleteNPAPREGDESC(libId))
        {
          if (!DeleteNPAPREGSETTINGS(libId))
          {
            MessageBox.Show("Määräysten poistossa tapahtui virhe. Ei voida jatkaa.", "Tiedonsiirtovirhe");
            return false;
          }
          MessageBox.Show("Tallennetaan valittuun kirjastoon tiedostosta \"" + dbfile + "\" taulujen \"NPAPREGSETTINGS\" ja \"NPAPREGDESC\" sisällöt.", "Tiedonsiirto tiedostosta");
        }
        else
        {
          MessageBox.Show("Määräysten poistossa tapahtui virhe. Ei voida jatkaa.", "Tiedonsiirtovirhe");
          return false;
        }
        // Settings are inserted before descriptions. A failure stops the load with the library
        // partly filled, and the backup file holds the previous content.
        if (!InsertNPAPREGSETTINGS(libId))
        {
          MessageBox.Show("Määräysten tallennuksessa tapahtui virhe. Ei voida jatkaa.", "Tiedonsiirtovirhe");
          return false;
        }
        if (!InsertNPAPREGDESC(libId))
        {
          MessageBox.Show("Määräysten tallennuksessa tapahtui virhe. Ei voida jatkaa.", "Tiedonsiirtovirhe");
          return false;
        }
        return true;
      }
      return false;
    }
    /// <summary>
    /// Remove the NPAPREGSETTINGS rows from lib
    /// </summary>
    /// <param name="libId">The lib's id in database</param>
    /// <returns>True if the operation was successful</returns>
    public bool DeleteNPAPREGSETTINGS(int libId)
    {
      // Removes every settings row of the library in one statement on the shared connection.
      string commandsql = "DELETE FROM NPAPREGSETTINGS WHERE REGLIBID = " + libId.ToString();
      try
      {
        OracleCommand cmd2 = new OracleCommand(commandsql, oConnection);
        cmd2.ExecuteNonQuery();
        cmd2.Dispose();
      }
      catch (OracleException)
      {
        MessageBox.Show("Tietojen poistossa tapahtui virhe. Ei voida jatkaa.", "Tiedonsiirtovirhe");
        return false;
      }
      catch (Exception)
      {
        MessageBox.Show("Tietojen poistossa tapahtui virhe. Ei voida jatkaa.", "Tiedonsiirtovirhe");
        return false;
      }
      return true;
    }
    /// <summary>
    /// Remove the NPAPREGDESC rows from lib
    /// </summary>
    /// <param name="libId">The lib's id in database</param>
    /// <returns>True if the operation was successful</returns>
    public bool DeleteNPAPREGDESC(int libId)
    {
      // Removes every description row of the library; SaveNPAPREG runs this before the settings
      // delete.
      string commandsql = "DELETE FROM NPAPREGDESC WHERE REGLIBID = " + libId.ToString();
      try
      {
        OracleCommand cmd2 = new OracleCommand(commandsql, oConnection);
        cmd2.ExecuteNonQuery();
        cmd2.Dispose();
      }
      catch (OracleException)
      {
        MessageBox.Show("Tietojen poistossa tapahtui virhe. Ei voida jatkaa.", "Tiedonsiirtovirhe");
        return false;
      }
      catch (Exception)
      {
        MessageBox.Show("Tietojen poistossa tapahtui virhe. Ei voida jatkaa.", "Tiedonsiirtovirhe");
        return false;
      }
      return true;
    }
    /// <summary>
    /// Insert rows from the datasets NPAPREGSETTINGS datatable to database
    /// </summary>
    /// <param name="libId">The lib's id in database</param>
    /// <returns>True if the operation was successful</returns>
    public bool InsertNPAPREGSETTINGS(int libId)
    {
      string commstr;
      // Inserts every NPAPREGSETTINGS row read from the file under libId. Column 0, the library id
      // stored in the file, is skipped, so a file exported from one library can be loaded into
      // another.
      for (int i = 0; i < transYkDs.Tables["NPAPREGSETTINGS"].Rows.Count; i++)
      {
        commstr = "INSERT INTO NPAPREGSETTINGS(REGLIBID, REGCODE, REGLAYER, REGTYPE, REGSIZE, REGMAPTYPE, REGLEGENDTYPE, REGTEXTPARAMS,REGTEXT, REGSHORTCUT, REGTRUNCATE) " +
          "VALUES(:pLibId, :pCode, :pLayer, :pType, :pSize, :pMapType, :pLegendType, :pTextParams, :pText, :pShortcut, :pTruncate) ";
        try
        {
          OracleCommand cmd = new OracleCommand(commstr, oConnection);
          cmd.BindByName = true;
          cmd.Parameters.Add("pLibId", libId.ToString());
          cmd.Parameters.Add("pCode", transYkDs.Tables["NPAPREGSETTINGS"].Rows[i].ItemArray[1].ToString());
          cmd.Parameters.Add("pLayer", transYkDs.Tables["NPAPREGSETTINGS"].Rows[i].ItemArray[2].ToString());
          cmd.Parameters.Add("pType", transYkDs.Tables["NPAPREGSETTINGS"].Rows[i].ItemArray[3].ToString());
          // The size text is bound with a dot as its decimal mark, so a value written as "1,5"
          // under a comma-decimal culture is sent as "1.5". The other numeric columns are bound as
          // their plain ToString text.
          cmd.Parameters.Add("pSize", transYkDs.Tables["NPAPREGSETTINGS"].Rows[i].ItemArray[4].ToString().Replace(',', '.'));
          cmd.Parameters.Add("pMapType", transYkDs.Tables["NPAPREGSETTINGS"].Rows[i].ItemArray[5].ToString());
          cmd.Parameters.Add("pLegendType", transYkDs.Tables["NPAPREGSETTINGS"].Rows[i].ItemArray[6].ToString());
          cmd.Parameters.Add("pTextParams", transYkDs.Tables["NPAPREGSETTINGS"].Rows[i].ItemArray[7].ToString());
          cmd.Parameters.Add("pText", transYkDs.Tables["NPAPREGSETTINGS"].Rows[i].ItemArray[8].ToString());
          cmd.Parameters.Add("pShortcut", transYkDs.Tables["NPAPREGSETTINGS"].Rows[i].ItemArray[9].ToString());
          cmd.Parameters.Add("pTruncate", transYkDs.Tables["NPAPREGSETTINGS"].Rows[i].ItemArray[10].ToString());
          cmd.ExecuteNonQuery();
          cmd.Dispose();
        }
        catch (OracleException)
        {
          // The first failure stops the loop, and rows inserted before it stay in the table.
          MessageBox.Show("Tietojen tallennuksessa tapahtui virhe. Ei voida jatkaa.", "Tiedonsiirtovirhe");
          return false;
        }
        catch (Exception)
        {
          MessageBox.Show("Tietojen tallennuksessa tapahtui virhe. Ei voida jatkaa.", "Tiedonsiirtovirhe");
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// Insert rows from the datasets NPAPREGDESC datatable to database
    /// </summary>
    /// <param name="libId">The lib's id in database</param>
    /// <returns>True if the operation was successful</returns>
    public bool InsertNPAPREGDESC(int libId)
    {
      string commstr;
      // Works like the settings insert: columns 1 to 4 give the code, language, line number and
      // text, REGLIBID comes from libId, and an empty language becomes "FIN".
      for (int i = 0; i < transYkDs.Tables["NPAPREGDESC"].Rows.Count; i++)
      {
        string lang = transYkDs.Tables["NPAPREGDESC"].Rows[i].ItemArray[2].ToString();
        if (lang == "" || lang == null) lang = "FIN";
        commstr = "INSERT INTO NPAPREGDESC(REGLIBID, REGCODE, REGDESCLANG, REGDESCROWNUM, REGDESCROW ) VALUES(:pLibId, :pCode, :pLang, :pRowNum, :pRow) ";

        try
        {
          OracleCommand cmd = new OracleCommand(commstr, oConnection);
          cmd.BindByName = true;
          cmd.Parameters.Add("pLibId", libId.ToString());
          cmd.Parameters.Add("pCode", transYkDs.Tables["NPAPREGDESC"].Rows[i].ItemArray[1].ToString());
          cmd.Parameters.Add("pLang", lang);
          cmd.Parameters.Add("pRowNum", transYkDs.Tables["NPAPREGDESC"].Rows[i].ItemArray[3].ToString());
          cmd.Parameters.Add("pRow", transYkDs.Tables["NPAPREGDESC"].Rows[i].ItemArray[4].ToString());
          cmd.ExecuteNonQuery();
          cmd.Dispose();
        }
        catch (OracleException)
        {
          MessageBox.Show("Tietojen tallennuksessa tapahtui virhe. Ei voida jatkaa.", "Tiedonsiirtovirhe");
          return false;
        }
        catch (Exception)
        {
          MessageBox.Show("Tietojen tallennuksessa tapahtui virhe. Ei voida jatkaa.", "Tiedonsiirtovirhe");
          return false;
        }
      }
      return true;
    }

    #endregion

  }

}
