/*
 * Loads and serves the plug-in's settings. ReadCfg finds a key/value .cfg file on the AutoCAD
 * search path, stores the raw pairs in a static dictionary shared by all instances, and sets
 * scales, language and code lists from them. ReadDbObjectNames and ReadInstallationSettings then
 * read text files from a folder under the assembly's parent directory into lookup dictionaries.
 * Their file names include Language, so whether ReadCfg ran first decides which files they open.
 * The layer, symbol, message and material lookups and the GetCfgValue overloads answer only from
 * these filled dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using System.IO;
using System.Windows.Forms;
using System.Globalization;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using System.Reflection;
using Autodesk.AutoCAD.Runtime;

namespace NetworkMap
{
  class Configuration
  {
    internal string Language { get; private set; }
    internal double Scale { get; private set; }// is scaled using milerex_cfg[~]
    internal double Symscale { get; private set; }// is scaled using milerex_cfg[~]
    internal string Symdir { get; private set; }
    internal double ArrowScale { get; private set; }
    internal double PipeTextScale { get; private set; }
    internal double InManholeSearchRadius { get; private set; }
    internal string ZFormat { get; private set; }
    /// <summary>
    /// Message number to text, refilled by ReadInstallationSettings from the .msg file and read by
    /// GetMsg.
    /// </summary>
    internal Dictionary<int, string> m_messages = new Dictionary<int, string>();
    /// <summary>
    /// Static; raw key/value pairs are cleared at the start of each ReadCfg so that
    /// only the current file's keys remain.
    /// </summary>
    private static Dictionary<string, string> m_cfg = new Dictionary<string, string>();
    internal string DatabaseName { get; set; }
    internal string[] GravityNetworks { get; private set; }
    internal string[] OverGroundNetworks { get; private set; }
    internal string[] MKMManholes { get; private set; }
    internal string[] MKMValves { get; private set; }
    internal string[] MKMManholesWithName { get; private set; }
    /// <summary>
    /// Fixed values that no cfg key can change.
    /// </summary>
    internal double MKMTextHeight { get { return 0.19; } }
    internal double MKMRowSpacing { get { return 0.25; } }

    internal ElevMarkingSettings ConnElevSettings { get; private set; }

    private static string DorviVoPath { get { return @"IxsatoSystems\AS Value Pack for Infra"; } }
    /// <summary>
    /// Parent of the folder holding the executing assembly. Any exception yields an empty string,
    /// and the paths combined from it then become relative.
    /// </summary>
    private static string RootDirectory
    {
      get
      {
        try
        {
          return Directory.GetParent(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)).FullName;
        }
        catch
        {
          return string.Empty;
        }
      }
    }
    private string CfgDirectory { get { return Path.Combine(RootDirectory, @"base\kurecad\db"); } }

    /// <summary>
    /// Material name to marking text. It is replaced only when a matmerk file is found, otherwise
    /// it keeps its earlier contents.
    /// </summary>
    private Dictionary<string, string> m_materialMarkings = new Dictionary<string, string>();
    /// <summary>
    /// Symbol to code, and code-keyed symbol lookup. Both are built from the same codes file rows.
    /// </summary>
    private Dictionary<string, string> m_symbolCodes = new Dictionary<string, string>();
    private Dictionary<string, string> m_codeSymbols = new Dictionary<string, string>();
    /// <summary>
    /// Cache of block paths already resolved by FindSymbol. Only successful lookups are stored, so
    /// a missing symbol is searched again on every call.
    /// </summary>
    private Dictionary<string, string> m_symbolPaths = new Dictionary<string, string>();
    private Dictionary<string, string> m_layerNames = new Dictionary<string, string>();
    /// <summary>
    /// Network code to [color, linetype, width] tokens, and layer-name wildcard pattern to the same
    /// three tokens, where "-" means keep the earlier value.
    /// </summary>
    private Dictionary<string, List<string>> m_networkDefaults = new Dictionary<string, List<string>>();
    private Dictionary<string, List<string>> m_layerDefaults = new Dictionary<string, List<string>>();

    internal Configuration()
    {
      SetDefaults();
    }
    private void SetDefaults()
    {
      Language = "fin";
      Scale = 0.25;
      Symscale = 1;
      Symdir = null;
      ArrowScale = 0.5;
      PipeTextScale = 0.5;
      InManholeSearchRadius = 1.0;
      ZFormat = "F2";
      GravityNetworks = new string[1];
      OverGroundNetworks = new string[] { };
      MKMManholes = new string[] { };
      MKMManholesWithName = new string[] { };
      MKMValves = new string[] { };
      ConnElevSettings = new ElevMarkingSettings();
    }
    /// <summary>
    /// Lukee cfg tiedoston searchpath:ista.
    /// Tiedoston nimi on piirustustiedoston nimi + .cfg, otetaan vain ensimmäinen funktion searchpath:ista löytyvä tiedosto.
    /// Cfg tiedoston rivit ovat muotoa [avain arvo].
    /// </summary>
    internal bool ReadCfg()
    {
      // Starts from the defaults and clears the shared raw pairs, so keys from an earlier file
      // cannot survive into this read.
      SetDefaults();
      m_cfg.Clear();
      //First search for file with current drawing name
      string fileName = null;
Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
    if (null != doc) {
      // Drops the last four characters, taken to be ".dwg", so that a drawing "area1.dwg" looks
      // for "area1.cfg" first.
      string baseName = doc.Name.Substring(0, doc.Name.Length - 4);//remove .dwg
      if(baseName != null)
        fileName = FindFile(baseName + ".cfg");
    }
// Falls back to the general cfg name when no drawing-specific file exists.
if(fileName == null) {
  fileName = FindFile("kurecad.cfg");
}
      // With no file found, the defaults set above stay in place and the caller gets false.
      if (fileName == null)
        return false;

      var sl = ReadFile(fileName);
      foreach (string line in sl)
      {
        // The key is the text before the first space and the value is the rest, trimmed. For
        // example "scale 0.5" gives key "scale" and value "0.5". A repeated key keeps its last
        // value.
        string key = line.Split(new char[] { ' ' })[0];
        string val = line.Substring(key.Length + 1).Trim();
        m_cfg[key] = val;
        switch (key)
        {
          case "scale":
            double n;
            // Parsed with the invariant culture. An unparsable value leaves the default 0.25
            // unchanged.
            if (double.TryParse(val, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out n))
            {
              Scale = n;
            }
            break;
          case "language":
            Language = val;
            break;
          case "zres"://for displaying z(elevation) values
            // The digit count becomes a fixed-point format string, e.g. "zres 3" gives "F3", three
            // decimals.
            ZFormat = "F" + val;
            break;
          case "dlv"://For drawing settings for conn elev. markings.
            // The value is split on spaces and the resulting tokens are handed to the settings
            // constructor, which replaces the default object.
            ConnElevSettings = new ElevMarkingSettings(StringToList(val));
            break;
          default:
            break;
        }
      }

      // These keys are read after the loop, so their position in the file does not matter. Missing
      // or unparsable numbers fall back to the given defaults. lscale is applied here, after any
      // dlv line has replaced ConnElevSettings, so the scale lands on the final object.
      Symscale = GetCfgValue("sscale", 1.0);
      Symdir = GetCfgValue("symdir", (string)null);
      ConnElevSettings.Scale = GetCfgValue("lscale", 0.5);
      ArrowScale = GetCfgValue("vscale", 0.5);
      PipeTextScale = GetCfgValue("jmscale", 0.5);
      InManholeSearchRadius = GetCfgValue("mkmedist", 1.0);
      // A default list is used only when the key is absent. A key present with no codes gives an
      // empty array, because splitting an empty value with RemoveEmptyEntries returns no items
      // rather than null.
      GravityNetworks = GetCfgValues("gnets");
      if (GravityNetworks == null)
      {
        if (Language == "est")
          GravityNetworks = new string[] { "K", "S", "C", "D" };
        else
          GravityNetworks = new string[] { "J", "S", "Y", "O" };
      }
      OverGroundNetworks = GetCfgValues("onets");
      if (OverGroundNetworks == null)
      {
        if (Language == "est")
          OverGroundNetworks = new string[] { "T", "O" };
        else
          OverGroundNetworks = new string[] { };
      }
      MKMManholes = GetCfgValues("mkmmh");
      if (MKMManholes == null)//default
        MKMManholes = new string[] { "MC", "MS", "MQ", "MD", "PU", "MH", "MT", "MW", "ME", "PK", "MA", "MP", "MO", "ML", "LU", "MG" };
      MKMManholesWithName = GetCfgValues("mkmmhn");
      if (MKMManholesWithName == null)
        MKMManholesWithName = new string[] { "MP", "MO", "ML" };
      MKMValves = GetCfgValues("mkmv");
      if (MKMValves == null)
        MKMValves = new string[] { "SI" };
      return true;
    }
    /// <summary>
    /// Reads table and field names from configuration files.
    /// </summary>
    /// <param name="tableNames">Empty in input. Field type -> table name.</param>
    /// <param name="columnNames">Empty in input. Field type -> field names.</param>
    internal bool ReadDbObjectNames(out Dictionary<int, string> tableNames, out Dictionary<int, List<string>> columnNames)
    {
      // Both outputs are created even when false is returned. An unreadable file has already shown
      // a message box and yielded no rows.
      tableNames = new Dictionary<int, string>();
      columnNames = new Dictionary<int, List<string>>();
      // Each row is "number name". Tokens after the second are ignored, and rows whose first token
      // is not an integer are skipped.
      List<string> tn = ReadFile(Path.Combine(CfgDirectory, "table" + Language + ".txt"));
      foreach (string row in tn)
      {
        int ind;
        string name;
        if (SplitRow(row, out ind, out name))
        {
          tableNames[ind] = name;
        }
      }
      if (tableNames.Count == 0)
        return false;

      // Field rows are grouped by runs of the same number, and the finished group is stored
      // whenever the number changes. Rows of one table must therefore be contiguous, and a number
      // that reappears later replaces its earlier group. For example "1 a", "1 b", "2 c" gives
      // 1→[a,b] and 2→[c].
      int lastKey = 0;
      var cNames = new List<string>();
      List<string> cn = ReadFile(Path.Combine(CfgDirectory, "fld" + Language + ".txt"));
      foreach (string row in cn)
      {
        int key;
        string cName;
        if (SplitRow(row, out key, out cName))
        {
          if (key != lastKey && cNames.Count != 0)
          {
            columnNames[lastKey] = cNames;
            cNames = new List<string>();
          }
          cNames.Add(cName);
          lastKey = key;
        }
      }
      if (columnNames.Count == 0)
        return false;
      // Stores the last open group, which the loop never flushes itself.
      if (cNames.Count != 0)
        columnNames[lastKey] = cNames;
      return true;
    }
    internal bool ReadInstallationSettings(bool isGARNOTRODraw)
    {
      // locate database name
      using (RegistryKey regPosInfo = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\" + DorviVoPath))
      {
        object value = regPosInfo?.GetValue("DbConnectString");
        if (value != null)
        {
          // A name already set in DatabaseName is kept, and the registry value is used only when
          // none was set.
          if (DatabaseName == null)
            DatabaseName = value.ToString();
        }
      }

      // locate code symbol correspondences from codes.txt
      List<string> codeSymbols = ReadFile(Path.Combine(CfgDirectory, "codes" + Language + ".txt"));
      m_symbolCodes.Clear();
      m_codeSymbols.Clear();
      foreach (string codeSymbol in codeSymbols)
      {
        // Each row is "symbol code". The second dictionary's key joins the symbol's first
        // character with the code, e.g. row "V12 345" maps "V12"→"345" and "V_345"→"V12".
        // FindSymbol later splits that first character off again.
        string[] cs = codeSymbol.Split(new char[] { ' ' });
        m_symbolCodes[cs[0]] = cs[1];
        m_codeSymbols[cs[0].Substring(0, 1) + "_" + cs[1]] = cs[0];
      }

      // locate layer names from layna.txt, layer 2 is use for symbols and others for lines.
      m_layerNames = ReadDictionary(Path.Combine(CfgDirectory, "layna" + Language + ".txt"));

      // locate variable layer color settings from vlco[c|l].txt, if file exists
      string netLayS = Path.Combine(CfgDirectory, ("vlco" + (isGARNOTRODraw ? "c" : "l")) + Language + ".txt");//kopio vai linjakartta
      if (FindFile(netLayS) != null)
        m_networkDefaults = ReadListDictionary(netLayS);

      // locate default layer color settings from ladef.txt, if file exists
      string layS = Path.Combine(CfgDirectory, "ladef" + Language + ".txt");
      if (FindFile(layS) != null)
        m_layerDefaults = ReadListDictionary(layS);

      // read messages
      m_messages.Clear();
      // For each row, the number is read from index 1, taking kInd − 2 characters, and the text
      // starts two characters after the first comma with its last character dropped. For example,
      // the row "12","Done" gives 12 → Done. Rows whose number does not parse are skipped.
      List<string> msgRows = ReadFile(Path.Combine(RootDirectory, @"base\kurecad\kure" + Language +".msg"));
      foreach (string row in msgRows)
      {
        int kInd = row.IndexOf(',');
        int mNum;
        if (int.TryParse(row.Substring(1, kInd - 2), out mNum))
        {
          string msg = row.Substring(kInd + 2);
          m_messages[mNum] = msg.Substring(0, msg.Length - 1);//Leave out last character ( " )
        }
      }
      // locate materials and symbols from matmerk[language].txt, defaults to finnish
      string matmerkFile = Path.Combine(CfgDirectory, "matmerk" + (Language == "fin" ? "" : Language) + ".txt");
      if (FindFile(matmerkFile) != null)
        m_materialMarkings = ReadDictionary(matmerkFile);

      return true;
    }
    internal string GetMsg(int msgNum)
    {
      string msg = "";
      // A missing number yields a visible placeholder such as "<fin msg12>" instead of failing.
      if (!m_messages.TryGetValue(msgNum, out msg))
        return "<" + Language + " msg" + msgNum.ToString() + ">";
      return msg;
    }
    internal string GetPromptMsg(int msgNum)
    {
      // The leading newline starts the prompt on a fresh command-line row.
      return "\n" + GetMsg(msgNum);
    }
    internal double GetLayerPlineWidth(string network, string layerNameBase, string layerType)
    {
      int color;
      string linetype;
      double width;
      GetLayerDefaults(network, layerNameBase, layerType, out color, out linetype, out width);
      return width;
    }
    internal void GetLayerDefaults(string network, string layerNameBase, string layerType, out int color, out string linetype, out double plineWidth)
    {
      // Starting values are color 7, linetype Continuous and width 0. The network entry overrides
      // the color, and overrides the linetype only for the listed layer types. Every wildcard
      // pattern matching layerNameBase then applies in dictionary order, so later matches win and
      // "-" keeps the value. For example, entry "J 3 DASHED 0.2" with layerType "1" gives 3,
      // DASHED, 0.2 before the patterns are applied.
      color = 7;
      linetype = "Continuous";
      plineWidth = 0;
      List<string> clt;
      if (m_networkDefaults.TryGetValue(network, out clt))
      {
        color = int.Parse(clt[0]);
        List<string> alterLineTypeFor = new List<string> { "1", "8", "20", "21", "22", "24" };
        if (clt.Count > 1 && alterLineTypeFor.Contains(layerType))
          linetype = clt[1];
        if (clt.Count > 2)
          plineWidth = ReadDbl(clt[2], plineWidth);
      }
      foreach (KeyValuePair<string, List<string>> pair in m_layerDefaults)
      {
        if (WcMatch(layerNameBase, pair.Key))
        {
          int lscol;
          if (pair.Value.Count > 0 && pair.Value[0] != "-" && int.TryParse(pair.Value[0], out lscol))
            color = lscol;
          if (pair.Value.Count > 1 && pair.Value[1] != "-")
            linetype = pair.Value[1];
          if (pair.Value.Count > 2 && pair.Value[2] != "-")
            plineWidth = ReadDbl(pair.Value[2], plineWidth);
        }
      }
    }
    /// <summary>
    /// Does string match wildcard pattern.
    /// </summary>
    /// <param name="text">text to match</param>
    /// <param name="pattern">Pattern that is to match to text</param>
    public static bool WcMatch(string text, string pattern)
    {
      // After escaping, "*" becomes ".*" and "?" becomes ".". The pattern is not anchored, and
      // both sides are uppercased, so "j*_x" matches "AJ12_X" anywhere in the text.
      string regex_pattern = WildcardToRegex(pattern);
      return Regex.Match(text.ToUpper(), regex_pattern.ToUpper()).Success;
    }
    private static string WildcardToRegex(string pattern)
    {
      return Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".");
    }
    internal string GetLayerNameBase(string network, string layerType, string specification)
    {
      if(network == null)
      {
        WriteLine("Null network, can't create layer.");
        return null;
      }
      // layerType must be a key from the layna file, or the dictionary indexer throws. For
      // example, network "J", with the entry for "1", plus specification "A" gives "J" + name +
      // "_A".
      string lnb = network + m_layerNames[layerType];
      if (specification != null)
        lnb += "_" + specification;
      return lnb;
    }
    internal bool IsEquipmentSymbol(string layer)
    {
      if (layer.Length < 2)
        return false;
      // Skips the first character, the network prefix added by GetLayerNameBase, and compares the
      // rest against the symbol layer name stored under "2".
      return layer.Substring(1).ToUpper().StartsWith(m_layerNames["2"]);
    }
    /// <summary>
    /// Palauttaa materiaaliin liittyvän merkin.
    /// </summary>
    internal string GetMaterialMarking(string material)
    {
      // Null gives an empty string. A material with no marking is returned unchanged.
      if(material == null)
        return "";
      string matMerk;
      if (m_materialMarkings.TryGetValue(material, out matMerk))
      {
        return matMerk;
      }
      return material;
    }
    /// <summary>
    /// Etsii tiedoston searchpath ympäriltä.
    /// </summary>
    private static string FindFile(string fileName)
    {
      Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
      // Without an active document there is no database to search with, so the result is null. Any
      // exception from the host search also becomes null.
      if (doc == null)
        return null;
      Database db = doc.Database;
      string fullName = null;
      try
      {
        fullName = HostApplicationServices.Current.FindFile(fileName, db, FindFileHint.Default);
      }
      catch
      {
        fullName = null;
      }
      return fullName;
    }
    /// <summary>
    /// Reads a file into List of strings. Skips blank rows and rows starting with ';'.
    /// </summary>
    private List<string> ReadFile(string fileName)
    {
      FileStream stream = null;
      try
      {
        // If opening fails, the error is shown in a message box and an empty list is returned, so
        // callers see no rows rather than an exception.
        stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
      }
      catch (System.Exception e)
      {
        MessageBox.Show(e.Message, "Error opening file " + fileName + ".");
        if (stream != null) stream.Close();
        return new List<string>();
      }
      List<string> lines = new List<string>();
      StreamReader sr = new StreamReader(stream, Encoding.Default);
      string fLine = sr.ReadLine();
      while (fLine != null)
      {
        // Only lines that are empty or start with ";" are dropped. A line holding just spaces is
        // kept.
        if (!fLine.StartsWith(";") && fLine.Length > 0)
          lines.Add(fLine);
        fLine = sr.ReadLine();
      }
      stream.Close();
      return lines;
    }
    private bool SplitRow(string row, out int ind, out string str)
    {
      string[] spl = new string[] { " " };
      ind = 0;
      str = null;
      if (row.Trim().Length == 0)
        return false;
      // Splits on runs of spaces and takes the first token as the integer and the second as the
      // text, e.g. "12 PIPE x" gives 12 and "PIPE".
      string[] sa = row.Split(spl, StringSplitOptions.RemoveEmptyEntries);
      if (sa.Length < 2)
        return false;
      if (!int.TryParse(sa[0], out ind))
        return false;
      str = sa[1];
      return true;
    }
    /// <summary>
    /// Reads a file into dictionary with string key and string value.
    /// </summary>
    private Dictionary<string, string> ReadDictionary(string fileName)
    {
      Dictionary<string, string> dict = new Dictionary<string, string>();
      List<string> sl = ReadFile(fileName);
      foreach (string line in sl)
      {
        // Uses the first two tokens of a single-space split. A later row with the same key
        // replaces the earlier one.
        string[] spl = line.Split(new char[] { ' ' });
        dict[spl[0]] = spl[1];
      }
      return dict;
    }

    /// <summary>
    /// Reads a file into dictionary with string key and list of string values.
    /// </summary>
    private Dictionary<string, List<string>> ReadListDictionary(string fileName)
    {
      Dictionary<string, List<string>> dict = new Dictionary<string, List<string>>();
      List<string> sl = ReadFile(fileName);
      foreach (string line in sl)
      {
        // The first token is the key and all later tokens are the values. Because empty entries
        // are kept, a doubled space inserts an empty value and shifts the positions
        // GetLayerDefaults reads.
        string[] spl = line.Split(new char[] { ' ' });
        string key = null;
        List<string> values = new List<string>();
        foreach(string item in spl)
        {
          if (key == null)
            key = item;
          else
            values.Add(item);
        }
        if (key != null)
          dict[key] = values;
      }
      return dict;
    }

    /// <summary>
    /// Searches file with given filename from 'sym' directory under running program directory.
    /// </summary>
    /// <param name="symName">file name without extension</param>
    internal string FindBlock(string symName)
    {
      string symsDir = Path.Combine(RootDirectory, @"base\kurecad\sym");
      string symFileName = symName + ".dwg";
      // The search order is: the plain name on the search path, then sym\Symdir when set, then
      // sym\Language, then sym itself. The first file found wins.
      string fileFullName = FindFile(symFileName);
      if (fileFullName == null && Symdir != null)
        fileFullName = FindFile(Path.Combine(symsDir, Symdir, symFileName));
      if (fileFullName == null)
        fileFullName = FindFile(Path.Combine(symsDir, Language, symFileName));
      if (fileFullName == null)
        fileFullName = FindFile(Path.Combine(symsDir, symFileName));
      return fileFullName;
    }
    internal string FindSymbol(string typeCode)
    {
      string path = null;
      if (m_symbolPaths.TryGetValue(typeCode, out path))
        return path;
      string symName = null;
      if(!m_codeSymbols.TryGetValue(typeCode, out symName))
      {
        WriteLine("Symbol for type code '" + typeCode + "' not found.");
        return null;
      }
      // The first character of the type code selects a block name prefix. Codes with any other
      // first character are reported and give null.
      string cat = typeCode.Substring(0, 1);
      if (cat == "V")
        cat = "krv";
      else if (cat == "H")
        cat = "krha";
      else if (cat == "T")
        cat = "krtm";
      else if (cat == "J")
        cat = "krhv";
      else
      {
        WriteLine("Symbol category code '" + cat + "' invalid.");
        return null;
      }
      // Drops the symbol's first character and pads the rest to two characters. For example, type
      // code "V_345" mapped to "V7" gives "7", then "07", and the block name "krv07".
      symName = symName.Substring(1);
      if (symName.Length < 2)
        symName = "0" + symName;
      cat = cat + symName;
      path = FindBlock(cat);
      if(path != null)
        m_symbolPaths[typeCode] = path;
      return path;
    }
    internal bool IsOnInCfg(string key)
    {
      // Only the exact value "1" counts as on. A missing key counts as off.
      return GetCfgValue(key, "0") == "1";
    }
    internal string GetCfgValue(string key, string defValue)
    {
      string value = "";
      if (!m_cfg.TryGetValue(key, out value))
        return defValue;
      return value;
    }
    internal double GetCfgValue(string key, double defValue)
    {
      string value = "";
      if (!m_cfg.TryGetValue(key, out value))
        return defValue;
      // A present but unparsable value also falls back to defValue.
      return ReadDbl(value, defValue);
    }
    internal int GetCfgValue(string key, int defValue)
    {
      string value = "";
      if (!m_cfg.TryGetValue(key, out value))
        return defValue;
      int intV;
      if (!int.TryParse(value, out intV))
        return defValue;
      return intV;
    }
    internal bool GetCfgValue(string key, bool defValue)
    {
      string value = "";
      if (!m_cfg.TryGetValue(key, out value))
        return defValue;
      // Any value other than "1" gives false, even when defValue is true.
      return value == "1";
    }
    internal string[] GetCfgValues(string key)
    {
      string value = GetCfgValue(key, (string)null);
      return StringToList(value);
    }

    private string[] StringToList(string value)
    {
      if(value == null)
        return null;
      // Returns null for a missing value so that callers can tell an absent key from an empty
      // list.
      return value.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
    }
    private double ReadDbl(string ds)
    {
      return double.Parse(ds, CultureInfo.InvariantCulture);
    }
    private double ReadDbl(string ds, double defValue)
    {
      double d;
      // NumberStyles.Any with the invariant culture: a decimal point is expected, e.g. "0.5" gives
      // 0.5.
      if (!double.TryParse(ds, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out d))
        return defValue;
      return d;
    }
    private bool ReadDbl(string ds, ref double val)
    {
      return double.TryParse(ds, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out val);
    }

    private void WriteLine(string msg)
    {
      Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
      Editor ed = doc.Editor;
      // Writes to the active document's command line, with a leading space and a trailing newline.
      ed.WriteMessage(" " + msg + "\n");
    }
  }
}
