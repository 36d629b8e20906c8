/*
 * Builds a pipe-separated regulation menu file for the plan type chosen through PlanType. It
 * merges fixed area-border entries from a local text file with regulation settings read from an
 * Oracle database or from a service. Logon chains the base logon with GetDatabaseVersion, which
 * sets the static version, library and drawing-parameter flags. GetDatabaseInfo and
 * WriteRegulationsFile branch on those flags, so a logon or version read must come before writing.
 * WriteRegulationsFile passes each regulation to WriteRegulationsFileRow, which writes one menu
 * button line. SaveFile and LoadFile copy that file to or from a chosen path and store its folder
 * in the registry.
 */
using AreaPlanningDatabase;
using NPRegulationLibraryEditor;
using Microsoft.Win32;
using Oracle.ManagedDataAccess.Client;
using RegulationEditor.Models.Api;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Threading.Tasks;

namespace AreaPlanningRegulations
{
  /// <summary>
  /// Class for GARNOTRO database management.
  /// </summary>
  public class RegulationDatabase : GARNOTRODatabase
  {
    /// <summary>
    /// Static, so it is shared by every instance. It is 20 in service mode, otherwise the parsed
    /// VER value. The thresholds 5.01, 6.3, 6.31, 7.21 and 17.1 decide which columns the queries
    /// select and read.
    /// </summary>
    public static double dbVersion;
    public static string dbType;
    public static string dbInfo;
    public static bool dbHasLibraries;
    public static int dbLibraryId;
    public static string dbLibraryDesc;
    public static int dbPlanType;

    /// <summary>
    /// When true, drawing parameters come from one space-separated column, and a size such as "3.5"
    /// also carries the decimals. When false they come from six separate columns. The constructor
    /// and Logon reset it to true, and GetDatabaseVersion then recomputes it.
    /// </summary>
    public static bool drawParamsFromKuvaus;
    /// <summary>
    /// A value of 1 selects the Gp menu file, library type and macros; every other value uses the
    /// Ap ones.
    /// </summary>
    private int planType;
    /// <summary>
    /// Set only by the PlanType setter: 1 for plan type 1, otherwise 2. Logon passes it to
    /// ReadLibraryListAsync.
    /// </summary>
    private int libraryTypeId;
      
    /// <summary>
    /// Resets the static fields as well as the instance ones, so creating a new instance also
    /// resets the shared version and library state seen by all instances.
    /// </summary>
    public RegulationDatabase()
      : base()
    {
      userName = "";
      passWord = "";
      oConnection = null;
      dbVersion = 0.0;
      dbType = "V";
      dbInfo = "";
      dbLibraryId = 1;
      dbLibraryDesc = "Asemakaava";
      dbPlanType = 0;
      planType = 0;

      drawParamsFromKuvaus = true;
    }

    public int PlanType
    {
      get
      {
        return planType;
      }
      set
      {
        // Set PlanType before Logon and WriteRegulationsFile, because both the output file name
        // and the library type used for the library list follow from it.
        planType = value;
        regulationMenuFileName = "milerex_ap_regulations.mn6";
        if (planType == 1)
          regulationMenuFileName = "milerex_gp_regulations.mn6";

        libraryTypeId = planType == 1 ? 1 : 2;
      }
    }

    /// <summary>
    /// Read/write Plan Archive Directory from registry
    /// Uses GarnotroRegistryKeyName from base class.
    /// </summary>
    private string ArchiveDirectory
    {
      get
      {
        // Returns null when the settings are not found, the key is missing or the value is absent.
        // A null InitialDirectory leaves the file dialogs at their default folder.
        if (!FindGARNOTROSettings())
          return null;

        RegistryKey key = Registry.CurrentUser.OpenSubKey(GarnotroRegistryKeyName);
        if (key == null)
          return null;

        object objValue = key.GetValue("PlanArchiveDirectory");
        if (objValue == null)
          return null;

        return objValue.ToString();
      }
      set
      {
        if (!FindGARNOTROSettings())
          return;

        // The second argument opens the key writable, which SetValue needs.
        RegistryKey key = Registry.CurrentUser.OpenSubKey(GarnotroRegistryKeyName, true);
        if (key == null)
          return;

        key.SetValue("PlanArchiveDirectory", value, RegistryValueKind.String);
      }
    }

