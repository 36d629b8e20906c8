/*
 * Exposes AutoCAD LISP functions and one command that connect to a sounding database, query
 * sounding locations and draw them as map symbols, cross sections, profiles, polyline and
 * straight-line sections, point diagrams, sheets or water-level points. Settings live in a typed
 * options DataSet read lazily from an XML file and written back whenever connection details
 * change. Connection state, the options, the cached project/work/metadata lists and the drawing
 * globals in GBL are static, so every instance shares them. Each drawing function first calls
 * ConnectAndData. It then shows a dialog and builds an SQL select on so_location from project,
 * date, spatial-relate and metadata filters. The resulting rows go to a DataDrawHandler or SCad
 * routine.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Reflection;
using System.ComponentModel;

using System.Windows.Forms;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;

using GARNOTRO.Base;
using GARNOTRO.Base.Drawing;
using GARNOTRO.Base.Drawing.AutocadSpecific;
using static GARNOTRO.Base.Drawing.Entity.Text;

using VidLibNet;

using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using ObjectId = Autodesk.AutoCAD.DatabaseServices.ObjectId;
using Point3d = Autodesk.AutoCAD.Geometry.Point3d;
using Exception = System.Exception;

using System.Linq;
using Cyvovo.Beldalio.SolteVel.Common;

namespace Cyvovo.Beldalio.SolteVel {
  /// <summary>
  /// Instance fields (dbVersionNotChecked, keKrWarningShown, Pline2QueryArea, vid) belong to one
  /// object, while the connection id, options and cached lists are static and shared by every
  /// instance.
  /// </summary>
  public class Soundings {

    /// <summary>
    /// Zero after disconnectDb; chkDb stores whatever getDbConnectionId returns and treats any
    /// value below 2 as a failed connection.
    /// </summary>
    private static int connectionId = 0;
    public static DB db = new GARNOTRO.Base.DB();
    /// <summary>
    /// Filled from the connection info after each successful chkDb and handed to
    /// FetchAndDrawCrossSectionSoundings.
    /// </summary>
    public static string connectString = string.Empty;
    private VID vid = new VID();

    private static ErrorHandler eh = new ErrorHandler();
    public static Cyvovo.Beldalio.SolteVel.Common.OracleLink npsOl = new Cyvovo.Beldalio.SolteVel.Common.OracleLink(eh);

    /// <summary>
    /// Filled by GetProjects and cleared by disconnectDb; ConnectAndData reloads all three when
    /// projects is empty.
    /// </summary>
    private static List<string> projects = new List<string>();
    private static List<string> works = new List<string>();
    /// <summary>
    /// Metadata identifiers from so_metadata, passed to the map dialog.
    /// </summary>
    private static List<string> metadatas = new List<string>();

    /// <summary>
    /// Stays true until CheckDbVersion succeeds and is set back to true by disconnectDb, which
    /// makes ConnectAndData reconnect on the next call.
    /// </summary>
    private bool dbVersionNotChecked = true;
    /// <summary>
    /// Set once a row with ID "ke" or "kr" has been seen in this instance, so later scans are
    /// skipped.
    /// </summary>
    private bool keKrWarningShown;
    /// <summary>
    /// Toggled by Set_Pline2QueryArea_on/off; when true the profile and polyline functions query
    /// with a bounding rectangle instead of an offset corridor.
    /// </summary>
    private bool Pline2QueryArea;

    /// <summary>
    /// Static toggle set by Set_drawQueryArea_on/off; when true each query polygon is drawn in the
    /// drawing before the search.
    /// </summary>
    private static bool drawQueryArea = false;

    public static NpSCad SCad = new NpSCad();
    public static Cyvovo.Beldalio.SolteVel.Common.Globals GBL = new Cyvovo.Beldalio.SolteVel.Common.Globals();
    /// <summary>
    /// Backing field for soptDs; null until the first read of soptDs.
    /// </summary>
    public static Cyvovo.Beldalio.SolteVel.Common.NpSOptionsDs sopt;
    /// <summary>
    /// Lazy accessor that every method uses for options; the first access creates the dataset,
    /// loads the XML file and sets the symbol path and sheet language in Globals.
    /// </summary>
    public static Cyvovo.Beldalio.SolteVel.Common.NpSOptionsDs soptDs {
      get {

        if (sopt == null) {
          sopt = new Cyvovo.Beldalio.SolteVel.Common.NpSOptionsDs();
          // Gives every table a row 0 up front, so the [0] indexing used everywhere works even
          // when no options file exists yet.
          foreach (DataTable dt in sopt.Tables) dt.Rows.Add(dt.NewRow());

          // ReadNpSOptions reads soptDs again; sopt is already assigned here, so it gets this same
          // instance instead of recursing.
          ReadNpSOptions();

          // An empty NP_FINVP_DIR variable falls back to the folder one level above the executing
          // assembly.
          string finVPDir = NpSCad.AcadStringVariable("NP_FINVP_DIR");
          if (string.IsNullOrEmpty(finVPDir)) {
            finVPDir = System.IO.Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "..");
          }
          // Symbol blocks such as 1791 and 1792 are later loaded from this path.
          string symbolPath = Path.Combine(finVPDir, @"Base\geo\sym");
          Globals.SymbolPath = symbolPath;
          // Row 0 of Section exists because of the row-filling above or in ReadNpSOptions.
          Globals.SheetLanguage = (Language)sopt.Section[0].SheetLanguage;
        }

        return sopt;

      }
    }

    /// <summary>
    /// Invariant format keeps a dot as decimal separator in coordinate defaults shown in prompts,
    /// whatever the Windows locale.
    /// </summary>
    public static NumberFormatInfo NfiAcad = NumberFormatInfo.InvariantInfo;
    /// <summary>
    /// Holds the version string reported by CheckDataBaseVersion after the last successful check.
    /// </summary>
    public static string solteVelDbVersion = string.Empty;

    [LispFunction("ChkDbFirstTime")]

    public object ChkDbFirstTime(ResultBuffer rb) {

      // The first element must be a list: index 1 is the user, 2 the password, 3 the datasource,
      // and an optional index 4 is the OS-authentication flag.
      ArrayList iList = vid.listToArrayList(rb);

      // With only four elements, for example ("x" "u" "p" "ds"), index 4 is absent and OS
      // authentication defaults to false.
      object useOSAuthenticationObj = ((ArrayList)iList[0]).Count > 4 ? ((ArrayList)iList[0])[4] : null;
      bool useOSAuthentication = useOSAuthenticationObj != null && (bool)useOSAuthenticationObj;

      // isFirstTime true makes chkDb overwrite the stored user, datasource and OS flag with these
      // arguments before connecting.
      bool conn = chkDb((string)((ArrayList)iList[0])[1], (string)((ArrayList)iList[0])[2], (string)((ArrayList)iList[0])[3], useOSAuthentication, true);

      object rb2;
      // On success the caller gets its own argument buffer back; on failure it gets nil, and the
      // infra-format symbol is set to "2" or "0" accordingly.
      if (conn) {
        set_infra_format("2");
        rb2 = rb;
      } else {
        set_infra_format("0");
        rb2 = new TypedValue((int)LispDataType.Nil);
      }

      return rb2;

    }

    [LispFunction("SetSoundingsInfraFormat")]

    public object SetSoundingsInfraFormat(ResultBuffer rb) {

      ResultBuffer results;
      string userLogin = string.Empty;
      string user = string.Empty;
      string datasource = string.Empty;
      bool useOSAuthentication = false;

      // Reads the options XML directly with a plain DataSet, taking User, Datasource and
      // UseOSAuthentication from row 0 of the Database table.
      if (File.Exists(NpSoDirectory.NpSOptionsFile)) {

        DataSet set = new DataSet();
        set.ReadXml(NpSoDirectory.NpSOptionsFile);
        DataRow soRow = set.Tables["Database"].Rows[0];
        userLogin = soRow["User"].ToString();
        datasource = soRow["Datasource"].ToString();
        object objOSAuth = DataTableUtilities.GetValue(soRow, "UseOSAuthentication");

        // TryParse leaves useOSAuthentication false when the text is not a boolean, so only
        // "true"/"false" texts change it.
        if (!string.IsNullOrWhiteSpace(objOSAuth.ToString())) {
          bool.TryParse(objOSAuth.ToString(), out useOSAuthentication);
        }
      }

      // When the file gave no datasource, the LISP symbols np_finvp_dbname and
      // np_finvp_useOSAuthentication of the active document are used instead.
      if (datasource == string.Empty) {
        Document doc = AcadApp.DocumentManager.MdiActiveDocument;
        if (doc != null) {
          object obj = doc.GetLispSymbol("np_finvp_dbname");
          if (obj != null) datasource = obj.ToString();
          object useOS = doc.GetLispSymbol("np_finvp_useOSAuthentication");
          if (useOS != null) useOSAuthentication = (bool)useOS;
        }
      }

      // The second argument fills chkDb's password parameter; isFirstTime true makes these values
      // replace the stored options before connecting.
      if (chkDb(userLogin, user, datasource, useOSAuthentication, true)) {
        set_infra_format("2");
        // Palautetaan hyödylliset arvot tämän metodikutsun palautusarvoksi.
        results = new ResultBuffer();
        results.Add(new TypedValue((int)LispDataType.ListBegin));
        results.Add(new TypedValue((int)LispDataType.Text, "2"));
        // Values are read after chkDb, so the list reports what the connection info wrote back
        // into the options: ("2" user "" datasource T-or-nil).
        results.Add(new TypedValue((int)LispDataType.Text, soptDs.Database[0].User));
        results.Add(new TypedValue((int)LispDataType.Text, user));
        results.Add(new TypedValue((int)LispDataType.Text, soptDs.Database[0].Datasource));
        results.Add(new TypedValue(soptDs.Database[0].UseOSAuthentication ? (int)LispDataType.T_atom : (int)LispDataType.Nil));
        results.Add(new TypedValue((int)LispDataType.ListEnd));
        return results;
      } else {
        return new TypedValue((int)LispDataType.Nil);
      }
    }

    [LispFunction("ChkSoundingsDb")]

    public object chkDb(ResultBuffer rb) {

      ResultBuffer results = new ResultBuffer();
      // Uses only the stored options: empty arguments and isFirstTime false leave the Database row
      // unchanged before connecting.
      bool conn = chkDb("", "", "", false, false);

      if (conn) {
        // After a successful connection the current user, password, datasource and OS flag are
        // published to the LISP symbols #user, #passwd, #asidbname and
        // np_finvp_useOSAuthentication.
        DBConnInfo connInfo = db.getDbConnInfo(connectionId);

        ResultBuffer rb1 = new ResultBuffer();
        rb1.Add(new TypedValue((int)LispDataType.Text, connInfo.user));
        VID.AcadPutSym("#user", rb1);

        ResultBuffer rb2 = new ResultBuffer();
        rb2.Add(new TypedValue((int)LispDataType.Text, connInfo.password));
        VID.AcadPutSym("#passwd", rb2);

        ResultBuffer rb3 = new ResultBuffer();
        rb3.Add(new TypedValue((int)LispDataType.Text, connInfo.datasource));
        VID.AcadPutSym("#asidbname", rb3);

        ResultBuffer rb4 = new ResultBuffer();
        rb4.Add(new TypedValue(connInfo.useOSAuthentication ? (int)LispDataType.T_atom : (int)LispDataType.Nil));
        VID.AcadPutSym("np_finvp_useOSAuthentication", rb4);

        // A one-element list holding T signals success to the LISP caller.
        results.Add(new TypedValue((int)LispDataType.T_atom, true));

        set_infra_format("2");
        return results;
      } else {
        // A failed check also clears cached lists and the connection id before nil is returned.
        disconnectDb(null);
        return new TypedValue((int)LispDataType.Nil);
      }
    }

    /// <summary>
    /// Writes the given code into the LISP symbol np_soundings_infra_format; this file uses "2"
    /// after a successful connection and "0" after a failure or disconnect.
    /// </summary>
    private void set_infra_format(string foid) {
      ResultBuffer rb_1 = new ResultBuffer();
      rb_1.Add(new TypedValue((int)LispDataType.Text, foid));
      VID.AcadPutSym("np_soundings_infra_format", rb_1);
    }

    [LispFunction("TestConnString")]
    public object TestConnString(ResultBuffer rb) {
      // Takes the first item of the first list argument as the connect string and returns
      // Connect's result unchanged.
      string str = (string)((ArrayList)vid.listToArrayList(rb)[0])[0];

      return npsOl.Connect(str);
    }

    [LispFunction("DisconnectDb")]
    public object disconnectDb(ResultBuffer rb) {

      // Clearing the caches forces GetProjects to run again after the next connection.
      projects.Clear();
      works.Clear();
      metadatas.Clear();
      // The previous id is returned so the LISP caller can see which connection was closed; 0
      // means none was open.
      int ret_connectionId = connectionId;

      connectionId = 0;
      npsOl.Disconnect();
      // Marking the version unchecked makes the next ConnectAndData run chkDb again.
      dbVersionNotChecked = true;
      set_infra_format("0");
      return ret_connectionId;
    }

    /***** Oracle ******************************************************/

    private bool chkDb(string user = "", string passwd = "", string datasource = "", bool useOSAuthentication = false, bool isFirstTime = false) {
      // Snapshot of the stored values, compared at the end to decide whether the options file has
      // to be rewritten.
      string loginBefore = soptDs.Database[0].User;
      string datasourceBefore = soptDs.Database[0].Datasource;
      bool useOSAuthenticationBefore = soptDs.Database[0].UseOSAuthentication;

      // A stored datasource equal to the literal text "datasource" blanks user, datasource and OS
      // flag, and the arguments are then ignored even on a first-time call.
      if (datasourceBefore == "datasource") {
        soptDs.Database[0].Datasource = "";
        soptDs.Database[0].User = "";
        soptDs.Database[0].UseOSAuthentication = false;
      } else if (isFirstTime) {
        soptDs.Database[0].User = user;
        soptDs.Database[0].Datasource = datasource;
        soptDs.Database[0].UseOSAuthentication = useOSAuthentication;
      }

      // The current id is passed in and replaced by the result; the stored user, datasource and OS
      // flag are read after the adjustments above.
      connectionId = db.getDbConnectionId(connectionId, soptDs.Database[0].User, soptDs.Database[0].Datasource, passwd, soptDs.Database[0].UseOSAuthentication);

      // Ids 0 and 1 count as failure; connectionId keeps that value and nothing else is changed.
      if (connectionId < 2) {
        return false;
      }


      // The returned connection info becomes the source for the static connect string, the VID
      // defaults, the options row and npsOl, in that order.
      DBConnInfo info = db.getDbConnInfo(connectionId);

      connectString = info.connectString;
      VID.useOSAuthentication = info.useOSAuthentication;
      VID.defaultDbSchema = info.user;

      soptDs.Database[0].UseOSAuthentication = info.useOSAuthentication;
      soptDs.Database[0].User = info.user;
      soptDs.Database[0].Datasource = info.datasource;
      npsOl.SetUser(info.user);
      npsOl.SetPassword(info.password);
      npsOl.SetDatasource(info.datasource);
      npsOl.UseOSAuthentication = info.useOSAuthentication;
      // npsOl is connected only after its user, password, datasource and OS flag have been set
      // from the connection info.
      npsOl.Connect();

      // Any change in user, datasource or OS flag since the snapshot writes the whole options
      // dataset back to the XML file; unchanged values leave the file alone.
      if (loginBefore != soptDs.Database[0].User || datasourceBefore != soptDs.Database[0].Datasource || useOSAuthenticationBefore != soptDs.Database[0].UseOSAuthentication) {
        saveNpSOptions(soptDs);
      }

      // The version is checked once per connection; if the check fails, false is returned although
      // npsOl has already been connected.
      if (dbVersionNotChecked) if (!CheckDbVersion(info.useOSAuthentication)) return false;

      return true;
    }

    [CommandMethod("MILEREX_SoundingsResetOSAuthentication")]
    public void ResetOSAuthentication() {
      // The cleared flag is saved to the options file so the next connection does not try OS
      // authentication.
      soptDs.Database[0].UseOSAuthentication = false;
      saveNpSOptions(soptDs);
      VID.useOSAuthentication = false;
      // Drops the connection registered under the current id.
      db.removeDbConnection(connectionId);
    }

    [LispFunction("SolteVelParameters")]

    public object SoundingsParameters(ResultBuffer rb) {

      // Returns 0 without a dialog when no connection or no projects are available, otherwise 1
      // whatever the dialog result.
      if (!ConnectAndData()) return 0;

      // Marks the current option values as unchanged before the dialog opens on page 1.
      soptDs.AcceptChanges();

      SolteVelParams npsp = new SolteVelParams(soptDs);
      npsp.DefaultPage(1);
      npsp.ShowDialog();

      return 1;
    }

    /// <summary>
    /// Makes user text usable inside a quoted LIKE literal: quotes are doubled, * becomes % and ?
    /// becomes _, so "A*'b?" becomes "A%''b_".
    /// </summary>
    private string wildMarksToOracle(string str) {
      str = str.Replace("'", "''");
      str = str.Replace("*", "%");
      return str.Replace("?", "_");
    }

    private bool ConnectAndData() {

      // Reconnects with the stored options when npsOl reports no connection or the version has not
      // yet been checked.
      if (!npsOl.Connected || dbVersionNotChecked) {

        if (chkDb("", "", "", false, false)) {
          set_infra_format("2");
        } else { disconnectDb(null); return false; }
      }

      // Project loading also refreshes works, metadata and general.soundingTypes; an empty project
      // table makes every drawing function return 0.
      if (projects.Count < 1) GetProjects();

      if (projects.Count < 1) return false;

      return true;
    }

    [LispFunction("SolteVelMap")]

    public object SoundingsToMap(ResultBuffer rb) {
      // Without an active document nil is returned; other early exits return 0, and success
      // returns 1.
      Document doc = AcadApp.DocumentManager.MdiActiveDocument;
      TypedValue retrb = new TypedValue((int)LispDataType.Nil);
      if (doc == null) {
        return retrb;
      }

      // The selection dialog is shown unless an Int16 argument with bit 0 set arrives.
      bool querySelection = true;

      try {

        if (!ConnectAndData()) return 0;

        // The map project starts from the last used project and may be replaced by a text argument
        // below.
        GBL.MapProject = GBL.DefaultProject;

        if (rb != null) {
          // Arguments are processed by type: an ObjectId names a polyline that bounds the search,
          // an Int16 carries flags, and text has the form "project|work".
          foreach (TypedValue tv in rb.AsArray()) {
            if (tv.TypeCode == (int)LispDataType.ObjectId) {
              using (Transaction tr = doc.Database.TransactionManager.StartTransaction()) {
                ObjectId id = (ObjectId)tv.Value;
                // Opens the object read-only, skipping erased objects but allowing objects on
                // locked layers.
                DBObject obj = tr.GetObject(id, OpenMode.ForRead, false, true);
                if (obj is Autodesk.AutoCAD.DatabaseServices.Polyline) {
                  Autodesk.AutoCAD.DatabaseServices.Polyline pl = obj as Autodesk.AutoCAD.DatabaseServices.Polyline;
                  int n = pl.NumberOfVertices;
                  // A polygon needs at least three vertices; with fewer the message is written and
                  // nil is returned before the transaction commits.
                  if (n < 3) {
                    doc.Editor.WriteMessage("\nAluerajauksessa pitää olla vähintään 3 pistettä.");
                    return retrb;
                  }
                  List<VidLibNet.Point3d> pts = new List<VidLibNet.Point3d>(n);
                  List<double> blg = new List<double>(n);
                  for (int i = 0; i < n; ++i) {
                    // Each vertex keeps its bulge, so arc segments of the AutoCAD polyline carry
                    // over into the closed PolyArc.
                    blg.Add(pl.GetBulgeAt(i));
                    pts.Add(new VidLibNet.Point3d(pl.GetPoint3dAt(i).ToArray()));
                  }
                  VidLibNet.PolyArc parc = new VidLibNet.PolyArc(pts.ToArray(), blg.ToArray(), true);
                  // Bordering 3 means the search area is the polygon in MapAreaPolyArc;
                  // SetMapRectangle sets 2 for a rectangle.
                  GBL.MapAreaBordering = 3;
                  GBL.MapAreaPolyArc = parc;
                  
                }
                tr.Commit();
              }
              continue;
            }
            if (tv.TypeCode == (int)LispDataType.Int16) {
              // Example: 3 & 1 = 1 skips the dialog, while 2 & 1 = 0 keeps it.
              if (((short)tv.Value & 1) == 1) {
                querySelection = false;
              }
              continue;
            }
            if (tv.TypeCode == (int)LispDataType.Text) {
              // Empty pieces are dropped, so "P1|W7" sets project P1 and work W7, and "P1" sets
              // only the project.
              string[] strs = tv.Value.ToString().Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
              if (strs.Length != 0) {
                GBL.MapProject = strs[0];
              }

              if (strs.Length > 1) {
                GBL.MapWorkNumber = strs[1];
              }
            }
          }
        }

        if (querySelection) {

          SoundingsMap df = new SoundingsMap(soptDs, projects, works, metadatas);
          df.StartPosition = FormStartPosition.CenterParent;

          // Cancelling the dialog returns 0 before any query runs.
          if (df.ShowDialog() != System.Windows.Forms.DialogResult.OK) return 0;
        }

        // The chosen project becomes the default offered by the other drawing functions.
        GBL.DefaultProject = GBL.MapProject;

        string strSelect =
          "Select projekti, snr, xkoord, ykoord, zkoord " +
                         "from so_location where projekti like '" + wildMarksToOracle(GBL.MapProject) + "'";

        // The date limit is appended only when GetSnrDateLimit returns non-empty text.
        string datelimit = GetSnrDateLimit();
        if (datelimit != "") strSelect += " and " + datelimit;

        strSelect += AddMetadataFilter("");

        // Starts as non-empty text, so when bordering is neither 2 nor 3 the emptiness check below
        // passes and the query has no spatial condition.
        string sdoRelateStr = "tester";
        // Bordering 2 turns the two stored corner points into a closed rectangle for the relate
        // condition.
        if (GBL.MapAreaBordering == 2) {
          VidLibNet.PolyArc boxArea = QueryMapArea(GBL.MapPointLL, GBL.MapPointRU);
          sdoRelateStr = general.dbOps.ToSdoRelateString(boxArea, 2);
          strSelect += " and " + sdoRelateStr;
        }
        if (GBL.MapAreaBordering == 3) {
          sdoRelateStr = general.dbOps.ToSdoRelateString(GBL.MapAreaPolyArc, 2);
          strSelect += " and " + sdoRelateStr;
        }

        // An empty relate string from either area branch ends the function with 0.
        if (sdoRelateStr == String.Empty) return 0;

        strSelect += " order by projekti, snr";

        DataTable rtable = general.getDataFromDb.SelectDataTable(strSelect);

        if (rtable == null) return 0;

        // After SoundingsListMap the array is read as [xmin, ymin, xmax, ymax] of the found
        // soundings for zooming.
        double[] margin = new double[4];
        List<SoundingsRow> rlist = general.dbOps.SoundingsListMap(rtable, general.soundingTypes, GBL.MapZoom, margin, GBL.MapWorkNumber, wildMarksToOracle(GBL.MapProject));

        if (rlist.Count > 0) {

          //
          // Koska eri tietokannatauluilta saatu otos on pätkitty erilleen sopivan suuruisiksi
          // nippuina,  niin nippuvuorotuksen takia niitä ei järjestetä tietokantakyselyssä
          // samansuuruisiksi pinoiksi, vaan järjestetään ne nyt.
          //
          SoTypeSorterClass soTypesorter = new SoTypeSorterClass();
          rlist.Sort(soTypesorter);

          if (GBL.MapZoom) {
            // Each side is padded by a tenth of the extent but at least 10 units: a 300-unit width
            // gets 30, a 50-unit width gets 10.
            double marginx = Math.Max((margin[2] - margin[0]) / 10.0, 10.0);
            double marginy = Math.Max((margin[3] - margin[1]) / 10.0, 10.0);
            margin[0] -= marginx;
            margin[1] -= marginy;
            margin[2] += marginx;
            margin[3] += marginy;
            SCad.aci.Utility.ZoomWindow(new VidLibNet.Point3d(margin[0], margin[1], 0.0), new VidLibNet.Point3d(margin[2], margin[3], 0.0));
          }

          // Symbols are drawn in the order left by the ID sort above.
          general.drawOps.DrawSoundingsMapSymbols(rlist, soptDs, general.soundingTypes);

        }


      } catch (SystemException ex) {
        // Only SystemException-derived errors are caught here; the message and stack trace are
        // shown and 0 is returned.
        MessageBox.Show(ex.Message + "\n" + ex.StackTrace);
        return 0;
      }

      return 1;
    }

    /// <summary>
    /// Delegates to DataBaseOperations with the metadata chosen in GBL.MapMetadata; the prefix
    /// qualifies the column for joined queries such as "so_location.".
    /// </summary>
    private string AddMetadataFilter(string snrTablePrefix = "") {
      return DataBaseOperations.AddMetadataFilter(GBL.MapMetadata, snrTablePrefix);
    }

    /// <summary>
    /// Collects the names of every Boolean column in SoundingsType row 0 that holds true;
    /// SoundingsToSheet compares these names with SoundingsRow.ID, so column names must match those
    /// IDs.
    /// </summary>
    private List<string> SoundingTypeFilter {
      get {
        List<string> selectedTypes = new List<string>();
        Cyvovo.Beldalio.SolteVel.Common.NpSOptionsDs.SoundingsTypeRow st = soptDs.SoundingsType[0];
        foreach (DataColumn dc in soptDs.SoundingsType.Columns) {
          if (dc.DataType == typeof(Boolean)) {
            if ((bool)st[dc] == true) {
              selectedTypes.Add(dc.ColumnName);
            }
          }
        }

        return selectedTypes;
      }
    }

    /// <summary>
    /// Builds the date condition from the Map options: SearchLimitBy 0 filters on TUTKPVM, any
    /// other value on LDATE.
    /// </summary>
    private string GetSnrDateLimit() {
      DateInterval di = new DateInterval();
      di.searchField = soptDs.Map[0].SearchLimitBy == 0 ? "TUTKPVM" : "LDATE";

      di.dt1Null = !soptDs.Map[0].SearchLimitByStartDate;
      // Reading a typed column that holds DBNull throws StrongTypingException; that is treated as
      // an open start date.
      try { di.dt1 = soptDs.Map[0].SearchLimitStartDate; } catch (StrongTypingException) { di.dt1Null = true; }

      di.dt2Null = !soptDs.Map[0].SearchLimitByEndDate;
      try { di.dt2 = soptDs.Map[0].SearchLimitEndDate; } catch (StrongTypingException) { di.dt2Null = true; }

      // Callers append the result only when it is non-empty.
      return general.soundingTypes.DateSubQuery(di, null, null);
    }

    [LispFunction("SolteVelDiagrams2Map")]

    public object SoundingsDiagrams2Map(ResultBuffer rb) {
      // 2D variant; both wrappers share SoundingsDiagrams2MapAnyD and differ only in the bIs3d
      // flag.
      return SoundingsDiagrams2MapAnyD(rb, false);
    }
    [LispFunction("SolteVelDiagrams2Map3D")]

    public object SoundingsDiagrams2Map3D(ResultBuffer rb) {
      return SoundingsDiagrams2MapAnyD(rb, true);
    }
    /// <summary>
    /// Shows the diagram dialog and, on OK, lets DataDrawHandler fetch and draw diagrams per
    /// location; returns 1 on OK, otherwise 0.
    /// </summary>
    public object SoundingsDiagrams2MapAnyD(ResultBuffer rb, bool bIs3d) {

      if (!ConnectAndData()) return 0;

      // Project and marking scale start from the last default project and the map scale before the
      // dialog edits them.
      GBL.Dia2MapProject = GBL.DefaultProject;
      GBL.Dia2MapMarkingScale = GBL.MapScale;
      SoundingsDia2Map df = new SoundingsDia2Map(soptDs, projects, bIs3d);

      df.StartPosition = FormStartPosition.CenterParent;

      if (df.ShowDialog() == System.Windows.Forms.DialogResult.OK) {

        //
        // Piirretään jokaiselle paikalle taulukollinen dataa tai ympyradiagrammi. 
        //
        // Tiedot haetaan tietokannasta.

        DataDrawHandler ddh = new DataDrawHandler();

        // GBL is passed by ref, so the handler may replace the shared globals; the second radio
        // button selects the alternate show mode.
        ddh.DrawMapDiagrams(ref GBL, soptDs, bIs3d, df.radioButtonShowMode2.Checked);

        // The project picked in this dialog becomes the default for later functions.
        GBL.DefaultProject = GBL.Dia2MapProject;

        return 1;

      }

      return 0;
    }

    [LispFunction("SolteVelCrossSection")]

    public object SoundingsToCrossSections(ResultBuffer rb) {

      if (!ConnectAndData()) return 0;

      // A project already chosen on the map carries over to the cross-section dialog.
      if (GBL.MapProject != String.Empty) {
        GBL.CrossSectionProject = GBL.MapProject;
      }

      // Each element of the argument list describes one cross section; the dialog receives the
      // same list before the drawing loop reads it.
      ArrayList infolist = vid.listToArrayList(rb);

      CrossSection df = new CrossSection(soptDs, projects);

      df.setInfo(infolist);

      df.StartPosition = FormStartPosition.CenterParent;

      if (df.ShowDialog() == System.Windows.Forms.DialogResult.OK) {

        foreach (ArrayList item in infolist) {

          CrossSectionProperties csp = new CrossSectionProperties();

          // Item layout used here: [2] station value, [3] and [4] map end points, [5] grid origin,
          // [6] height at origin, [7] first argument to the fetch, [8] and [9] X and Y scales.
          Point3d mp1 = (Point3d)item[3];
          csp.MapPt1 = new VidLibNet.Point3d(mp1.X, mp1.Y, mp1.Z);
          Point3d mp2 = (Point3d)item[4];
          csp.MapPt2 = new VidLibNet.Point3d(mp2.X, mp2.Y, mp2.Z);
          Point3d cp = (Point3d)item[5];
          csp.CrossSectionGridOrigin = new VidLibNet.Point3d(cp.X, cp.Y, cp.Z);

          csp.ScaleX = (double)item[8];
          csp.ScaleY = (double)item[9];

          csp.HeightAtOrigin = (double)item[6];
          // Every section uses the marking scale from the CrossSection options, not a per-item
          // value.
          csp.ScaleMarkings = soptDs.CrossSection[0].MarkingScale;

          //
          // Kyyttaa kairaukset ja piirtaa ne.
          //
          FetchAndDrawCrossSectionSoundings((double)item[7], item[2], csp, connectString, GBL.CrossSectionProject, soptDs);
        }

        // When no map project was set yet, the cross-section project is kept as map project for
        // later functions.
        if (GBL.MapProject == string.Empty) {
          GBL.MapProject = GBL.CrossSectionProject;
        }

        // Both the OK path and the cancelled dialog return 1.
        return 1;

      }

      return 1;
    }

    [LispFunction("SolteVelProfile")]

    public object SoundingsToProfile(ResultBuffer rb) {

      if (!ConnectAndData()) return 0;


      // As in the cross-section function, the map project seeds the profile project when it is
      // set.
      if (GBL.MapProject != String.Empty) {
        GBL.ProfileDiagramsProject = GBL.MapProject;
      }

      ArrayList infolist = vid.listToArrayList(rb);
      SoundingsProfile df = new SoundingsProfile(soptDs, projects);
      df.setInfo(infolist);

      df.StartPosition = FormStartPosition.CenterParent;

      if (df.ShowDialog() == System.Windows.Forms.DialogResult.OK) {

        // Only the first item is used: [0] the horizontal geometry id, [1] the diagram corner, [2]
        // height at origin, [3] and [4] scales, [5] marking scale.
        ArrayList first = (ArrayList)infolist[0];
        ObjectId id = (ObjectId)first[0];
        // The geometry object must still exist; a null, invalid or erased id ends the command with
        // 0.
        if (id.IsNull || !id.IsValid || id.IsErased || id.IsEffectivelyErased) {
          MessageBox.Show("Horizontal geometry is missing.");
          return 0;
        }
        VidLibNet.PolyArc opl = SCad.aci.Utility.GetObjectFromId(new AutocadObjectId(id)) as VidLibNet.PolyArc;

        Point3d pt0 = (Point3d)first[1];
        new VidLibNet.Point3d(pt0.X, pt0.Y, pt0.Z);
        double v2 = (double)first[2];
        double v3 = (double)first[3];
        double v4 = (double)first[4];
        double v5 = (double)first[5];

        GBL.ProfileDiagramsCornerX = pt0.X;
        GBL.ProfileDiagramsCornerY = pt0.Y;
        GBL.ProfileDiagramsHeightAtOrigin = Convert.ToDouble(v2);
        // Convert.ToInt32 rounds a double to the nearest integer with ties to even, so 2.5 gives 2
        // and 3.5 gives 4.
        GBL.ProfileDiagramsScaleX = Convert.ToInt32(v3);
        GBL.ProfileDiagramsScaleY = Convert.ToInt32(v4);
        GBL.ProfileDiagramsScaleMarkings = Convert.ToInt32(v5);
        GBL.ProfileDiagramsPolyArc = opl;

        string strSelect =
          "Select projekti, snr, xkoord, ykoord, zkoord " +
          "from so_location where projekti like '" + wildMarksToOracle(GBL.ProfileDiagramsProject) + "'";

        // This overload of DateSubQuery takes the whole options dataset, unlike GetSnrDateLimit
        // used by the map function.
        string datelimit = general.soundingTypes.DateSubQuery(soptDs);

        if (datelimit != "") strSelect += " and " + datelimit;

        string sdoRelateStr = string.Empty;

        // Consecutive vertices closer than 0.01 in XY are merged before the offsets are built.
        opl.RemoveSuccessiveXYDups(0.01);

        // An offset corridor is tried only when every arc radius exceeds the offset on its inner
        // side; otherwise sdoRelateStr stays empty and the rectangle below is used.
        if (chkPolyArcRadius(opl, soptDs.Profile[0].Left, soptDs.Profile[0].Right, drawQueryArea)) {
          try {
            VidLibNet.PolyArc opla = QueryPLArea(opl, soptDs.Profile[0].Left, soptDs.Profile[0].Right, drawQueryArea);
            // The corridor is drawn only when drawing is on and rectangle mode is off, since in
            // rectangle mode the rectangle is drawn instead.
            if (!Pline2QueryArea) {
              if (drawQueryArea) {
                SCad.aci.Renderer.Draw(opla, new RenderSettings());
                SCad.aci.Utility.Redraw();
              }
            }

            sdoRelateStr = general.dbOps.ToSdoRelateString(opla, 1);

          } catch (Exception) {
            vid.WriteMessage("\nVirhetilanne kyselyalueen muodostamisessa.\n");
            sdoRelateStr = string.Empty;
          }
        }

        try {
          // The rectangle is used when the user asked for it or when the corridor could not be
          // built; the two messages tell these cases apart.
          if (Pline2QueryArea || sdoRelateStr == string.Empty) {
            if (!Pline2QueryArea) {
              vid.WriteMessage("\nHakualue tehty suorakulmioksi, jotta haku onnistuisi..\n");
            } else {
              vid.WriteMessage("\nHaku suorakulmion muotoisena alueena..");
            }
            // The larger absolute offset pads every side, so Left 20 and Right -35 give a margin
            // of 35 that covers both sides of the line.
            double threshHoldMargin = Math.Max(Math.Abs(soptDs.Profile[0].Left), Math.Abs(soptDs.Profile[0].Right));
            VidLibNet.PolyArc opla = BoundingBoxCorners(opl, threshHoldMargin);
            if (drawQueryArea) {
              SCad.aci.Renderer.Draw(opla, new RenderSettings());
              SCad.aci.Utility.Redraw();
            }

            sdoRelateStr = general.dbOps.ToSdoRelateString(opla, 1);

          }
        } catch (Exception ex) {
          MessageBox.Show(ex.Message + "\n" + ex.StackTrace, "Virhetilanne kyselyalueen muodostamisessa.");
          return 0;
        }

        // Reached when even the rectangle gave an empty relate string.
        if (sdoRelateStr == string.Empty) {
          vid.WriteMessage("\nHakualuetta ei voitu määrittää.\n");
          return 0;
        }

        strSelect += " and " + sdoRelateStr;
        // Sitten muut kuin sdo ja ympäröivä muuttuja
        strSelect += AddMetadataFilter("");

        DataTable rtable = new DataTable();
        try {
          rtable = general.getDataFromDb.SelectDataTable(strSelect);
        } catch (Exception ex) {
          MessageBox.Show(ex.Message + "\n" + ex.StackTrace, "Virhetilanne spatial kyselyssä");
          return 0;
        }

        if (rtable == null) return 0;

        // Rows are built relative to the deduplicated profile geometry opl.
        List<SoundingsRow> rlist = general.dbOps.SoundingsListProfile(rtable, opl, general.soundingTypes);

        // Scans the found rows for IDs "ke" or "kr" once per instance and sets the flag on the
        // first match.
        if (!keKrWarningShown) {
          for (int i = 0, imax = rlist.Count; i < imax; ++i) {
            SoundingsRow r = rlist[i];
            if (r.ID == "ke" || r.ID == "kr") {
              keKrWarningShown = true;
              break;
            }
          }
        }

        double norf = soptDs.Profile[0].ElevationValue;

        DataDrawHandler ddh = new DataDrawHandler();

        // GBL goes by ref, so the handler may update the shared profile settings.
        ddh.DrawProfileDiagrams(rlist, ref GBL, soptDs);
        SCad.aci.Utility.Redraw();

        // When no map project exists yet, the profile project is kept as the map project.
        if (GBL.MapProject == string.Empty) GBL.MapProject = GBL.ProfileDiagramsProject;

        return 1;
      }

      return 0;
    }

    /// <summary>
    /// Builds one line per row with ID, SymId, coordinates to three decimals, A and B lengths and
    /// table names, and shows them in one message box.
    /// </summary>
    private void DBGshowSoundingsRows(List<SoundingsRow> soundingRows) {
      string ts = String.Empty;
      foreach (SoundingsRow ro in soundingRows) {
        ts +=
          ro.ID + " " + ro.SymId.ToString() + ": " +
          ro.X.ToString("F3") + ";" + ro.Y.ToString("F3") + ";" +
          ro.Z.ToString() + " A=" + ro.Alength.ToString("F3") + " B=" +
          ro.Blength.ToString("F3") + "  " + ro.SoundingsTable + "  " + ro.MeteringsTable + "\n";
      }
      MessageBox.Show(ts);
    }

    [LispFunction("SolteVelPolyline")]

    public object SoundingToPolyline(ResultBuffer rb) {

      if (!ConnectAndData()) return 0;

      GBL.PlineDiagramsProject = GBL.DefaultProject;

      // The dialog fills the polyline settings in GBL that are read below (PlineDiagramsParc,
      // Left, Right, corner, ID).
      PlineDiagrams df = new PlineDiagrams(soptDs, projects);

      df.StartPosition = FormStartPosition.CenterParent;

      // On cancel the temporary geometry on layer TMPPLSECTION is erased and 0 is returned.
      if (df.ShowDialog() != System.Windows.Forms.DialogResult.OK) {
        SCad.aci.Utility.EraseFromLayer("TMPPLSECTION");
        return 0;
      }


      // The prompt offers the last corner as default; Cancel keeps that stored corner and
      // continues, any other non-OK status returns 0.
      Autodesk.AutoCAD.EditorInput.PromptPointResult ppr = SCad.GetPoint("\nOsoita asteikon vasen alakulma <(" + GBL.PlineDiagramsCornerX.ToString("F3", NfiAcad) + "," + GBL.PlineDiagramsCornerY.ToString("F3", NfiAcad) + ")>: ", new Point3d(GBL.PlineDiagramsCornerX, GBL.PlineDiagramsCornerY, 0.0));
      if (ppr.Status == PromptStatus.OK) {
        Point3d ptres = ppr.Value;
        // Picked coordinates are rounded to three decimals before being stored for the next run.
        GBL.PlineDiagramsCornerX = Math.Round(ptres.X, 3);
        GBL.PlineDiagramsCornerY = Math.Round(ptres.Y, 3);
      } else if (ppr.Status != PromptStatus.Cancel) return 0;

      GBL.DefaultProject = GBL.PlineDiagramsProject;

      RenderSettings rs = new RenderSettings();
      rs.Layer = "G01791PL";

      // The first and last vertices and the tangent directions at length 0 and at full length give
      // positions and rotations for the start and end blocks.
      int vertexCount = GBL.PlineDiagramsParc.Count;

      VidLibNet.Point3d pt3d0 = GBL.PlineDiagramsParc.GetVertexAt(0);
      VidLibNet.Point3d pt3dLast = GBL.PlineDiagramsParc.GetVertexAt(vertexCount - 1);

      VidLibNet.Point3d poly_sdir = GBL.PlineDiagramsParc.GetTangentVectorAtDist(0.0);
      // Atan2 turns the tangent vector into a rotation angle in radians, so a direction of (0,1)
      // gives π/2.
      double polysangle = Math.Atan2(poly_sdir.Y, poly_sdir.X);
      VidLibNet.Point3d poly_edir = GBL.PlineDiagramsParc.GetTangentVectorAtDist(GBL.PlineDiagramsParc.GeomLength);
      double polyeangle = Math.Atan2(poly_edir.Y, poly_edir.X);

      string bpSymPath = Path.Combine(Globals.SymbolPath, "1791PL." + GBL.SymbolExtension);

      // piirretään aloitus ja lopetusmerkit

      rs.Layer = "G01791PL";

      // Block scale follows the map scale: MapScale 2000 gives a factor of 2.0.
      double plsymscale = GBL.MapScale / 1000.0;
      Attributes attr = new GARNOTRO.Base.Drawing.Attributes();
      // The same attribute set, with NIMI holding the section ID, is given to both blocks.
      attr.Add("NIMI", GBL.PlineDiagramsID);

      SCad.aci.Utility.InsertBlock(pt3d0, bpSymPath, plsymscale, plsymscale, polysangle, rs.Layer, attr);

      // The end block 1792PL goes on its own layer G01792PL with the end tangent angle.
      bpSymPath = Path.Combine(Globals.SymbolPath, "1792PL." + GBL.SymbolExtension);
      rs.Layer = "G01792PL";
      SCad.aci.Utility.InsertBlock(pt3dLast, bpSymPath, plsymscale, plsymscale, polyeangle, rs.Layer, attr);

      string strSelect =
        "Select projekti, snr, xkoord, ykoord, zkoord " +
          "from so_location where projekti like '" + wildMarksToOracle(GBL.PlineDiagramsProject) + "'";

      string datelimit = general.soundingTypes.DateSubQuery(soptDs);
      if (datelimit != "") strSelect += " and " + datelimit;

      // Same 0.01 XY deduplication as in the profile function, applied to the shared GBL polyline.
      GBL.PlineDiagramsParc.RemoveSuccessiveXYDups(0.01);

      string sdoRelateStr = string.Empty;

      // Same corridor-or-rectangle choice as in SoundingsToProfile, using the polyline's own left
      // and right offsets.
      if (chkPolyArcRadius(GBL.PlineDiagramsParc, GBL.PlineDiagramsLeft, GBL.PlineDiagramsRight, drawQueryArea)) {
        try {
          VidLibNet.PolyArc plar = QueryPLArea(GBL.PlineDiagramsParc, GBL.PlineDiagramsLeft, GBL.PlineDiagramsRight, drawQueryArea);
          if (!Pline2QueryArea) {
            if (drawQueryArea) {
              SCad.aci.Renderer.Draw(plar, new RenderSettings());
              SCad.aci.Utility.Redraw();
            }
          }

          sdoRelateStr = general.dbOps.ToSdoRelateString(plar,1);

        } catch (Exception) {
          vid.WriteMessage("\nVirhetilanne kyselyalueen muodostamisessa.\n");
          sdoRelateStr = string.Empty;
        }
      }

      try {
        if (Pline2QueryArea || sdoRelateStr == string.Empty) {
          if (!Pline2QueryArea) {
            vid.WriteMessage("\nHakualue suorakulmioksi, jotta haku onnistuisi..\n");
          } else {
            vid.WriteMessage("\nHakualue asetettu suorakulmioksi..\n");
          }
          // Example: Left 15 and Right -40 pad the bounding rectangle by 40 on every side.
          double threshHoldMargin = Math.Max(Math.Abs(GBL.PlineDiagramsLeft), Math.Abs(GBL.PlineDiagramsRight));
          VidLibNet.PolyArc plar = BoundingBoxCorners(GBL.PlineDiagramsParc, threshHoldMargin);
          if (drawQueryArea) {
            SCad.aci.Renderer.Draw(plar, new RenderSettings());
            SCad.aci.Utility.Redraw();
          }

          sdoRelateStr = general.dbOps.ToSdoRelateString(plar,1);

        }
      } catch (Exception ex) {
        MessageBox.Show(ex.Message + "\n" + ex.StackTrace, "Virhetilanne kyselyalueen muodostamisessa.");
        return 0;
      }

      if (sdoRelateStr == string.Empty) {
        vid.WriteMessage("\nHakualuetta ei voitu määrittää.\n");
        return 0;
      }

      strSelect += " and " + sdoRelateStr;
      // Sitten muut kuin sdo ja ympäröivä muuttuja
      strSelect += AddMetadataFilter("");

      DataTable rtable = new DataTable();
      try {
        rtable = general.getDataFromDb.SelectDataTable(strSelect);
      } catch (Exception ex) {
        MessageBox.Show(ex.Message + "\n" + ex.StackTrace, "Virhetilanne spatial kyselyssä");
        return 0;
      }

      if (rtable == null) return 0;

      // With automatic elevation limits and no soundings found, the message is written and 0 is
      // returned before any drawing.
      if (rtable.Rows.Count < 1 && GBL.PlineDiagramsDefaultElevations) {
        vid.WriteMessage("\nAutomaattisilla korkeusrajoilla ei piirretty pohjaa, koska kairauksia ei löytynyt.\n");
        return 0;
      }

      // Unlike the profile case, the rows are built without the polyline argument.
      List<SoundingsRow> rlist = general.dbOps.SoundingsListPline(rtable, general.soundingTypes);

      keKrWarningShown = true;
      if (!keKrWarningShown) {
        for (int i = 0, imax = rlist.Count; i < imax; ++i) {
          SoundingsRow r = rlist[i];
          if (r.ID == "ke" || r.ID == "kr") {
            keKrWarningShown = true;
            MessageBox.Show("Kallionäytekairaus murtoviivaleikkauksessa piirretään pystysuoraan.\nOikeat kulmat saat tekemällä murtoviivan suuntaisen leikkauksen.", "Huomautus");
            break;
          }
        }
      }

      DataDrawHandler ddh = new DataDrawHandler();

      // Draws the polyline section diagrams; GBL goes by ref.
      ddh.DrawPolyLineDiagrams(rlist, ref GBL, soptDs);

      try {
        // Terrain-model interpolation runs only when the option is on; its errors are shown but
        // the command still returns 1.
        if (soptDs.AddedCommon[0].TerrainModelInterpolation) SoundingsPlineInterpolate();
      } catch (Exception ex) { MessageBox.Show(ex.Message); }

      return 1;
    }

    /// <summary>
    /// Widens the running bounds so they include p; the caller seeds them with the first vertex.
    /// </summary>
    private void defineLimits(VidLibNet.Point3d p, ref double xmin, ref double ymin, ref double xmax, ref double ymax) {
      xmin = Math.Min(xmin, p.X);
      xmax = Math.Max(xmax, p.X);
      ymin = Math.Min(ymin, p.Y);
      ymax = Math.Max(ymax, p.Y);
    }
    /// <summary>
    /// Computes the XY bounding box of a PolyArc, including arc bulges, and returns it as a closed
    /// five-point rectangle grown by addedSize on every side.
    /// </summary>
    private VidLibNet.PolyArc BoundingBoxCorners(VidLibNet.PolyArc parc, double addedSize = 0.0) {
      VidLibNet.PolyLine res = new VidLibNet.PolyLine();
      double xmin, xmax, ymin, ymax;
      VidLibNet.Point3d p0 = parc.GetVertexAt(0);
      xmin = p0.X;
      xmax = xmin;
      ymin = p0.Y;
      ymax = ymin;

      double tol = 1e-1;

      // Visits segments 0 to Count-2, each starting at vertex i.
      for (int i = 0; i < parc.Count - 1; ++i) {
        // Segments with a bulge above 1e-6 are arcs; their extent can exceed their end points.
        if (Math.Abs(parc.BulgeAt((uint)i)) > 1e-6) // aa's sailyttaa tuplavertexin
        {
          VidLibNet.Arc arc = parc.ArcAt((uint)i);

          VidLibNet.Point3d cp = arc.Center;
          double radi = arc.Radius;
          arc.StartAngle.CompareTo(0.0);
          arc.EndAngle.CompareTo(0.0);

          defineLimits(arc.Point1, ref xmin, ref ymin, ref xmax, ref ymax);
          defineLimits(arc.Point2, ref xmin, ref ymin, ref xmax, ref ymax);

          // A horizontal line through the centre, 0.1 longer than the diameter on each side,
          // crosses the arc at its leftmost and rightmost points where those lie on the arc.
          VidLibNet.Point3d[] crossings = arc.Crossing(new VidLibNet.Line(new VidLibNet.Point3d(cp.X - radi - tol, cp.Y, cp.Z), new VidLibNet.Point3d(cp.X + radi + tol, cp.Y, cp.Z)));
          for (int j = 0; j < crossings.Length; ++j) {
            VidLibNet.Point3d p = crossings[j];
            defineLimits(p, ref xmin, ref ymin, ref xmax, ref ymax);
          }

          // The vertical line through the centre likewise finds the arc's lowest and highest
          // points, if the arc covers them.
          VidLibNet.Point3d[] crossing2 = arc.Crossing(new VidLibNet.Line(new VidLibNet.Point3d(cp.X, cp.Y - radi - tol, cp.Z), new VidLibNet.Point3d(cp.X, cp.Y + radi + tol, cp.Z)));
          for (int j = 0; j < crossing2.Length; ++j) {
            VidLibNet.Point3d p = crossing2[j];
            defineLimits(p, ref xmin, ref ymin, ref xmax, ref ymax);
          }
        } else {
          // Straight segments only need their two end points.
          VidLibNet.Line l = parc.GetLineAt(i);

          defineLimits(l.Point1, ref xmin, ref ymin, ref xmax, ref ymax);
          defineLimits(l.Point2, ref xmin, ref ymin, ref xmax, ref ymax);
        }
      }

      // Example: bounds x 0..100 and y 0..50 with addedSize 35 give corners (-35,-35), (135,-35),
      // (135,85), (-35,85), then the first corner again to close the ring.
      res.Append(new VidLibNet.Point3d(xmin - addedSize, ymin - addedSize, 0.0));
      res.Append(new VidLibNet.Point3d(xmax + addedSize, ymin - addedSize, 0.0));
      res.Append(new VidLibNet.Point3d(xmax + addedSize, ymax + addedSize, 0.0));
      res.Append(new VidLibNet.Point3d(xmin - addedSize, ymax + addedSize, 0.0));
      res.Append(new VidLibNet.Point3d(xmin - addedSize, ymin - addedSize, 0.0));

      return new VidLibNet.PolyArc(res);
    }

    [LispFunction("SolteVelSection")]

    public object SoundingToSection(ResultBuffer rb) {

      // Same pattern as the other section functions: connect, run the dialog, ask for the diagram
      // corner, draw the markers, query and draw.
      if (!ConnectAndData()) return 0;

      GBL.LineDiagramsProject = GBL.DefaultProject;

      SoundingsSection df = new SoundingsSection(soptDs, projects);

      df.StartPosition = FormStartPosition.CenterParent;

      // Cancel erases temporary geometry on TMPSECTION and returns 0.
      if (df.ShowDialog() != System.Windows.Forms.DialogResult.OK) {
        SCad.aci.Utility.EraseFromLayer("TMPSECTION");
        return 0;
      }

      GBL.DefaultProject = GBL.LineDiagramsProject;

      bool orthoBefore = false;
      Database db = AcadApp.DocumentManager.MdiActiveDocument.Database;

      // Ortho mode is switched off for the corner prompt and restored to its previous state right
      // after it.
      if (db.Orthomode) {
        orthoBefore = true;
        db.Orthomode = false;
      }

      PromptPointResult ppr = SCad.GetPoint("\nOsoita asteikon vasen alakulma <(" +
                               GBL.LineDiagramsCornerX.ToString("F3", NfiAcad) + "," +
                               GBL.LineDiagramsCornerY.ToString("F3", NfiAcad) + ")>: ", new Point3d(GBL.LineDiagramsCornerX, GBL.LineDiagramsCornerY, 0.0));

      db.Orthomode = orthoBefore;

      // The temporary section geometry is erased once the prompt is done, whatever its status.
      SCad.aci.Utility.EraseFromLayer("TMPSECTION");

      // As in the polyline function, Cancel keeps the stored corner and continues; other non-OK
      // statuses return 0.
      if (ppr.Status == PromptStatus.OK) {
        Point3d ptres = ppr.Value;
        GBL.LineDiagramsCornerX = Math.Round(ptres.X, 3);
        GBL.LineDiagramsCornerY = Math.Round(ptres.Y, 3);
      } else if (ppr.Status != PromptStatus.Cancel) return 0;

      RenderSettings rs = new RenderSettings();
      rs.Layer = "G01791";
      VidLibNet.Point3d startPoint = GBL.LineDiagramsSectionLine.Point1;
      VidLibNet.Point3d endPoint = GBL.LineDiagramsSectionLine.Point2;
      VidLibNet.Line res_sections = new VidLibNet.Line(startPoint, endPoint);
      // The section line itself is drawn on layer G01791 before the end blocks.
      SCad.aci.Renderer.Draw(res_sections, rs);

      //
      // Piirretään alku ja lopetussymbolit viivalle
      //

      string bpSymPath = Path.Combine(Globals.SymbolPath, "1791." + GBL.SymbolExtension);

      rs.Layer = "G01791";

      // Block scale is MapScale / 1000, and both end blocks use the line's angle, so the end block
      // 1792 is not turned around.
      double symscale = GBL.MapScale / 1000.0;
      var angle = res_sections.Angle;
      Attributes attr = new GARNOTRO.Base.Drawing.Attributes();
      attr.Add("NIMI", GBL.LineDiagramsID);
      SCad.aci.Utility.InsertBlock(res_sections.Point1, bpSymPath, symscale, symscale, angle, rs.Layer, attr);

      bpSymPath = Path.Combine(Globals.SymbolPath, "1792." + GBL.SymbolExtension);
      rs.Layer = "G01792";
      SCad.aci.Utility.InsertBlock(res_sections.Point2, bpSymPath, symscale, symscale, angle, rs.Layer, attr);

      // Right is passed as the backward width and Left as the forward width of the rectangle
      // around the section line.
      VidLibNet.PolyArc iPlArc = QueryCSArea(new VidLibNet.Point3d(startPoint.X, startPoint.Y, 0.0),
                            new VidLibNet.Point3d(endPoint.X, endPoint.Y, 0.0),
                            GBL.LineDiagramsRight,
                            GBL.LineDiagramsLeft);


      string strSelect =
        "Select projekti, snr, xkoord, ykoord, zkoord " +
          "from so_location where projekti like '" + wildMarksToOracle(GBL.LineDiagramsProject) + "'";

      string datelimit = general.soundingTypes.DateSubQuery(soptDs);
      if (datelimit != "") strSelect += " and " + datelimit;

      // The " and " is added before the relate string is known; an empty relate string returns 0
      // before the query runs.
      strSelect += " and ";

      string sdoRelateStr = general.dbOps.ToSdoRelateString(iPlArc, 2);

      if (sdoRelateStr == string.Empty) { return 0; }

      strSelect += sdoRelateStr;
      strSelect += AddMetadataFilter("");

      DataTable rtable = new DataTable();
      try {
        rtable = general.getDataFromDb.SelectDataTable(strSelect);
      } catch (Exception ex) {
        MessageBox.Show(ex.Message + "\n" + ex.StackTrace, "Virhetilanne tietokantakyselyssä");
        return 0;
      }

      if (rtable == null) return false;

      // As in the polyline function, automatic elevation limits with no soundings stop before
      // drawing.
      if (rtable.Rows.Count < 1 && GBL.LineDiagramsDefaultElevations) {
        vid.WriteMessage("\nAutomaattisilla korkeusrajoilla ei piirretty pohjaa, koska kairauksia ei löytynyt.\n");
        return 0;
      }

      // End points are flattened to z = 0 before the rows are related to the section line.
      List<SoundingsRow> rlist = general.dbOps.SoundingsListCS(rtable, new VidLibNet.Point3d(startPoint.X, startPoint.Y, 0.0), new VidLibNet.Point3d(endPoint.X, endPoint.Y, 0.0), general.soundingTypes);

      DataDrawHandler ddh = new DataDrawHandler();
      ddh.DrawLineDiagrams(rlist, ref GBL, soptDs);

      try {
        // Interpolation errors are shown but do not change the return value of 1.
        if (soptDs.AddedCommon[0].TerrainModelInterpolation) SoundingsLineInterpolate();
      } catch (Exception ex) { MessageBox.Show(ex.Message); }

      return 1;
    }

    [LispFunction("SolteVelPoint")]

    public object SoundingToPoint(ResultBuffer rb) {

      if (!ConnectAndData()) return 0;

      // Shows the point dialog, asks where to place the diagram and queries soundings within a
      // circle around GBL.PointLocationX/Y.
      GBL.PointDiagramsProject = GBL.DefaultProject;

      SoundingsPoint df = new SoundingsPoint(soptDs, projects);

      df.StartPosition = FormStartPosition.CenterParent;

      if (df.ShowDialog() != System.Windows.Forms.DialogResult.OK) {
        return 0;
      }

      // The picked point only sets where the diagram goes; the search circle uses PointLocationX/Y
      // set elsewhere.
      PromptPointResult ppr = SCad.GetPoint("\nOsoita diagrammin paikka (" + GBL.PointDiagramsCornerX.ToString("F3", NfiAcad) + "," +
                                                                              GBL.PointDiagramsCornerY.ToString("F3", NfiAcad) + "): ", new Point3d(GBL.PointDiagramsCornerX, GBL.PointDiagramsCornerY, 0.0));
      if (ppr.Status == PromptStatus.OK) {
        Point3d ptres = ppr.Value;
        GBL.PointDiagramsCornerX = Math.Round(ptres.X, 3);
        GBL.PointDiagramsCornerY = Math.Round(ptres.Y, 3);
      } else if (ppr.Status != PromptStatus.Cancel) return 0;

      GBL.DefaultProject = GBL.PointDiagramsProject;

      // The two ends of a horizontal diameter: radius 5 around (100,200) gives (95,200) and
      // (105,200).
      VidLibNet.Point3d p3d1 = new VidLibNet.Point3d(GBL.PointLocationX - GBL.PointDiagramsSelectRadius, GBL.PointLocationY, 0.0);
      VidLibNet.Point3d p3d2 = new VidLibNet.Point3d(GBL.PointLocationX + GBL.PointDiagramsSelectRadius, GBL.PointLocationY, 0.0);

      // Two half-circle arcs in opposite directions over the same diameter are merged into one
      // closed circular PolyArc.
      VidLibNet.Arc myarc1 = new VidLibNet.Arc(GBL.PointDiagramsSelectRadius, new VidLibNet.Line(p3d1, p3d2));
      VidLibNet.Arc myarc2 = new VidLibNet.Arc(GBL.PointDiagramsSelectRadius, new VidLibNet.Line(p3d2, p3d1));

      VidLibNet.PolyArc iPlArc = new VidLibNet.PolyArc(myarc1);
      iPlArc.Merge(myarc2, true);

      string strSelect =
        "Select projekti, snr, xkoord, ykoord, zkoord " +
          "from so_location where projekti like '" + wildMarksToOracle(GBL.PointDiagramsProject) + "'";

      string datelimit = general.soundingTypes.DateSubQuery(soptDs);
      if (datelimit != "") strSelect += " and " + datelimit;

      // Mode 2 is passed here, as for the map and section rectangles.
      string sdoRelateStr = general.dbOps.ToSdoRelateString(iPlArc, 2);

      if (sdoRelateStr == string.Empty) { return 0; }

      strSelect += " and " + sdoRelateStr;
      strSelect += AddMetadataFilter("");

      DataTable rtable = new DataTable();
      try {
        rtable = general.getDataFromDb.SelectDataTable(strSelect);
      } catch (Exception ex) {
        MessageBox.Show(ex.Message + "\n" + ex.StackTrace, "Virhetilanne tietokantakyselyssä");
        return 0;
      }

      if (rtable == null) return 0;

      List<SoundingsRow> rlist = general.dbOps.SoundingsListPoint(rtable, general.soundingTypes);

      DataDrawHandler ddh = new DataDrawHandler();
      ddh.DrawPointDiagrams(rlist, ref GBL, soptDs);

      return 1;
    }

    [LispFunction("SolteVelSheets")]

    public object SoundingsToSheet(ResultBuffer rb) {

      if (!ConnectAndData()) return 0;

      // Draws sheets for soundings chosen either by area query or from rows already stored in
      // GBL.SheetSoundingsRows.
      GBL.SheetProject = GBL.DefaultProject;

      SoundingsSheet df = new SoundingsSheet(soptDs, projects);

      df.StartPosition = FormStartPosition.CenterParent;

      if (df.ShowDialog() != System.Windows.Forms.DialogResult.OK) {
        return 0;
      }

      // Same corner prompt rules as the other functions: Cancel keeps the stored corner, other
      // non-OK statuses return 0.
      PromptPointResult ppr = SCad.GetPoint("\nOsoita 1. lomakkeen vasen alakulma (" + GBL.SheetCornerX.ToString("F3", NfiAcad) + "," +
                                                                                                    GBL.SheetCornerY.ToString("F3", NfiAcad) + "): ", new Point3d(GBL.SheetCornerX, GBL.SheetCornerY, 0.0));
      if (ppr.Status == PromptStatus.OK) {
        Point3d ptres = ppr.Value;
        GBL.SheetCornerX = Math.Round(ptres.X, 3);
        GBL.SheetCornerY = Math.Round(ptres.Y, 3);
      } else if (ppr.Status != PromptStatus.Cancel) return 0;

      GBL.DefaultProject = GBL.SheetProject;
      List<SoundingsRow> rlist = new List<SoundingsRow>();
      // Method 1 queries soundings inside GBL.SheetPolyArc; any other method uses the preselected
      // rows and returns 0 when there are none.
      if (GBL.SheetMethod == 1) {

        string strSelect =
        "Select projekti, snr, xkoord, ykoord, zkoord " +
          "from so_location where projekti like '" + wildMarksToOracle(GBL.SheetProject) + "'";

        string datelimit = general.soundingTypes.DateSubQuery(soptDs);
        if (datelimit != "") strSelect += " and " + datelimit;

        //Tehdään halutusta alueesta query_relate:n tarvitsema parametri

        string sdoRelateStr = general.dbOps.ToSdoRelateString(GBL.SheetPolyArc, 2);
        // An empty relate string for the sheet area ends the function with 0.
        if (sdoRelateStr == string.Empty) { return 0; }

        strSelect += " and " + sdoRelateStr;
        strSelect += AddMetadataFilter("");

        DataTable rtable = new DataTable();
        try {
          rtable = general.getDataFromDb.SelectDataTable(strSelect);
        } catch (Exception ex) {
          MessageBox.Show(ex.Message + "\n" + ex.StackTrace, "Virhetilanne tietokantakyselyssä");
          return 0;
        }

        if (rtable == null) return 0;

        // Called without zooming and with a throwaway bounds array and an empty work filter, since
        // only the row list is needed.
        rlist = general.dbOps.SoundingsListMap(rtable, general.soundingTypes, false, new double[4], "", wildMarksToOracle(GBL.SheetProject));
      } else {
        if (GBL.SheetSoundingsRows.Count < 1) { return 0; }
        rlist = GBL.SheetSoundingsRows;
      }

      // Only rows whose ID is a checked column of the SoundingsType options are kept; with no
      // types checked nothing is drawn but 1 is still returned.
      List<string> selectedTypes = SoundingTypeFilter;
      if (rlist.Count > 0) {
        var filteredList = rlist.Where(x => selectedTypes.Contains(x.ID)).ToList();
        SnrSorterClass snrSorter = new SnrSorterClass();
        // Sheets are produced in Snr order.
        filteredList.Sort(snrSorter);

        SCad.SheetActions(filteredList, ref GBL, soptDs);

        SCad.aci.Utility.Redraw();

      }

      return 1;
    }

    /// <summary>
    /// Queries soundings inside the rectangle around one cross-section line and draws them; returns
    /// false when the area, query or result is unusable, otherwise true.
    /// </summary>
    private bool FetchAndDrawCrossSectionSoundings(double yr, object paalu, Cyvovo.Beldalio.SolteVel.Common.CrossSectionProperties csp, string connectstring, string kairproj, Cyvovo.Beldalio.SolteVel.Common.NpSOptionsDs soptDs) {

      //
      // tähän tarvitaan siis leikkauspisteiden ja kyselyalueen laskenta
      //

      VidLibNet.PolyArc iPlArc = QueryCSArea(csp.MapPt1,
                            csp.MapPt2,
                            soptDs.CrossSection[0].Backward,
                            soptDs.CrossSection[0].Forward);

      // Sijainti tietokannasta..
      string strSelect =
        "Select projekti, snr, xkoord, ykoord, zkoord " +
          "from so_location where projekti like '" + wildMarksToOracle(GBL.CrossSectionProject) + "' ";

      // The project filter in the query is GBL.CrossSectionProject, and the date limit uses the
      // options overload of DateSubQuery.
      string datelimit = general.soundingTypes.DateSubQuery(soptDs);
      if (datelimit != "") strSelect += " and " + datelimit;

      strSelect += " and ";

      //Tehdään halutusta alueesta query_relate:n tarvitsema parametri

      string sdoRelateStr = general.dbOps.ToSdoRelateString(iPlArc, 2);

      if (sdoRelateStr == string.Empty) { return false; }

      strSelect += sdoRelateStr;
      strSelect += AddMetadataFilter("");

      DataTable rtable = new DataTable();
      try {
        rtable = general.getDataFromDb.SelectDataTable(strSelect);
      } catch (Exception ex) {
        MessageBox.Show(ex.Message + "\n" + ex.StackTrace, "Virhetilanne spatial kyselyssä");
        return false;
      }

      if (rtable == null) return false;

      // Rows are related to the section's map end points.
      List<SoundingsRow> rlist = general.dbOps.SoundingsListCS(rtable,
                           csp.MapPt1,
                           csp.MapPt2, general.soundingTypes);

      // Only a double station value is passed on; any other object gives a null station.
      double? paaluNum = default(double?);
      if (paalu is double) paaluNum = (double)paalu;

      DataDrawHandler ddh = new DataDrawHandler();
      ddh.DrawCrossSectionDiagrams(rlist, ref GBL, csp, soptDs, paaluNum);

      return true;
    }

    /// <summary>
    /// Builds a corridor around parc from straight-line offsets: curves are first split into chords
    /// at half the step, each side is offset by its width plus step and then simplified with
    /// tolerance 0.75 × step.
    /// </summary>
    private VidLibNet.PolyArc QueryPLAreaSimplified(VidLibNet.PolyArc parc, double left, double right, bool draw, double step) {
      double accuracy = 1000.0;
      VidLibNet.PolyArc pASplitLeft = new VidLibNet.PolyArc();
      VidLibNet.PolyArc pASplitRight = new VidLibNet.PolyArc();

      if (parc.HasCurves) {
        // Example: step 2 splits curves every 1.0 unit; with left 10 the left offset distance is
        // 12 and the simplify tolerance 1.5.
        VidLibNet.PolyLine pl = parc.Split(step / 2.0, false);
        VidLibNet.PolyLine plOffsetLeft = pl.Offset(left + step);
        VidLibNet.PolyLine plOffsetRight = pl.Offset(-right - step);

        plOffsetLeft.Simplify(step * 0.75, accuracy);
        plOffsetRight.Simplify(step * 0.75, accuracy);

        pASplitLeft = new VidLibNet.PolyArc(plOffsetLeft);
        pASplitRight = new VidLibNet.PolyArc(plOffsetRight);
      } else {
        // Without curves the vertices are copied straight into a PolyLine before offsetting.
        VidLibNet.PolyLine pl = new VidLibNet.PolyLine();
        for (int i = 0; i < parc.Count; ++i) {
          pl.Append(parc.GetVertexAt(i));
        }
        VidLibNet.PolyLine plOffsetLeft = pl.Offset(left + step);
        VidLibNet.PolyLine plOffsetRight = pl.Offset(-right - step);

        plOffsetLeft.Simplify(step * 0.75, accuracy);
        plOffsetRight.Simplify(step * 0.75, accuracy);

        pASplitLeft = new VidLibNet.PolyArc(plOffsetLeft);
        pASplitRight = new VidLibNet.PolyArc(plOffsetRight);
      }

      // Reversing the right side lets the merged ring run out along the left offset and back along
      // the right one.
      pASplitRight.Reverse();

      pASplitLeft.Merge(pASplitRight, false);
      pASplitLeft.MakeClosed();

      if (draw) {
        SCad.aci.Renderer.Draw(pASplitLeft, new RenderSettings());
        SCad.aci.Utility.Redraw();
      }

      return pASplitLeft;
    }

    /// <summary>
    /// Returns true only when every arc of parc has a radius larger than the offset on its inner
    /// side, so the offset corridor can be built; otherwise it writes which side failed and returns
    /// false.
    /// </summary>
    private bool chkPolyArcRadius(VidLibNet.PolyArc parc, double left, double right, bool draw) {

      try {

        for (int i = 0, imax = parc.Count; i < imax; ++i) {
          // Bulges with magnitude up to 0.00001 are treated as straight segments and skipped.
          double b = parc.BulgeAt((uint)i);
          if (Math.Abs(b) > 0.00001) {
            VidLibNet.Arc a = parc.ArcAt((uint)i);
            double r = a.Radius;
            // A negative bulge is a clockwise arc whose centre lies to the right, so its radius is
            // compared with the right offset; a positive bulge is compared with the left offset.
            if (b < 0.0) {
              // Example: radius 30 with a right offset of 40 fails, the message is written and the
              // caller falls back to a rectangle search.
              if (r > right) {
                continue;
              }
              vid.WriteMessage("\nOffset oikealle = " + right.ToString("F2", NfiAcad) + " metriä, kaaren säde oikealle = " + r.ToString("F3", NfiAcad) + "\nsiksi suorakulmiohaku tietokannasta.");
              return false;
            }
            if (r > left) {
              continue;
            }
            vid.WriteMessage("\nOffset vasemmalle = " + left.ToString("F2", NfiAcad) + " metriä, kaaren säde vasemmalle = " + r.ToString("F3", NfiAcad) + "\nsiksi suorakulmiohaku tietokannasta.");
            return false;
          }
        }

      } catch (Exception ex) {
        // Any exception while reading arcs also returns false, which sends the caller to the
        // rectangle search.
        MessageBox.Show(ex.Message + "\n" + ex.StackTrace, "Odottamaton virhe");
        return false;
      }

      return true;
    }

    /// <summary>
    /// Builds the search corridor by offsetting parc by left on one side and by -right on the
    /// other, then joining them into one closed ring.
    /// </summary>
    private VidLibNet.PolyArc QueryPLArea(VidLibNet.PolyArc parc, double left, double right, bool draw) {

      VidLibNet.PolyArc pASplitLeft = new VidLibNet.PolyArc();
      VidLibNet.PolyArc pASplitRight = new VidLibNet.PolyArc();


      pASplitLeft = parc.Offset(left);
      pASplitRight = parc.Offset(-right);

      // The right offset is reversed so the merged outline runs along the left side and returns
      // along the right side without crossing itself.
      pASplitRight.Reverse();

      pASplitLeft.Merge(pASplitRight, false);
      pASplitLeft.MakeClosed();

      return pASplitLeft;
    }

    /// <summary>
    /// Returns a closed rectangle along the segment p1→p2, extending backward on one side and
    /// forward on the other.
    /// </summary>
    private VidLibNet.PolyArc QueryCSArea(VidLibNet.Point3d p1, VidLibNet.Point3d p2,
                               double backward, double forward) {

      double opstrangle = p1.Angle(p2);
      double distance = p1.DistanceToXY(p2);
      // The corner angles are a quarter turn clockwise (backward side) and counter-clockwise
      // (forward side) from the direction p1→p2.
      double opleftangle = opstrangle - Math.PI / 2.0;
      double oprightangle = opstrangle + Math.PI / 2.0;

      VidLibNet.PolyLine res = new VidLibNet.PolyLine();

      res.Append(new VidLibNet.Point3d(p1, backward, opleftangle, 0.0));
      res.Append(new VidLibNet.Point3d(p2, backward, opleftangle, 0.0));
      res.Append(new VidLibNet.Point3d(p2, forward, oprightangle, 0.0));
      res.Append(new VidLibNet.Point3d(p1, forward, oprightangle, 0.0));
      // The fifth point repeats the first corner so the ring is closed.
      res.Append(new VidLibNet.Point3d(p1, backward, opleftangle, 0.0));

      return new VidLibNet.PolyArc(res);
    }

    /// <summary>
    /// Builds a closed axis-aligned rectangle at z = 0 from two opposite corners; the first corner
    /// is repeated as the fifth point.
    /// </summary>
    private VidLibNet.PolyArc QueryMapArea(VidLibNet.Point3d p1, VidLibNet.Point3d p2) {

      VidLibNet.PolyArc iPlArc = new VidLibNet.PolyArc();

      VidLibNet.PolyLine clr = new VidLibNet.PolyLine();
      clr.Append(new VidLibNet.Point3d(p1.X, p1.Y, 0.0));
      clr.Append(new VidLibNet.Point3d(p2.X, p1.Y, 0.0));
      clr.Append(new VidLibNet.Point3d(p2.X, p2.Y, 0.0));
      clr.Append(new VidLibNet.Point3d(p1.X, p2.Y, 0.0));
      clr.Append(new VidLibNet.Point3d(p1.X, p1.Y, 0.0));
      iPlArc = new VidLibNet.PolyArc(clr);

      return iPlArc;
    }

    private bool CheckDbVersion(bool useOSAuthentication) {

      // Set to true first, so any failure below leaves it true and the next ConnectAndData retries
      // the connection and check.
      dbVersionNotChecked = true;

      bool cdbError = false;

      solteVelDbVersion = general.dbOps.CheckDataBaseVersion("SOLTEVEL", "18.00.16", "", useOSAuthentication, ref cdbError);

      // The error flag is filled by reference inside CheckDataBaseVersion; when set, nothing is
      // printed and false is returned.
      if (cdbError) return false;

      vid.WriteMessage("Tietokannan versio: SOLTEVEL - " + solteVelDbVersion + "\n");

      dbVersionNotChecked = false;

      return true;
    }

    private void GetProjects() {

      try {

        // The sounding-type selector is rebuilt for the current connection before any lists are
        // loaded.
        general.soundingTypes = new SoundingTypeSelector(npsOl);

        projects.Clear();
        DataTable tmptable = new DataTable();
        try {
          tmptable = general.getDataFromDb.SelectDataTable("Select projtunnus from so_project order by projtunnus");
        } catch (Exception ex) {
          MessageBox.Show(ex.Message + "\n" + ex.StackTrace, "Virhetilanne spatial kyselyssä");
          return;
        }
        // A failed, null or empty project query returns early, leaving the metadata and work lists
        // as they were.
        if (tmptable == null) return;
        if (tmptable.Rows.Count < 1) return;
        for (int i = 0; i < tmptable.Rows.Count; ++i) {
          projects.Add(tmptable.Rows[i][0].ToString());
        }

        metadatas.Clear();

        DataTable metatable = new DataTable();
        metatable = general.getDataFromDb.SelectDataTable("Select metatunnus from so_metadata order by metatunnus");

        // A null metadata table just leaves the metadata list empty.
        if (metatable != null) {
          foreach (DataRow row in metatable.Rows) {
            metadatas.Add(row[0].ToString());
          }
        }

        works.Clear();
        var tables = npsOl.GetSupportedTableNames("SOUNDING");

        foreach (var tableName in tables) {
          string TableKey = "";
          // The table key is the text before the first underscore, or the first two characters
          // when there is none: "KE_DATA" gives "ke", "ABC" gives "ab".
          var underscoreIndex = tableName.IndexOf("_");
          if (underscoreIndex > 0) {
            TableKey = tableName.Substring(0, underscoreIndex);
          } else {
            TableKey = tableName.Substring(0, 2);
          }
          var TablePrefix = TableKey.ToLower();
          // Only prefixes known to the sounding-type selector are used; its value names the table
          // whose distinct lahdetyo values become works.
          if (general.soundingTypes.Soundings.ContainsKey(TablePrefix)) {
            string meteringsTable = general.soundingTypes.Soundings[TablePrefix];

            var worktable = general.getDataFromDb.SelectDataTable("Select distinct(lahdetyo) from " + meteringsTable + " where lahdetyo is not null");

            if (worktable != null) {
              foreach (var row in worktable.Rows) {
                string work = ((DataRow)row)[0].ToString();
                // Duplicate works from different tables are added only once; the list is sorted
                // alphabetically at the end.
                if (!works.Contains(work)) {
                  works.Add(work);
                }
              }
            }
          }
        }

        works.Sort();

      } catch (Exception rex) {
        // Any exception shows the error and empties all three lists, so ConnectAndData then
        // reports failure.
        MessageBox.Show(rex.Message + "\n" + rex.StackTrace);
        projects.Clear();
        works.Clear();
        metadatas.Clear();

      }
    }

    /// <summary>
    /// Loads the options XML into the shared dataset when the file exists; otherwise creates the
    /// user folder and writes the current defaults as a new file.
    /// </summary>
    private static void ReadNpSOptions() {

      if (File.Exists(NpSoDirectory.NpSOptionsFile)) {
        // Clear removes the rows added by the soptDs getter; after ReadXml each table still
        // lacking a row gets an empty one, so row 0 always exists.
        soptDs.Clear();
        soptDs.ReadXml(NpSoDirectory.NpSOptionsFile);
        foreach (DataTable dt in soptDs.Tables) if (dt.Rows.Count < 1) dt.Rows.Add(dt.NewRow());
      } else {
        if (!Directory.Exists(NpSoDirectory.UserNpSoDir)) Directory.CreateDirectory(NpSoDirectory.UserNpSoDir);
        soptDs.WriteXml(NpSoDirectory.NpSOptionsFile);
      }
    }

    [LispFunction("SaveOptions")]
    public object SaveNpSOptions(ResultBuffer rb) {
      // LISP entry point for saving; the result is always 1.
      return saveNpSOptions(soptDs);
    }

    /// <summary>
    /// Writes the whole options dataset to the XML file, creating the user folder first when
    /// needed.
    /// </summary>
    public static int saveNpSOptions(Cyvovo.Beldalio.SolteVel.Common.NpSOptionsDs soptDs) {
      if (!Directory.Exists(NpSoDirectory.UserNpSoDir)) Directory.CreateDirectory(NpSoDirectory.UserNpSoDir);
      soptDs.WriteXml(NpSoDirectory.NpSOptionsFile);
      return 1;
    }

    [LispFunction("SolteVelEraseSoundings")]

    public object SoundingsEraseSoundings(ResultBuffer rb) {

      // Selection is limited to entities on layers matching G017*; the chosen items are erased and
      // the drawing redrawn.
      List<string[]> objList = SCad.GetLaProSnrSymid("Valitse kuvasta poistettavat tutkimukset: ", "G017*");
      SCad.EraseLaProSnrSymid(objList);
      SCad.aci.Utility.Redraw();
      return 1;
    }

    [LispFunction("SolteVelChLayerToSoIdSnr")]
    public object SoundingsChLayerToSoIdSnr(ResultBuffer rb) {
      // The AutoCAD wildcard accepts layers such as G0171AX: G017, one of 0, 1, 2 or 5, any single
      // character, then X.
      List<string[]> objList = SCad.GetLaProSnrSymid("Valitse kuvasta tutkimukset (PT + SNR) -tasomuunnokseen: ", "G017[0125]?X");

      SCad.ChLayerToSoIdSnr(objList);
      SCad.aci.Utility.Redraw();

      return 1;
    }

    /// <summary>
    /// Draws the polyline of the last polyline section as a temporary entity so its id can be
    /// passed to the LISP routine vidpr_arx2lsp_mm, then erases it.
    /// </summary>
    public void SoundingsPlineInterpolate() {
      GARNOTRO.Base.Drawing.ObjectId oid = SCad.aci.Renderer.Draw(GBL.PlineDiagramsParc, new RenderSettings());
      AutocadObjectId plineobj = oid as AutocadObjectId;
      int status = 0;
      ResultBuffer rb = new ResultBuffer();
      rb.Add(new TypedValue((int)LispDataType.Text, "vidpr_arx2lsp_mm"));
      rb.Add(new TypedValue((int)LispDataType.ListBegin));
      rb.Add(new TypedValue((int)LispDataType.Int16, 2));
      rb.Add(new TypedValue((int)LispDataType.Int16, 1));
      // The argument list holds two Int16 values, the temporary entity's id, the diagram corner,
      // the lower elevation, 1000 and a scale ratio.
      rb.Add(new TypedValue((int)LispDataType.ObjectId, plineobj.AcadObjId));
      rb.Add(new TypedValue((int)LispDataType.Point3d, new Point3d(GBL.PlineDiagramsCornerX, GBL.PlineDiagramsCornerY, 0.0)));
      rb.Add(new TypedValue((int)LispDataType.Double, GBL.PlineDiagramsLowerElevation));
      rb.Add(new TypedValue((int)LispDataType.Double, 1000)); // vertical-top
      var heightAtOriginScale = GBL.PlineDiagramsScaleY / 100.0;
      // The ratio is ScaleY × 1000 / ScaleX: ScaleY 100 and ScaleX 1000 give 1 × 100000 / 1000 =
      // 100.
      rb.Add(new TypedValue((int)LispDataType.Double, heightAtOriginScale * 100000.0 / GBL.PlineDiagramsScaleX));
      rb.Add(new TypedValue((int)LispDataType.ListEnd));
      ResultBuffer react = VID.InvokeLisp(rb, ref status);
      // A returned buffer is disposed only when the call reports OK; the temporary entity is
      // erased in every case.
      if (status == (int)PromptStatus.OK && react != null) {
        react.Dispose();
      }
      SCad.aci.Utility.EraseEntity(oid);
    }
    /// <summary>
    /// Same LISP call as SoundingsPlineInterpolate, but for the two-point section line, which is
    /// first turned into a PolyArc so it can be drawn and passed by id.
    /// </summary>
    public void SoundingsLineInterpolate() {
      VidLibNet.PolyLine pl = new VidLibNet.PolyLine();
      pl.Append(GBL.LineDiagramsSectionLine.Point1);
      pl.Append(GBL.LineDiagramsSectionLine.Point2);

      VidLibNet.PolyArc parc = new VidLibNet.PolyArc(pl);
      GARNOTRO.Base.Drawing.ObjectId oid = SCad.aci.Renderer.Draw(parc, new RenderSettings());
      AutocadObjectId plineobj = oid as AutocadObjectId;
      int status = 0;
      ResultBuffer rb = new ResultBuffer();
      rb.Add(new TypedValue((int)LispDataType.Text, "vidpr_arx2lsp_mm"));
      rb.Add(new TypedValue((int)LispDataType.ListBegin));
      rb.Add(new TypedValue((int)LispDataType.Int16, 2));
      rb.Add(new TypedValue((int)LispDataType.Int16, 1));
      rb.Add(new TypedValue((int)LispDataType.ObjectId, plineobj.AcadObjId));
      rb.Add(new TypedValue((int)LispDataType.Point3d, new Point3d(GBL.LineDiagramsCornerX, GBL.LineDiagramsCornerY, 0.0)));
      rb.Add(new TypedValue((int)LispDataType.Double, GBL.LineDiagramsLowerElevation));
      rb.Add(new TypedValue((int)LispDataType.Double, 1000)); // vertical-top
      var heightAtOriginScale = GBL.LineDiagramsScaleY / 100.0;
      rb.Add(new TypedValue((int)LispDataType.Double, heightAtOriginScale * 100000.0 / GBL.LineDiagramsScaleX));
      rb.Add(new TypedValue((int)LispDataType.ListEnd));
      ResultBuffer react = VID.InvokeLisp(rb, ref status);
      if (status == (int)PromptStatus.OK && react != null) {
        react.Dispose();
      }

      SCad.aci.Utility.EraseEntity(oid);
    }

    [LispFunction("Int2HexaString")]
    public object Int2hexastring(ResultBuffer rb) {
      ResultBufferEnumerator rbe = rb.GetEnumerator();
      rbe.MoveNext();
      TypedValue iInt = rbe.Current;
      // The first value is parsed as an int and returned as lowercase hex: 255 gives "ff";
      // non-numeric text makes int.Parse throw.
      int inum = int.Parse(iInt.Value.ToString());

      return string.Format("{0:x}", inum);
    }

    [LispFunction("Set_drawQueryArea_on")]
    public object Set_drawQueryArea_on(ResultBuffer rb) {
      // drawQueryArea is static, so the setting applies to every instance.
      drawQueryArea = true;
      return "Kyselyalueen piirto asetettu.";
    }

    [LispFunction("Set_drawQueryArea_off")]
    public object Set_drawQueryArea_off(ResultBuffer rb) {
      drawQueryArea = false;
      return "Kyselyalueen piirto poistettu.";
    }

    [LispFunction("Set_Pline2QueryArea_on")]
    public object Set_Pline2QueryArea_on(ResultBuffer rb) {
      // Pline2QueryArea is an instance field, unlike drawQueryArea.
      Pline2QueryArea = true;
      return "Murtoviivan hakualue suorakulmiona.";
    }

    [LispFunction("Set_Pline2QueryArea_off")]
    public object Set_Pline2QueryArea_off(ResultBuffer rb) {
      Pline2QueryArea = false;
      return "Murtoviivan hakualue tavanomaisena.";
    }

    [LispFunction("SetMaxArguments")]
    public object SetMaxArguments(ResultBuffer rb) {
      ResultBufferEnumerator rbe = rb.GetEnumerator();
      rbe.MoveNext();
      TypedValue iInt = rbe.Current;
      // Only an Int16 argument is accepted; anything else writes a message and returns ".".
      if (iInt.TypeCode != (int)LispDataType.Int16) {
        vid.WriteMessage("\nPametrin on oltava kokonaisluku");
        return ".";
      }
      int inum = int.Parse(iInt.Value.ToString());
      // The value is clamped to 100..999: 50 becomes 100 and 1500 becomes 999.
      if (inum > 999) inum = 999;
      if (inum < 100) inum = 100;
      general.dbOps.SdoRelateArguments = inum;
      vid.WriteMessage("\nArgumenttien maksimilukumäärä aluehaussa on " + inum.ToString());
      return ".";
    }

    [LispFunction("ctest_mma")]
    public object ctest(ResultBuffer rb) {

      RenderSettings rs = new RenderSettings();

      // Builds three lines and a text sharing one GeoImageRotator, then adds rotated copies of
      // them to one batch that is drawn at once.
      GeoImageRotator gir = new GeoImageRotator();
      GeoImageLine line1 = new GeoImageLine(
        new VidLibNet.Point3d(1.0, 0.0, 0.0),
        new VidLibNet.Point3d(1.0, -30.0, 0.0), "joo", new LineType(LineTypeName.HSCNVERY1), gir);

      GeoImageLine line2 = new GeoImageLine(
        new VidLibNet.Point3d(1.0, 0.0, 0.0),
        new VidLibNet.Point3d(-1.0, 0.0, 0.0), "joo", new LineType(LineTypeName.HSCNVERY1), gir);

      GeoImageLine line3 = new GeoImageLine(
        new VidLibNet.Point3d(-1.0, 0.0, 0.0),
        new VidLibNet.Point3d(-1.0, -30.0, 0.0), "joo", new LineType(LineTypeName.HSCNVERY1), gir);

      GeoImageText text1 = new GeoImageText(new VidLibNet.Point3d(-1.0, -30.0, 0.0), "joo", "joo", (JustifyType)(int)JustifyTypes.BottomLeft, 2.0, gir);

      List<GeomRenderPair> gre = new List<GeomRenderPair>();

      gre.Add(new GeomRenderPair(line1, rs));
      gre.Add(new GeomRenderPair(line2, rs));
      gre.Add(new GeomRenderPair(line3, rs));
      gre.Add(new GeomRenderPair(text1, rs));

      // The outer loop runs once (y = 0); the inner loop makes 16 copies with longitudes 360°,
      // 335°, … 985° down to -15°.
      for (int y = 0; y <= 0; ++y) {
        for (int x = 0; x < 16; ++x) {
          // Latitude is fixed at 80° in radians.
          double y_lat = 80 * Math.PI / 180.0; // fix to 80 degrees
          double x_long = (360 - x * 25) * Math.PI / 180.0;
          double x_long2;
          // Longitudes of π or more are shifted by -π: x = 0 gives 2π, which becomes π; x = 8
          // gives 160° ≈ 2.79, which stays.
          if (x_long < Math.PI) {
            x_long2 = x_long;
          } else {
            x_long2 = -Math.PI + x_long;
          }

          // The shared rotator is reconfigured before each group of four GetTranslation calls.
          gir.RotateOrder = GeoImageRotator.RotateOrders.Custom_XYZ;
          gir.RotateVectorRadians = new VidLibNet.Point3d(y_lat, -x_long2, 0.0);
          gir.RotateCustomUnitVector = new VidLibNet.Point3d(0.0, 1.0, 0.0);
          gir.RotateCustomRadians = x_long;


          gre.Add(new GeomRenderPair(line1.GetTranslation(), rs));
          gre.Add(new GeomRenderPair(line2.GetTranslation(), rs));
          gre.Add(new GeomRenderPair(line3.GetTranslation(), rs));
          gre.Add(new GeomRenderPair(text1.GetTranslation(), rs));
        }
      }

      SCad.aci.Renderer.Draw(gre);

      return 0;
    }

    [LispFunction("NpWaterMinMax")]
    public object NpWaterMinMax(ResultBuffer rb) {
      try {
        // Any SystemException is shown with its stack trace and 0 is returned.
        if (!ConnectAndData()) return 0;

        var waterLevelDialog = new SoundingsWaterMinMax(projects, soptDs);
        waterLevelDialog.StartPosition = FormStartPosition.CenterParent;

        if (waterLevelDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) {
          return 0;
        }

        var pointsToAdd = LoadWaterLevelPoints(waterLevelDialog.GetSelectedProject(),
          waterLevelDialog.GetSelectedSoundingTypes(),
          waterLevelDialog.GetSelectedSnrs(),
          waterLevelDialog.GetSelectedWaterLevel());

        // The Top selection writes points to layer G01215TWmax; any other selection uses
        // G01215TWmin.
        string layer = waterLevelDialog.GetSelectedWaterLevel() == SoundingsWaterMinMax.SelectedWaterLevel.Top ? "G01215TWmax" : "G01215TWmin";

        // Lisää viestikenttään tiedot tutkimustyypeistä + Pisteet + yht.kpl

        var soundingtypes_string = String.Join(", ", waterLevelDialog.GetSelectedSoundingTypes()).ToUpper();
        // The message lists the selected types in upper case, the target layer and the number of
        // points found.
        vid.WriteMessage("\nTutkimustyypit: " + soundingtypes_string + "\n");
        vid.WriteMessage("Pisteet tasolla: " + layer + "\n");
        vid.WriteMessage("Yht: " + pointsToAdd.Count + " kpl.\n");

        AddWaterLevelPoints(pointsToAdd, layer);

        return 1;
      } catch (SystemException ex) {
        MessageBox.Show(ex.Message + "\n" + ex.StackTrace);
        return 0;
      }
    }

    /// <summary>
    /// Runs the water-level query once per selected sounding type and collects one 3D point per
    /// returned row.
    /// </summary>
    private List<Point3d> LoadWaterLevelPoints(string project, List<string> soundingTypes, List<string> selectedSnrs, SoundingsWaterMinMax.SelectedWaterLevel selectedWaterLevel) {

      string dbQuery = BuildWaterLevelPointQuery(selectedSnrs);

      List<Point3d> pointsToAdd = new List<Point3d>();

      foreach (var soundingtype in soundingTypes) {

        // The second formatting pass fills {0} with the type (giving e.g. ke_measure) and {1} with
        // the project pattern.
        string dbQueryWithTypes = String.Format(dbQuery, soundingtype, wildMarksToOracle(project));

        DataTable tbl = general.getDataFromDb.SelectDataTable(dbQueryWithTypes);

        if (tbl != null) {

          foreach (DataRow row in tbl.Rows) {
            try {

              // A row whose values cannot be converted is skipped by the empty catch, so it does
              // not stop the other rows.
              int snr = Convert.ToInt32(row["SNR"]);
              double wmin = Convert.ToDouble(row["WMIN"]);
              double wmax = Convert.ToDouble(row["WMAX"]);
              double ykoord = Convert.ToDouble(row["YKOORD"]);
              double xkoord = Convert.ToDouble(row["XKOORD"]);

              // The z value is the maximum level for Top and the minimum otherwise.
              double z = selectedWaterLevel == SoundingsWaterMinMax.SelectedWaterLevel.Top ? wmax : wmin;
              // The database ykoord becomes drawing X and xkoord drawing Y.
              pointsToAdd.Add(new Point3d(ykoord, xkoord, z));

            } catch { }
          }

        }

      }

      return pointsToAdd;
    }

    /// <summary>
    /// Builds a query template in two stages: this String.Format fills {0}..{3} with the filters,
    /// while the doubled braces survive as {0} and {1} for LoadWaterLevelPoints to fill later.
    /// </summary>
    private string BuildWaterLevelPointQuery(List<string> selectedSnrs) {
      // Levels of -9999 or below are left out; per location the highest and lowest level become
      // wmax and wmin.
      string dbQueryTemplate = @"select so_location.snr, so_location.xkoord, so_location.ykoord,
                         max({{0}}_measure.taso) as wmax, min({{0}}_measure.taso) as wmin
                from so_location, {{0}}_measure
                where {{0}}_measure.snr = so_location.snr and {{0}}_measure.projekti = so_location.projekti and
                      so_location.projekti like '{{1}}' and {{0}}_measure.taso > -9999
                      {0} {1} {2} {3}
                group by so_location.snr, so_location.xkoord, so_location.ykoord
                order by so_location.snr";

      // The metadata filter is qualified with "so_location." because the query joins two tables.
      string limit_by_metadata = AddMetadataFilter("so_location.");

      string limit_by_dates = GetSnrDateLimit();
      // The date limit is prefixed with "so_location." so that its leading column refers to the
      // location table.
      if (!string.IsNullOrEmpty(limit_by_dates)) limit_by_dates = " and so_location." + limit_by_dates;

      string limit_by_query_area = GetSnrAreaLimit();
      if (!string.IsNullOrEmpty(limit_by_query_area)) limit_by_query_area = " and " + limit_by_query_area;

      string limit_by_soundings = GetSnrSelectionLimit(selectedSnrs);
      // The snr list is qualified the same way; null or empty filters add nothing.
      if (!string.IsNullOrEmpty(limit_by_soundings)) limit_by_soundings = " and so_location." + limit_by_soundings;

      var dbQuery = String.Format(dbQueryTemplate, limit_by_dates, limit_by_query_area, limit_by_soundings, limit_by_metadata);
      return dbQuery;
    }

    /// <summary>
    /// Turns selected numbers into a quoted IN list, doubling single quotes and treating null as
    /// empty: ["12", "O'1"] gives snr in ('12','O''1'); an empty list gives null.
    /// </summary>
    private string GetSnrSelectionLimit(List<string> snrList) {
      if (snrList.Count > 0) {
        return "snr in (" + String.Join(",", snrList.Select(s => "'" + (s ?? "").Replace("'", "''") + "'")) + ")";
      }
      return null;
    }

    /// <summary>
    /// Gives the same spatial condition as the map function for bordering 2 or 3, and an empty
    /// string for any other value.
    /// </summary>
    private string GetSnrAreaLimit() {
      var query_relate = "";

      // Create polygon around area

      if (GBL.MapAreaBordering == 2) {
        VidLibNet.PolyArc boxArea = QueryMapArea(GBL.MapPointLL, GBL.MapPointRU);
        query_relate = general.dbOps.ToSdoRelateString(boxArea, 2);
      }
      if (GBL.MapAreaBordering == 3) {
        query_relate = general.dbOps.ToSdoRelateString(GBL.MapAreaPolyArc, 2);
      }

      return query_relate;
    }

    /// <summary>
    /// Adds one DBPoint per point to model space on the given layer, creating the layer when
    /// missing, all in one transaction.
    /// </summary>
    private void AddWaterLevelPoints(List<Point3d> points, string layer) {
      Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
      using (Transaction trans = db.TransactionManager.StartTransaction()) {
        BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
        LayerTable lt = trans.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
        BlockTableRecord btr = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

        // Add layer if doesn't exist and set as current
        ObjectId layerObjectId;
        // An empty layer name keeps the current layer; a missing layer is created first.
        if (String.IsNullOrEmpty(layer)) {
          layerObjectId = db.Clayer;
        } else
          if (!lt.Has(layer)) {
          layerObjectId = CreateNewLayer(layer, trans, lt);
        } else {
          layerObjectId = lt[layer];
        }

        // Change current layer:
        var currentLayerBeforeOps = db.Clayer;
        // The current layer is switched to the target while the points are added and set back
        // before commit.
        db.Clayer = layerObjectId;

        foreach (Point3d point in points) {
          using (DBPoint dbpoint = new DBPoint(point)) {
            btr.AppendEntity(dbpoint);
            trans.AddNewlyCreatedDBObject(dbpoint, true);
          }
        }

        // Restore current layer:
        db.Clayer = currentLayerBeforeOps;

        // Nothing is saved to the drawing if an exception occurs before this commit.
        trans.Commit();
      }
    }

    /// <summary>
    /// The layer table is opened for write only here, just before the new record is added and
    /// registered with the transaction.
    /// </summary>
    private ObjectId CreateNewLayer(string layerName, Transaction tr, LayerTable lt) {
      LayerTableRecord newLayer = new LayerTableRecord();
      newLayer.Name = layerName;
      lt.UpgradeOpen();
      var id = lt.Add(newLayer);
      tr.AddNewlyCreatedDBObject(newLayer, true);
      return id;
    }

    /// <summary>
    /// Prompts for two corners of the map search rectangle, stores them ordered as lower-left and
    /// upper-right and sets bordering to 2; returns false when no area is chosen.
    /// </summary>
    public static bool SetMapRectangle() {
      PromptPointOptions ppo = new PromptPointOptions("\nOsoita alueen nurkkapiste:");
      Point3d p3dStart = new Point3d();
      Point3d p3dEnd = new Point3d();

      // With earlier points, the old lower-left corner is offered as base point and default.
      if (GBL.MapPointsGiven == true) {
        VidLibNet.Point3d ptlp = GBL.MapPointLL;
        ppo.BasePoint = new Point3d(ptlp.X, ptlp.Y, ptlp.Z);
        ppo.UseBasePoint = true;
        ppo.Message = "\nOsoita alueen nurkkapiste <(" + ptlp.X.ToString("F3", NfiAcad)+ "," + ptlp.Y.ToString("F3", NfiAcad) + ")>: ";
        p3dStart = new Point3d(ptlp.X, ptlp.Y, 0.0);
      } else {
        ppo.UseBasePoint = false;
      }

      ppo.AllowNone = true;

      PromptPointResult ppr = SCad.GetPoint(ppo);
      // Cancel keeps the earlier corner only when points were given before; any other non-OK
      // status, including Enter, returns false.
      if (ppr.Status == PromptStatus.OK) {
        p3dStart = new Point3d(ppr.Value.X, ppr.Value.Y, 0.0);
      } else if (ppr.Status != PromptStatus.Cancel || !GBL.MapPointsGiven)
        return false;

      string ts2 = "\nOsoita alueen toinen nurkkapiste";
      if (GBL.MapPointsGiven == true) {
        VidLibNet.Point3d ptru = GBL.MapPointRU;
        p3dEnd = new Point3d(ptru.X, ptru.Y, 0.0);
        ts2 += "<(" + ptru.X.ToString("F3", NfiAcad) + "," + ptru.Y.ToString("F3", NfiAcad) + ")>: ";
      } else {
        ts2 += ": ";
      }

      // The corner prompt rubber-bands a rectangle from the first point.
      PromptCornerOptions pco = new PromptCornerOptions(ts2, p3dStart);
      pco.AllowNone = true;

      ppr = SCad.GetCorner(pco);
      if (ppr.Status == PromptStatus.OK) {
        p3dEnd = new Point3d(ppr.Value.X, ppr.Value.Y, 0.0);
      } else if (ppr.Status != PromptStatus.Cancel || !GBL.MapPointsGiven)
        return false;

      // Corners are ordered so pick order does not matter: (100,50) then (20,80) gives LL (20,50)
      // and RU (100,80).
      double xMin = Math.Min(p3dStart.X, p3dEnd.X);
      double xMax = Math.Max(p3dStart.X, p3dEnd.X);
      double yMin = Math.Min(p3dStart.Y, p3dEnd.Y);
      double yMax = Math.Max(p3dStart.Y, p3dEnd.Y);

      GBL.MapPointLL = new VidLibNet.Point3d(xMin, yMin, 0.0);
      GBL.MapPointRU = new VidLibNet.Point3d(xMax, yMax, 0.0);
      GBL.MapPointsGiven = true;
      GBL.MapAreaBordering = 2;

      return true;
    }

    /// <summary>
    /// Orders rows by SymId.
    /// </summary>
    public class SymidSorterClass : IComparer<SoundingsRow> {
      public int Compare(SoundingsRow x, SoundingsRow y) {
        return x.SymId.CompareTo(y.SymId);
      }
    }

    /// <summary>
    /// Orders rows by ID with the string CompareTo, which follows the current culture; used to
    /// group map symbols by type.
    /// </summary>
    public class SoTypeSorterClass : IComparer<SoundingsRow> {
      public int Compare(SoundingsRow x, SoundingsRow y) {
        return x.ID.CompareTo(y.ID);
      }
    }

    /// <summary>
    /// Orders rows by Snr; used before sheet drawing.
    /// </summary>
    public class SnrSorterClass : IComparer<SoundingsRow> {
      public int Compare(SoundingsRow x, SoundingsRow y) {
        return x.Snr.CompareTo(y.Snr);
      }
    }
  }
}
