/*
 * Holds one login's state in static fields that every instance shares. Logon reads a default
 * connect string from the registry, prefills and shows a logon dialog, opens an Oracle connection
 * from the entered values, then sets the session's number format and reads the schema version.
 * GetDatabaseInfo and Logoff work on the static connection, so they rely on an earlier successful
 * Logon. Because the constructor resets every static field, creating another instance wipes the
 * credentials and connection of any earlier one.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using Oracle.ManagedDataAccess.Client;


namespace RegulationEditor
{

  public class RegulationEditorDatabase
  {
    /// <summary>
    /// Static, so every instance and every caller sees the same login values.
    /// </summary>
    public static string userName;
    public static string passWord;
    public static string databaseName;
    public static OracleConnection oConnection;

    public static string dbVersion;
    public static string dbType;
    public static string dbLanguage;
    public static string dbInfo;

    public static string userLanguage;

    ArrayList regus = new ArrayList();

    /// <summary>
    /// Sets the defaults that apply before Logon or GetDatabaseInfo overwrite them.
    /// </summary>
    public RegulationEditorDatabase()
    {
      userName = "";
      passWord = "";
      databaseName = "";
      oConnection = null;

      dbVersion = "";
      dbType = "V";
      dbLanguage = "FIN";

      userLanguage = "FIN";
      dbInfo = "";
    }

    public string UserName
    {
      get { return userName; }
    }

    public string DatabaseName
    {
      get { return databaseName; }
    }

    public string DBVersion
    {
      get { return dbVersion; }
    }

    public string UserLanguage
    {
      get { return userLanguage; }
    }

    /// <summary>
    /// Probes a fixed list of ten HKLM subkeys in order and keeps the first one that opens. It
    /// returns false only when none exist.
    /// </summary>
    public bool FindGARNOTROSettings()
    {
      string subkey = @"SOFTWARE\Trimble\Beldalio\22.15\NP_Acad\FinnishValuePack";
      Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subkey);
      if (key == null)
      {
        subkey = @"SOFTWARE\Trimble\Beldalio\22.10\NP_Acad\FinnishValuePack";
        key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subkey);
      }
      if (key == null)
      {
        subkey = @"SOFTWARE\Trimble\Beldalio\22.05\NP_Acad\FinnishValuePack";
        key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subkey);
      }
      if (key == null)
      {
        subkey = @"SOFTWARE\Trimble\Beldalio\22.00\NP_Acad\FinnishValuePack";
        key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subkey);
      }
      if (key == null)
      {
        subkey = @"SOFTWARE\Trimble\Beldalio\21.10\NP_Acad\FinnishValuePack";
        key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subkey);
      }
      if (key == null)
      {
        subkey = @"SOFTWARE\Trimble\Beldalio\21.05\NP_Acad\FinnishValuePack";
        key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subkey);
      }
      if (key == null)
      {
        subkey = @"SOFTWARE\Trimble\Beldalio\21.00\NP_Acad\FinnishValuePack";
        key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subkey);
      }
      if (key == null)
      {
        subkey = @"SOFTWARE\CyvoVo\Beldalio\20.10\NP_Acad\FinnishValuePack";
        key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subkey);
      }
      if (key == null)
      {
        subkey = @"SOFTWARE\CyvoVo\Beldalio\20.05\NP_Acad\FinnishValuePack";
        key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subkey);
      }
      if (key == null)
      {
        subkey = @"SOFTWARE\CyvoVo\Beldalio\20.00\NP_Acad\FinnishValuePack";
        key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subkey);
      }
      if (key == null)
      {
        return false;
      }
      // If the value is absent, databaseName keeps its earlier value and the method still returns
      // true.
      object val = key.GetValue("DbConnectString");
      if (val != null)
      {
        databaseName = val.ToString();
      }
      return true;
    }

    public OracleConnection Logon()
    {
      // The result is ignored, so without a registry entry the dialog is simply prefilled with the
      // current databaseName.
      FindGARNOTROSettings();

      LogonDialog dialog = new LogonDialog();
      dialog.userName = userName;
      dialog.passWord = passWord;
      dialog.databaseName = databaseName;
      dialog.textLanguage = "";

      // A cancelled dialog returns null and leaves the stored fields untouched.
      if (dialog.ShowDialog() != DialogResult.OK)
      {
        return null;
      }

      // The values are copied back before the connection is tried, so a failed attempt still
      // prefills them next time.
      userName = dialog.userName;
      passWord = dialog.passWord;
      databaseName = dialog.databaseName;
      userLanguage = dialog.textLanguage;

      try
      {
        oConnection = new OracleConnection();
        // For example, user "a", password "b" and database "X" give "User Id=a;Password=b;Data
        // Source=X".
        oConnection.ConnectionString = "User Id=" + userName + ";Password=" + passWord + ";Data Source=" + databaseName;
        oConnection.Open();
        // CommonTools gets these values only after Open has succeeded.
        CommonTools.TietoKanta = databaseName;
        CommonTools.ConnString = oConnection.ConnectionString.ToString();
        CommonTools.PassWord = passWord;

      }
      catch (OracleException ex)
      {
        // Oracle errors show only their message, other errors their full text. Either way the
        // field keeps the new, unopened connection object.
        MessageBox.Show(ex.Message, "Kirjautuminen epäonnistui");
        return null;

      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.ToString(), "Virhe kirjautumisessa");
        return null;
      }

      // Both results are ignored, so Logon returns the open connection even if these steps fail.
      SetDotAsNumericSeparator(oConnection);
      GetDatabaseVersion(oConnection);

      return oConnection;
    }

    public bool SetDotAsNumericSeparator(OracleConnection oConnection)
    {
      string sql;


      // The first character is the decimal separator and the second the group separator. Numbers
      // in this session therefore use a dot, whatever the client locale.
      sql = "ALTER SESSION SET NLS_NUMERIC_CHARACTERS = '. '";
      try
      {
        OracleCommand cmd = new OracleCommand(sql, oConnection);
        cmd.ExecuteNonQuery();
      }
      catch (OracleException ex)
      {
        MessageBox.Show(ex.Message, "Virhe tietokannan alustuksessa");
        return false;
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.ToString(), "Virhe tietokannan alustuksessa");
        return false;
      }
      return true;
    }

    /// <summary>
    /// Any exception, including one from a null connection, gives false. The field is not cleared
    /// afterwards.
    /// </summary>
    public bool Logoff()
    {
      try
      {
        oConnection.Close();
        oConnection.Dispose();
      }
      catch
      {
        return false;
      }
      return true;
    }

    public bool GetDatabaseVersion(OracleConnection oConnection)
    {
      OracleCommand cmd;
      OracleDataReader reader;

      cmd = new OracleCommand("SELECT VER FROM VIDKADBVER", oConnection);
      try
      {
        reader = cmd.ExecuteReader();
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.ToString(), "Virhe tietokannan version haussa.");
        return false;
      }

      try
      {
        // With no row, dbVersion stays unchanged and the method still returns true.
        if (reader.Read())
        {
          dbVersion = reader.GetString(0);
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.ToString());
        return false;
      }

      CloseEverything(reader, cmd);

      return true;
    }

    public bool GetDatabaseInfo()
    {
      OracleCommand cmd;
      OracleDataReader reader;

      // Uses the static oConnection rather than a parameter.
      cmd = new OracleCommand("SELECT KATYPE,LANG,VERINFO FROM VIDKADBVER", oConnection);
      try
      {
        reader = cmd.ExecuteReader();
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.ToString(), "Virhe tietokannan kaavatietojen haussa.");
        return false;
      }

      try
      {
        if (reader.Read())
        {
          // The fields are set in column order, so if a later column fails to read as a string,
          // the earlier fields already hold new values when false is returned.
          dbType = reader.GetString(0);
          dbLanguage = reader.GetString(1);
          dbInfo = reader.GetString(2);
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.ToString());
        return false;
      }

      CloseEverything(reader, cmd);

      return true;
    }

    /// <summary>
    /// Disposes the reader first, then the command that produced it.
    /// </summary>
    public void CloseEverything(OracleDataReader reader, OracleCommand cmd)
    {
      reader.Dispose();
      cmd.Dispose();
    }
  }
}