    /// <summary>
    /// Logs on to database.
    /// </summary>
    public bool Logon(bool useDialog)
    {
      // Re-applies the defaults after every successful base logon, so stale values from an earlier
      // logon do not carry over before the version read recomputes them.
      if (!base.Logon(useDialog))
        return false;
      dbType = "V";
      dbLanguage = "FIN";
      dbInfo = "";
      dbLibraryDesc = "Asemakaava";
      dbPlanType = 0;
      drawParamsFromKuvaus = true;
   
      if (!GetDatabaseVersion())
        return false;

      // The library picker appears only for interactive logons on databases that support
      // libraries. Otherwise dbLibraryId keeps its previous value, 1 after construction.
      if (useDialog && dbHasLibraries)
      {
        LogonDialogLib dlg = new LogonDialogLib();
        dlg.userName = userName;
        dlg.passWord = passWord;
        dlg.databaseName = DatabaseName;
        dlg.textLanguage = userLanguage;
        if (IsUsingService)
        {
          // Running the async read on the thread pool and blocking on Result keeps its
          // continuation off the waiting UI thread. The dialog stays closed until the list
          // arrives.
          var task = Task.Run(() => ReadLibraryListAsync(libraryTypeId));
          dlg.libraries = task.Result;
        }
        // In service mode FillKirjastot gets null instead of the connection; the list was already
        // assigned above.
        if (!dlg.FillKirjastot(IsUsingService ? null : oConnection))
          return false;
        if (dlg.ShowDialog() != DialogResult.OK)
          return false;
        
        // The chosen id becomes the REGLIBID filter in GetDatabaseInfo and WriteRegulationsFile.
        dbLibraryId = dlg.GetLibraryId();
        dbLibraryDesc = dlg.GetLibrary();
      }

      return true;
    }

    public bool GetDatabaseVersion()
    {
      // Get version from REST/API service
      if (IsUsingService)
      {
        // Service mode skips any query and fixes values that are at or above every version
        // threshold, so all optional features are treated as present.
        dbVersion = 20;
        dbHasLibraries = true;
        drawParamsFromKuvaus = false;
        return true;
      }

      // Get version from database
      string strCommand = "SELECT VER FROM VIDKADBVER";
      OracleCommand cmd = new OracleCommand(strCommand, oConnection);
      OracleDataReader dr;
      try
      {
        dr = cmd.ExecuteReader();
        // The command is disposed once the reader exists; the reader is still used below.
        cmd.Dispose();
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.ToString(), "Virhe tietokannan version haussa.");
        return false;
      }
      try
      {
        if (dr.Read())
        {
          // For example, "17.1" gives 17.1, which makes drawParamsFromKuvaus false and
          // dbHasLibraries true, while "6.31" keeps the single-column parameters and no libraries.
          // With no row, dbVersion keeps its earlier value.
          dbVersion = Double.Parse(dr.GetString(0), GARNOTRODatabase.m_nfi);
          drawParamsFromKuvaus = dbVersion < 17.1;
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.ToString());
        return false;
      }
      // Set even when no row was read, which then uses the previous dbVersion.
      dbHasLibraries = dbVersion >= 17.1;
      return true;
    }


