using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using NPRegulationLibraryEditor;
using Oracle.ManagedDataAccess.Client;
using RegulationEditor.Client;
using RegulationEditor.Models.Api;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace AreaPlanningDatabase
{
  using LibraryList = System.Collections.Generic.SortedList<string, int>;

  public class GARNOTRODatabase
  {
    /// <summary>
    /// Subpath shared by the HKLM settings key, the per-user HKCU key and the per-user folder under
    /// the roaming application data folder.
    /// </summary>
    private static readonly string DorviVoPath = @"IxsatoSystems\AS Value Pack for Infra";

    /// <summary>
    /// The same key name is opened under both LocalMachine (install settings) and CurrentUser
    /// (saved login).
    /// </summary>
    public static string GarnotroRegistryKeyName => Path.Combine("Software", DorviVoPath);
    public static string RootDirectory { get; private set; }
    /// <summary>
    /// Static and filled only once per process: FindGARNOTROInstallSettings copies DbConnectString
    /// here only while it is still empty.
    /// </summary>
    public static string DefaultDatabaseName { get; private set; }

    /// <summary>
    /// The regulation service TestClientAsync signs in to: HKLM "ServiceAddress" beside
    /// DbConnectString, else the company's service.
    /// </summary>
    public static string ServiceAddress => Registry.LocalMachine.OpenSubKey(GarnotroRegistryKeyName)?.GetValue("ServiceAddress") as string
      ?? "https://kaavamerkinta.ixsato-systems.fi";

    /// <summary>
    /// Static and shared by every instance; each constructor call replaces it with a fresh en-US
    /// format whose decimal separator is a dot.
    /// </summary>
    public static NumberFormatInfo m_nfi = new CultureInfo("en-US", false).NumberFormat;

    public string DatabaseName { get; set; }
    public string dbLanguage;
    public string userLanguage;
    public string regulationMenuFileName;
    /// <summary>
    /// Used only on the Oracle path; in service mode it stays unset.
    /// </summary>
    public OracleConnection oConnection;
    public ApiClient ServiceClient { get; set; }

    public string userName;
    public string passWord;
    public string authToken;
    public DateTime authValidUntil;

    public bool LogonOk { get; private set; }
    /// <summary>
    /// Filled by ReadRegulationsAsync and keyed by regulation type id; the two dictionaries below
    /// use the composite key from GetRegulationDrawTypeKey.
    /// </summary>
    private Dictionary<int, string> regulationTypeCodes = new Dictionary<int, string>();
    private Dictionary<string, string> mapTypeCodes = new Dictionary<string, string>();
    private Dictionary<string, string> legendTypeCodes = new Dictionary<string, string>();

    public GARNOTRODatabase()
    {
      // Parameters are read in FindGARNOTROSettings function
      userName = "";
      passWord = "";
      DatabaseName = "";
      dbLanguage = "FIN";
      userLanguage = "FIN";
      regulationMenuFileName = "milerex_ap_regulations.mn6";

      m_nfi = new CultureInfo("en-US", false).NumberFormat;
      m_nfi.NumberDecimalSeparator = ".";

      LogonOk = false;
    }

    /// <summary>
    /// In service mode, connected means the ApiClient reports itself authenticated. In Oracle mode,
    /// it means a connection object exists and is not Closed.
    /// </summary>
    public bool IsConnected
    {
      get
      {
        if (IsUsingService)
          return IsAuthValid;

        if (oConnection == null)
          return false;

        if (oConnection.State == System.Data.ConnectionState.Closed)
          return false;

        return true;
      }
    }

    /// <summary>
    /// The prefix check is case-sensitive, so any other form is passed to Oracle as a data source.
    /// </summary>
    public bool IsUsingService => DatabaseName.StartsWith("https://");
    private bool IsAuthValid => ServiceClient?.IsAuthenticated ?? false;

    /// <summary>
    /// Reuses an already authenticated client. Otherwise it builds a new ApiClient from the current
    /// DatabaseName, userName and passWord, then blocks until sign-in finishes. Every failure shows
    /// a message and returns false.
    /// </summary>
    public bool Authenticate()
    {
      if (IsAuthValid)
        return true;

      var credentials = new ApiCredentials(userName, passWord);
      if (ServiceClient == null || !ServiceClient.IsAuthenticated)
        ServiceClient = new ApiClient(DatabaseName, credentials);

      try
      {
        // The await runs on a thread-pool thread, so it never needs to resume on the calling UI
        // thread, which GetResult blocks.
        var task = Task.Run(async () => { await ServiceClient.Authenticate(); });
        // Waits for the sign-in, so that a refusal is caught below as the exception it is.
        task.GetAwaiter().GetResult();
        if (task.Exception != null)
        {
          MessageBox.Show(task.Exception.Message);
          return false;
        }
      }
      catch (StatusCodeException ex)
      {
        // A 401 reply gets the credentials message; any other status gets a general sign-in
        // message that includes the exception text.
        if (ex.StatusCode == HttpStatusCode.Unauthorized)
          MessageBox.Show("Virheellinen tunnus/salasana.");
        else
          MessageBox.Show("Virhe kirjautumisessa : " + ex.Message);
        return false;
      }
      catch (Exception ex)
      {
        MessageBox.Show("ReadLibrayList error : " + ex.Message);
        return false;
      }

      return true;
    }

    /// <summary>
    /// Signs in to ServiceAddress with the given credentials, lists the libraries and then the
    /// regulations of the first one, and discards the results. Any failure, including an empty
    /// library list, which makes First throw, is written to the command line.
    /// </summary>
    public async Task TestClientAsync(string email, string pass)
    {
      var credentials = new ApiCredentials(email, pass);
      var client = new ApiClient(ServiceAddress, credentials);
      try
      {
        await client.Authenticate();
        var libraries = await LibraryApi.ListLibraries(client)!;
        var regulation = await RegulationApi.ListRegulations(client, new[] { libraries.First().Id })!;
      }
      catch (Exception ex)
      {
        Log(ex);
      }
    }

    /// <summary>
    /// Read list of libraries for pull-down or list selection
    /// </summary>
    /// <param name="libraryTypeId"></param>
    /// <returns></returns>
    public async Task<LibraryList> ReadLibraryListAsync(int libraryTypeId)
    {
      // Keys are the display text "Name (Owner)", so the list sorts alphabetically by that text.
      // For example, name "Base" and owner "city" give "Base (city)". A duplicate key makes Add
      // throw, and the error is shown while the entries added so far are still returned.
      LibraryList libraryList = new LibraryList();

      try
      {
        var response = await LibraryApi.ListLibraries(ServiceClient, new[] { libraryTypeId })!;
        foreach (var lib in response)
        {
          libraryList.Add(lib.Name + " (" + lib.Owner + ")", lib.Id);
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show("ReadLibrayList error : " + ex.Message);
      }

      return libraryList;
    }

    /// <summary>
    /// Read regulations known in database
    /// </summary>
    /// <returns></returns>
    public async Task<ApiRegulation[]> ReadRegulationsAsync(int libraryId)
    {
      try
      {
        // All three type lists are fetched before any lookup is cleared, so a failed fetch leaves
        // the previous codes in place.
        var regTypes = await RegulationTypeApi.ListRegulationTypes(ServiceClient)!;
        var mapTypes = await MapTypeApi.ListMapTypes(ServiceClient)!;
        var legendTypes = await LegendTypeApi.ListLegendTypes(ServiceClient)!;

        regulationTypeCodes.Clear();
        foreach(var regType in regTypes)
        {
          regulationTypeCodes[regType.Id] = regType.Code.ToString();
        }

        mapTypeCodes.Clear();
        foreach (var mapType in mapTypes)
        {
          // Map codes are stored under "regulationTypeId_mapTypeId". For example, regulation type
          // 3 with map type 12 gives key "3_12".
          mapTypeCodes[GetRegulationDrawTypeKey(mapType.RegulationTypeId, mapType.Id)] = mapType.Code.ToString();
        }

        legendTypeCodes.Clear();
        foreach (var legendType in legendTypes)
        {
          legendTypeCodes[GetRegulationDrawTypeKey(legendType.RegulationTypeId, legendType.Id)] = legendType.Code.ToString();
        }

        // Regulations of the one given library, returned sorted by Code.
        var response = await RegulationApi.ListRegulations(ServiceClient, new[] { libraryId });
        return response!.OrderBy(x => x.Code).ToArray();
      }
      catch (Exception ex)
      {
        // Appends to whatever this key already holds, so a failure that passes through here again
        // adds another "libraryId=N " part before the exception is rethrown.
        ex.Data["ReadRegulationsAsync"] += "libraryId=" + libraryId + " ";
        throw;
      }
    }

    private static string GetRegulationDrawTypeKey(int regulationTypeId, int mapTypeId)
    {
      return regulationTypeId + "_" + mapTypeId;
    }

    public string GetRegulationCode(int regulationTypeId)
    {
      // An id that is not cached gives null. This includes every id before ReadRegulationsAsync
      // has run.
      regulationTypeCodes.TryGetValue(regulationTypeId, out string code);
      return code;
    }

    public string GetMapCode(int regulationTypeId, int mapTypeId)
    {
      mapTypeCodes.TryGetValue(GetRegulationDrawTypeKey(regulationTypeId, mapTypeId), out string code);
      return code;
    }

    public string GetLegendCode(int regulationTypeId, int legendTypeId)
    {
      legendTypeCodes.TryGetValue(GetRegulationDrawTypeKey(regulationTypeId, legendTypeId), out string code);
      return code;
    }

    public Stream ProcessRequest(string request, Dictionary<string, string> parameters, bool isGet = true, bool useAuth = true)
    {
      // Synchronous wrapper that blocks on the async call run on the thread pool. A thrown
      // exception arrives wrapped in an AggregateException from Result.
      return Task.Run(async () => { return await ProcessRequestAsync(request, parameters, isGet, useAuth); }).Result;
    }

    async Task<Stream> ProcessRequestAsync(string request, 
      Dictionary<string, string> requestContent = null, bool isGet = true, bool useAuth = true)
    {
      // Returns null without any request when not in service mode, or when authentication is
      // required but the client is not signed in.
      if (!IsUsingService || (useAuth && !IsAuthValid))
        return null;

      var client = new HttpClient();
      if (useAuth)
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", authToken);

      // Adds a slash only when DatabaseName lacks a trailing one, then appends "api/" and the
      // request path.
      var uri = DatabaseName + (DatabaseName.EndsWith("/") ? "" : "/") + "api/" + request;

      FormUrlEncodedContent reqCont = null;
      if (requestContent != null)
        reqCont = new FormUrlEncodedContent(requestContent);

      try
      {
        HttpResponseMessage ret = null;

        if (isGet)
        {
          var uriBuilder = new UriBuilder(uri);
          // Port -1 keeps ToString from writing the port explicitly into the URI.
          uriBuilder.Port = -1;
          // For GET the form-encoded parameters become the query string; for POST they are sent as
          // the body, which is null when no parameters were given.
          if (reqCont != null)
            uriBuilder.Query = await reqCont.ReadAsStringAsync();

          ret = await client.GetAsync(uriBuilder.ToString());
        }
        else
          ret = await client.PostAsync(uri, reqCont);

        // A non-success status is written to the current drawing's command line and yields null,
        // not an exception.
        if (!ret.IsSuccessStatusCode)
        {
          var msg = "(" + ret.StatusCode.ToString() + ") " + ret.ReasonPhrase;
          Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.CurrentDocument.Editor.WriteMessage(msg);
          return null;
        }

        return await ret.Content.ReadAsStreamAsync();
      }
      catch (Exception ex)
      {
        // Records the request URI on the exception, replacing any earlier value under this key,
        // before rethrowing.
        ex.Data["ProcesRequestAsync"] = uri;

        throw;
      }
    }

    /// <summary>
    /// Always returns true, even when the HKLM key is missing.
    /// </summary>
    public bool FindGARNOTROSettings()
    {
      FindGARNOTROInstallSettings();
      // Logon calls RestoreLogin right after this, so the per-user saved value replaces this
      // default. When nothing is saved, Logon puts the default back.
      DatabaseName = DefaultDatabaseName;

      return true;
    }

    public static bool FindGARNOTROInstallSettings()
    {
      RegistryKey garnotroKey = Registry.LocalMachine.OpenSubKey(GarnotroRegistryKeyName);
      // Without the HKLM key, RootDirectory and DefaultDatabaseName keep their earlier values.
      if (garnotroKey == null)
        return false;
      object o = garnotroKey.GetValue("DbConnectString");
      if (o != null && string.IsNullOrEmpty(DefaultDatabaseName))
        DefaultDatabaseName = o.ToString();

      o = garnotroKey.GetValue("RootDirectory");
      if (o != null)
        RootDirectory = o.ToString();

      return true;
    }

    public static string FindUserDirectory()
    {
      // Creates the per-user folder when it is missing, so callers can write to the returned path
      // straight away.
      var userDirectory = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), DorviVoPath);
      if (!Directory.Exists(userDirectory))
      {
        Directory.CreateDirectory(userDirectory);
      }

      return userDirectory;
    }

    /// <summary>
    /// Returns false when the dialog is cancelled or sign-in or connection fails. Even with
    /// useDialog false, the dialog is shown whenever no user name was restored.
    /// </summary>
    public bool Logon(bool useDialog)
    {
      FindGARNOTROSettings();

      RestoreLogin();
      if (DatabaseName == "" && !string.IsNullOrEmpty(DefaultDatabaseName))
        DatabaseName = DefaultDatabaseName;

      if (useDialog || userName == "")
      {
        LogonDialogLib pLogon = new LogonDialogLib();

        pLogon.userName = userName;
        pLogon.passWord = passWord;
        pLogon.databaseName = DatabaseName;
        pLogon.textLanguage = userLanguage;
        dbLanguage = "FIN";

        if (pLogon.ShowDialog() != DialogResult.OK)
          return false;

        // Login data changed? Re-login
        if (userName != pLogon.userName ||
            passWord != pLogon.passWord ||
            DatabaseName != pLogon.databaseName)
        {
          // Dropping the client makes Authenticate build a new one with the changed credentials
          // instead of reusing the old session.
          authToken = null;
          ServiceClient = null;
        }

        userName = pLogon.userName;
        passWord = pLogon.passWord;
        DatabaseName = pLogon.databaseName;
        userLanguage = pLogon.textLanguage;

        // Only the user name and database are stored per user; the password is not saved.
        SaveLogin();

        if ((IsUsingService) && !Authenticate())
          return false;
      }

      if (IsUsingService)
      {
        // Marks the logon successful when the client is already authenticated or a fresh sign-in
        // succeeds.
        LogonOk = IsConnected || Authenticate();
        return LogonOk;
      }

      try
      {
        // Open connection using .NET Data Provider for Oracle
        oConnection = new OracleConnection();
        // Built by plain concatenation, so a value containing ';' or '=' changes the meaning of
        // the connection string.
        oConnection.ConnectionString = "User Id=" + userName + ";Password=" + passWord + ";Data Source=" + DatabaseName;
        oConnection.Open();
      }
      catch (OracleException oraEx)
      {
        MessageBox.Show(oraEx.Message, "Kirjautuminen epäonnistui");
        return false;
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.ToString(), "Virhe kirjautumisessa");
        return false;
      }

      SetDotAsNumericSeparator();

      // The return value is true even when SetDotAsNumericSeparator failed, because its result is
      // not checked.
      if (IsConnected)
        LogonOk = true;

      return true;
    }

    public void SaveLogin()
    {
      SaveUserRegistryValue("LoginUserName", userName);
      SaveUserRegistryValue("LoginDatabaseName", DatabaseName);
    }
    public void RestoreLogin()
    {
      userName = ReadUserRegistryValue("LoginUserName");
      DatabaseName = ReadUserRegistryValue("LoginDatabaseName");
    }

    public bool SaveUserRegistryValue(string name, string value)
    {
      try
      {
        // CreateSubKey opens the key or creates it, so the first save also creates the per-user
        // key.
        RegistryKey garnotroUserKey = Registry.CurrentUser.CreateSubKey(GarnotroRegistryKeyName);
        if (garnotroUserKey == null)
          return false;
        garnotroUserKey.SetValue(name, value);
        return true;
      }
      catch (Exception ex)
      {
        Autodesk.AutoCAD.EditorInput.Editor ed = Application.DocumentManager.MdiActiveDocument?.Editor;
        ed?.WriteMessage("\nError saving registry value " + name + " : " + ex.Message);
      }

      return false;
    }

    public string ReadUserRegistryValue(string name)
    {
      try
      {
        RegistryKey garnotroUserKey = Registry.CurrentUser.OpenSubKey(GarnotroRegistryKeyName);
        // A missing value reads as an empty string. Any failure, including a missing key, is
        // reported on the command line when a drawing is open, and also returns an empty string.
        string value = (string)garnotroUserKey.GetValue(name, string.Empty);
        return value;
      }
      catch (Exception ex)
      {
        Autodesk.AutoCAD.EditorInput.Editor ed = Application.DocumentManager.MdiActiveDocument?.Editor;
        ed?.WriteMessage("\nError reading registry value " + name + " : " + ex.Message);
      }

      return string.Empty;
    }

    public bool SetDotAsNumericSeparator()
    {
      // NOTE: Kun tämä Alter-käskyllä asetetaan numeroiden desimaalierotin pisteeksi, 
      // niin sitten kantaan kyselyissä tulkitaan puolipiste erottimeksi
      // ja kysely palauttaa .NET Framework-virheilmoituksen, jonka mukaan se odottaa puolipistettä.
      // Jos eroitinta ei aseteta, niin kyselyt toimivat.
      // Kyseiseen Alterkäskyn toimisi, jos siihen olisi pystytty lisäämään 'NATIVE_FULL' loppuun, mutta sen se hylkää syntaksivirheenä.

      String commandString = "ALTER SESSION SET NLS_NUMERIC_CHARACTERS = '. '";

      try
      {
        // Build & execute command
        OracleCommand command = new OracleCommand(commandString, oConnection);
        // Sets the session decimal character to '.' and the group character to a space, for this
        // connection only.
        command.ExecuteNonQuery();
        command.Dispose();
      }
      catch (OracleException oraEx)
      {
        MessageBox.Show(oraEx.Message, "Virhe tietokannan alustuksessa");
        return false;
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.ToString(), "Virhe tietokannan alustuksessa");
        return false;
      }

      return true;
    }

    public bool Logoff()
    {
      if (oConnection == null)
        return true;

      // Close connection
      try
      {
        // The connection object is kept after closing, so IsConnected then depends on its State.
        oConnection.Close();
        oConnection.Dispose();
      }
      catch
      {
        // Not connected?
        return false;
      }

      return true;
    }

    public string GetDatabaseSrid(string tableName, OracleCommand cmd)
    {
      // To get metadata
      cmd.CommandText = "SELECT SRID FROM USER_SDO_GEOM_METADATA WHERE TABLE_NAME = :tableName";
      cmd.Parameters.Clear();
      // A null table name is sent as DBNull.
      cmd.Parameters.Add(new OracleParameter("tableName", (object)tableName ?? DBNull.Value));

      // When no metadata row matches, ExecuteScalar returns null and ToString throws; that case,
      // like any other failure, gives an empty string.
      try
      {
        // Execute command
        return cmd.ExecuteScalar().ToString();
      }
      catch (Exception)
      {
        return "";
      }
      finally
      {
        // The caller goes on with the same command; bound by position, its next statement
        // would take this value.
        cmd.Parameters.Clear();
      }
    }

    public bool SetDatabaseSrid(string srid, string tableFilter, OracleCommand cmd)
    {
      // To set metadata
      cmd.CommandText = "UPDATE USER_SDO_GEOM_METADATA SET SRID = :srid WHERE TABLE_NAME LIKE :tableFilter";
      cmd.Parameters.Clear();
      cmd.Parameters.Add(new OracleParameter("srid", (object)srid ?? DBNull.Value));
      cmd.Parameters.Add(new OracleParameter("tableFilter", (object)tableFilter ?? DBNull.Value));
      // True only when exactly one row was updated. A LIKE filter that matches several tables
      // returns false even though those rows were changed. Exceptions are not caught here.
      if (cmd.ExecuteNonQuery() == 1)
        return true;

      return false;
    }

    public static void Log(object msg)
    {
      // Writes to the active document's editor on a new line; it has no check for a missing active
      // document.
      var ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
      ed.WriteMessage("\n" + msg);
    }
  }
}