    /// <summary>
    /// With libraries, the version table is joined with the library row chosen by dbLibraryId,
    /// which adds the description and plan type as columns 3 and 4. Those two reads are guarded by
    /// dbHasLibraries because the legacy query returns only three columns. A null column keeps the
    /// value already stored.
    /// </summary>
    public bool GetDatabaseInfo()
    {
      string strCommand;
      if (dbHasLibraries)
        strCommand = "SELECT A.KATYPE,A.LANG,A.VERINFO,B.REGLIBDESC,B.PLANTYPE FROM VIDKADBVER A,NPAPREGLIB B WHERE B.REGLIBID = " + dbLibraryId.ToString();
      else
        strCommand = "SELECT KATYPE,LANG,VERINFO FROM VIDKADBVER";

      OracleCommand cmd = new OracleCommand(strCommand, oConnection);
      OracleDataReader dr;

      try
      {
        dr = cmd.ExecuteReader();
        cmd.Dispose();
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.ToString(), "Virhe tietokannan kaavatietojen haussa.");
        return false;
      }
      try
      {
        if (dr.Read())
        {
          if (!dr.IsDBNull(0))
            dbType = dr.GetString(0);
          if (!dr.IsDBNull(1))
            dbLanguage = dr.GetString(1);
          if (!dr.IsDBNull(2))
            dbInfo = dr.GetString(2);
          if (dbHasLibraries && !dr.IsDBNull(3))
            dbLibraryDesc = dr.GetString(3);
          if (dbHasLibraries && !dr.IsDBNull(4))
            dbPlanType = dr.GetInt32(4);
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.ToString());
        return false;
      }
      return true;
    }

    public bool WriteRegulationsFile()
    {
      // Records whether the legacy query can select B.LANG. It also forces the language to FIN
      // when false.
      bool hasCodesInfo = false;

      if (IsUsingService)
      {
        dbLanguage = "FIN";
        // In service mode the plan type is copied from planType, so the mismatch check below
        // always passes.
        dbPlanType = planType;
        hasCodesInfo = true;
      }
      else if (dbVersion >= 5.01 && GetDatabaseInfo())
        hasCodesInfo = true;


      string regulationLibraryTypeText = "Asemakaava";
      if (planType == 1)
        regulationLibraryTypeText = "Yleiskaava";
      string dbPlanTypeText = "Asemakaava";
      if (dbPlanType == 1)
        dbPlanTypeText = "Yleiskaava";
      // The mismatch check runs before the menu file is created, so a mismatch leaves any existing
      // menu file untouched.
      if (planType != dbPlanType)
      {
        MessageBox.Show("Ohjelman kaavatyyppi " + regulationLibraryTypeText + " ei vastaa määräyskirjaston kaavatyyppiä " + dbPlanTypeText + "\nMääräyksiä ei haettu.", "Määräyskirjaston tyyppi");
        return false;
      }

      // For example, version 6.3 gives the shortcut column but no bilingual support. A Swedish
      // user is then warned, and dbLanguage keeps the value read by GetDatabaseInfo.
      bool hasCodesTextDb = (dbVersion >= 6.3);
      bool hasBilingual = (dbVersion >= 6.31);
      if (hasBilingual) {
        dbLanguage = userLanguage;
      } else if (userLanguage == "SWE") {
        MessageBox.Show("Tietokanta ei tue kaksikielisyyttä.\nKieleksi asetettu suomi.", "Kieliasetus");
      }

      if (!hasCodesInfo) {
        dbLanguage = "FIN";
        userLanguage = "FIN";
      }

      // From 7.21, the legacy query filters out rows marked passive in either table.
      bool hasInactiveFields = (dbVersion >= 7.21);

      string strCode = "";
      string[] drawParams = new string[0];
      string strSelite = "";
      string strSelite2 = "";
      string strViite = "";
      string strArvo = "";
      string regStr = "";
      string dbCodeLang = "FIN";

      // FileMode.Create truncates any earlier menu file before the data sources are read. A later
      // failure therefore leaves a partial or empty menu.
      string strFile = FindUserDirectory() + "\\" + regulationMenuFileName;
      FileStream iStream;
      try
      {
        iStream = new FileStream(strFile, FileMode.Create);
      }
      catch (Exception e)
      {
        MessageBox.Show(e.Message, "Virhe valikkotiedoston luonnissa");
        return false;
      }
      // AutoFlush writes each line straight away, so the lines written before an error stay in the
      // file.
      StreamWriter iWriter = new StreamWriter(iStream, System.Text.Encoding.GetEncoding(1252));
      iWriter.AutoFlush = true;
      // The two header lines use the same "name|icon|mode|command|tooltip" layout that
      // WriteRegulationsFileRow emits.
      iWriter.WriteLine("|windowTitle=Määräykset ja käyttötarkoitukset");
      iWriter.WriteLine("Tietokanta : " + DatabaseName + ",  tunnus : " + userName + "|icon=0|mode=|command=|tooltip=Kaavatyyppi ja tietokanta josta määräysasetukset on haettu");
      iWriter.WriteLine(dbLibraryDesc + " " + DateTime.Now.ToString() + "|icon=0|mode=|command=|tooltip=Määräyskirjasto ja hakuajankohta");

      string spatialFilename = "AreaBorders.txt";
      if (planType == 1)
        spatialFilename = "YKAreaBorders.txt";

      // With no RootDirectory the bare file name resolves against the current directory; otherwise
      // the file is read from the kaava subfolder.
      if (!string.IsNullOrWhiteSpace(RootDirectory))
        spatialFilename = Path.Combine(RootDirectory, "kaava", spatialFilename);

      FileStream mStream;
      try
      {
        mStream = new FileStream(spatialFilename, FileMode.Open, FileAccess.Read);
      }
      catch (Exception e)
      {
        MessageBox.Show(e.Message, "Virhe tiedoston " + spatialFilename + " avauksessa.");
        iStream.Close();
        return false;
      }
      StreamReader mReader = new StreamReader(mStream, System.Text.Encoding.Default);
      strViite = mReader.ReadLine();
      // Reading stops at the first empty line or at end of file. A line starting with "//" is
      // skipped; any other line is a record header followed by two description lines.
      while (!string.IsNullOrEmpty(strViite))
      {
        if (strViite.Substring(0, 2) != "//")
        {
          strCode  = strViite.Substring(0, 5);
          // The header needs at least 12 characters for these Substring calls. The four characters
          // at offset 8 become the layer, giving, for example, [layer, "4", "0", "0"]: type 4,
          // scale 0, size 0.
          drawParams = (strViite.Substring(8, 4) + " 4 0 0").Split(new char[] { ' ' });
          strSelite = mReader.ReadLine();
          strSelite2 = mReader.ReadLine();
          // Swaps the two description lines so the Swedish text becomes the primary description.
          if (dbLanguage == "SWE") {
            regStr = strSelite2;
            strSelite2 = strSelite;
            strSelite = regStr;
          }

          WriteRegulationsFileRow(iWriter, strCode, strSelite, strSelite2, drawParams, "", "", false, false);
        }
        strViite = mReader.ReadLine();
      }
      mStream.Close();


      string strCommand;
      // The legacy query adds optional columns in the same order the reader loop consumes them
      // through its field counter, so both must change together. For example, version 6.3 with
      // codes info returns KOODI, RIVINO, RIVI, KUVAUS, VIITE, ARVO, LANG and PIKAVALINTA. Sorting
      // by code, language and row keeps each code's rows together, which the grouping loop relies
      // on.
      if (dbHasLibraries)
      {
        // Columns 3–8 are the six separate drawing parameters that the non-Kuvaus branch reads.
        // REGTEXT is selected twice so that it fills both the reference and value slots.
        strCommand =
          "SELECT B.REGCODE, B.REGDESCROWNUM, B.REGDESCROW, A.REGLAYER, A.REGTYPE, A.REGSIZE, A.REGMAPTYPE, A.REGLEGENDTYPE, A.REGTEXTPARAMS, " +
          "A.REGTEXT, A.REGTEXT, B.REGDESCLANG, A.REGSHORTCUT, A.REGTRUNCATE " +
          "FROM NPAPREGSETTINGS A, NPAPREGDESC B " +
          "WHERE A.REGLIBID = " + dbLibraryId.ToString() +
          "AND A.REGLIBID = B.REGLIBID " +
          "AND A.REGCODE = B.REGCODE " +
          "ORDER BY B.REGCODE, B.REGDESCLANG, B.REGDESCROWNUM";
      }
      else
      {
        strCommand = "SELECT B.KOODI,B.RIVINO,B.RIVI,A.KUVAUS,A.VIITE,B.ARVO";
        if (hasCodesInfo)
          strCommand += ",B.LANG";
        if (hasCodesTextDb)
          strCommand += ",A.PIKAVALINTA";
        if (hasBilingual)
          strCommand += ",A.KATKAISUESTO";
        strCommand += " FROM VIDKATYPE A, VIDKASELI B WHERE A.KOODI(+) = B.KOODI AND NVL(A.KENTTA, 'MAARTP') = 'MAARTP' ";
        if (hasInactiveFields)
          strCommand += "AND NVL(A.PASSIIVINEN, '0') != '1' AND NVL(B.PASSIIVINEN, '0') != '1' ";
        strCommand += "ORDER BY B.KOODI";
        if (hasCodesInfo)
          strCommand += ",B.LANG";
        strCommand += ",B.RIVINO";
      }

      OracleCommand cmd = null;
      if (!IsUsingService)
        cmd = new OracleCommand(strCommand, oConnection);

      RegulationEditor.Models.Api.ApiRegulation[] aRegulations = null;
      OracleDataReader dr = null;
      try
      { 
        if (IsUsingService)
        { 
          // A null result is turned into an exception so that it takes the same close-and-report
          // path as a database error.
          aRegulations = Task.Run(async () => await ReadRegulationsAsync(dbLibraryId)).Result;
          if (aRegulations == null)
            throw new ApplicationException("Regulations read failed.");
        }
        else
        {
          dr = cmd.ExecuteReader();
        }
      }
      catch (Exception e)
      {
        iStream.Close();
        MessageBox.Show(e.ToString(), "Määräysasetusten hakuvirhe");
        return false;
      }

      bool regShortcut = false;
      bool regPreventCut = false;

      int codeCount = 0;
      bool firstRowInBlock = true;

      try
      {
        // Each service regulation becomes exactly one row; no grouping is needed. Descriptions
        // follow userLanguage, and a missing description becomes an empty string.
        if (IsUsingService)
        {
          int unlistedRegulationCount = 0;
          // Take descriptions and codes in correct language
          foreach (ApiRegulation regulation in aRegulations)
          {
            strSelite = userLanguage == "SWE" ? regulation.DescriptionSwe : regulation.DescriptionFin;
            strSelite2 = userLanguage == "SWE" ? regulation.DescriptionFin : regulation.DescriptionSwe;
            if (strSelite == null)
              strSelite = "";
            if (strSelite2 == null)
              strSelite2 = "";

            drawParams = new string[6];
            drawParams[0] = regulation.Layer;
            drawParams[1] = GetRegulationCode(regulation.RegulationTypeId);
            drawParams[2] = regulation.Scale.ToString(GARNOTRODatabase.m_nfi);
            drawParams[3] = GetMapCode(regulation.RegulationTypeId, regulation.MapTypeId);
            drawParams[4] = GetLegendCode(regulation.RegulationTypeId, regulation.LegendTypeId);

            int paramCount = 0;
            // Counts the "%s" placeholders. For example, "h=%s, k=%s" splits into three pieces,
            // giving 2 as the parameter count.
            if (!string.IsNullOrWhiteSpace(regulation.Text) && regulation.Text.Contains("%s"))
            {
              paramCount = regulation.Text.Split(new string[] { "%s" }, StringSplitOptions.None).Length - 1;
            }
            drawParams[5] = paramCount.ToString();

            // A null from any type, map or legend lookup skips the regulation. Only the first
            // skipped one shows a message, and skipped ones are not counted in codeCount.
            if (drawParams.Contains(null))
            {
              // Only warn about the first erroneous regulation
              if (unlistedRegulationCount < 1)
                MessageBox.Show("Määräys '" + regulation.ToString() + "' viallinen, ei luettu.", "Virhe määräysten luvussa");
              ++unlistedRegulationCount;
            }
            else
            {
              regStr = (regulation.Text == null) ? "" : regulation.Text;
              // The "Y_" or "A_" prefix is what WriteRegulationsFileRow later strips with
              // Substring(2). An empty Code would give only 2 characters, and the row would be
              // rejected.
              strCode = (planType == 1 ? "Y_" : "A_") + regulation.Code;
              WriteRegulationsFileRow(iWriter, strCode, strSelite, strSelite2, drawParams, regStr, regStr, regulation.Shortcut, !regulation.AllowTruncation);
              ++codeCount;
            }
          }
        }
        else
        {
          // The latest* variables hold the group being built. When a row with a new code arrives,
          // that group is written out before the new one starts.
          string latestRegulationCode = "";
          string[] latestDrawParams = new string[0];
          string latestStrViite = "";
          string latestStrArvo = "";
          string latestStrSelite = "";
          string latestStrSelite2 = "";
          bool latestRegShortcut = false;
          bool latestRegPreventCut = false;

          int field = 0;
          while (dr.Read())
          {
            drawParams = new string[0];
            strCode = dr.GetString(0);
            // Reads the row number column.
            dr.GetInt32(1);

            regStr = "";
            if (!dr.IsDBNull(2))
              regStr = dr.GetString(2);

            // field tracks the next column index, because the column count varies with
            // drawParamsFromKuvaus and the version flags.
            field = 3;
            if (drawParamsFromKuvaus) 
            {
              if (!dr.IsDBNull(field))
                drawParams = dr.GetString(field).Split(new char[] { ' ' });
              field++;
            }
            else
            {
              // Column 0 is the layer text and column 2 is the scale, formatted as a double. The
              // others are integers. A null column leaves a null entry.
              drawParams = new string[6];
              for (int i = 0; i < 6; i++)
              {
                if (!dr.IsDBNull(field))
                {
                  if (i == 0)
                    drawParams[i] = dr.GetString(field);
                  else if(i == 2)
                    drawParams[i] = dr.GetDouble(field).ToString(GARNOTRODatabase.m_nfi);
                  else
                    drawParams[i] = dr.GetInt32(field).ToString();
                }
                field++;
              }
            }

            strViite = "";
            if (!dr.IsDBNull(field))
              strViite = dr.GetString(field);
            field++;

            strArvo = "";
            if (!dr.IsDBNull(field))
              strArvo = dr.GetString(field);
            field++;

            dbCodeLang = "FIN";
            if (hasCodesInfo && !dr.IsDBNull(field))
              dbCodeLang = dr.GetString(field);
            field++;

            regShortcut = false;
            if (hasCodesTextDb)
            {
              if (!dr.IsDBNull(field) && (dr.GetString(field) == "1"))
                regShortcut = true;
              field++;
            }

            regPreventCut = false;
            if (hasBilingual)
            {
              if (!dr.IsDBNull(field) && (dr.GetString(field) == "1"))
                regPreventCut = true;
              field++;
            }

            // Grouping example: rows (A1,FIN,"a"), (A1,FIN,"b"), (A1,SWE,"c"), then (B2,…). These
            // give A1 the description "a\nb" and the secondary description "c". A1 is written when
            // B2 arrives.
            if (strCode != latestRegulationCode)
            {
              if (codeCount > 0)
              {
                WriteRegulationsFileRow(iWriter, latestRegulationCode, latestStrSelite, latestStrSelite2, latestDrawParams, latestStrViite, latestStrArvo, latestRegShortcut, latestRegPreventCut);
              }
              // A new code whose first row is in the other language starts with an empty primary
              // description.
              if (dbCodeLang == dbLanguage)
              {
                strSelite = regStr;
                strSelite2 = "";
              }
              else
              {
                strSelite2 = regStr;
                strSelite = "";
              }
            }
            else
            { // Same code in multiple rows or languages
              if (dbCodeLang == dbLanguage)
              {
                if (strSelite != "")
                  strSelite += "\n";
                strSelite += regStr;
              }
              else
              {
                if (strSelite2 != "")
                  strSelite2 += "\n";
                strSelite2 += regStr;
              }
            }

            latestStrSelite = strSelite;
            latestStrSelite2 = strSelite2;
            latestRegulationCode = strCode;
            // The drawing parameters and flags of a group come from its last row.
            latestDrawParams = drawParams;
            latestStrViite = strViite;
            latestStrArvo = strArvo;
            latestRegShortcut = regShortcut;
            latestRegPreventCut = regPreventCut;
            codeCount++;
          }
        }
      }
      catch (Exception e)
      {
        MessageBox.Show(e.ToString(), "Tietokannan lukuvirhe");
        // This flag doubles as the error flag. It suppresses the final flush in finally and makes
        // the method return false.
        firstRowInBlock = false;
      }
      finally
      {
        // In service mode codeCount counts only the regulations that were written, so a run where
        // every regulation is skipped also shows this message.
        if (codeCount == 0)
        {
          MessageBox.Show("Tietokannasta ei saatu luettua määräyskuvauksia.", "Tietokannan lukuvirhe");
        }
        else if (!IsUsingService)
        {
          if (firstRowInBlock)
          {
            // Writes the last group, which no following code ever flushed. The current variables
            // equal the latest* snapshot here.
            WriteRegulationsFileRow(iWriter, strCode, strSelite, strSelite2, drawParams, strViite, strArvo, regShortcut, regPreventCut);
          }
        }
        // Closing the writer also closes iStream; closing a stream again has no effect.
        iWriter.Close();
        iStream.Close();
        if (!IsUsingService)
        {
          dr.Dispose();
          cmd.Dispose();
        }
      }
      return firstRowInBlock;
    }

    /// <summary>
    /// Writes a row to output file.
    /// </summary>
    private bool WriteRegulationsFileRow(StreamWriter writer, string koodi, string selite, string selite2, string[] drawParams, string viite, string arvo, bool isShortcut, bool preventCutting)
    {
      // Defaults apply when drawParams has fewer than two entries, as with an empty Kuvaus column:
      // type 0, legend K00214 and the usage submenu.
      string strMenuPath = "Käyttötarkoitukset\\";
      if (dbLanguage == "SWE")
        strMenuPath = "Användningsändamål\\";

      string strCommand = "";
      string drawBaseParam = "0";
      string strType = "0";
      string strScale = "5.0";
      string legendCode = "K00214";
      string strSize = "0";
      string strDec = "0";
      string cmdSelite =  selite.Replace("\n", " ");
      string menuName = "(" + arvo + ") " + cmdSelite;
      string errorCaption = "Virhe määräysasetuksissa";

      // Reject invalid
      if (koodi.Length < 3)
      {
        MessageBox.Show("Määräyksen '" + koodi + "' tunnus lyhyempi kuin 3 merkkiä.", errorCaption);
        return false;
      }

      if ((drawParams.GetLength(0) > 1))
      {
        // Two or three parameters are rejected. Four or more are read by position: layer, type,
        // scale, size, then decimals and entity count when there are six.
        if (drawParams.GetLength(0) < 4)
        {
          string paraArray = "Määräyksen '" + koodi + "' kuvaus virheellinen : '";
          foreach (string item in drawParams)
            paraArray += item + " ";
          MessageBox.Show(paraArray + "'", errorCaption);
          return false;
        }

        // Entities count 
        if (drawParams.Length == 6)
          drawBaseParam = drawParams[5];

        // Regulation type
        strType = drawParams[1];
        if (strType != "0" && strType != "1" && strType != "2" && strType != "4" && strType != "9")
        {
          MessageBox.Show("Määräyksen '" + koodi + "' tyyppi virheellinen : '" + strType + "'");
          return false;
        }

        // Area (screen plot)
        if (strType != "0")
        {
          strMenuPath = "Määräykset\\";
          if (dbLanguage == "SWE")
            strMenuPath = "Bestämmelser\\";

          // The legend code is "K0" plus the layer and must have 6 characters, so the layer must
          // have exactly 4.
          legendCode = "K0" + drawParams[0];
          if (legendCode.Length != 6)
          {
            MessageBox.Show("Määräyksen '" + koodi + "' tasoasetus virheellinen : '" + legendCode + "'", errorCaption);
            return false;
          }

          // For example, code "A_AK" with reference "e=%s" and description "x\ny" gives the menu
          // name "(AK e=X) x y". The "%%%%…" sequences are removed or replaced before "%%"
          // collapses to "%".
          string areaString = viite.Replace("%s", "X");
          areaString = areaString.Replace("%%%%d", "");
          areaString = areaString.Replace("%%%%178", "2");
          areaString = areaString.Replace("%%%%u", "");
          areaString = areaString.Replace("%%", "%");
          menuName = "(" + koodi.Substring(2) + " " + areaString + ") " + cmdSelite;

          // Place border as a separate entity
          if (koodi.Substring(0, 2) == "BL")
          {
            if (dbLanguage == "SWE") 
              strMenuPath = "Gränslinjer\\";
            else
              strMenuPath = "Aluerajat\\";

            menuName = cmdSelite;
          }
        }

        // Display scale
        strScale = drawParams[2];

        // Size and decimals
        strSize = drawParams[3];
        if (drawParamsFromKuvaus)
        {
          // For example, "3.50" gives size 3 and decimals "5". "3.0" keeps decimals "0" because a
          // single character is not trimmed. "2.00" trims to "", which is reset to "0" below.
          string[] aDivision = drawParams[3].Split(new char[] { '.' });
          if (aDivision.Length > 1)
          {
            strSize = aDivision[0];
            strDec = aDivision[1];
            if (strDec.Length > 1) 
              strDec = strDec.TrimEnd(new char[] { '0' });
          }
        }
        else {
          if (drawParams.Length == 6)
            strDec = drawParams[4];
        }
      }

      string strInactive = "";
      if (preventCutting)
        strInactive = " 1";

      // Generate macro command to MILEREX regulation menu
      if (planType == 1)
        strCommand = "(MILEREXGpGetRegulationSettings ";
      else
        strCommand = "(MILEREXApGetRegulationSettings ";
      
      // An empty size or empty decimals both end up as decimals "0", so the command never gets an
      // empty numeric argument.
      if (strSize == "")
        strDec = "0";
      if(strDec == "")
        strDec = "0";

      // The command passes the code, legend, type, scale, value, size, decimals, entity count and
      // reference to the settings macro. It adds " 1" when truncation is prevented and then chains
      // the draw macro.
      strCommand += "\"" + koodi + "\" \"" + legendCode + "\" " + strType + " " + strScale + " \"" + arvo + "\" " +
      strSize + " " + strDec + " " + drawBaseParam + " \"" + viite + "\"" + strInactive + ")";
      if (planType == 1)
        strCommand += " MILEREXGpDrawRegulation";
      else
        strCommand += " MILEREXApDrawRegulation";

      // Max menu name length
      int maxMenuNameLength = 100;
      // Longer names keep 99 characters plus "...", so a 150-character name becomes 102
      // characters.
      if (menuName.Length > maxMenuNameLength)
        menuName = menuName.Substring(0, maxMenuNameLength - 1) + "...";

      string strShortcutPath = "Pikavalinnat\\";
      if (dbLanguage == "SWE")
        strShortcutPath = "Snabbval\\";

      string[] buttonOptions = new string[5];
      buttonOptions[0] = menuName;
      buttonOptions[1] = "icon=0";
      // Newlines become a literal "\n", so each button stays on one line of the menu file.
      buttonOptions[2] = "mode=" + selite2.Replace("\n", "\\n");
      buttonOptions[3] = "command=" + strCommand;
      buttonOptions[4] = "tooltip=" + selite.Replace("\n", "\\n");

      // Write macro button
      string btnStr = string.Join("|", buttonOptions);
      // The path prefix puts the button into a submenu. A shortcut regulation is written a second
      // time under the shortcut submenu.
      writer.WriteLine(strMenuPath + btnStr);
      if (isShortcut)
        writer.WriteLine(strShortcutPath + btnStr);

      return true;
    }


    /// <summary>
    /// Save/Load regulations menu file to/from file system.
    /// </summary>
    public bool SaveFile()
    {
      if (!FindGARNOTROSettings())
        return false;

      // Copies the generated working file to the chosen path.
      SaveFileDialog openDialog = new SaveFileDialog();
      openDialog.DefaultExt = "mn6";
      openDialog.RestoreDirectory = true;
      openDialog.CheckPathExists = true;
      openDialog.InitialDirectory = ArchiveDirectory;
      openDialog.ValidateNames = true;
      openDialog.Title = "Määräysasetustiedoston talletus";

      openDialog.OverwritePrompt = true;
      openDialog.AddExtension = true;
      openDialog.Filter = "Regulation menu files (*.mn6)|*.mn6";

      if (openDialog.ShowDialog() != DialogResult.OK)
        return false;

      string savedFilename = openDialog.FileName;

      string sourceFile = FindUserDirectory() + "\\" + regulationMenuFileName;
      try
      {
        // The third argument allows overwriting the target. Any copy error returns false without a
        // message.
        File.Copy(sourceFile, savedFilename, true);
      }
      catch
      {
        return false;
      }

      // The folder is stored only after a successful copy, so the next dialog opens there.
      ArchiveDirectory = Path.GetDirectoryName(savedFilename);

      return true;
    }

    public bool LoadFile()
    {
      if (!FindGARNOTROSettings())
        return false;

      // Replaces the working menu file with a previously saved one; it does not run any database
      // read.
      OpenFileDialog openFileDialog = new OpenFileDialog();
      openFileDialog.DefaultExt = "mn6";
      openFileDialog.RestoreDirectory = true;
      openFileDialog.CheckPathExists = true;
      openFileDialog.InitialDirectory = ArchiveDirectory;
      openFileDialog.ValidateNames = true;
      openFileDialog.Title = "Määräysasetustiedoston lataus";
      openFileDialog.AddExtension = true;
      openFileDialog.Filter = "Regulation menu files (*.mn6)|*.mn6";

      if (openFileDialog.ShowDialog() != DialogResult.OK)
        return false;

      string loadedFilename = openFileDialog.FileName;

      string destinationFile = FindUserDirectory() + "\\" + regulationMenuFileName;
      try
      {
        // The third argument overwrites the current working file in the user directory.
        File.Copy(loadedFilename, destinationFile, true);
      }
      catch
      {
        return false;
      }

      // The folder is stored only after a successful copy, so the next dialog opens there.
      ArchiveDirectory = Path.GetDirectoryName(loadedFilename);

      return true;
    }
  }
}
